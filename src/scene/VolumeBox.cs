using System;
using vol.geom;
using vol.raycast;

namespace vol.scene
{
	/// <summary>
	/// Axis-aligned box centred at the origin whose largest side is scaled to 4 world units, with
	/// matrices between world space and voxel indices.
	/// </summary>
	public class VolumeBox
	{
		private VolDataset volData=null;
		// volume size und position
		private float width=10f, height=10f, depth=5f;
		private float xMin=0f, xMax=1f, yMin=0f, yMax=1f, zMin=0f, zMax=1f;
		private Vector3D normalX=null, normalY=null, normalZ=null;
		private float[] axis=null;
		// mapping matrix
		private Matrix3D mx=null, mxInverted=null;

		/// <summary>
		/// Creates an emty volume box
		/// </summary>
		public VolumeBox()
		{
		}

		/// <summary>
		/// Creates an volume turned box by using some volume dataset
		/// </summary>
		public VolumeBox(VolDataset volData)
		{
			this.volData=volData;
			// calculate cube normals
			normalX=new Vector3D(0f,0f,-1f);
			normalY=new Vector3D(-1f,0f,0f);
			normalZ=new Vector3D(0f,1f,0f);
			// volume dimensions
			width=volData.getWidth()-1;
			height=volData.getHeight()-1;
			depth=volData.getDepth()-1;
			// projection size should be 4 in any way, i.e. max width/height/depth should be 4
			float max=Math.Max(width,height);
			max=Math.Max(max,depth);
			// Example: 256x256x128 voxels gives max 255, scf about 0.0157, half sizes 2, 2 and
			// about 0.996.
			float scf=4f/max;
			// scaling factors evaluatet
			float wd=scf*width/2f, hd=scf*height/2f, dd=scf*depth/2f;
			// positions for each axis
			xMin=-wd;
			xMax=wd;
			yMin=-hd;
			yMax=hd;
			zMin=-dd;
			zMax=dd;
			// Slab offsets are stored as min/max pairs in the order of normalX, normalY, normalZ,
			// which is z, x, y; calcIntersectionPoints reads them by 2*i and 2*i+1.
			axis=new float[6];
			axis[0]=-dd;
			axis[1]=dd;
			axis[2]=-wd;
			axis[3]=wd;
			axis[4]=-hd;
			axis[5]=hd;
			for(int i=0;i<6;i++)
				Console.WriteLine(""+axis[i]);

			calcMappingMatrix();
		}

		/// <summary>
		/// Maps xMin..xMax linearly onto 0..width, and likewise for y and z; mxInverted undoes it.
		/// </summary>
		private void calcMappingMatrix(){
			// calculate position mapping (OpenGL world coordinates to voxel space)
			float _dw=width/(xMax-xMin);
			float _dh=height/(yMax-yMin);
			float _dd=depth/(zMax-zMin);
			// world coordinates to voxel space
			Vector3D _r0=new Vector3D(_dw,0,0,-_dw*xMin);
			Vector3D _r1=new Vector3D(0,_dh,0,-_dh*yMin);
			Vector3D _r2=new Vector3D(0,0,_dd,-_dd*zMin);
			mx=new Matrix3D(_r0,_r1,_r2);
			// voxel space to OpenGL space
			_r0=new Vector3D(1/_dw,0,0,xMin);
			_r1=new Vector3D(0,1/_dh,0,yMin);
			_r2=new Vector3D(0,0,1/_dd,zMin);
			mxInverted=new Matrix3D(_r0,_r1,_r2);
		}

		public float[] getAxisRef(){
			return axis;
		}
		public float getWidth(){
			return width;
		}
		public float getHeight(){
			return height;
		}
		public float getDepth(){
			return depth;
		}
		public Matrix3D getInvMatrixRef(){
			return mxInverted;
		}
		public Matrix3D getMatrixRef(){
			return mx;
		}
		/// <summary>
		/// Slab clipping: each axis pair narrows the parametric range [tMin,tMax], starting from
		/// ±1000. Returns null when the range becomes empty, else entry and exit already mapped to
		/// voxel space. Rays parallel to a slab are not clipped on that axis.
		/// </summary>
		public Vector3D[] calcIntersectionPoints(Ray r){
			Vector3D v=r.getV();
			Vector3D p0=r.getP0();
			float tMin=-1000f, tMax=1000f, denom=0, t=0, p;
			Vector3D[] ns=new Vector3D[3];
			ns[0]=normalX;
			ns[1]=normalY;
			ns[2]=normalZ;
			for(int i=0;i<3;i++){
				denom=ns[i].dotProd(v);
				if(denom!=0){
					p=p0.dotProd(ns[i]);
					t=-((p+axis[2*i])/denom);
					if(denom<0 & t>tMin){
						tMin=t;
					}else if(denom>=0 & t<tMax){
						tMax=t;
					}
					if(tMin>tMax)
						return null;
					denom*=-1;
					p=p0.dotProd(ns[i].mult(-1));
					t=-((p-axis[2*i+1])/denom);
					if(denom<0 & t>tMin){
						tMin=t;
					}else if(denom>=0 & t<tMax){
						tMax=t;
					}
					if(tMin>tMax)
						return null;
				}
			}
			Vector3D[] result=new Vector3D[2];
			result[0]=mx.mult(r.evaluate(tMin));
			result[1]=mx.mult(r.evaluate(tMax));
			return result;
		}
	}
}
