/*
 * Loads a volume from a raw file into a ushort grid and samples it. The file holds a 6-byte header
 * of three little-endian 16-bit sizes (width, height, depth), then 16-bit little-endian voxels
 * with x varying fastest. The constructor reads the header synchronously, then chains BeginRead
 * calls of up to 1 MB. Their callback decodes each chunk, tracks min and max, reports progress to
 * the VolPack and, at end of file, posts loadingFinished to its thread. Samplers give nearest and
 * trilinear values and central-difference gradients scaled by the value range; calcAllGradients
 * must run after loading and before the gradient-length lookups, which read its grad array.
 */
using System;
using System.IO;
using System.Windows.Forms;
using vol.gui;
using vol.geom;

namespace vol {
	/// <summary>
	/// Summary description for VolDataset.
	/// </summary>

	public class VolDataset {
			
		/// <summary>
		/// Carries the buffer, the stream, the progress target and the voxel cursor x, y, z across
		/// the chained callbacks, so decoding resumes in the next chunk where the previous one
		/// stopped.
		/// </summary>
		private class AsyncStateObject {
			public const int BufferSize = 1024 * 1024; //1MB
				public VolPack volPack;
				public byte[] buffer = null;
				public int usedBufSize = 0;
				public Stream baseStream = null;
				public int x = 0;
				public int y = 0;
				public int z = 0;
					
				public AsyncStateObject(byte[] buffer, int usedBufSize, Stream baseStream, VolPack volPack) {
					this.buffer = buffer;
					this.usedBufSize = usedBufSize;
					this.baseStream = baseStream;
					this.volPack = volPack;
				}
		}
		
		// this method is called when read has finished
		private void asyncCallback(IAsyncResult ia) {
			
			AsyncStateObject state = (AsyncStateObject) ia.AsyncState;
				
			// complete the BeginRead() asynchronous call 
			state.baseStream.EndRead(ia);
				
			// write received data to block
			MemoryStream db = new MemoryStream(state.buffer, 0, state.usedBufSize);
			int tmpVal = 0;
			int lb = 0;
			int hb = 0;
			// Decodes little-endian pairs while at least two bytes remain: the bytes 0x34 then
			// 0x12 give 0x1234 = 4660.
			while (db.Position < db.Length - 1) {
				lb = db.ReadByte();
				hb = db.ReadByte();
				tmpVal = hb << 8;
				tmpVal |= lb; 
				data[state.x, state.y, state.z]  = (ushort)tmpVal;
				if (tmpVal < minVal) {
					minVal = tmpVal;
				}
				if (tmpVal > maxVal) {
					maxVal = tmpVal;
				}
				// Advances x fastest, then y, then z; with width 4 and height 3 the cursor goes
				// from (3,0,0) to (0,1,0) and from (3,2,0) to (0,0,1).
				state.x++;
				if (state.x == width) {
					state.x = 0;
					state.y++;
				}
				if (state.y == height) {
					state.y = 0;
					state.z++;
				}
			}
			db.Close();
				
			long remainingBytes = state.baseStream.Length - state.baseStream.Position;
			Console.WriteLine("remaining: " + remainingBytes);
			// Progress is the share of the file consumed, header included: 3 MB read of a 6 MB
			// file reports 50.
			float progress = (float)state.baseStream.Position / state.baseStream.Length * 100f;
			if (state.volPack != null) {
				state.volPack.setLoadingProgress((int)progress);
			}
				
			// should we continue reading ?
			if (remainingBytes > 0) {
				// next Read
				if (remainingBytes < AsyncStateObject.BufferSize) {
					// Shrinking the request to the bytes left means the next callback's
					// MemoryStream spans usedBufSize = remaining bytes rather than the whole
					// buffer.
					state.usedBufSize = (int)remainingBytes;
				}
				// The same buffer and state are reused, and each callback schedules the next read
				// only after decoding, so chunks are handled one after another.
				state.baseStream.BeginRead(state.buffer, 
					0, 
					state.usedBufSize, 
					new AsyncCallback(this.asyncCallback),
					state);
			} else {
				// data ready
				state.baseStream.Close();
				Console.WriteLine("finished");
				Console.WriteLine("\nminVal: " + minVal + " maxVal: " + maxVal);
				if (state.volPack != null) {
					// On the window's thread, once the caller has stored this dataset.
					state.volPack.BeginInvoke(new MethodInvoker(state.volPack.loadingFinished));
				}
			}			
		}
			
