/*
 * Computes Blinn-Phong colors: ambient, diffuse and specular terms are scaled per channel by the
 * light color, and the specular term raises the normal's dot product with the normalized half
 * vector to the shininess. illuminate recomputes the view and half vectors for each point from the
 * camera position and the point moved by map. illuminateFast instead reuses vectors cached by
 * prepareShading from the negated getTow vector of the camera, so prepareShading must run before
 * it. Both methods cut each channel to at most 1.
 */
namespace vol.shading
{
	using System;
	using vol.scene;
	using vol.geom;
	
	public class PhongShader
	{
		private Light  light;
		private Camera viewer;

		private Vector3D l, h, v, c;

		private float alpha;

		private Matrix3D map = null;
		private Matrix3D mapPos = null;
		private Matrix3D mapNormal = null;

		public static int cnt  = 0;


		public PhongShader(Camera viewer, Light light, float shininess, Matrix3D map)
		{
			this.viewer = viewer;
			this.light  = light;
			alpha = shininess;
			this.map = map;
		}

		public void prepareShading(Matrix3D mapPos, Matrix3D mapNormal)
		{
			l = light.getDirRef();
			v = viewer.getTow().mult(-1);
			v.norm();
			h = v.add(l);
			h.norm();
			c = light.getColRef();

			this.mapPos = mapPos;
			this.mapNormal = mapNormal;
		}

		public Vector3D illuminateFast(Vector3D pos, Vector3D normal, 
			Vector3D amb, Vector3D diff, Vector3D spec)
		{

			if(mapPos!=null)
			{
				mapPos.mult(pos);
			}

			Vector3D norm = normal;
			if(mapNormal!=null)
			{
				// The mapped normal is normalized again because a scaling matrix changes its
				// length, which would scale both the diffuse and specular factors.
				norm = mapNormal.mult(normal);
				norm.norm();
			}

			Vector3D pix = null;

			Vector3D amb2 = new Vector3D(c.getX()*amb.getX(), c.getY()*amb.getY(), c.getZ()*amb.getZ());

			float diffFactor = norm.dotProd(l);
			// Clamping to 0 gives surfaces facing away from the light no diffuse term.
			if(diffFactor<0)
				diffFactor = 0;
			Vector3D diff2 = new Vector3D(c.getX()*diff.getX()*diffFactor, c.getY()*diff.getY()*diffFactor, c.getZ()*diff.getZ()*diffFactor);

			float specFactor = norm.dotProd(h);
			if(specFactor<0)
				specFactor = 0;
			// Example: a factor of 0.9 with shininess 20 gives about 0.12, so higher shininess
			// narrows the highlight.
			specFactor = (float)Math.Pow(specFactor, alpha);
			Vector3D spec2 = new Vector3D(c.getX()*spec.getX()*specFactor, c.getY()*spec.getY()*specFactor, c.getZ()*spec.getZ()*specFactor);
			pix = amb2.add(diff2).add(spec2);

			float[] coord = pix.getCoordRef();
			// Only the upper bound is applied, and it works in place without rescaling; (1.4, 0.7,
			// 0.2) becomes (1, 0.7, 0.2).
			for(int i=0; i<coord.Length; i++)
				if(coord[i]>1)
					coord[i] = 1;

			return pix;
		}

		public Vector3D illuminate(Vector3D pos, Vector3D normal, 
						Vector3D amb, Vector3D diff, Vector3D spec)
		{
			Vector3D pix = null;

			// The view vector is taken from the camera position to the mapped point, not to pos
			// itself.
			Vector3D pos2 = map.mult(pos);

			l = light.getDirRef();
			v = viewer.getPos().diff(pos2);
			v.norm();
			h = v.add(l);
			h.norm();
			c = light.getColRef();


			Vector3D amb2 = new Vector3D(c.getX()*amb.getX(), c.getY()*amb.getY(), c.getZ()*amb.getZ());

			float diffFactor = normal.dotProd(l);
			if(diffFactor<0)
				diffFactor = 0;
			Vector3D diff2 = new Vector3D(c.getX()*diff.getX()*diffFactor, c.getY()*diff.getY()*diffFactor, c.getZ()*diff.getZ()*diffFactor);

			float specFactor = normal.dotProd(h);
			if(specFactor<0)
				specFactor = 0;
			specFactor = (float)Math.Pow(specFactor, alpha);
			Vector3D spec2 = new Vector3D(c.getX()*spec.getX()*specFactor, c.getY()*spec.getY()*specFactor, c.getZ()*spec.getZ()*specFactor);
			pix = amb2.add(diff2).add(spec2);

			float[] coord = pix.getCoordRef();
			for(int i=0; i<coord.Length; i++)
				if(coord[i]>1)
					coord[i] = 1;

			return pix;
		}
	}
}
