using System.Drawing;
using System.Collections;

namespace vol {
	/// <summary>
	/// Zooming facilities for VolPack-Framework
	/// </summary>
	public partial class Zoom {
		
		/// <summary>
		/// initExt is the fixed reference; currExt is the extent shown now and every norm and scale
		/// value divides by initExt.
		/// </summary>
		private RectangleF initExt;
		private RectangleF currExt;
		private bool queryZoom;
		private float sx;
		private float sy;
		private float mx;
		private float my;
		private Stack zoomStack;
		
		/// <summary>
		/// Constructor, makes the empty zoom stack
		/// </summary>
		public Zoom() {
			zoomStack = new Stack();
		}
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="x">x-offset of the initial extend</param>
		/// <param name="y">y-offset of the initial extend</param>
		/// <param name="width">width of the initial extend</param>
		/// <param name="height">height of the initial extend</param>
		public Zoom(float x, float y, float width, float height) : this(new RectangleF(x, y, width, height)) {
		}
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="initialExtend">Defines the initial position at which the zooming on surface should begin</param>
		public Zoom(RectangleF initialExtend) : this(){
			initExt = initialExtend;
			currExt = initExt;
		}
		
		/// <summary>
		/// Get the current x-offset.
		/// </summary>
		/// <returns>x-value</returns>
		public float getX() {
			return currExt.X;
		}
		
		/// <summary>
		/// Get the current y-offset.
		/// </summary>
		/// <returns>y-value</returns>
		public float getY() {
			return currExt.Y;
		}
		
		/// <summary>
		/// Get the current width.
		/// </summary>
		/// <returns>Width of current extend</returns>
		public float getWidth() {
			return currExt.Width;
		}
		
		/// <summary>
		/// Get the current height.
		/// </summary>
		/// <returns>Height of current extend</returns>
		public float getHeight() {
			return currExt.Height;
		}
		
		/// <summary>
		///  initial extend
		/// </summary>
		/// <returns>initial extend</returns>
		public RectangleF getInitExtend() {
			return initExt;
		}
		
		/// <summary>
		///  normalized x-offset
		/// </summary>
		/// <returns>normalized x-value</returns>
		public float getNormX() {
			// Divides by the initial offset, so an initial extent at X = 0 yields infinity or NaN.
			return currExt.X / initExt.X;
		}
		
		/// <summary>
		///  normalized y-offset
		/// </summary>
		/// <returns>normalized y-value</returns>
		public float getNormY() {
			return currExt.Y / initExt.Y;
		}
		
		/// <summary>
		///  normalized width
		/// </summary>
		/// <returns>normalized width</returns>
		public float getNormWidth() {
			return currExt.Width / initExt.Width;
		}
		
		/// <summary>
		///  normalized height
		/// </summary>
		/// <returns>normalized height</returns>
		public float getNormHeight() {
			return currExt.Height / initExt.Height;
		}
		
		/// <summary>
		/// relative x offset with respect to the init extend 
		/// </summary>
		/// <returns>dx=(x1-x2)/width</returns>
		public float getNormDX() {
			return (currExt.X - initExt.X) / initExt.Width;
		}
		
		/// <summary>
		///  relative y offset with respect to the init extend
		/// </summary>
		/// <returns>dy=(y1-y2)/height</returns>
		public float getNormDY() {
			return (currExt.Y - initExt.Y) / initExt.Height;
		}
		
		/// <summary>
		/// dx/dw 
		/// </summary>
		/// <returns>dx/dw</returns>
		public float getScaleX() {
			// Above 1 when zoomed in: initial width 512 and current width 128 give 4.
			return initExt.Width / currExt.Width;
		}
		
		/// <summary>
		/// dy/dh
		/// </summary>
		/// <returns>dy/dh</returns>
		public float getScaleY() {
			return initExt.Height / currExt.Height;
		}
		
		/// <summary>
		/// Zooms the current extend uniform
		/// </summary>
		/// <param name="f">zoomFactor</param>
		public void zoom(double f) {
			zoom(f,f);
		}
		
