/*
 * Holds the width and height of the image plane and its distance from the camera, 2 by 2 at
 * distance 5 by default; the setters ignore zero, and setSize changes nothing unless both values
 * are nonzero.
 */
namespace vol.scene
{
	public class ViewPlane
	{
		private float width=2, height=2, d=5;
		private float theta=0f, alpha=0f;

		public ViewPlane()
		{
		}

		public ViewPlane(float width,float height,float camDist){
			this.width=width;
			this.height=height;
			d=camDist;
		}
		public float getWidth(){
			return width;
		}
		public float getHeight(){
			return height;
		}
		public float getCamDist(){
			return d;
		}
		public void setSize(float width,float height){
			if(width!=0 & height!=0){
				this.width=width;
				this.height=height;
			}
		}
		public void setWidth(float width){
			if(width!=0){
				this.width=width;
			}
		}
		public void setHeight(float height){
			if(height!=0){
				this.height=height;
			}
		}
	}
}
