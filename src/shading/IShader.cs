using System;
using vol.geom;

namespace vol.shading 
{
	/// <summary>
	/// Dieses Interface sieht die für das Volumen Rendering grundlegende Methode shade vor!
	/// Jeder Shader muss dieses Interface implementieren. Der Renderer ist nur noch von diesem
	/// Interface abhängig. Jede Shading Methode kann so schnell ausgetauscht werden.
	/// </summary>
	public partial interface IShader
	{
		/// <summary>
		/// Wertet den vorliegenden Strahl entsprechend durch das Samplen und durch eine
		/// anschließende Auswertung der entstelleneden Intensität aus.
		/// </summary>
		/// <param name="entry">Einstrittspunkt des Strahls in das Volumen</param>
		/// <param name="exit">Austrittspunkt des Strahls aus dem Volumen</param>
		/// <returns>Ein float Array, mit Farbwerten im Fließkommberreich</returns>
		float[] shade(Vector3D entry, Vector3D exit);
	}
}
