/*
 * Tracks the slice axis (Z, Y or X), the slice index and the output resolution for a volume, and
 * has SliceRender redraw the slice after each change. Each setter and move calls render, which
 * picks the render method for the axis and can apply gray stretching. The texture getters read the
 * stored slice, so they depend on a render having run. Switching the axis resets the index to 0.
 */
namespace vol.slice
{
	using vol;
	using System.Drawing;


	public class SliceController
	{
		public const int Z = 0;
		public const int Y = 1;
		public const int X = 2;

		private VolDataset volData = null;
		private SliceRender texRender = null;
		private int resX = 0;
		private int resY = 0, resZ = 0;

		private Texture2D slice = null;
		private int texID = 1;
		private int sliceStack = 0;
		private int cnt = 0;

		private bool contrast = false;



		public SliceController(VolDataset volData, SliceRender render, int resX, int resY,int resZ, int sliceStack)
		{
			this.volData = volData;
			this.texRender = render;
			this.resX = resX;
			this.resY = resY;
			this.resZ = resZ;
			this.sliceStack = sliceStack;
			cnt = 0;

			// This first render fills slice for the getters; an axis outside 0..2 leaves slice
			// null.
			switchTo(sliceStack);
		}


		public void render()
		{
			if(sliceStack==Z)
			{
				slice = texRender.renderSliceZ(resX, resY, cnt);
			}
			else if(sliceStack==Y)
			{
				slice = texRender.renderSliceY(resX, resZ, cnt);
			}
			else if(sliceStack==X)
			{
				// The X stack takes its texture width from resZ, which matches the depth-by-height
				// face that renderSliceX samples.
				slice = texRender.renderSliceX(resZ, resY, cnt);
			}
			if(contrast)
			{
				highContrast();
			}
		}

		public void scaleResolution(float sx, float sy, float sz)
		{
			// The cast truncates: resX 256 with sx 0.3 gives 76.
			resX = (int)(resX * sx);
			resY = (int)(resY * sy);
			resZ = (int)(resZ * sz);

			render();
		}

		public void setResolution(int x, int y, int z)
		{
			resX = x;
			resY = y;
			resZ = z;

			render();
		}

		public void getResolution(out int x, out int y, out int z)
		{
			x = resX;
			y = resY;
			z = resZ;
		}

		public int getTexWidth()
		{
			return slice.getWidth();
		}

		public int getTexHeight()
		{
			return slice.getHeight();
		}

		public int getTexID()
		{
			return texID;
		}

		public byte[] getTexData()
		{
			return slice.getData();
		}

		public int getSliceNumber()
		{
			return cnt;
		}

		public RectangleF getTexExtend()
		{
			return slice.getExtend();
		}

		public SliceRender getRender()
		{
			return texRender;
		}

		public void switchTo(int slices)
		{
			// Values outside 0..2 are ignored and leave the current slice untouched.
			if(slices>=0 && slices<3)
			{
				sliceStack = slices;
				cnt = 0;
				render();
			}
		}
		
		public int getSliceStack()
		{
			return sliceStack;
		}

		public int getColorMode()
		{
			return slice.getColorMode();
		}

		public int moveFront()
		{
			if(sliceStack==Z)
			{
				// Stops at the last index of the stacking axis: depth for Z, height for Y and
				// width for X.
				if(cnt<volData.getDepth()-1)
				{
					cnt++;
					render();
				}
			}
			else if(sliceStack==Y)
			{
				if(cnt<volData.getHeight()-1)
				{
					cnt++;
					render();
				}
			}
			else if(sliceStack==X)
			{
				if(cnt<volData.getWidth()-1)
				{
					cnt++;
					render();
				}
			}
			return cnt;
		}

		public int moveFront(int dx)
		{
			if(sliceStack==Z)
			{
				// The step is taken only while cnt + dx stays below the axis size. With depth 100,
				// cnt 95 and dx 5, nothing moves, because 95 < 95 is false.
				if(cnt<volData.getDepth()-dx)
				{
					cnt += dx;
					render();
				}
			}
			else if(sliceStack==Y)
			{
				if(cnt<volData.getHeight()-dx)
				{
					cnt += dx;
					render();
				}
			}
			else if(sliceStack==X)
			{
				if(cnt<volData.getWidth()-dx)
				{
					cnt+= dx;
					render();
				}
			}
			return cnt;
		}

		public void setInverted(bool enabled)
		{
			// The flag is kept in the renderer, not here; the slice is then redrawn with it.
			texRender.setInverted(enabled);
			render();
		}

		public int moveBack()
		{
			if(cnt>0)
			{
				cnt--;
				render();
			}
			return cnt;
		}

		public void moveTo(int slice)
		{
			cnt = slice;
			render();
		}

		public void highContrast()
		{
			slice.stretchGrayValues();
		}

		public void setContrast(bool enabled)
		{
			contrast = enabled;
			render();
		}

	}
}
