/*
 * Exercises the transfer function editor and its linear function. A left click adds a knob, a left
 * drag moves one and a middle click removes one, each at a key and alpha that the panel's private
 * mapToPosX and mapToPosY turn into panel pixels. The drawing is checked in the panel's private
 * buffer bitmap, and saving and loading go through a temporary file, including loading into
 * functions with another key range or channel count.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using vol.gui;
using vol.transfer;
using Xunit;

namespace vol.tests
{
	public class TransferTests
	{
		/// <summary>
		/// The panel pixel of a key and alpha, through the panel's own mapping.
		/// </summary>
		public static int[] pos(TransferPanel tp, float key, float alpha)
		{
			// kx0, kw, ky0 and kh are read from the panel on every call, so the positions follow
			// its current layout.
			int x = (int)Gui.call(tp, "mapToPosX", key, Gui.get<float>(tp, "kx0"), Gui.get<float>(tp, "kw"));
			int y = (int)Gui.call(tp, "mapToPosY", alpha, Gui.get<float>(tp, "ky0"), Gui.get<float>(tp, "kh"));
			return new int[]{x, y};
		}

		public static void click(TransferPanel tp, MouseButtons b, float key, float alpha)
		{
			int[] p = pos(tp, key, alpha);
			// A press and release at the same pixel with no move between them counts as a click.
			// SliceViewerTests uses this helper as well.
			Gui.call(tp, "OnMouseDown", Gui.mouse(b, p[0], p[1]));
			Gui.call(tp, "OnMouseUp", Gui.mouse(b, p[0], p[1]));
		}

		public static void drag(TransferPanel tp, float key, float alpha, float toKey, float toAlpha)
		{
			// Both ends are computed before the press, and a single move goes straight to the
			// target.
			int[] p = pos(tp, key, alpha), q = pos(tp, toKey, toAlpha);
			Gui.call(tp, "OnMouseDown", Gui.mouse(MouseButtons.Left, p[0], p[1]));
			Gui.call(tp, "OnMouseMove", Gui.mouse(MouseButtons.Left, q[0], q[1]));
			Gui.call(tp, "OnMouseUp", Gui.mouse(MouseButtons.Left, q[0], q[1]));
		}

		private static TransferPanel shown(TransferDlg dlg)
		{
			// DoEvents lets the dialog's pending layout and paint messages run before any
			// positions are mapped.
			dlg.Show();
			Application.DoEvents();
			return Gui.get<TransferPanel>(dlg, "tfPanel");
		}

		[Fact]
		public void editorAddsMovesAndDeletesKnobsAndDrawsThem()
		{
			TransferDlg dlg = new TransferDlg();
			TransferPanel tp = shown(dlg);
			LinearFkt tf = Gui.get<LinearFkt>(tp, "tf");
			// A new editor starts with just two end knobs, at keys 0 and 1000.
			Assert.Equal(new float[]{0, 1000}, tf.getKeys());

			// A click at key 500, alpha 0.5 inserts a knob between the ends. Pixel rounding puts
			// its key within 10 of 500, and its first channel is about 0.5.
			click(tp, MouseButtons.Left, 500, 0.5f);
			Assert.Equal(3, tf.getKnobCnt());
			float key = tf.getKeys()[1];
			Assert.InRange(key, 490, 510);
			float[] knob = tf.getKnobsRef()[1].getDataRef();
			Assert.InRange(knob[0], 0.48f, 0.52f);
			Assert.InRange(knob[3], 0.45f, 0.55f);
			// the knob is filled with its colour, the curve to it drawn in black
			int[] p = pos(tp, key, knob[3]), m = pos(tp, key / 2, (1 + knob[3]) / 2);
			System.Drawing.Bitmap buffer = Gui.get<System.Drawing.Bitmap>(tp, "buffer");
			Assert.InRange(buffer.GetPixel(p[0], p[1]).R, 120, 135);
			// m lies halfway between the end knob at key 0, alpha 1 and the new knob, so on the
			// line drawn between them. The line may fall one pixel above or below the exact
			// midpoint.
			Assert.Contains(System.Drawing.Color.Black.ToArgb(), new int[]{-1, 0, 1}.Select(d => buffer.GetPixel(m[0], m[1] + d).ToArgb()));
			// the colour bar runs from black to white under the plot
			int barY = (int)Gui.get<float>(tp, "ky0") + 10;
			// The bar is read 10 pixels below ky0, where a point a quarter of the way to the knob
			// is darker than one at seven quarters.
			Assert.True(buffer.GetPixel(p[0] / 4, barY).R < buffer.GetPixel(p[0] * 7 / 4, barY).R);

			// The dragged knob follows to about key 250, alpha 0.9.
			drag(tp, key, knob[3], 250, 0.9f);
			Assert.InRange(tf.getKeys()[1], 240, 260);
			Assert.InRange(tf.getKnobsRef()[1].getDataRef()[3], 0.85f, 0.95f);

			// an end knob keeps its key and changes alpha only
			drag(tp, 1000, 1, 800, 0.2f);
			// The dragged end knob at 1000 keeps its key while its alpha drops to about 0.2.
			Assert.Equal(1000, tf.getKeys()[2]);
			Assert.InRange(tf.evaluate(1000)[3], 0.15f, 0.25f);

			// an inner knob dragged onto an end knob's key stops beside it
			int[] from = pos(tp, tf.getKeys()[1], tf.getKnobsRef()[1].getDataRef()[3]), edge = pos(tp, -100, 0.5f);
			// The knob is moved twice to the same point left of key 0. It stops beside key 0, so
			// three distinct keys remain and the value at 0 stays (0, 0, 0, 1).
			Gui.call(tp, "OnMouseDown", Gui.mouse(MouseButtons.Left, from[0], from[1]));
			Gui.call(tp, "OnMouseMove", Gui.mouse(MouseButtons.Left, edge[0], edge[1]));
			Gui.call(tp, "OnMouseMove", Gui.mouse(MouseButtons.Left, edge[0], edge[1]));
			Gui.call(tp, "OnMouseUp", Gui.mouse(MouseButtons.Left, edge[0], edge[1]));
			Assert.Equal(3, tf.getKeys().Distinct().Count());
			Assert.Equal(new float[]{0, 0, 0, 1}, tf.evaluate(0));

			// The first middle click deletes the inner knob. The second one, on the end knob at
			// key 0, leaves it in place, so only 0 and 1000 remain.
			click(tp, MouseButtons.Middle, tf.getKeys()[1], tf.getKnobsRef()[1].getDataRef()[3]);
			click(tp, MouseButtons.Middle, 0, 1);
			Assert.Equal(new float[]{0, 1000}, tf.getKeys());
			dlg.Dispose();
		}

		[Fact]
		public void clicksOutsideTheKeyRangeOrOutsideAlphaAddNothingOrClamp()
		{
			TransferPanel tp = shown(new TransferDlg());
			LinearFkt tf = Gui.get<LinearFkt>(tp, "tf");
			// Pixel (1, 30) lies outside the key range, so the click adds no knob.
			Gui.call(tp, "OnMouseDown", Gui.mouse(MouseButtons.Left, 1, 30));
			Gui.call(tp, "OnMouseUp", Gui.mouse(MouseButtons.Left, 1, 30));
			Assert.Equal(2, tf.getKnobCnt());
			int[] p = pos(tp, 300, 0);
			// A click 8 pixels below alpha 0 still adds a knob, with its alpha clamped to 0.
			Gui.call(tp, "OnMouseDown", Gui.mouse(MouseButtons.Left, p[0], p[1] + 8));
			Gui.call(tp, "OnMouseUp", Gui.mouse(MouseButtons.Left, p[0], p[1] + 8));
			Assert.Equal(0f, tf.getKnobsRef()[1].getDataRef()[3]);
		}

		[Fact]
		public void closingHidesTheDialog()
		{
			TransferDlg dlg = new TransferDlg();
			dlg.Owner = new Form();
			shown(dlg);
			// Close hides the dialog and leaves it undisposed.
			dlg.Close();
			Assert.False(dlg.Visible);
			Assert.False(dlg.IsDisposed);
		}

		[Fact]
		public void savedFunctionLoadsBackAlsoIntoAnotherKeyRange()
		{
			TransferPanel tp = shown(new TransferDlg());
			LinearFkt tf = Gui.get<LinearFkt>(tp, "tf");
			tf.insert(400, new float[]{1, 0, 0, 0.5f});
			string file = Path.GetTempFileName();
			// The file holds knobs at 0, 400 and 1000. The knob at 700 that is added afterwards is
			// gone once the file is loaded back.
			tp.save(file);

			tf.insert(700, new float[]{0, 1, 0, 0.1f});
			tp.load(file);
			Assert.Equal(new float[]{0, 400, 1000}, tf.getKeys());
			Assert.Equal(new float[]{1, 0, 0, 0.5f}, tf.evaluate(400));

			// another dataset's range keeps its own end knobs
			LinearFkt other = new LinearFkt(0, 2000);
			// A function over 0..2000 takes the saved knobs at 0, 400 and 1000 but keeps its own
			// end knob at 2000, and its knob at 1500 is dropped.
			other.insert(1500, new float[]{0, 0, 1, 1});
			other.load(file);
			Assert.Equal(new float[]{0, 400, 1000, 2000}, other.getKeys());
			Assert.Equal(2000, other.getMaxVal());
			Assert.Equal(new float[]{1, 0, 0, 0.5f}, other.evaluate(400));

			// a function made with no arguments spans 0..100 and takes the loaded channel count
			LinearFkt plain = new LinearFkt();
			// Halfway between key 0, which holds (0, 0, 0, 1), and the knob at 50, which holds (1,
			// 0, 0, 0.5), evaluate(25) gives (0.5, 0, 0, 0.75).
			plain.insert(50, new float[]{1, 0, 0, 0.5f});
			Assert.Equal(new float[]{0.5f, 0, 0, 0.75f}, plain.evaluate(25));
			// A one-channel function over 0..100 with values 0 and 1 is saved. After loading it,
			// evaluate(50) returns the single channel 0.5.
			new LinearFkt(0, 100, new float[]{0}, new float[]{1}).save(file);
			plain.load(file);
			Assert.Equal(new float[]{0.5f}, plain.evaluate(50));
		}
	}
}
