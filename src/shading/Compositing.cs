/*
 * Composites samples front to back along the segment from entry to exit. Each sample's intensity
 * goes through the transfer function for colour and opacity, which may be scaled by gradient
 * magnitude and lit with Phong. The loop stops early once accumulated opacity reaches 1, and any
 * transparency left at the end is filled with the black fallBack colour.
 */
using System;
using vol.geom;
using vol.transfer;

namespace vol.shading 
{
	/// <summary>
	/// Compositing Shader
	/// </summary>
	public class Compositing:Shader, IShader
	{
		private bool gradients=false;
		/// <summary>
		/// Exponent applied to the gradient length when gradients is on; the float overload of
		/// setGradientDependency only accepts values from 0 to 1.
		/// </summary>
		private float gf=0.3f;

		public Compositing(VolDataset volData, int samplingRate, ITransferFkt tf, PhongShader phong):base(volData,samplingRate,tf, phong)
		{
		}

		/**
		 * Compositing Shading
		 */
		public float[] shade(Vector3D entry,Vector3D exit){
			Vector3D evector=exit.diff(entry);
			Vector3D pos=entry.copy();
			float c=0;	// the sampled intensity
			int height=volData.getHeight()-1;
			float[] result=new float[4];

			float[] fallBack={0, 0, 0}, color={0,0,0};
			float accumulator=0, sf=0;

			for(int i=0;i<samplingRate;i++){
				// sample the intensity
				c=getSampleIntensity(pos);
				// c in Absorbtion and Light color converten
				result=tf.evaluate(c);
				// retrieve the absorbtion
				sf=result[3];
				if(gradients){
					float gradLength=0;
					if(sampleMode==NEAREST){
						gradLength=volData.getGradLength(pos.getX(),height-pos.getY(),pos.getZ());
					}else if(sampleMode==TRILINEAR){
						gradLength=volData.getTriGradLength(pos.getX(),height-pos.getY(),pos.getZ());
					}
					// Example: opacity 0.4, gradient length 8 and exponent 0.3 give 0.4*1.87,
					// about 0.75; the result is capped at 1.
					sf*=(float)Math.Pow(gradLength,gf);
					if(sf>1)
						sf=1;
				}

				// phong shading
				if(phong!=null){
					if(sf!=0){
						Vector3D fv=phongShading(pos,result,0.2f,0.8f,0.2f);
						result[0]=fv.getX();
						result[1]=fv.getY();
						result[2]=fv.getZ();
					}
				}

				// absorbtion
				color[0]+=(1-accumulator)*result[0]*sf;
				color[1]+=(1-accumulator)*result[1]*sf;
				color[2]+=(1-accumulator)*result[2]*sf;
				// Each sample is weighted by the transparency left in front of it, so two samples
				// of opacity 0.5 raise the accumulator to 0.5 and then to 0.75.
				accumulator+=(1-accumulator)*sf;

				// falls der Opaque Wert erreicht wird, kein Sample zusätzlich in Betracht ziehen
				if(accumulator>=1){
					result=new float[]{color[0],color[1],color[2],1};
					return result;
				}

				// update sample position
				pos=entry.add(evector.mult((i+1)*dt));
			}

			// fallBack value
			color[0]+=(1-accumulator)*fallBack[0];
			color[1]+=(1-accumulator)*fallBack[1];
			color[2]+=(1-accumulator)*fallBack[2];

			return new float[]{color[0],color[1],color[2],1};
		}
		public void setGradientDependency(bool enabled){
			this.gradients=enabled;
		}
		public void setGradientDependency(float factor){
			if(factor>=0 & factor<=1)
				this.gf=factor;
		}
	}
}