		private void asyncRead(String fileName, VolPack volPack) {
			// Opens the file a second time just for the header; a null result ends the load with
			// an IOException.
			int[] header = readHeader(fileName);
			if (header == null) {
				throw new IOException("Cannot read the header of " + fileName);
			}
			// Dimensions are set before the constructor returns, while data is filled later by the
			// callbacks.
			width = header[0];
			height = header[1];
			depth = header[2];
			data = new ushort[width, height, depth];
			Stream s = null;
				
			// open stream
			try {
				// useAsync true makes BeginRead asynchronous, and a buffer size of 1 leaves the
				// stream without its own buffering. Open errors are printed and rethrown to the
				// constructor's caller.
				s = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read, 1, true);
			} catch (Exception exc){
				Console.WriteLine(exc.Message);
				throw;
			}
				
			// Skips the 6 header bytes, three 16-bit sizes.
			s.Position = 6;
			// determine number of bytes we want to read
			int usedBufSize = AsyncStateObject.BufferSize;
			// A file with less than 1 MB of voxel data gets a buffer just that large and is read
			// in one chunk.
			if (AsyncStateObject.BufferSize > s.Length - 6) {
				usedBufSize = (int)s.Length - 6;
			}
			byte[] buffer = new byte[usedBufSize];
			// kick of a async read
			AsyncStateObject asyncState = new AsyncStateObject(buffer, usedBufSize, s, volPack);
			// Extremes start inverted so the first decoded voxel sets both.
			minVal = int.MaxValue;
			maxVal = int.MinValue;
			s.BeginRead(asyncState.buffer, 
				0,
				usedBufSize,
				new AsyncCallback(this.asyncCallback), 
				asyncState);
		}
			
		/** 
		 * reads the header of a raw-file, returns an array containing width, height, depth
		 */
		public static int[] readHeader(Stream ds) {
			// Reads from the stream's current position, so the caller must place it at the header
			// start; the stream is left open.
			int[] res = new int[3]; 
			res[0] = readRevUShort(ds);
			res[1] = readRevUShort(ds);
			res[2] = readRevUShort(ds);
			return res;
		}
			
		public static int[] readHeader(String fileName) {
			Stream s = null;
			try {
				s = new FileStream(fileName, FileMode.Open, FileAccess.Read);
				int[] res = new int[3];
				res[0] = readRevUShort(s);
				res[1] = readRevUShort(s);
				res[2] = readRevUShort(s);
				s.Close();
				return res;
			} catch (Exception exc){
				Console.WriteLine(exc.Message);
			} finally {
				if (s != null) {
					s.Close();
				}
			}
			// Any failure, such as a missing file, is printed and yields null, which asyncRead
			// turns into an IOException.
			return null;
		}
			
		/**
		 * reads a reverse unsigned short from the actual position of the given data stream and move the stream position forward for 2 bytes
		 */ 
		public static int readRevUShort(Stream ds) {
			// Low byte comes first. ReadByte returns -1 at end of stream, so a truncated stream
			// gives a negative result.
			int b0 = ds.ReadByte();
			int b1 = ds.ReadByte();
			int ret = b1 << 8;
			ret |= b0;
			return ret;
		}
				
		private int width = 0;
		private int height = 0;
		private int depth = 0;
		/// <summary>
		/// Indexed [x, y, z]; allocated in asyncRead and filled by asyncCallback.
		/// </summary>
		private ushort[,,] data = null;
		private int minVal = 0;
		private int maxVal = 0;
		/// <summary>
		/// Per-voxel gradient length, set only by calcAllGradients and null until then.
		/// </summary>
		private float[,,] grad = null;
		private Vector3D[,,] normals = null;
		private float gradMinVal = 0f;
		private float gradMaxVal = 0f;
		
		/// <summary>
		/// default constructor, if you want to initialize VolDataset from a file
		/// </summary>
		/// <param name="fileName">vol-filename</param>
		public VolDataset(String fileName, VolPack volPack) {
			// Returns once the first read is scheduled; data, minVal and maxVal are final only
			// when loadingFinished is invoked.
			asyncRead(fileName, volPack);
		}

		public float getGradMaxVal() {
			return gradMaxVal;
		}
				
		public float getGradMinVal() {
			return gradMinVal;
		}
		
		public int getWidth() {
			return width;
		}
		
		public int getHeight() {
			return height;
		}
		
