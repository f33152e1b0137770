using System;
using vol.geom;
using vol.transfer;

namespace vol.shading
{
	/// <summary>
	/// Ist der Ausgeangspunkt für jeden "Shader". Hier können Eigenschaften
	/// gesetzt werden, die generell von den Shadern unterstützt werden.<br>
	/// Ausserdem enthält der Shader bestimmende Eigenschaften wie VolData,
	/// SampleRate, TF wobei diese nur aus einem anderen Shaderpackage zugänglich sind
	/// </summary>
	public abstract class Shader
	{
		protected int sampleMode=NEAREST;
		public const int NEAREST=0, TRILINEAR=1;
		protected VolDataset volData=null;
		protected int samplingRate=10;
		protected float dt=0;
		protected ITransferFkt tf=null;
		protected PhongShader phong=null;

		public Shader(VolDataset volData, int samplingRate, ITransferFkt tf, PhongShader phong)
		{
			this.volData=volData;
			this.tf=tf;
			this.samplingRate=samplingRate;
			// Step size between samples as a fraction of the entry-exit segment, so the last of
			// samplingRate samples lands on exit. Example: rate 11 gives dt 0.1. A rate of 1
			// divides by zero.
			this.dt=1f/((float)samplingRate-1);
			this.phong=phong;
		}

		/// <summary>
		/// Sample entsprechend des aktuellen sampleMode`s ein Intensitätswert aus Volumen.<br>
		/// So kann einfach z.B. nachträglich weitere Verfahren eingeführt werden.
		/// </summary>
		/// <param name="pos">Sample position im Vol</param>
		/// <returns>Intensität an der Stelle pos</returns>
		protected float getSampleIntensity(Vector3D pos){
			if(sampleMode==NEAREST){
				// Voxel y is flipped against world y, so row 0 of the data sits at the top of the
				// box.
				return volData.getVal2(
					(float)Math.Round(pos.getX()),
					(float)Math.Round((volData.getHeight()-1)-pos.getY()),
					(float)Math.Round(pos.getZ()));
			}else if(sampleMode==TRILINEAR){
				return volData.getTrilinearVal(
					pos.getX(),
					(volData.getHeight()-1)-pos.getY(),
					pos.getZ());
			}
			// An unknown sampleMode yields -1, which callers feed to the transfer function
			// unchanged.
			return -1;
		}

		/// <summary>
		/// fa, fd and fs scale the transfer colour into ambient, diffuse and specular terms passed
		/// to the illuminator.
		/// </summary>
		protected Vector3D phongShading(Vector3D pos,float[] color,float fa, float fd, float fs){

			Vector3D amb=new Vector3D(color[0]*fa,color[1]*fa,color[2]*fa,1.0f);
			Vector3D dif=new Vector3D(color[0]*fd,color[1]*fd,color[2]*fd,1.0f);
			Vector3D spc=new Vector3D(color[0]*fs,color[1]*fs,color[2]*fs,1.0f);
			Vector3D g=new Vector3D();
			if(sampleMode==NEAREST){
				g=volData.getGradient2(
					(float)Math.Round(pos.getX()),
					(float)Math.Round((volData.getHeight()-1)-pos.getY()),
					(float)Math.Round(pos.getZ()));
			}else if(sampleMode==TRILINEAR){
				g=volData.getTriGradient(
					pos.getX(),
					(volData.getHeight()-1)-pos.getY(),
					pos.getZ());
			}
			// A null gradient is replaced by a zero vector before normalising, so phong always
			// gets a vector.
			if(g==null)
				g=new Vector3D(0,0,0,0);
			g.norm();
			Vector3D fv=phong.illuminateFast(pos,g,amb,dif,spc);

			return fv;
		}

		public void setSampleRate(int sampleRate){
			this.samplingRate=sampleRate;
			this.dt=1f/((float)samplingRate-1f);
		}
		public void setSampleMode(int sampleMode){
			this.sampleMode=sampleMode;
		}
		public void setIlluminator(PhongShader phong){
			this.phong=phong;
		}
	}
}
