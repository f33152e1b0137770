/*
 * Serializable control point of a transfer function: a key plus a float vector. The constructor,
 * getDataRef and setDataRef pass the array itself, so later changes to it show up in the knob.
 */
namespace vol.transfer
{
	using System;
	[Serializable()]
	public class TransferKnob
	{
		float key = 0;
		float[] data = null;

		public TransferKnob()
		{
		}

		public TransferKnob(float key, float[] data)
		{
			this.key = key;
			this.data = data;
		}

		public float getDim()
		{
			return data.Length;
		}

		public float getKey()
		{
			return key;
		}

		public float[] getDataRef()
		{
			return data;
		}

		public void setKey(float key)
		{
			this.key = key;
		}

		public void setDataRef(float[] data)
		{
			this.data = data;
		}


		public override string ToString()
		{
			string info = "Knob: " + key + "\t[";
			for(int i=0; i<data.Length; i++)
			{
				info = info + " " + data[i];
			}
			info = info + "]";

			return info;
		}

	}
}