		public int getDepth() {
			return depth;
		}
		
		public int getMaxVal() {
			return maxVal;
		}
		
		public int getMinVal() {
			return minVal;
		}
		
		public int getVoxelCnt() {
			return width * height * depth;
		}
		
		public int getVal(int x, int y, int z) {
			return data[x,y,z];
		}
		
		/// <summary>
		/// Nearest-neighbour sample; returns -1 outside the volume.
		/// </summary>
		public int getVal2(float x, float y, float z) {
			int nx = 0, ny = 0, nz = 0;
			// The range test comes before rounding, so the rounded index stays inside; Math.Round
			// rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
			if (x >= 0 && x <= width-1 && y >=0 && y <= height-1 && z >=0 && z<=depth-1) {
				nx = (int)System.Math.Round(x); 
				ny = (int)System.Math.Round(y);
				nz = (int)System.Math.Round(z);
				return data[nx, ny, nz];
			}
			return -1;
		}
				
		/// <summary>
		/// Trilinear sample within the volume, clamped to [minVal, maxVal]; returns 0 outside.
		/// </summary>
		public float getTrilinearVal(float x, float y, float z) {
			// At an integer coordinate floor and ceiling coincide, so the cell collapses and the
			// exact voxel value results.
			if (x >= 0 && x <= width-1 && y >=0 && y <= height-1 && z >=0 && z<=depth-1) {		
				int xFloor = (int) System.Math.Floor(x);
				int xCeil = (int) System.Math.Ceiling(x);
				int yFloor = (int) System.Math.Floor(y);
				int yCeil = (int) System.Math.Ceiling(y);
				int zFloor = (int) System.Math.Floor(z);
				int zCeil = (int) System.Math.Ceiling(z);
				// c000 sits at yCeil, so ry = 1 - (y - yFloor) weights the yFloor corners: y =
				// 2.25 weights yFloor by 0.75 and yCeil by 0.25, the same split that x = 1.25
				// gives in x.
				float c000 = data[xFloor, yCeil, zFloor];
				float c100 = data[xCeil, yCeil, zFloor];
				float c010 = data[xFloor, yFloor, zFloor];
				float c110 = data[xCeil, yFloor, zFloor];
				float c001 = data[xFloor, yCeil, zCeil];
				float c101 = data[xCeil, yCeil, zCeil];
				float c011 = data[xFloor, yFloor, zCeil];
				float c111 = data[xCeil, yFloor, zCeil];
				float rx = x - xFloor;
				float ry = 1-(y - yFloor);
				float rz = z - zFloor;
				float omrx = 1 - rx;
				float omry = 1 - ry;
				float omrz = 1 - rz;
					
				float ret = omrx * omry * omrz * c000  + rx * omry * omrz * c100
					+ ry * omrx * omrz * c010 + rx * ry * omrz * c110
					+ rz * omrx * omry * c001 + rx * rz * omry * c101
					+ ry * rz * omrx * c011 + rx * ry * rz * c111;
				
				/* assure mapping from [minVal,maxVal] */
				if (ret >= maxVal) {
					ret = maxVal;
				} else if (ret < minVal) {
					ret = minVal;
				}
				return ret;
			}
			return 0;
		}
		
		public void calcAllGradients(VolPack volPack) {
			grad = new float[width,height,depth];
			float tmpGrad = 0f;
			gradMaxVal = 0f;
			// Each component is at most 0.5 in magnitude after scaling by the value range, so
			// every length is below 1 and replaces the start value of 100000.
			gradMinVal = 100000f;
			float voxelCnt = width * height * depth;
			float doneCnt = 0;
			
			for (int x = 0; x < width; x++) {
				if (volPack != null) {
					// Progress is reported once per x slice; Application.DoEvents lets the window
					// process pending messages during this long loop on the calling thread.
					volPack.setLoadingProgress((int)(doneCnt / voxelCnt * 100));
					Application.DoEvents();
				}
				for (int y = 0; y < height; y++) {
					for (int z = 0; z < depth; z++) {
						// Boundary voxels take their own value for the missing neighbour.
						tmpGrad  = getGradient2(x,y,z).length();
						grad[x,y,z] = tmpGrad;
						if (tmpGrad > gradMaxVal) {
							gradMaxVal = tmpGrad;
						}
						if (tmpGrad < gradMinVal) {
							gradMinVal = tmpGrad;
						}
						doneCnt = doneCnt + 1;
					}
				}
			}	
			Console.WriteLine("minGradient: " + gradMinVal);
			Console.WriteLine("maxGradient: " + gradMaxVal);
		}
		
