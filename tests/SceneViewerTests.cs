/*
 * Opens the scene viewer on a shared 32x16x8 ramp. Its buttons, radio buttons, check boxes, keys
 * and mouse are driven by calling private handlers through Gui.call, and private fields are read
 * back through Gui.get, so every assertion sees the state right after the handler returns. The
 * tests check the rendered texture, the status texts, and the zoom, camera, box and light state.
 * Pixel values are checked against ranges built with gray, which turns a data value into a byte.
 */
using System;
using System.Windows.Forms;
using vol;
using vol.geom;
using vol.gui;
using vol.raycast;
using vol.scene;
using Xunit;

namespace vol.tests
{
	public class SceneViewerTests
	{
		/// <summary>
		/// The dataset is built once and shared by every test here that passes no dataset of its
		/// own.
		/// </summary>
		private static VolDataset data = Gui.ramp32();

		// the pixel in the image's centre, whose ray runs through the box
		private const int CENTRE = 4 * (32 * 64 + 32);

		/// <summary>
		/// A single DoEvents after Show lets pending messages, such as the first paint, run before
		/// the test reads anything.
		/// </summary>
		private static SceneViewer open(VolDataset volData = null)
		{
			SceneViewer v = new SceneViewer(volData ?? data, "ramp.dat");
			v.Show();
			Application.DoEvents();
			return v;
		}

		private static ScenePanel panel(SceneViewer v)
		{
			return Gui.get<ScenePanel>(v, "scenePanel");
		}

		/// <summary>
		/// Reads the first of the four bytes of the centre texel. CENTRE = 4*(32*64 + 32) = 8320,
		/// which is row 32, column 32 of the 64x64 image.
		/// </summary>
		private static byte centre(SceneViewer v)
		{
			return panel(v).getTexRef().getData()[CENTRE];
		}

		private static void key(SceneViewer v, char c)
		{
			Gui.call(panel(v), "OnKeyPress", new KeyPressEventArgs(c));
		}

		/// <summary>
		/// Scales a value over the ramp's range 100..4195 onto 0..255. For example, 100 gives 0,
		/// 4195 gives 255, and 2148 gives 2048/4095*255 = 127.
		/// </summary>
		private static byte gray(int value)
		{
			return (byte)((value - 100f) / 4095f * 255);
		}

		[Fact]
		public void rendersEachMethodAndShowsTheResolution()
		{
			SceneViewer v = open();
			Assert.Equal("volume: 32 x 16 x 8", Gui.text(v, "pDataRes"));
			Assert.Equal("res: 64 x 64", Gui.text(v, "pImageRes"));
			byte[] img = panel(v).getTexRef().getData();
			// rays that miss the box stay transparent black
			Assert.Equal(new byte[]{0, 0, 0, 0}, new byte[]{img[0], img[1], img[2], img[3]});
			// The centre texel's alpha is full.
			Assert.Equal(255, img[CENTRE + 3]);
			byte mip = centre(v);
			// Ramp values grow fastest with z, so the first method's value at the centre lies
			// between the ramp at (15,7,7) and at (17,8,7), on the last slice.
			Assert.InRange(mip, gray(Gui.ramp(15, 7, 7)), gray(Gui.ramp(17, 8, 7)));

			Gui.get<RadioButton>(v, "rbComp").Checked = true;
			byte comp = centre(v);
			// every value is opaque: compositing shows the first sample, on the box's front face
			Assert.InRange(comp, gray(Gui.ramp(15, 7, 0)), gray(Gui.ramp(17, 8, 0)));
			Gui.get<RadioButton>(v, "rbAverage").Checked = true;
			// Average must fall strictly between compositing and the first method, with a margin
			// of at least 5 steps on each side.
			Assert.InRange(centre(v), comp + 5, mip - 5);
			Gui.get<RadioButton>(v, "rbFirstHit").Checked = true;
			// FirstHit's value must lie between gray(2500) = 149 and gray(4000) = 242.
			Assert.InRange(centre(v), gray(2500), gray(4000));
			v.Close();
		}

