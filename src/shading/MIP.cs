using vol.geom;
using vol.transfer;

namespace vol.shading
{
	/// <summary>
	/// Maximum Intensity Projection shader
	/// </summary>
	public class MIP:Shader, IShader
	{
		public MIP(VolDataset volData, int samplingRate, ITransferFkt tf, PhongShader phong):base(volData,samplingRate,tf, phong)
		{
		}

		/**
		 * Maximum Intensity Projection shading
		 */
		public float[] shade(Vector3D entry,Vector3D exit){
			Vector3D evector=exit.diff(entry);
			Vector3D pos=entry.copy();
			float c=0;	// the sampled intensity
			float maxVal=volData.getMinVal();	// the current maximum intensity
			float[] result=new float[4];

			// Grundsätzlicher Ablauf
			for(int i=0;i<this.samplingRate;i++){
				// sample current intensity in pos
				c=getSampleIntensity(pos);
				// exchange current with new maximum
				if(c>maxVal){
					maxVal=c;
				}
				pos=entry.add(evector.mult((i+1)*dt));
			}
			// sample the transfer function for the maximum intensity
			result=tf.evaluate(maxVal);
			result[3]=1;
			if(phong!=null){
				// Lighting uses the last sample position, not where the maximum was found.
				Vector3D fv=phongShading(pos,result,0.2f,0.8f,0.5f);
				return fv.getCoordRef();
			}
			return result;
		}
	}
}
