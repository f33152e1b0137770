using System.Windows.Forms;

namespace vol.gui {
	/// <summary>
	/// Summary description for IRenderPanel.
	/// </summary>
	public interface IRenderPanel {
		/// <summary>
		/// Called to redraw the panel once the image data has changed.
		/// </summary>
		void refreshImage();
	}
}