		/// <summary>
		/// Zooms the current extend around its centre
		/// </summary>
		/// <param name="fx">zoomFactor in x, the width is divided by it</param>
		/// <param name="fy">zoomFactor in y, the height is divided by it</param>
		public void zoom(double fx, double fy) {
			float cx = currExt.X + currExt.Width / 2f;
			float cy = currExt.Y + currExt.Height / 2f;
			float w = (float)(currExt.Width / fx);
			float h = (float)(currExt.Height / fy);
			currExt = new RectangleF(cx - w / 2f, cy - h / 2f, w, h);
		}
		
		/// <summary>
		/// Performs a 1 to 1 zoom
		/// </summary>
		/// <param name="imgWidth">Width of the image</param>
		/// <param name="imgHeight">height of the image</param>
		/// <param name="displayWidth">width of the display</param>
		/// <param name="displayHeight">height of the display</param>
		public void image11(int imgWidth, int imgHeight, int displayWidth, int displayHeight) {
			// Resets first so the 1:1 factor applies to the initial extent, not an earlier zoom.
			currExt = initExt;
			zoom((float)imgWidth / displayWidth, (float)imgHeight / displayHeight);
		}
		
		/// <summary>
		/// resets the extend to the initial state
		/// </summary>
		public void resetExtend() {
			currExt = initExt;
			zoomStack = new Stack();
		}
		
		/// <summary>
		/// Normalize a given screen-coordinate x to [0.0,1]
		/// </summary>
		/// <param name="displayX">display x-coordinate</param>
		/// <param name="displayWidth">width of the display-area</param>
		/// <returns>normalized x-position</returns>
		public float normalizeX(float displayX, float displayWidth) {
			// Maps pixel 0 to 0 and pixel displayWidth-1 to 1; a width of 1 divides by zero.
			return displayX / (displayWidth - 1);
		}
		
		/// <summary>
		/// Normalize a given screen-coordinate y to [0.0,1]
		/// </summary>
		/// <param name="displayY">display y-coordinate</param>
		/// <param name="displayHeight">height of the display-area</param>
		/// <returns>normalized y-position</returns>
		public float normalizeY(float displayY, float displayHeight) {
			// Flips y because screen rows grow downward: with height 101, pixel 0 gives 1 and
			// pixel 100 gives 0.
			return (displayHeight - 1 - displayY) / (displayHeight - 1f);
		}
		
		/// <summary>
		/// Maps a screen-coordinate x to the width of the current extend
		/// </summary>
		/// <param name="displayX">display x-coordinate</param>
		/// <param name="displayWidth">width of the display-area</param>
		/// <returns>transformed x-position</returns>
		public float mapX(int displayX, int displayWidth) {
			// Uses Width-1 so the last pixel lands on the last sample: width 100 over 256 samples
			// sends pixel 99 to X+255.
			return currExt.X + (float)displayX / (displayWidth - 1) * (currExt.Width - 1f);
		}
		
		/// <summary>
		/// Maps a screen-coordinate y to the height of the current extend
		/// </summary>
		/// <param name="displayY">display y-coordinate</param>
		/// <param name="displayHeight">height of the display-area</param>
		/// <returns>transformed y-position</returns>
		public float mapY(int displayY, int displayHeight) {
			return currExt.Y + normalizeY(displayY, displayHeight) * (currExt.Height - 1f);
		}
		
		/// <summary>
		/// Sets the start value sx,sy of the query box
		/// </summary>
		/// <param name="x">x-coordinate</param>
		/// <param name="y">y-coordinate</param>
		public void queryZoomStart(int x, int y) {
			queryZoom = true;
			sx = x;
			sy = y;
			mx = sx;
			my = sy;
		}
		
