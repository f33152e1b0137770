/*
 * A WinForms panel that edits a transfer function whose knobs each carry a key and four floats,
 * three for color and one (index 3) for alpha. Keys map to x and alpha maps to y inside a plot
 * rectangle, with a color bar drawn beneath it. Resizing computes that rectangle, recreates an
 * off-screen bitmap and calls render, which draws into the bitmap; OnPaint only copies the bitmap
 * to the screen. A left press drags a knob, and a left release without a drag inserts one; a right
 * click recolors a knob and a middle click deletes one. After most edits the attached render
 * panel, if any, is told to refresh its image.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using vol;
using vol.transfer;

namespace vol.gui {

	public partial class TransferPanel : System.Windows.Forms.Panel {

		private LinearFkt tf = null;

		private  const int KNOB_SIZE = 4;

		private int dx = 10; // x-border
		private int dy = 10; // y-border
		private int dxL = 10; // left border
		private int dxR = 10; // right border
		private int dyB = 26; // border bottom
		private int dyT = 10; // top border
		private int ch = 10;  // color height
		private int cdy = 7; // dist between nodes and color bar

		// transformations
		private Matrix dataToScreen;
		private Matrix screenToData;

		// client coordinates
		private RectangleF drawClient;
		private RectangleF dataClient;


		// mapping between key/alpha and x/y
		private float kx0 = 0;
		/// <summary>
		/// ky0 is the bottom edge of the plot, so a larger alpha means a smaller y.
		/// </summary>
		private float ky0 = 0;
		private float kw = 0;
		private float kh = 0;


		/// <summary>
		/// mouseDragged tells a plain click from a drag in OnMouseUp; boundNode stays -1 for a free
		/// knob and becomes 0 or 1 for a knob at the min or max key.
		/// </summary>
		private bool mouseDragged = false;
		private float dragKey = 0;
		private TransferKnob dragKnob = null;
		private bool dragMode = false;
		private int boundNode = -1;

		// render panel
		private IRenderPanel renderPanel = null;
		private int dragX =0;
		private int dragY =0;

		private TransferKnob[] knobs = null;

		private Bitmap buffer;
		public TransferPanel() : this(null, null) {
		}

		public TransferPanel(LinearFkt t, IRenderPanel panel) {
			// create default fkt if t is null
			tf = t;
			renderPanel = panel;

			// With no function passed in, a default over keys 0 to 1000 is built, so tf is never
			// null after construction.
			if(tf == null) {
				tf = new LinearFkt(0, 1000, new float[]{0,0,0,1}, new float[]{1,1,1,1});
			}

			this.BackColor = System.Drawing.Color.White;

			this.Resize += new System.EventHandler(TransferPanel_Resize);
		}

		private void TransferPanel_Resize(object sender, EventArgs e)
		{
			// Room is kept below the plot for the gap and the color bar. Example: a 300x200 panel
			// gives a plot of 280 by 200-10-26-10-7 = 147.
			RectangleF c = new RectangleF(dxL, dyT, 
					this.Width - dxL - dxR, this.Height - dyT - dyB - ch - cdy);

			//  if panel is too small we ignore resizing
			if(c.Width <=0 || c.Height <=0) {
				return;
			} else {
				drawClient = c;

				calcMappingMatrizes();
				
				// The bitmap spans the whole panel, so OnPaint can copy it in a single DrawImage
				// call; the previous one is released.
				if(buffer != null) {
					buffer.Dispose();
				}
				buffer = new Bitmap(this.Width  , this.Height);
				render();
				this.Refresh();

			}


		}


		private void calcMappingMatrizes() {
			// keys run across the width, alpha 0 lies on the bottom edge and alpha 1 on the top
			kx0 = drawClient.X;
			ky0 = drawClient.Y + drawClient.Height;
			kw = drawClient.Width;
			kh = drawClient.Height;
		}

		private void render() {
			// The knob array is re-read on every render; the hit tests in delete, chooseColor and
			// startDragging use the array from the most recent render.
			knobs = tf.getKnobsRef();
			if(buffer == null) {
				return;
			}
			Graphics g = Graphics.FromImage(buffer);
			g.Clear(this.BackColor);

			// alpha curve through the knobs
			Point[] curve = new Point[knobs.Length];
			for(int i = 0; i < knobs.Length; i++) {
				curve[i] = new Point(mapToPosX(knobs[i].getKey(), kx0, kw), mapToPosY(knobs[i].getDataRef()[3], ky0, kh));
			}
			g.DrawLines(Pens.Black, curve);

			for(int i = 0; i < knobs.Length; i++) {
				float[] vals = knobs[i].getDataRef();
				RectangleF r = getExtend(knobs[i].getKey(), vals[3]);
				SolidBrush b = new SolidBrush(Color.FromArgb((int)(vals[0] * 255), (int)(vals[1] * 255), (int)(vals[2] * 255)));
				g.FillRectangle(b, r);
				g.DrawRectangle(Pens.Black, r.X, r.Y, r.Width, r.Height);
				b.Dispose();
			}

			// color bar, cdy below the plot
			int barY = (int)ky0 + cdy;
			for(int x = (int)kx0; x < (int)(kx0 + kw); x++) {
				// Each pixel column of the bar takes the function's color at that column's key; a
				// null result leaves the column blank.
				float[] c = tf.evaluate(mapToKey(x, kx0, kw));
				if(c != null) {
					Pen p = new Pen(Color.FromArgb((int)(c[0] * 255), (int)(c[1] * 255), (int)(c[2] * 255)));
					g.DrawLine(p, x, barY, x, barY + ch - 1);
					p.Dispose();
				}
			}
			g.Dispose();
		}

		/// <summary>
		/// The knob's square, KNOB_SIZE around its point.
		/// </summary>
		private RectangleF getExtend(float key, float alpha) {
			// Example: a knob at screen point (100, 50) gives an 8x8 square starting at (96, 46).
			return new RectangleF(mapToPosX(key, kx0, kw) - KNOB_SIZE, mapToPosY(alpha, ky0, kh) - KNOB_SIZE,
				2 * KNOB_SIZE, 2 * KNOB_SIZE);
		}

		private void insert(int x, int y) {
			float key = mapToKey(x, kx0, kw);
			if(key < tf.getMinVal() || key > tf.getMaxVal()) {
				return;
			}
			// Keys outside the range are rejected, but alpha is clamped to 0..1 because the click
			// may land above or below the plot.
			float alpha = Math.Min(1, Math.Max(0, mapToAlpha(y, ky0, kh)));
			// The new knob takes the color already interpolated at that key, so only the alpha
			// curve changes.
			float[] col = tf.evaluate(key);
			col[3] = alpha;
			tf.insert(key, col);
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
			base.OnPaint (e);
			Graphics g = e.Graphics;

			if(buffer != null) {
				g.DrawImage(buffer, 0, 0);
			}

		}

		public void save(string filename) {
			tf.save(filename);
		}

		public void load(string filename) {
			tf.load(filename);
			render();
			this.Refresh();
			if(renderPanel != null) {
				renderPanel.refreshImage();
			}
		}
 
		private int mapToPosX(float key, float x0, float w) {
			float minKey = tf.getMinVal();
			float maxKey = tf.getMaxVal();

			// Example: keys 0..1000, w 280, x0 10: key 500 gives 279/1001*500+10 = 149.4, which
			// rounds to 149.
			float x =  (( w-1) / (maxKey -  minKey + 1) ) * (key - minKey) + x0;
		   return (int)Math.Round(x);
		}

		private int mapToPosY(float alpha, float y0, float h) {
			// Example: y0 157, h 147, alpha 0.5 gives 157 - round(73.5) = 157 - 74 = 83.
			float y =  y0 - (float)Math.Round(alpha * h);
			return (int)y;

		}

		private float mapToKey(int posX, float x0, float w) {
			// Example: keys 0..1000, w 280, x0 10: posX 150 gives 1000/280*140 = 500.
			return (tf.getMaxVal() - tf.getMinVal()) / w * (posX - x0) + tf.getMinVal();
		}
		private float mapToAlpha(int posY, float y0, float h) {
			// Example: y0 157, h 147, posY 83 gives 74/147, about 0.503.
			return 1/h * (y0 - posY);
		}

		private void delete(int x, int y) {
			float key = 0;
			// The first and last knobs are skipped, so the end knobs cannot be deleted.
			for(int i = 1; i < knobs.Length - 1; i++) {

				key = knobs[i].getKey();
				RectangleF r = getExtend(key, knobs[i].getDataRef()[3]);

				if(r.Contains(x, y)) {
					tf.delete(key);
					if(renderPanel != null) {
						renderPanel.refreshImage();
					}

				}
			}
		}

		private void chooseColor(int x, int y) {
			int chosenKnob = -1;
			// When squares overlap, the last matching knob in the array wins.
			for(int i = 0; i < knobs.Length; i++) {

				RectangleF r = getExtend(knobs[i].getKey(), knobs[i].getDataRef()[3]);
				if(r.Contains(x, y)) {
					chosenKnob = i;
				}
			}
			if(chosenKnob >= 0) {
				float[] vals = knobs[chosenKnob].getDataRef();
				ColorDialog cdlg = new ColorDialog();

				cdlg.Color = System.Drawing.Color.FromArgb((int)(vals[0] * 255), (int)(vals[1] * 255), (int)(vals[2] * 255));
				if(cdlg.ShowDialog() == DialogResult.OK) {
					// The new color is written straight into the array returned by getDataRef,
					// with no call back into tf; the render that follows reads those same arrays.
					vals[0] = cdlg.Color.R / 255.0f;
					vals[1] = cdlg.Color.G / 255.0f;
					vals[2] = cdlg.Color.B / 255.0f;
					render();
					this.Refresh();
					if(renderPanel != null) {
						renderPanel.refreshImage();
					}

				}

			}

		}



		private void startDragging(int x, int y) {
			dragX = x;
			dragY = y;

			int chosenKnob = -1;
			for(int i = 0; i < knobs.Length; i++) {

				RectangleF r = getExtend(knobs[i].getKey(), knobs[i].getDataRef()[3]);
				if(r.Contains(x, y)) {
					chosenKnob = i;
				}
			}
			if(chosenKnob >= 0) {
				dragKnob = knobs[chosenKnob];
				dragKey = dragKnob.getKey();

				// Only a knob whose key equals the min or max exactly becomes bound; OnMouseUp
				// resets boundNode to -1.
				if(dragKey ==  tf.getMaxVal()) {
					boundNode = 1;
				} else if(dragKey == tf.getMinVal()) {
					boundNode = 0;
				}
				dragMode = true;
			} 

		}
 

		protected override void OnDoubleClick(EventArgs e) {
		}

		protected override void OnClick(EventArgs e) {
			// needed to receive keyboard events
			this.Focus();
			RectangleF r = new RectangleF(0, 1, 20, -1);
			System.Console.WriteLine("rect: " + r);

			System.Console.WriteLine("insert!");
		}

		  
	   
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e) {
			if(e.Button == MouseButtons.Left) {
				startDragging(e.X, e.Y);
			} else if(e.Button == MouseButtons.Right) {
				chooseColor(e.X, e.Y);
				render();
				this.Refresh();

			} else if(e.Button == MouseButtons.Middle) {
				delete(e.X, e.Y);
				render();
				this.Refresh();
						
			}
		}

	   
		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e) {
			if(dragMode) {
				// The data is cloned so that the knob's own array is not altered before tf.update
				// receives the old key, the new key and the new data.
				float[] data = (float[])dragKnob.getDataRef().Clone();
				data[3] = Math.Min(1, Math.Max(0, mapToAlpha(e.Y, ky0, kh)));
				// end knobs keep their key and change alpha only
				float newKey = dragKey;
				if(boundNode == -1) {
					newKey = Math.Min(tf.getMaxVal(), Math.Max(tf.getMinVal(), mapToKey(e.X, kx0, kw)));
				}
				tf.update(dragKey, newKey, data);
				// The key is read back after the update so the next mouse move addresses the knob
				// under its current key.
				dragKey = dragKnob.getKey();
				mouseDragged = true;
				render();
				this.Refresh();
			}
		}

		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e) {
			  
			if(e.Button == MouseButtons.Left) {
				System.Console.WriteLine("clicke: " + e.Clicks);
				// A knob is inserted only when the press hit no knob and nothing moved.
				if(!dragMode & !mouseDragged) {

					insert(e.X, e.Y);
					render();
					this.Refresh();
				}

				dragMode = false;
				mouseDragged = false;
				boundNode = -1;
					
				// The render panel is refreshed on every left release, including plain clicks.
				if(renderPanel != null) {
					renderPanel.refreshImage();
				}
					
			} else if(e.Button == MouseButtons.Right) {
				return;
			} else if(e.Button == MouseButtons.Middle) {
				return;
			}
			  
		}

	   

		protected override void OnKeyDown(KeyEventArgs e) {
			System.Console.WriteLine("key");
			
		}

		/// <summary>
		/// The background is not erased because OnPaint covers the panel with a bitmap of the
		/// panel's full size.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs pevent) {
		}
 
	}
}