		public Vector3D getGradient2(float x, float y, float z) {
			if (x >= 0 && x <= width-1 && y >= 0 && y <= height-1 && z >= 0 && z <= depth-1) {
				// Central differences halve the neighbour difference; at an edge the clamped
				// neighbour is the voxel itself, giving half a one-sided difference. Neighbours
				// 300 and 100 with range 0 to 1000 give 0.5 * 200 / 1000 = 0.1.
				Vector3D ret =  new Vector3D(0.5f*(getVal2(Math.Min(x+1,width-1),y,z) - getVal2(Math.Max(x-1,0),y,z)),
					0.5f*(getVal2(x,Math.Min(y+1,height-1),z) - getVal2(x,Math.Max(y-1,0),z)),
					0.5f*(getVal2(x,y,Math.Min(z+1,depth-1)) - getVal2(x,y,Math.Max(z-1,0))));
				float norm = 1f / (maxVal - minVal);
				ret = ret.mult(norm);
				return ret;
			}
			// Null outside the volume, so callers must check the result before use.
			return null;
		}
			
		public Vector3D getTriGradient(float x, float y, float z) {
			if (x >= 0 && x <= width-1 && y >= 0 && y <= height-1 && z >= 0 && z <= depth-1) {
				// Same scheme on trilinear samples, for positions between voxels; near an edge the
				// clamped step is shorter than one voxel but is still halved.
				Vector3D ret =  new Vector3D(0.5f*(getTrilinearVal(Math.Min(x+1,width-1),y,z) - getTrilinearVal(Math.Max(x-1,0),y,z)),
					0.5f*(getTrilinearVal(x,Math.Min(y+1,height-1),z) - getTrilinearVal(x,Math.Max(y-1,0),z)),
					0.5f*(getTrilinearVal(x,y,Math.Min(z+1,depth-1)) - getTrilinearVal(x,y,Math.Max(z-1,0))));
				float norm = 1f / (maxVal - minVal);
				ret = ret.mult(norm);
				return ret;
			}
			return null;
		}
		
		public float getGradLength(float x, float y, float z) {
			// Nearest lookup without a range test; calcAllGradients must have filled grad first.
			return grad[(int)Math.Round(x), (int)Math.Round(y), (int)Math.Round(z)];
		}
			
		public float getTriGradLength(float x, float y, float z) {
			if (x >= 0 && x <= width-1 && y >= 0 && y <= height-1 && z >= 0 && z <= depth-1) {
				float ret = 0;	
				int xFloor = (int) System.Math.Floor(x);
				int xCeil = (int) System.Math.Ceiling(x);
				int yFloor = (int) System.Math.Floor(y);
				int yCeil = (int) System.Math.Ceiling(y);
				int zFloor = (int) System.Math.Floor(z);
				int zCeil = (int) System.Math.Ceiling(z);
				float c000 = grad[xFloor, yCeil, zFloor];
				float c100 = grad[xCeil, yCeil, zFloor];
				float c010 = grad[xFloor, yFloor, zFloor];
				float c110 = grad[xCeil, yFloor, zFloor];
				float c001 = grad[xFloor, yCeil, zCeil];
				float c101 = grad[xCeil, yCeil, zCeil];
				float c011 = grad[xFloor, yFloor, zCeil];
				float c111 = grad[xCeil, yFloor, zCeil];
				float rx = x - xFloor;
				// Same corner layout and y weighting as getTrilinearVal, applied to grad and
				// clamped to [0, gradMaxVal] below.
				float ry = 1-(y - yFloor);
				float rz = z - zFloor;
				float omrx = 1 - rx;
				float omry = 1 - ry;
				float omrz = 1 - rz;
					
				ret = omrx * omry * omrz * c000  + rx * omry * omrz * c100
					+ ry * omrx * omrz * c010 + rx * ry * omrz * c110
					+ rz * omrx * omry * c001 + rx * rz * omry * c101
					+ ry * rz * omrx * c011 + rx * ry * rz * c111;
				
				/* assure mapping from [0,maxVal) */
				if (ret >= gradMaxVal) {
					ret = gradMaxVal;
				} else if (ret < 0) {
					ret = 0;
				}
				return ret;
			}
			return 0;
		}
	}
}
