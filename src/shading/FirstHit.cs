/*
 * Walks samplingRate evenly spaced samples from entry to exit and returns the colour of the first
 * one whose intensity lies in min..max. That colour is Phong-lit when an illuminator is set, and
 * the result is opaque black when no sample qualifies.
 */
using vol.geom;
using vol.transfer;

namespace vol.shading
{
	/// <summary>
	/// First Hit Shader
	/// </summary>
	public class FirstHit:Shader, IShader
	{
		private float min=0, max=0;
	
		public FirstHit(VolDataset volData, int samplingRate,ITransferFkt tf, float min, float max, PhongShader phong):base(volData,samplingRate,tf, phong)
		{

			this.min=min;
			this.max=max;
		}

		/**
		 * First Hit Shading
		 */
		public float[] shade(Vector3D entry,Vector3D exit){
			Vector3D evector=exit.diff(entry);
			Vector3D pos=entry.copy();
			float c=0;
			float[] result=null;

			// the basic loop
			for(int i=0;i<samplingRate;i++){
				c=getSampleIntensity(pos);
				if(c>=min & c<=max){
					result=tf.evaluate(c);
					if(phong!=null){
						Vector3D fv=phongShading(pos,result,0.2f,0.8f,0.5f);
						// Returns the lit vector's own coordinate array as the colour.
						return fv.getCoordRef();
					}else{
						return new float[]{result[0],result[1],result[2],1};
					}
				}

				pos=entry.add(evector.mult((i+1)*dt));
			}

			return new float[]{0,0,0,1};
		}
	}
}
