/*
 * Opens the slice viewer on the shared 32x16x8 ramp, in which every voxel value x + 32y + 512z +
 * 100 is unique, so the value the status bar shows names the exact voxel under the pointer. The
 * tests switch the slice axis with a radio button followed by bFull, and move through the stack
 * with the wheel, the scroll bar and moveToSlice. They drive zoom with buttons and mouse drags,
 * and check the texture bytes the slice controller produces for the options and for the transfer
 * editor.
 */
using System;
using System.Windows.Forms;
using vol;
using vol.gui;
using vol.slice;
using Xunit;

namespace vol.tests
{
	public class SliceViewerTests
	{
		private static VolDataset data = Gui.ramp32();

		private static SliceViewer open(VolDataset volData)
		{
			SliceViewer v = new SliceViewer(volData, "ramp.dat");
			v.Show();
			Application.DoEvents();
			return v;
		}

		private static SlicePanel panel(SliceViewer v)
		{
			return Gui.get<SlicePanel>(v, "slicePanel");
		}

		/// <summary>
		/// Moves the pointer over panel pixel (x, y), then parses the number that follows
		/// "intensity: " in the status bar. float.Parse uses the current culture.
		/// </summary>
		private static float intensityAt(SliceViewer v, int x, int y)
		{
			Gui.call(panel(v), "OnMouseMove", Gui.mouse(MouseButtons.None, x, y));
			return float.Parse(Gui.text(v, "pIntensity").Substring("intensity: ".Length));
		}

		/// <summary>
		/// Checks the axis radio button, then resets the extent through bFull before any positions
		/// are read.
		/// </summary>
		private static void axis(SliceViewer v, string radioButton)
		{
			Gui.get<RadioButton>(v, radioButton).Checked = true;
			Gui.call(v, "bFull_Click", null, EventArgs.Empty);
		}

		[Fact]
		public void showsSlicesAndMovesThroughTheStack()
		{
			SliceViewer v = open(data);
			SliceController sc = panel(v).getSliceControllerRef();
			Assert.Equal("volume: 32 x 16 x 8", Gui.text(v, "pDataRes"));
			// A z-slice is 32 x 16. A y-slice is 32 x 8 (x by depth), and an x-slice is 8 x 16
			// (depth by y).
			Assert.Equal("res: 32 x 16", Gui.text(v, "pImageRes"));

			// One wheel notch steps from slice 0 to slice 1.
			Gui.call(panel(v), "OnMouseWheel", Gui.mouse(MouseButtons.None, 0, 0, 120));
			Assert.Equal("slice: 1", Gui.text(v, "pSlice"));
			// ThumbPosition 5 jumps straight to slice 5.
			Gui.call(v, "hSliceBar_Scroll", null, new ScrollEventArgs(ScrollEventType.ThumbPosition, 5));
			Assert.Equal(5, sc.getSliceNumber());
			Assert.Equal("slice: 5", Gui.text(v, "pSlice"));

			axis(v, "radioButton2");
			Assert.Equal(SliceController.Y, sc.getSliceStack());
			Assert.Equal("res: 32 x 8", Gui.text(v, "pImageRes"));
			axis(v, "radioButton3");
			Assert.Equal(SliceController.X, sc.getSliceStack());
			Assert.Equal("res: 8 x 16", Gui.text(v, "pImageRes"));
			v.Close();
		}

