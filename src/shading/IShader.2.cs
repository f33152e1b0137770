using vol.geom;

namespace vol.shading {
	/// <summary>
	/// Summary description for IShader.
	/// </summary>
	public interface IShader {
		/// <summary>
		/// Returns the colour and opacity composited along the ray from entry to exit.
		/// </summary>
		float[] shade(Vector3D entry, Vector3D exit); 
		 
		void setSampleRate(int sampleRate);
		
		void setSampleMode(int sampleMode);

		void setIlluminator(PhongShader phong);
	}
}
