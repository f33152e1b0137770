/*
 * Models the volume as a box centred at the origin whose largest edge is 4 world units. It keeps a
 * model matrix for the box's rotation with its inverse, plus a mapping from world coordinates to
 * voxel indices and back. The rotate methods update all of these and the rotated box axes
 * together, so rotations must go through them. calcIntersections clips a ray against the rotated
 * box and returns the entry and exit points in voxel space, clamped to the grid, and in world
 * space.
 */
using System;
using vol.geom;
using vol.raycast;

namespace vol.scene
{
	public class VolumeBox2
	{
		private VolDataset volData=null;
		// volume size und position
		private float width=10f, height=10f, depth=5f;
		/// <summary>
		/// Centre as a homogeneous point; sideVectors are the box's own axes, trSideVectors the
		/// same axes after the model rotation, and halfLengths the half edge lengths along them.
		/// </summary>
		private Vector3D center=null;
		private Vector3D[] sideVectors=null;
		private float[] halfLengths=null;
		private Vector3D[] trSideVectors=null;
		private float rotX=0,rotY=0,rotZ=0;
		// zwei Modelmatrizen
		private Matrix3D modelMatrix=null,modelInvMatrix=null;
		// zwei Mappingmatrizen für dss Abbilden in den Texturraum [es muss dabei auch Modelltransformation berücksichtigt werden]
		private Matrix3D mappingMatrix=null,mappingInvMatrix=null;

		/// <summary>
		/// Creates an emty volume box
		/// </summary>
		public VolumeBox2()
		{
			// projection size should be 4 in any way, i.e. max width/height/depth should be 4
			float max=Math.Max(width,height);
			max=Math.Max(max,depth);
			// With the default 10, 10 and 5 the scale is 0.4, giving half lengths 2, 2 and 1.
			float scf=4f/max;
			// scaling factors evaluatet
			float wd=scf*width/2f, hd=scf*height/2f, dd=scf*depth/2f;

			//Quader
			center=new Vector3D(0,0,0,1);
			sideVectors=new Vector3D[3];
			sideVectors[0]=new Vector3D(1,0,0);
			sideVectors[1]=new Vector3D(0,1,0);
			sideVectors[2]=new Vector3D(0,0,1);

			halfLengths=new float[3];
			halfLengths[0]=wd;
			halfLengths[1]=hd;
			halfLengths[2]=dd;

			modelMatrix=new Matrix3D();
			modelInvMatrix=new Matrix3D();
			trSideVectors=new Vector3D[3];
			trSideVectors[0]=new Vector3D(1,0,0);
			trSideVectors[1]=new Vector3D(0,1,0);
			trSideVectors[2]=new Vector3D(0,0,1);

			calcMappingMatrix();
		}

		/// <summary>
		/// Creates an volume turned box by using some volume dataset
		/// </summary>
		public VolumeBox2(VolDataset volData)
		{
			this.volData=volData;
			// volume dimensions
			width=volData.getWidth()-1;
			height=volData.getHeight()-1;
			// A 256 by 256 by 128 dataset gives 255, 255 and 127, so half lengths 2, 2 and about
			// 1.
			depth=volData.getDepth()-1;
			// projection size should be 4 in any way, i.e. max width/height/depth should be 4
			float max=Math.Max(width,height);
			max=Math.Max(max,depth);
			float scf=4f/max;
			// scaling factors evaluatet
			float wd=scf*width/2f, hd=scf*height/2f, dd=scf*depth/2f;

			//Quader
			center=new Vector3D(0,0,0,1);
			sideVectors=new Vector3D[3];
			sideVectors[0]=new Vector3D(1,0,0);
			sideVectors[1]=new Vector3D(0,1,0);
			sideVectors[2]=new Vector3D(0,0,1);

			halfLengths=new float[3];
			halfLengths[0]=wd;
			halfLengths[1]=hd;
			halfLengths[2]=dd;

			modelMatrix=new Matrix3D();
			modelInvMatrix=new Matrix3D();
			trSideVectors=new Vector3D[3];
			trSideVectors[0]=new Vector3D(1,0,0);
			trSideVectors[1]=new Vector3D(0,1,0);
			trSideVectors[2]=new Vector3D(0,0,1);

			calcMappingMatrix();
		}

