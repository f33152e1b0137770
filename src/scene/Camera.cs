/*
 * Keeps a camera position, a point it aims at and a view-up hint, and derives an orthonormal frame
 * from them: a unit view direction, an up vector made perpendicular to it, and a right vector from
 * their cross product. Every setter and rotation calls calcSystem so the frame follows the inputs.
 * getViewExtend uses the frame to place the four corners of a ViewPlane in front of the camera.
 */
using vol.geom;

namespace vol.scene
{
	public class Camera
	{
		private Vector3D pos=null, lookAt=null, vUp=null, tow=null, right=null, up=null;

		public Camera():this(new Vector3D(0f,0f,0f,1f),new Vector3D(0f,0f,1f,1f),new Vector3D(0f,1f,0f)){

			calcSystem();
		}

		public Camera(Vector3D pos,Vector3D lookAt,Vector3D up){

			this.pos=pos;
			this.lookAt=lookAt;
			vUp=up;

			calcSystem();
		}

		private void calcTow(){
			this.tow=lookAt.diff(pos);
			this.tow.norm();
		}

		private void calcUp(){
			// Subtracts the part of vUp along the view direction, its projection coefficient
			// divided by tow·tow, so up ends perpendicular to tow; vUp therefore must not be
			// parallel to the view direction.
			float a1=tow.dotProd(tow);
			float b1=vUp.dotProd(tow)/a1;
			up=vUp.diff(tow.mult(b1));
			this.up.norm();
		}

		private void calcRight(){
			this.right=up.crossProd(tow);
			this.right.norm();
		}

		private void calcSystem(){
			// Order matters: up needs tow, and right needs both.
			calcTow();
			calcUp();
			calcRight();
		}

		public void move(float t){
			this.pos=this.pos.add(tow.mult(t));
		}

		public void rotateY(float phi){
			// Rotates only the position about the origin; lookAt stays put, so the recomputed
			// frame keeps aiming at it.
			this.pos=Matrix3D.rotateY(phi).mult(pos);
			calcSystem();
		}

		public void rotateX(float phi){
			this.pos=Matrix3D.rotateX(phi).mult(pos);
			calcSystem();
		}

		public void rotateUp(float phi){
			vUp=Matrix3D.rotateZ(phi).mult(vUp);
			calcSystem();
		}

		public Vector3D getPos(){
			return pos;
		}
		public Vector3D getTow(){
			return tow;
		}
		public Vector3D getRight(){
			return right;
		}
		public Vector3D getUp(){
			return up;
		}
		public Vector3D[] getViewExtend(ViewPlane vp){
			Vector3D[] v=new Vector3D[4];

			calcSystem();
			float width=vp.getWidth()/2f;
			float height=vp.getHeight()/2f;
			float dist=vp.getCamDist();
			Vector3D center=pos.add(tow.mult(dist));

			Vector3D l=right.mult(-width);
			Vector3D r=right.mult(width);
			Vector3D t=up.mult(height);
			Vector3D b=up.mult(-height);

			v[0]=center.add(l).add(b);
			v[1]=center.add(r).add(b);
			v[2]=center.add(r).add(t);
			v[3]=center.add(l).add(t);

			return v;
		}

		/**
		 * merke: setLookAt und setUp werden mit calcSystem() propagiert
		 */
		public void setLookAt(Vector3D lookAt){
			this.lookAt=lookAt;
			calcSystem();
		}
		/**
		 * öffentl. setzt neuen Up Vektor und propagiert diese Änderung.
		 */
		public void setViewUp(Vector3D up){
			this.vUp=up;
			calcSystem();
		}
		/**
		 * öffentl. setzt neuen Kameramittelpunkt und propagiert diese Änderung.
		 */
		public void setPos(Vector3D pos){
			this.pos=pos;
			calcSystem();
		}
		public override string ToString()
		{
			return "Camera [pos: "+pos+" lookAt: "+lookAt+" up: "+up+" right: "+right+"]";
		}
	}
}
