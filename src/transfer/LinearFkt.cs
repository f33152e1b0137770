/*
 * Piecewise linear transfer function. Knobs, each pairing a key with a float vector, are kept
 * sorted by key in a growable array, and evaluate interpolates between the two knobs around a
 * value. The constructors place knobs at both range ends; delete never removes the first or last
 * knob, and update only rekeys inner knobs. save writes the whole object with BinaryFormatter.
 * load reads one back through a binder that admits only a fixed set of types, then takes its knobs
 * directly when the ranges match, or merges them otherwise.
 */
namespace vol.transfer
{
	using System;
	using System.IO;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters.Binary;

	[Serializable()]
	public class LinearFkt : ITransferFkt
	{
		/// <summary>
		/// Sets the length of evaluate's result; it is taken from p0, or set to 4 by the
		/// two-argument constructor.
		/// </summary>
		private int dim = 1;
		private float minVal = 0;
		private float maxVal = 100;

		private int cnt = 0;
		private TransferKnob[] knobs = null;


		public LinearFkt() : this(0, 100)
		{
		}

		public LinearFkt(int rangeMin, int rangeMax)
		{
			minVal = rangeMin;
			maxVal = rangeMax;
			dim = 4;

			cnt=0;
			// Starts with ten slots; insert doubles the array when it fills.
			knobs = new TransferKnob[10];
			insert(rangeMin, new float[]{0,0,0,1});
			insert(rangeMax, new float[]{1,1,1,1});
		}

		public LinearFkt(int rangeMin, int rangeMax, float[] p0, float[] p1)
		{
			minVal = rangeMin;
			maxVal = rangeMax;
			dim = p0.Length;

			cnt=0;
			knobs = new TransferKnob[10];
			insert(rangeMin, p0);
			insert(rangeMax, p1);
		}

		private bool exists(float key)
		{
			for(int i=0; i<cnt; i++)
			{
				if(knobs[i].getKey() == key)
					return true;
			}
			return false;
		}

		public int getKnobCnt()
		{
			return cnt;
		}

		public void insert(float key, float[] data)
		{
			if(!exists(key))
			{
				TransferKnob knob = new TransferKnob(key, data);
				// One slot always stays free: with 10 slots the tenth knob triggers a doubling to
				// 20, and the insert is then retried.
				if(cnt<knobs.Length-1)
				{
					knobs[cnt] = knob;
					cnt++;

					int pos = cnt-1;
					// Insertion-sort step that moves the new knob left past larger keys; inserting
					// 40 into keys 0, 100 gives 0, 40, 100.
					while(pos>0 && knobs[pos].getKey()<knobs[pos-1].getKey())
					{
						knobs[pos] = knobs[pos-1];
						knobs[pos-1] = knob;
						pos--;
					}				
				}
				else
				{
					TransferKnob[] temp = new TransferKnob[knobs.Length*2];
					for(int i=0; i<knobs.Length; i++)
					{
						temp[i] = knobs[i];
					}
					knobs = temp;
					insert(key, data); //try again with larger array
				}
			}
			else //override
			{
				// An existing key keeps its position; only its vector is replaced.
				int pos = getKnobIndex(key);
				knobs[pos].setDataRef(data);
			}
		}

		public void delete(float key)
		{
			int pos = getKnobIndex(key);
			// getKnobIndex returns -1 for an unknown key, so unknown keys and both end knobs are
			// ignored.
			if(pos>0 && pos<cnt-1)
			{
				for(int i=pos; i<cnt-1; i++)
				{
					knobs[i]=knobs[i+1];
				}
				knobs[cnt-1]=null;
				cnt--;
			}
		}

		public void update(float oldKey, float newKey, float[] data)
		{
			if(oldKey==newKey)
			{
				// With the same key this acts as insert, which replaces the vector of an existing
				// knob.
				insert(newKey, data);
			}
			else
			{
				int oldPos = getKnobIndex(oldKey);
		
				// End knobs cannot be moved; only inner knobs can be rekeyed, onto a key no other
				// knob has, then bubbled down or up into order.
				if(oldPos>0 && oldPos<cnt-1 && !exists(newKey))
				{
					knobs[oldPos].setKey(newKey);
					knobs[oldPos].setDataRef(data);
	
					TransferKnob temp = null;
					int newPos = oldPos;
					// Only one of the two loops moves the knob. With keys 0, 30, 60, 100, moving
					// 30 to 80 bubbles it right to give 0, 60, 80, 100.
					while(newPos>=1 && newKey<knobs[newPos-1].getKey())
					{
						temp = knobs[newPos-1];
						knobs[newPos-1] = knobs[newPos];
						knobs[newPos] = temp;
						newPos--;
					}
		
					newPos = oldPos;
					while(newPos<cnt-1 && newKey>knobs[newPos+1].getKey())
					{
						temp = knobs[newPos+1];
						knobs[newPos+1] = knobs[newPos];
						knobs[newPos] = temp;
						newPos++;
					}	
				}
			}
		}