		[Fact]
		public void statusBarShowsTheVoxelUnderThePointerInEveryAxisEdgesIncluded()
		{
			SliceViewer v = open(data);
			SlicePanel p = panel(v);
			// The bottom-left panel pixel shows texel (0,0) and the top-right pixel shows the last
			// texel.
			int right = p.Width - 1, bottom = p.Height - 1;
			Gui.call(p, "moveToSlice", 2);
			// On z-slice 2 the bottom-left value is ramp(0,0,2) = 1124 and the top-right value is
			// ramp(31,15,2) = 1635.
			Assert.Equal(Gui.ramp(0, 0, 2), intensityAt(v, 0, bottom));
			Assert.Equal(Gui.ramp(31, 15, 2), intensityAt(v, right, 0));

			// y- and x-slices draw depth flipped: texture row or column 0 shows the last depth index
			axis(v, "radioButton2");
			Gui.call(p, "moveToSlice", 3);
			// On y-slice 3 the bottom-left value is ramp(0,3,7) = 3780 and the top-right value is
			// ramp(31,3,0) = 227.
			Assert.Equal(Gui.ramp(0, 3, 7), intensityAt(v, 0, bottom));
			Assert.Equal(Gui.ramp(31, 3, 0), intensityAt(v, right, 0));
			axis(v, "radioButton3");
			Gui.call(p, "moveToSlice", 4);
			// On x-slice 4 the bottom-left value is ramp(4,0,7) = 3688 and the top-right value is
			// ramp(4,15,0) = 584.
			Assert.Equal(Gui.ramp(4, 0, 7), intensityAt(v, 0, bottom));
			Assert.Equal(Gui.ramp(4, 15, 0), intensityAt(v, right, 0));
			v.Close();
		}

		[Fact]
		public void extendZoomsAndStepsBack()
		{
			SliceViewer v = open(data);
			SlicePanel p = panel(v);
			// Zooming in halves the 32-wide extent about its centre: the width becomes 16 and x
			// becomes (32 - 16)/2 = 8.
			Gui.call(v, "bZoomIn_Click", null, EventArgs.Empty);
			Zoom z = p.getZoomRef();
			Assert.Equal(16f, z.getWidth());
			Assert.Equal(8f, z.getX());
			Gui.call(v, "bZoomOut_Click", null, EventArgs.Empty);
			Assert.Equal(32f, z.getWidth());
			Gui.call(v, "b11_Click", null, EventArgs.Empty);
			// At 1:1 the width is 32*panelWidth/32, so one texel covers one panel pixel.
			Assert.Equal(32f * p.Width / 32, z.getWidth(), 3);
			Gui.call(v, "bFull_Click", null, EventArgs.Empty);
			// The initial extent is the size of the z-slice, 32 x 16.
			Assert.Equal(new System.Drawing.RectangleF(0, 0, 32, 16), z.getInitExtend());
			Assert.Equal(32f, z.getWidth());

			// a left drag over the left half of the panel zooms to it, a right click steps back
			int right = p.Width - 1, bottom = p.Height - 1;
			// A left drag runs from the top-left corner to the middle of the bottom edge. While
			// the button is down, the zoom reports itself active.
			Gui.call(p, "OnMouseDown", Gui.mouse(MouseButtons.Left, 0, 0));
			Gui.call(p, "OnMouseMove", Gui.mouse(MouseButtons.Left, right / 2, bottom));
			Assert.True(z.queryZoomActive());
			Gui.call(p, "OnMouseUp", Gui.mouse(MouseButtons.Left, right / 2, bottom));
			Assert.False(z.queryZoomActive());
			Assert.Equal(0f, z.getX());
			Assert.Equal(z.mapX(0, p.Width), 0f);
			// The chosen left half is about 16 wide and keeps the full height of 16.
			Assert.InRange(z.getWidth(), 15.5f, 17f);
			Assert.Equal(16f, z.getHeight(), 3);
			// A right click goes back to width 32.
			Gui.call(p, "OnMouseUp", Gui.mouse(MouseButtons.Right, 5, 5));
			Assert.Equal(32f, z.getWidth());
			v.Close();
		}

		[Fact]
		public void plainClickAndRightClickAfterAnAxisSwitchLeaveTheExtent()
		{
			SliceViewer v = open(data);
			SlicePanel p = panel(v);
			// The axis switches to y and then back to z with no bFull on the way back. After that,
			// neither a right click nor a left press-and-release without movement may change the
			// width.
			axis(v, "radioButton2");
			Gui.get<RadioButton>(v, "radioButton1").Checked = true;
			Zoom z = p.getZoomRef();
			float w = z.getWidth();
			Gui.call(p, "OnMouseUp", Gui.mouse(MouseButtons.Right, 5, 5));
			Gui.call(p, "OnMouseDown", Gui.mouse(MouseButtons.Left, 7, 7));
			Gui.call(p, "OnMouseUp", Gui.mouse(MouseButtons.Left, 7, 7));
			Assert.Equal(w, z.getWidth());
			Gui.call(p, "OnMouseUp", Gui.mouse(MouseButtons.Right, 5, 5));
			Assert.Equal(w, z.getWidth());
			v.Close();
		}