		/// <summary>
		/// Sets a value mx,my for query box
		/// </summary>
		/// <param name="x">x-coordinate</param>
		/// <param name="y">y-coordinate</param>
		/// <param name="displayWidth">width of the display-area</param>
		/// <param name="displayHeight">height of the display-area</param>
		public void queryZoomDrag(int x, int y, int displayWidth, int displayHeight) {
			mx = x;
			my = y;
			// fit into display
			if (mx < 0) {
				mx = 0;
			}
			// Clamped to displayWidth, not displayWidth-1, so the box may reach one past the last
			// pixel.
			if (mx > displayWidth) {
				mx = displayWidth;
			}
			if (my < 0) {
				my = 0;
			}
			if (my > displayHeight) {
				my = displayHeight;
			}
		}
		
		/// <summary>
		/// Ends the query box and zooms to its area; a box without width or height changes nothing
		/// </summary>
		/// <param name="x">x-coordinate</param>
		/// <param name="y">y-coordinate</param>
		/// <param name="displayWidth">width of the display-area</param>
		/// <param name="displayHeight">height of the display-area</param>
		public void queryZoomEnd(int x, int y, int displayWidth, int displayHeight) {
			if (!queryZoom) {
				return;
			}
			queryZoomDrag(x, y, displayWidth, displayHeight);
			queryZoom = false;
			if (mx == sx || my == sy) {
				return;
			}
			// screen y grows downward, so the lower box edge gives the smaller y
			float x0 = mapX((int)System.Math.Min(sx, mx), displayWidth);
			float x1 = mapX((int)System.Math.Max(sx, mx), displayWidth);
			float y0 = mapY((int)System.Math.Max(sy, my), displayHeight);
			float y1 = mapY((int)System.Math.Min(sy, my), displayHeight);
			zoomStack.Push(currExt);
			// + 1 as in mapX: a box over the whole display gives the current extend again
			currExt = new RectangleF(x0, y0, x1 - x0 + 1f, y1 - y0 + 1f);
		}
		
		/// <summary>
		/// clear all items in zoomstack
		/// </summary>
		public void resetZoomStack() {
			zoomStack = new Stack();
		}
		
		/// <summary>
		/// Get all relevant transformation parameters
		/// </summary>
		/// <param name="userCoordWidth">user-coordinate width</param>
		/// <param name="userCoordHeight">user-coordinate height</param>
		/// <returns>transformation parameters</returns>
		public float[] getTransformParam(float userCoordWidth, float userCoordHeight) {
			float[] ret = new float[4];
			// Offset is expressed in user units, relative to the initial extent with the same -1
			// convention as mapX.
			ret[0] = (currExt.X - initExt.X) / (initExt.Width - 1f) * userCoordWidth;
			ret[1] = (currExt.Y - initExt.Y) / (initExt.Height - 1f) * userCoordHeight;
			ret[2] = initExt.Width / currExt.Width;
			ret[3] = initExt.Height / currExt.Height;
			return ret;
		}
		
		/// <summary>
		/// Gets all needed query-box parameters
		/// </summary>
		/// <param name="displayWidth">width of the display-area</param>
		/// <param name="displayHeight">height of the display-area</param>
		/// <param name="userCoordWidth">user-coordinate width</param>
		/// <param name="userCoordHeight">user-coordinate height</param>
		/// <returns>query-box parameters</returns>
		public float[] getQueryZoomBox(int displayWidth, int displayHeight, float userCoordWidth, float userCoordHeight) {
			float[] ret = new float[4];
			ret[0] = sx / displayWidth * userCoordWidth;
			// Flips y like normalizeY but over displayHeight, so the box edges differ slightly
			// from mapped positions.
			ret[1] = (displayHeight - sy) / displayHeight * userCoordHeight;
			ret[2] = mx / displayWidth * userCoordWidth;
			ret[3] = (displayHeight - my) / displayHeight * userCoordHeight;
			return ret;
		}
		
		/// <summary>
		/// Percolates the query status
		/// </summary>
		/// <returns>is queryZoom set</returns>
		public bool queryZoomActive() {
			return queryZoom;
		}
		
		/// <summary>
		/// restores last zoom stage
		/// </summary>
		public void lastZoomStage() {
			// An empty stack leaves the extent as is.
			if (zoomStack.Count > 0) {
				currExt = (RectangleF) zoomStack.Pop();
			}
		}
	}
}
