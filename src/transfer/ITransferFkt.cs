using System;

namespace vol.transfer {
	/// <summary>
	/// Summary description for TransferFkt.
	/// </summary>
	public interface ITransferFkt {
		/// <summary>
		/// Maps a data value to a colour or opacity array for rendering.
		/// </summary>
		float[] evaluate(float xVal);

		float getMinVal();

		float getMaxVal();
		
		void load(String filename);
		
		void save(String filename);
	}
}