		private int getKnobIndex(float key)
		{
			for(int i=0; i<cnt; i++)
				if(knobs[i].getKey() == key)
					return i;
			return -1;
		}

		public float[] evaluate(float xVal)
		{
			if(xVal>=minVal && xVal<=maxVal)
			{
				float[] pixel = null;
				int pos = 0;

				// Finds the first segment whose upper key is at least xVal. With keys 0, 50, 100
				// and xVal 75, pos is 1 and iF is 0.5, giving the midpoint of the two vectors.
				while(xVal>knobs[pos+1].getKey() && pos<cnt-1)
				{
					pos++;
				}

				float baseKey = knobs[pos].getKey();
				// insert and update reject duplicate keys, so adjacent keys differ and the divisor
				// is not zero.
				float iF = (xVal-baseKey)/(knobs[pos+1].getKey()-baseKey);

				pixel = new float[dim];
				float[] d0 = knobs[pos].getDataRef();
				float[] d1 = knobs[pos+1].getDataRef();
			
				for(int i=0; i<dim; i++)
				{	
					pixel[i] = (1-iF)*d0[i]+iF*d1[i];
				}
				return pixel;
			}
			return null;
		}

		public float getMinVal()
		{
			return minVal;
		}

		public float getMaxVal()
		{
			return maxVal;
		}

		public float[] getKeys()
		{
			float[] data = new float[cnt];
			for(int i=0; i<cnt; i++)
			{
				data[i] = knobs[i].getKey();
			}
			return data;
		}

		public TransferKnob[] getKnobsRef()
		{
			// The array is a trimmed copy, but it holds the same knob objects.
			TransferKnob[] data = new TransferKnob[cnt];
			for(int i=0; i<cnt; i++)
			{
				data[i] = knobs[i];
			}
			return data;
		}

		public void save(string filename)
		{
			Stream stream = null;
			try
			{
				stream = new FileStream(filename, FileMode.Create);
				BinaryFormatter bFormatter = new BinaryFormatter();
				bFormatter.Serialize(stream, this);
				stream.Close();
			}
			catch (IOException e)
			{
				System.Console.WriteLine(e.ToString());
				// Logs and rethrows; finally still runs, and calling Close a second time on a
				// stream has no further effect.
				throw;
			}
			finally
			{
				if(stream!=null)
					stream.Close();
			}
		}

		public void load(string filename)
		{
			Stream stream = null;
			try
			{
				stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
				BinaryFormatter bFormatter = new BinaryFormatter();
				bFormatter.Binder = new KnobBinder();

				LinearFkt t = (LinearFkt)(bFormatter.Deserialize(stream));
				stream.Close();

				if(t!=null)
				{
					float tMin = t.getMinVal();
					float tMax = t.getMaxVal();

					// The ranges are compared as exact floats; on a match the loaded knobs replace
					// these outright.
					if(minVal==tMin && maxVal==tMax)
					{
						dim = t.dim;
						cnt = t.getKnobCnt();
						knobs = t.getKnobsRef();
					}
					else
					{
						TransferKnob[] temp = t.getKnobsRef();
						// Removes inner knobs until only the two ends remain, then inserts every
						// loaded knob. A loaded key equal to an end replaces that end's vector;
						// other keys are added even if they fall outside this range.
						while(cnt>2)
						{
							delete(knobs[1].getKey());
						}
						for(int i=0; i<temp.Length; i++)
						{
							insert(temp[i].getKey(), temp[i].getDataRef());
						}

					}
				}
			}
			catch (Exception e)
			{
				System.Console.WriteLine(e.ToString());
				throw;
			}
			finally
			{
				if(stream!=null)
					stream.Close();
			}
		}

		public override string ToString()
		{
			string info = "";
			for(int i=0; i<cnt; i++)
			{
				info = info + knobs[i] + "\n";
			}
			return info;
		}

		private sealed class KnobBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				if(typeName == typeof(LinearFkt).FullName)
					return typeof(LinearFkt);
				if(typeName == typeof(TransferKnob).FullName)
					return typeof(TransferKnob);
				if(typeName == typeof(TransferKnob[]).FullName)
					return typeof(TransferKnob[]);
				if(typeName == typeof(float[]).FullName)
					return typeof(float[]);
				// Any other type name stops deserialization, and load then logs and rethrows the
				// exception.
				throw new SerializationException("Unexpected type: " + typeName);
			}
		}
	}
}
