/*
 * Renders a volume box into an RGBA texture by casting one parallel ray per pixel, row by row. A
 * nested calculator turns the camera's view extent on the view plane into a corner point and two
 * edge vectors, and maps each pixel centre onto that plane. The box returns two hit points for
 * each ray, and the shader turns them into a color. Pixels whose ray misses the box stay
 * transparent black. The image size is 9 by 9 until setImgResolution is called.
 */
using vol.geom;
using vol.transfer;
using vol.scene;
using vol.shading;

namespace vol.raycast
{
	public class RayCaster
	{

		private Camera cam = null;
		private ViewPlane vp = null;
		private ITransferFkt tf = null;
		private VolumeBox2 vBox = null;
		private int width = 9;
		private int height = 9;

		public RayCaster(Camera cam, ViewPlane vp, VolumeBox2 vBox)
		{
			this.cam = cam;
			this.vp = vp;
			this.vBox = vBox;
		}

		public void setImgResolution(int width, int height){
			this.width = width;
			this.height = height;
		}

		public Texture2D render(IShader shader, PhongShader phong){
			int components = Texture2D.RGBA;
			byte[] buffer  = new byte[width * height * components];
			float[] color = new float[4];
			int bufferInd = 0;
			Vector3D [] viewExt = cam.getViewExtend(vp);
			RayCalculator rc = new RayCalculator(this, viewExt);
			Ray ray = null;
			Vector3D [] hits = null;

			if(phong != null){
				// Shading setup runs once before the loop, using the box's model matrix.
				phong.prepareShading(null, vBox.getModelMatrixRef());
			}

			for (int i = 0; i < height; i++){
				// DoEvents once per row keeps the window processing messages during a long render.
				System.Windows.Forms.Application.DoEvents();
				for (int j = 0; j < width; j++){
					ray = rc.parallelRay(j, i);
					
					hits = vBox.calcIntersections(ray);
					
					// Row-major offset: with width 9, pixel (i 2, j 3) starts at (2·9 +
					// 3)·components.
					bufferInd = i * width * components + j * components;
					// shader
					if(shader != null){
						if(hits != null){
							color = shader.shade(hits[0], hits[1]);
							
						}else{
							color = calcColor(hits);
						}
						
					}

					for(int k = 0 ; k < components ; k++){
						// Channels in 0..1 scale to bytes with truncation, so 0.5 becomes 127.
						buffer[bufferInd + k] = (byte)(color[k] * 255);
					}
				}

			}
			return new Texture2D(width, height, components, buffer);

		}


		public float[] calcColor(Vector3D[] hits){
			float[] color = new float[4];
			if(hits != null){
				if(hits[0].getZ() == 0){
					color[0] = 1.0f; // red
					color[1] = 1.0f; // green
					color[2] = 1.0f; // blue
					color[3] = 1.0f; // alpha
				}else{
					color[0] = 0.5f; // red
					color[1] = 0.5f; // green
					color[2] = 0.5f; // blue
					color[3] = 1.0f; // alpha
				}
			}else{
				color[0] = 0.0f; // red
				color[1] = 0.0f; // green
				color[2] = 0.0f; // blue
				color[3] = 0.0f; // alpha
			}

			return color;
		}
		
		public Ray calcParallelRay(int x, int y){
			return new RayCalculator(this, cam.getViewExtend(vp)).parallelRay(x, y);
		}

		public Ray calcPerspectiveRay(int x, int y){
			return new RayCalculator(this, cam.getViewExtend(vp)).perspectiveRay(x, y);
		}

		private class RayCalculator{
			private RayCaster rc = null;
			private Vector3D sp = null;
			private Vector3D xDiff = null;
			private Vector3D yDiff = null;
			private Vector3D n = null;
			private Vector3D camPos = null;
			
			private float alpha = 0;
			private float beta = 0;
			private Vector3D p = null;


			public RayCalculator(RayCaster rc, Vector3D[] viewExt){
				this.rc = rc;
				// Corner 3 is the plane's origin, and corners 2 and 0 give the x and y edge
				// vectors.
				this.sp = viewExt[3];
				this.xDiff = viewExt[2].diff(viewExt[3]);
				this.yDiff = viewExt[0].diff(viewExt[3]);
				this.n = rc.cam.getTow();
				this.camPos = rc.cam.getPos();
			}

			// heavy stuff
			public Ray perspectiveRay(int x, int y){
				// Pixel centre as a fraction of the extent: with width 9, x 0 gives 0.056 and x 8
				// gives 0.944.
				alpha = (x + 0.5f) / rc.width;
				beta = (y + 0.5f) / rc.height;
				p = sp.add(xDiff.mult(alpha).add(yDiff.mult(beta)));
				Vector3D rayVec = p.diff(camPos);
				return new Ray(camPos.copy(), rayVec);				
			}
			public Ray parallelRay(int x, int y){
				alpha = (x + 0.5f) / rc.width;
				beta = (y + 0.5f) / rc.height;
				p = sp.add(xDiff.mult(alpha).add(yDiff.mult(beta)));
				// Origin on the plane, direction along the camera's tow vector; the copies keep
				// the shared vectors out of the new Ray.
				return new Ray(p.copy(), n.copy());
			}
			
		}
	}
}