		/// <summary>
		/// _dw is voxels per world unit, and row r0 maps x to _dw*(x-xMin), so the face at xMin
		/// goes to 0 and the one at xMax to width; for the default box _dw is 2.5 and x = 0 maps to
		/// voxel 5.
		/// </summary>
		private void calcMappingMatrix(){
			// calculate position mapping (OpenGL world coordinates to voxel space)
			float _dw=width/(2f*halfLengths[0]);
			float _dh=height/(2f*halfLengths[1]);
			float _dd=depth/(2f*halfLengths[2]);
			float xMin=center.getX()-halfLengths[0],
				yMin=center.getY()-halfLengths[1],
				zMin=center.getZ()-halfLengths[2];

			// world coordinates to voxel space
			Vector3D _r0=new Vector3D(_dw,0,0,-_dw*xMin);
			Vector3D _r1=new Vector3D(0,_dh,0,-_dh*yMin);
			Vector3D _r2=new Vector3D(0,0,_dd,-_dd*zMin);
			mappingMatrix=new Matrix3D(_r0,_r1,_r2);
			// voxel space to OpenGL space
			_r0=new Vector3D(1/_dw,0,0,xMin);
			_r1=new Vector3D(0,1/_dh,0,yMin);
			_r2=new Vector3D(0,0,1/_dd,zMin);
			mappingInvMatrix=new Matrix3D(_r0,_r1,_r2);
		}

		private void updateMappingMatrix(){
			mappingMatrix.concat(modelInvMatrix);
			mappingInvMatrix.concatLeft(modelMatrix);
		}

		public Matrix3D getModelMatrixRef(){
			return modelMatrix;
		}
		public Matrix3D getModelInvMatrixRef(){
			return modelInvMatrix;
		}
		public Matrix3D getMappingMatrixRef(){
			return mappingMatrix;
		}
		public Matrix3D getMappingInvMatrixRef(){
			return mappingInvMatrix;
		}
		public float getRotX(){
			// Converts the summed radians to degrees; X and Y are reported with the opposite sign,
			// Z as is.
			return -rotX*(180f/(float)Math.PI);
		}
		public float getRotY(){
			return -rotY*(180f/(float)Math.PI);
		}
		public float getRotZ(){
			return rotZ*(180f/(float)Math.PI);
		}
		public float getScaleX(){
			return halfLengths[0];
		}
		public float getScaleY(){
			return halfLengths[1];
		}
		public float getScaleZ(){
			return halfLengths[2];
		}

		public void rotateY(float phi){
			rotY+=phi;
			modelMatrix.concatLeft(Matrix3D.rotateY(phi));
			for(int i=0;i<3;i++){
				// Side axes are rebuilt from the unrotated ones through the whole model matrix
				// each time, not rotated step by step.
				trSideVectors[i]=modelMatrix.mult(sideVectors[i]);
				trSideVectors[i].norm();
			}
			// The opposite rotation on the inverse and on the mapping matrix turns world points
			// back into the box's own frame before they are mapped to voxels.
			modelInvMatrix.concat(Matrix3D.rotateY(-phi));

			// mappingMatrix = Rotation(-phi)*NORMALMAPPING
			mappingMatrix.concat(Matrix3D.rotateY(-phi));
			// mappingInvMatrix = NORMALINVMAPPING*Rotation(phi)
			mappingInvMatrix.concatLeft(Matrix3D.rotateY(phi));
		}