		[Fact]
		public void imageRendersOnceAt256AndGoesBackTo64()
		{
			// trilinear samples between background voxels stay at the minimum
			SceneViewer v = open(Gui.ball(40, 30, 18));
			// The ball has radius 30*30/4 under the root, so 15, and its centre is at (20, 15, 0).
			// It needs a different dataset from the shared ramp.
			Gui.get<RadioButton>(v, "rbComp").Checked = true;
			// bImage renders a single image at 256x256 and leaves timer1 stopped. A later 't' key
			// brings back the 64-wide texture.
			Gui.call(v, "bImage_Click", null, EventArgs.Empty);
			Assert.Equal(256, panel(v).getTexRef().getWidth());
			Assert.Equal("res: 256 x 256", Gui.text(v, "pImageRes"));
			Assert.StartsWith("time: ", Gui.text(v, "pTime"));
			Assert.False(Gui.get<Timer>(v, "timer1").Enabled);
			key(v, 't');
			Assert.Equal(64, panel(v).getTexRef().getWidth());
			v.Close();
		}

		[Fact]
		public void shadingAndGradientChangeTheImage()
		{
			SceneViewer v = open();
			byte plain = centre(v);
			Gui.get<CheckBox>(v, "cShading").Checked = true;
			// Turning shading on only has to change the centre byte.
			Assert.NotEqual(plain, centre(v));
			Gui.get<CheckBox>(v, "cShading").Checked = false;

			// The gradient box stays disabled until compositing is chosen.
			Assert.False(Gui.get<CheckBox>(v, "cGradient").Enabled);
			Gui.get<RadioButton>(v, "rbComp").Checked = true;
			byte comp = centre(v);
			Gui.get<CheckBox>(v, "cGradient").Checked = true;
			Assert.True(Gui.get<TrackBar>(v, "trackBar1").Visible);
			byte gradient = centre(v);
			Assert.NotEqual(comp, gradient);
			Gui.get<TrackBar>(v, "trackBar1").Value = 9;
			// Setting Value raises no Scroll event, so the handler is called by hand.
			Gui.call(v, "trackBar1_Scroll", null, EventArgs.Empty);
			Assert.NotEqual(gradient, centre(v));
			v.Close();
		}

		[Fact]
		public void extendZoomsTheImageAndViewsToggle()
		{
			SceneViewer v = open();
			ScenePanel p = panel(v);
			Zoom z = Gui.get<Zoom>(p, "zoom");
			// Zooming in halves the 64-wide extent about its centre: the width becomes 32 and x
			// becomes (64 - 32)/2 = 16.
			Gui.call(v, "bZoomIn_Click", null, EventArgs.Empty);
			Assert.Equal(32f, z.getWidth());
			Assert.Equal(16f, z.getX());
			Gui.call(v, "bZoomOut_Click", null, EventArgs.Empty);
			Assert.Equal(64f, z.getWidth());
			// At 1:1 one texel covers one panel pixel, so the width equals the panel width.
			Gui.call(v, "b11_Click", null, EventArgs.Empty);
			Assert.Equal((float)p.Width, z.getWidth(), 3);
			Gui.call(v, "bFull_Click", null, EventArgs.Empty);
			Assert.Equal(64f, z.getWidth());

			// left drag over the lower right quarter, then a right click back
			int right = p.Width - 1, bottom = p.Height - 1;
			// The drag runs from the panel centre to the lower right corner. The lower right
			// quarter becomes an extent at about x 32, y 0, with a width of about 32.
			Gui.call(p, "OnMouseDown", Gui.mouse(MouseButtons.Left, right / 2, bottom / 2));
			Gui.call(p, "OnMouseMove", Gui.mouse(MouseButtons.Left, right, bottom));
			Gui.call(p, "OnMouseUp", Gui.mouse(MouseButtons.Left, right, bottom));
			Assert.InRange(z.getX(), 31f, 32.5f);
			Assert.Equal(0f, z.getY());
			Assert.InRange(z.getWidth(), 31.5f, 33f);
			// A right click steps back to the full 64x64 extent.
			Gui.call(p, "OnMouseUp", Gui.mouse(MouseButtons.Right, 1, 1));
			Assert.Equal(new System.Drawing.RectangleF(0, 0, 64, 64), new System.Drawing.RectangleF(z.getX(), z.getY(), z.getWidth(), z.getHeight()));

			Gui.call(v, "bToggleView_Click", null, EventArgs.Empty);
			Assert.Equal(ScenePanel.SCENE, p.getViewMode());
			Assert.Equal("imgView", Gui.text(v, "bToggleView"));
			// The panel repaints once in scene view before 'm' switches back to the image view.
			p.Refresh();
			key(v, 'm');
			Assert.Equal(ScenePanel.IMAGE, p.getViewMode());
			v.Close();
		}

