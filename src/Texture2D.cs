/*
 * Holds an image of width x height pixels as one interleaved, row-major byte array with colorMode
 * bytes per pixel (1, 3 or 4), plus a display rectangle and an integer id. The data-only
 * constructor scans the bytes for a minimum and maximum, but only in GRAY mode. stretchGrayValues
 * later uses that range to spread gray values over 0..255.
 */
namespace vol
{
	using System.Drawing;

	public partial class Texture2D
	{
		public const int GRAY = 1;	
		public const int RGB  = 3;
		public const int RGBA = 4;

		private RectangleF extend;

		private int width = 0;
		private int height = 0;
		private int colorMode = RGB;

		private float minVal = 0;
		private float maxVal = 1;

		private byte[] data = null;

		private int id = 0;

		public Texture2D()
		{
		}

		public Texture2D(int width, int height, int colorMode, byte[] data)
		{
			this.width = width;
			this.height = height;
			this.colorMode = colorMode;
			this.data = data;
			// For RGB and RGBA the scans are skipped, so the range stays at 200 and -200 unless
			// the six-argument constructor overrides it.
			minVal = calcMinVal();
			maxVal = calcMaxVal();
		}

		public Texture2D(int width, int height, int colorMode, float minVal, float maxVal, byte[] data)
			: this(width, height, colorMode, data)
		{
			// The chained constructor has already scanned the data; these given values replace the
			// scanned range.
			this.minVal = minVal;
			this.maxVal = maxVal;
		}

		public int getID()
		{
			return id;
		}

		public void setID(int id)
		{
			this.id = id;
		}

		public int getWidth()
		{
			return width;
		}

		public int getHeight()
		{
			return height;
		}

		public int getColorMode()
		{
			return colorMode;
		}

		public void setExtend(RectangleF extend)
		{
			this.extend = extend;
		}

		public RectangleF getExtend()
		{
			return extend;
		}
		
		public byte[] getPixel(int x, int y)
		{
			// Returns a new array, so editing it leaves the texture unchanged, while setPixel
			// writes straight into data.
			byte[] pix = new byte[colorMode];
			for (int i = 0; i<colorMode; i++)
			{
				// The offset is (y*width + x)*colorMode + i; for RGBA with width 10, pixel (2,1)
				// starts at byte 48.
				pix[i] = data[y*width*colorMode+x*colorMode+i];
			}
			return pix;
		}

		public void setPixel(int x, int y, byte[] val)
		{
			for(int i = 0; i<colorMode; i++)
			{
				data[y*width*colorMode+x*colorMode+i] = val[i];
			}
		}

		public byte[] getData()
		{
			// Returns the internal array, so callers see and can change the pixels in place.
			return data;
		}

	
		private float calcMinVal()
		{
			float min = 200;
			if(colorMode==GRAY)
			{
				for(int i=0; i<data.Length; i++)
				{
					if(data[i]<min)
						min = data[i];
				}
			}
			return min;
		}

		private float calcMaxVal()
		{
			float max = -200;
			if(colorMode==GRAY)
			{
				for(int i=0; i<data.Length; i++)
				{
					if(data[i]>max)
						max = data[i];
				}
			}
			return max;
		}
		
		public void stretchGrayValues()
		{
			if(colorMode==GRAY)
			{
				float div = maxVal - minVal;
				// Runs only for GRAY when the range is nonzero and narrower than 255; for minVal 0
				// and maxVal 100 the factor is 2.55. minVal is subtracted first, so minVal..maxVal
				// becomes 0..255.
				if(div!=0 && div<0xFF)
				{
					float factor = 0xFF/div; 
					for(int i=0; i<data.Length; i++)
					{
						data[i] = (byte)((data[i]-minVal)*factor);
					}
				}
			}
		}
		
	}
}