		public void rotateX(float phi){
			rotX+=phi;
			modelMatrix.concatLeft(Matrix3D.rotateX(phi));
			for(int i=0;i<3;i++){
				trSideVectors[i]=modelMatrix.mult(sideVectors[i]);
				trSideVectors[i].norm();
			}
			modelInvMatrix.concat(Matrix3D.rotateX(-phi));

			// mappingMatrix = Rotation(-phi)*NORMALMAPPING
			mappingMatrix.concat(Matrix3D.rotateX(-phi));
			// mappingInvMatrix = NORMALINVMAPPING*Rotation(phi)
			mappingInvMatrix.concatLeft(Matrix3D.rotateX(phi));
		}

		public void rotateZ(float phi){
			rotZ+=phi;
			modelMatrix.concatLeft(Matrix3D.rotateZ(phi));
			for(int i=0;i<3;i++){
				trSideVectors[i]=modelMatrix.mult(sideVectors[i]);
				trSideVectors[i].norm();
			}
			modelInvMatrix.concat(Matrix3D.rotateZ(-phi));

			// mappingMatrix = Rotation(-phi)*NORMALMAPPING
			mappingMatrix.concat(Matrix3D.rotateZ(-phi));
			// mappingInvMatrix = NORMALINVMAPPING*Rotation(phi)
			mappingInvMatrix.concatLeft(Matrix3D.rotateZ(phi));
		}

		public Vector3D[] calcIntersections(Ray r){
			Vector3D v=r.getV();
			Vector3D p0=r.getP0();
			float tMin=-1000f, tMax=1000f, tI1=0, tI2=0, tmp;
			// zentrums-ebenen-vektoren umrechnen
			Vector3D c=center.diff(p0);
			float d1=0, d2=0;
			for(int i=0;i<3;i++){
				// Slab test per box axis: d1 is the centre's offset from the ray origin along the
				// axis, d2 the ray's rate along it, so the faces at ±halfLength are crossed at
				// (d1±halfLength)/d2, in multiples of v.
				d1=trSideVectors[i].dotProd(c);
				d2=trSideVectors[i].dotProd(v);

				// parallel zu ebene oder ecke
				if(Math.Abs(d2)>=0){
	
					tI1=(d1+halfLengths[i])/d2;
					tI2=(d1-halfLengths[i])/d2;
					// tI1 becomes the nearer face, and an empty interval means a miss. Example: p0
					// (0,0,-10), v (0,0,1) on the default box gives 9 and 11 for z; for x and y d2
					// is 0, so the divisions give opposite infinities and leave the interval
					// unchanged.
					if(tI1>tI2){
						tmp=tI1;
						tI1=tI2;
						tI2=tmp;
					}

					if(tI1>tMin)
						tMin=tI1;
					if(tI2<tMax)
						tMax=tI2;
					// strahl verläuft aussden voulumen
					if(tMin>tMax)
						return null;					
				}else{
					if((-d1-halfLengths[i]>0) | (-d1+halfLengths[i]<0))
						return null;
				}
			}

			// Slots 2 and 3 hold the world-space entry and exit, slots 0 and 1 the same points in
			// voxel space; in the example these are z = -1 and 1, mapped to voxel z 0 and 5.
			Vector3D[] result=new Vector3D[4];
			result[2]=r.evaluate(tMin);
			result[3]=r.evaluate(tMax);
			result[0]=mappingMatrix.mult(result[2]);
			result[1]=mappingMatrix.mult(result[3]);
			checkBounds(result[0]);
			checkBounds(result[1]);

			return result;
		}

		/// <summary>
		/// Clamps the point's coordinate array to 0..width, 0..height and 0..depth, so a point that
		/// float error puts just past a face stays inside the grid.
		/// </summary>
		private void checkBounds(Vector3D p){
			float[] c=p.getCoordRef();
			if(c[0]<0)
				c[0]=0;
			else if(c[0]>width)
				c[0]=width;
			if(c[1]<0)
				c[1]=0;
			else if(c[1]>height)
				c[1]=height;
			if(c[2]<0)
				c[2]=0;
			else if(c[2]>depth)
				c[2]=depth;
		}
	}
}
