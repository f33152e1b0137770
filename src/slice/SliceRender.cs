/*
 * Samples one axis-aligned slice of a VolDataset onto a resX by resY grid and maps each sample
 * through a transfer function into an RGBA Texture2D. The extend rectangle gives the sampled
 * region in voxel units, stepped evenly from its first voxel to its last; the short overloads use
 * the whole face. Y and X slices read depth as maxZ minus the grid coordinate, so the first row or
 * column shows the last depth index. Samples are either rounded to the nearest voxel or
 * interpolated trilinearly, and colors can be inverted.
 */
namespace vol.slice
{
	using vol;
	using System;
	using transfer;
	using geom;
	using System.Drawing;

	public class SliceRender
	{
		public const int TRILINEAR = 0;
		public const int NEAREST = 1;

		public const int Z = 0;
		public const int Y = 1;
		public const int X = 2;

		private VolDataset volData = null;
		
		private bool invert = false;
		private int sampleMode = NEAREST;

		private ITransferFkt  tf = null;


		public SliceRender()
		{
		}

		public SliceRender(VolDataset volData)
		{
			this.volData = volData;
			
			// The default is a gray ramp from opaque black at the data minimum to opaque white at
			// the maximum.
			tf = new LinearFkt(volData.getMinVal(), volData.getMaxVal(), new float[]{0,0,0,1}, new float[]{1,1,1,1});
		}

		public SliceRender(VolDataset volData, ITransferFkt tf)
		{
			this.volData = volData;
			this.tf = tf;
		}


		public void setInverted(bool enabled)
		{
			invert = enabled;
		}

		public void setSampleMode(int mode)
		{
			sampleMode = mode;
		}

		public Texture2D renderAxisSlice(int resX, int resY, int axis, int slice, RectangleF extend)
		{
			int colorMode = Texture2D.RGBA;

			byte[] data = new byte[resX*resY*colorMode];
			int idx = 0;

			float minX = extend.X;			
			// The last sample lies at the far edge minus one voxel; with width 256 and resX 128, x
			// runs from 0 to 255 in steps of about 2.008.
			float maxX = minX + extend.Width - 1;
			float minY = extend.Y;			
			float maxY = minY + extend.Height - 1;
			float fragX = (maxX-minX)/(resX-1);
			float fragY = (maxY-minY)/(resY-1);

			int min = volData.getMinVal();
			int max = volData.getMaxVal();

			float maxZ = volData.getDepth()-1;

			float val = 0;
			float x = minX;
			float y = minY;

			float[] pixel = null;

			for (int j = 0; j < resY; j++)
			{
				x = minX;
				for (int i = 0; i < resX; i++)
				{

					if(sampleMode==NEAREST)
					{
						// For Y the grid rows run along depth, and for X the grid columns run
						// along depth.
						if(axis==Z)
							val = volData.getVal((int)Math.Round(x), (int)Math.Round(y), slice);
						else if(axis==Y)
							val = volData.getVal((int)Math.Round(x), slice, (int)Math.Round(maxZ-y));
						else if(axis==X)
							val = volData.getVal(slice, (int)Math.Round(y), (int)Math.Round(maxZ-x));
					}
					else
					{
						if(axis==Z)
							val = volData.getTrilinearVal(x,y,slice);
						else if(axis==Y)
							val = volData.getTrilinearVal(x, slice, maxZ-y);
						else if(axis==X)
							val = volData.getTrilinearVal(slice, y, maxZ-x);
					}

					// The result is read as red, green, blue and alpha in 0..1, so it needs at
					// least four entries.
					pixel = tf.evaluate(val);

		
					idx = j*resX*colorMode+i*colorMode;

					if(!invert)
					{
						for(int cnt=0; cnt<3; cnt++)
						{
							// The cast truncates, so 0.5 becomes 127, not 128.
							data[idx+cnt] = (byte)(pixel[cnt]*255);
						}
					}
					else
					{
						for(int cnt=0; cnt<3; cnt++)
						{
							// Inversion affects only the three color channels; alpha is written
							// unchanged below.
							data[idx+cnt] = (byte)((1-pixel[cnt])*255);
						}
					}
					data[idx+3] = (byte)(pixel[3]*255);


					x += fragX;
				}
				y += fragY;
			}

			// The data-only constructor is used; because the mode is RGBA, its gray range scan
			// does nothing.
			Texture2D tex = new Texture2D(resX, resY, colorMode, data);
			tex.setExtend(extend);
			return tex;
		}


		public Texture2D renderSliceZ(int resX, int resY, int slice, RectangleF extend)
		{
			return renderAxisSlice(resX, resY, Z, slice, extend); 
		}

		public Texture2D renderSliceZ(int resX, int resY, int slice)
		{
			return renderAxisSlice(resX, resY, Z, slice, 
				new RectangleF(0, 0, volData.getWidth(), volData.getHeight()));
		}
	

		public Texture2D renderSliceY(int resX, int resY, int slice, RectangleF extend)
		{
			return renderAxisSlice(resX, resY, Y, slice, extend); 
		}

		public Texture2D renderSliceY(int resX, int resY, int slice)
		{
			return renderAxisSlice(resX, resY, Y, slice, 
				new RectangleF(0, 0, volData.getWidth(), volData.getDepth()));
		}

		public Texture2D renderSliceX(int resX, int resY, int slice, RectangleF extend)
		{
			return renderAxisSlice(resX, resY, X, slice, extend);
		}

		public Texture2D renderSliceX(int resX, int resY, int slice)
		{
			return renderAxisSlice(resX, resY, X, slice, 
				new RectangleF(0, 0, volData.getDepth(), volData.getHeight()));
		}

	}	
}