		[Fact]
		public void keysAndMouseMoveCameraBoxLightAndOverview()
		{
			SceneViewer v = open();
			ScenePanel p = panel(v);
			Camera c = p.getCameraRef();
			VolumeBox2 box = Gui.get<VolumeBox2>(p, "box");
			// 't' moves the camera from z -10 to -9.5 and 'g' moves it back. 'f' and 'u' turn the
			// box by -0.2 rad about Y and X, which reads back as -11.459 degrees.
			key(v, 't');
			Assert.Equal(-9.5f, c.getPos().getZ(), 4);
			key(v, 'g');
			Assert.Equal(-10f, c.getPos().getZ(), 4);
			key(v, 'f');
			Assert.Equal(-0.2f * 180 / Math.PI, box.getRotY(), 3);
			key(v, 'u');
			Assert.Equal(-0.2f * 180 / Math.PI, box.getRotX(), 3);
			key(v, 'r');
			Assert.NotEqual(0f, c.getUp().getX());
			float lightY = Gui.get<Light>(p, "light").getDirRef().getY();
			key(v, 'y');
			Assert.NotEqual(lightY, Gui.get<Light>(p, "light").getDirRef().getY());

			// The keys 'a', 'w', '+' and Left change only the overview's own fields, giving rotY
			// 8, rotX -4 and scale 2.
			key(v, 'a');
			key(v, 'w');
			key(v, '+');
			Gui.call(p, "OnKeyDown", new KeyEventArgs(Keys.Left));
			Assert.Equal(8f, Gui.get<float>(p, "rotY"));
			Assert.Equal(-4f, Gui.get<float>(p, "rotX"));
			Assert.Equal(2f, Gui.get<float>(p, "scale"));
			p.setViewMode(ScenePanel.SCENE);
			// In scene view, 'c' copies the camera position into camPos with z negated.
			key(v, 'c');
			Assert.Equal(new float[]{c.getPos().getX(), c.getPos().getY(), -c.getPos().getZ()}, Gui.get<float[]>(p, "camPos"));
			p.setViewMode(ScenePanel.IMAGE);

			// One wheel notch of 120 sets the view plane width to 4.5.
			Gui.call(p, "OnMouseWheel", Gui.mouse(MouseButtons.None, 0, 0, 120));
			Assert.Equal(4.5f, Gui.get<ViewPlane>(p, "vp").getWidth());

			// the first right drag turns the box by the drag alone, 0.04 rad a pixel
			float turned = box.getRotY();
			// A right drag of 10 pixels to the right turns the box by 10*0.04 = 0.4 rad, so
			// getRotY drops by about 22.92 degrees.
			Gui.call(p, "OnMouseDown", Gui.mouse(MouseButtons.Right, 100, 100));
			Gui.call(p, "OnMouseMove", Gui.mouse(MouseButtons.Right, 110, 100));
			Assert.Equal(turned - 0.4 * 180 / Math.PI, box.getRotY(), 2);
			v.Close();
		}

		[Fact]
		public void transferEditorReRendersTheScene()
		{
			SceneViewer v = open();
			Gui.get<RadioButton>(v, "rbComp").Checked = true;
			byte opaque = centre(v);
			Gui.call(v, "bTransfer_Click", null, EventArgs.Empty);
			TransferPanel tp = Gui.get<TransferPanel>(Gui.get<TransferDlg>(v, "transferDlg"), "tfPanel");
			Application.DoEvents();
			// Dragging from key 100 at alpha 1 down to alpha 0 changes the composited centre
			// pixel.
			TransferTests.drag(tp, 100, 1, 100, 0);
			Assert.NotEqual(opaque, centre(v));

			// closing hides the editor, the button shows it again
			Gui.get<TransferDlg>(v, "transferDlg").Close();
			// Closing hides the editor instead of disposing it, so the same dialog object can be
			// shown again by the button.
			Gui.call(v, "bTransfer_Click", null, EventArgs.Empty);
			Assert.True(Gui.get<TransferDlg>(v, "transferDlg").Visible);
			v.Close();
		}
	}
}
