using System;
using vol.geom;
using vol.transfer;

namespace vol.shading
{
	/// <summary>
	/// Average Shader
	/// </summary>
	public class Average:Shader, IShader
	{
		public Average(VolDataset volData, int samplingRate,ITransferFkt tf, PhongShader phong):base(volData,samplingRate,tf, phong)
		{
		}

		/**
		 * Average Shading
		 */
		public float[] shade(Vector3D entry,Vector3D exit){
			// Samples samplingRate evenly spaced points from entry to exit, averaging both
			// intensity and gradient before one transfer lookup.
			Vector3D evector=exit.diff(entry);
			Vector3D pos=entry.copy();
			float c=0;	// the average accumulator
			int height=volData.getHeight()-1;
			float[] result=new float[4];
			Vector3D grad=new Vector3D(0,0,0,1);

			// average out ALL values (Float seems to be better than int, since we save the precasion by the first division)
			for(int i=0;i<samplingRate;i++){
				// sample the intensity
				c+=getSampleIntensity(pos);
				// sample the gradient
				if(phong!=null){
					Vector3D gradient=null;
					if(sampleMode==NEAREST){
						// Same y flip as getSampleIntensity, kept here because the gradient is
						// fetched directly.
						gradient=volData.getGradient2((float)Math.Round(pos.getX()), (float)Math.Round(height-pos.getY()), (float)Math.Round(pos.getZ()));
					} else if(sampleMode==TRILINEAR){
						gradient=volData.getTriGradient(pos.getX(), height-pos.getY(), pos.getZ());
					}
					if(gradient==null)
						gradient=new Vector3D(0,0,0,1);
					grad=grad.add(gradient);
				}

				// update sample position
				pos=entry.add(evector.mult((i+1)*dt));
			}
			// Example: samples 10, 20 and 30 with rate 3 average to 20, which is then looked up in
			// the transfer function.
			c/=samplingRate;
			if(phong!=null){
				grad=grad.mult(1f/samplingRate);
			}

			result=tf.evaluate(c);
			if(phong!=null){
				// After the loop pos is the last sample point, so lighting uses that position with
				// the averaged gradient.
				float fa=0.2f, fd=0.8f, fs=0.3f;
				Vector3D amb=new Vector3D(result[0]*fa,result[1]*fa,result[2]*fa,1.0f);
				Vector3D dif=new Vector3D(result[0]*fd,result[1]*fd,result[2]*fd,1.0f);
				Vector3D spc=new Vector3D(result[0]*fs,result[1]*fs,result[2]*fs,1.0f);

				grad.norm();
				if(grad==null)
					grad=new Vector3D(0,0,0,0);
				grad.norm();
				Vector3D fv=phong.illuminateFast(pos,grad,amb,dif,spc);
				result[0]=fv.getX();
				result[1]=fv.getY();
				result[2]=fv.getZ();
			}
			// Output is always opaque.
			result[3]=1;

			return result;
		}
	}
}
