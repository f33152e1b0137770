using vol.geom;

namespace vol.shading {
	/// <summary>
	/// Summary description for IShader.
	/// </summary>
	public partial interface IShader {
		void setSampleRate(int sampleRate);
		
		void setSampleMode(int sampleMode);

		void setIlluminator(PhongShader phong);
	}
}