		[Fact]
		public void optionsInvertAndTrilinearChangeTheSlice()
		{
			SliceViewer v = open(data);
			SliceController sc = panel(v).getSliceControllerRef();
			// Byte 160 is the first byte of texel 40, which is row 1, column 8.
			byte before = sc.getTexData()[4 * 40];
			Gui.get<CheckBox>(v, "cInvert").Checked = true;
			// Inverting turns byte b into 255 - b, give or take one.
			Assert.InRange(sc.getTexData()[4 * 40], 254 - before, 256 - before);
			Gui.get<CheckBox>(v, "cBlend").Checked = true;
			// cBlend is checked only through the panel's blending field.
			Assert.True(Gui.get<bool>(panel(v), "blending"));
			v.Close();

			// 20 x 18 voxels on a 16 x 16 texture: samples fall between voxels, and those between
			// background voxels stay at the minimum
			v = open(Gui.ball(20, 18, 10));
			// The ball has radius 9 and its centre is at (10, 9, 0), so the first slice cuts it at
			// its widest.
			sc = panel(v).getSliceControllerRef();
			// Taking a copy keeps the comparison meaningful even if getTexData hands back the same
			// array refilled.
			byte[] nearest = (byte[])sc.getTexData().Clone();
			Gui.get<CheckBox>(v, "cTrilinear").Checked = true;
			Assert.NotEqual(nearest, sc.getTexData());
			v.Close();
		}

		[Fact]
		public void startsWithoutADatasetAndStretchesGrayTexturesOverTheByteRange()
		{
			// A viewer made without a dataset must show and close without throwing.
			SliceViewer v = new SliceViewer();
			v.Show();
			Application.DoEvents();
			v.Close();

			// Stretching 50..150 onto 0..255 sends 50 to 0, 100 to about 127.5 (126..128 is
			// accepted) and 150 to 255.
			Texture2D gray = new Texture2D(3, 1, Texture2D.GRAY, new byte[]{50, 100, 150});
			gray.stretchGrayValues();
			Assert.Equal(0, gray.getData()[0]);
			Assert.InRange(gray.getData()[1], 126, 128);
			Assert.InRange(gray.getData()[2], 254, 255);
		}

		[Fact]
		public void transferEditorReRendersTheSlice()
		{
			SliceViewer v = open(data);
			SliceController sc = panel(v).getSliceControllerRef();
			Gui.call(v, "bTransfer_Click", null, EventArgs.Empty);
			TransferPanel tp = Gui.get<TransferPanel>(Gui.get<TransferDlg>(v, "transferDlg"), "tfPanel");
			// The editor holds the panel's own transfer function object, so its edits reach the
			// slice without any copying.
			Assert.Same(panel(v).getTransferFktRef(), Gui.get<object>(tp, "tf"));
			Application.DoEvents();

			// voxel (5, 6, 0) is drawn at texel 6*32+5; a knob with alpha 0 on its value clears it
			Assert.Equal(255, sc.getTexData()[4 * (6 * 32 + 5) + 3]);
			// Texel 6*32 + 5 = 197 has its alpha at byte 791, which is full before the edit. A
			// left click at the voxel's value 5 + 192 + 100 = 297 with alpha 0 must bring that
			// alpha down to at most 60.
			TransferTests.click(tp, MouseButtons.Left, Gui.ramp(5, 6, 0), 0);
			Assert.InRange(sc.getTexData()[4 * (6 * 32 + 5) + 3], 0, 60);
			v.Close();
		}
	}
}
