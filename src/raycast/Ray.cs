/*
 * Holds a ray as an origin and a direction that the constructor normalizes, and evaluate returns
 * the point p0 + t·v.
 */
using vol.geom;

namespace vol.raycast
{
	public class Ray
	{

		private Vector3D p0 = null; // origin of the ray
		private Vector3D v = null; // direction vector (normalized) of the ray

		public Ray()
		{
			// The default ray starts at (0, 0, 0) and points along +z.
			p0 = new Vector3D(0, 0, 0, 1);
			v = new Vector3D(0, 0, 1);
		}

		public Ray(Vector3D p0, Vector3D v)
		{
			this.p0 = p0;
			this.v = v;
			this.v.norm();
		}

		public Vector3D getV(){
			return v;
		}

		public Vector3D getP0(){
			return p0;
		}

		public Vector3D evaluate(float t){
			return p0.add(v.mult(t));
		}

		public override string ToString(){
			return "Ray: [p0: " + p0.ToString() + "v: " + v.ToString();
		}
	}
}
