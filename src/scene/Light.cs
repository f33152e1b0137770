using vol.geom;

namespace vol.scene
{
	/// <summary>
	/// Diese Klasse repraesentiert eine Lichtquelle
	/// </summary>
	public class Light
	{
		private Vector3D col;
		private Vector3D dir;

		public Light()
		{
			dir=new Vector3D(0,0,-1);
			col=new Vector3D(1,1,1);
		}

		/// <summary>
		/// The caller's dir vector is normalised in place and kept by reference, so later changes
		/// to it move the light.
		/// </summary>
		public Light(Vector3D dir,Vector3D col)
		{
			this.col=col;
			this.dir=dir;
			dir.norm();
		}

		/// <summary>
		/// releases just a reference to the Light's direction vector
		/// </summary>
		public Vector3D getDirRef()
		{
			return dir;
		}
		/// <summary>
		/// releases just a reference to the Light's color vector
		/// </summary>
		public Vector3D getColRef()
		{
			return col;
		}

		/// <summary>
		/// Rotations renormalise dir so rounding error does not change the light strength over many
		/// steps.
		/// </summary>
		public void rotY(float phi)
		{
			dir=Matrix3D.rotateY(phi).mult(dir);
			dir.norm();
		}
		public void rotX(float phi)
		{
			dir=Matrix3D.rotateX(phi).mult(dir);
			dir.norm();
		}
		public void rotZ(float phi)
		{
			dir=Matrix3D.rotateZ(phi).mult(dir);
			dir.norm();
		}
	}
}
