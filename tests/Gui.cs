using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using vol;
using vol.gui;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace vol.tests
{
	/// <summary>
	/// Reaches the forms' private handlers and controls, as a click would, and makes test data.
	/// </summary>
	public static class Gui
	{
		private const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		public static T get<T>(object o, string name)
		{
			for(Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, ALL);
				if(f != null)
					return (T)f.GetValue(o);
			}
			throw new MissingFieldException(o.GetType().Name, name);
		}

		public static object call(object o, string name, params object[] args)
		{
			Type type = o as Type ?? o.GetType();
			MethodInfo m = type.GetMethods(ALL).First(x => x.Name == name && x.GetParameters().Length == args.Length
				&& x.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(b => b));
			try
			{
				return m.Invoke(o is Type ? null : o, args);
			}
			catch(TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		public static string text(object o, string control)
		{
			return get<object>(o, control).GetType().GetProperty("Text").GetValue(get<object>(o, control)).ToString();
		}

		public static MouseEventArgs mouse(MouseButtons b, int x, int y, int delta = 0)
		{
			return new MouseEventArgs(b, 1, x, y, delta);
		}

		public static void pump(Func<bool> until, int ms = 20000)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while(!until())
			{
				Assert.True(DateTime.Now < end, "timed out");
				Application.DoEvents();
				Thread.Sleep(5);
			}
		}

		/// <summary>
		/// A .dat file: width, height, depth as little-endian ushorts, then the samples with x
		/// fastest, then y, then z.
		/// </summary>
		public static string makeDat(int w, int h, int d, Func<int, int, int, int> val)
		{
			string path = Path.Combine(Path.GetTempPath(), "volpack-" + Guid.NewGuid().ToString("N") + ".dat");
			using(BinaryWriter bw = new BinaryWriter(File.Create(path)))
			{
				bw.Write((ushort)w);
				bw.Write((ushort)h);
				bw.Write((ushort)d);
				for(int z = 0; z < d; z++)
					for(int y = 0; y < h; y++)
						for(int x = 0; x < w; x++)
							bw.Write((ushort)val(x, y, z));
			}
			return path;
		}

		/// <summary>
		/// x + 32y + 512z + 100: each voxel of a 32x16x8 volume has its own value.
		/// </summary>
		public static int ramp(int x, int y, int z)
		{
			return x + 32 * y + 512 * z + 100;
		}

		/// <summary>
		/// Datensatz laden... in a shown main window: the file dialog is answered with path, or
		/// cancelled where path is null. Waits until both viewer buttons are enabled.
		/// </summary>
		public static VolPack load(string path, VolPack main = null)
		{
			if(main == null)
			{
				main = new VolPack();
				main.Show();
			}
			get<FileDialog>(main, "openFileDialog1").FileName = path;
			modal(() => call(main, "bLoadData_Click", null, EventArgs.Empty), f => press(f, path == null ? "Cancel" : "Open"));
			if(path != null)
				pump(() => get<Button>(main, "bSceneViewer").Enabled);
			return main;
		}

		public static VolDataset ramp32()
		{
			return dataset(makeDat(32, 16, 8, ramp));
		}

		/// <summary>
		/// Background 100, the volume's minimum, around a ball of 4100 centred on slice 0.
		/// </summary>
		public static VolDataset ball(int w, int h, int d)
		{
			return dataset(makeDat(w, h, d, (x, y, z) => (x - w / 2) * (x - w / 2) + (y - h / 2) * (y - h / 2) + z * z < h * h / 4 ? 4100 : 100));
		}

		private static VolDataset dataset(string path)
		{
			VolPack main = load(path);
			VolDataset data = get<VolDataset>(main, "volData");
			main.Hide();
			return data;
		}

		/// <summary>
		/// Clicks the button labelled text among the form's controls.
		/// </summary>
		public static bool press(Control c, string text)
		{
			if(c is Button && c.Text == text)
			{
				((Button)c).PerformClick();
				return true;
			}
			return c.Controls.Cast<Control>().Any(k => press(k, text));
		}

		public static void set(object o, string name, object value)
		{
			o.GetType().GetField(name, ALL).SetValue(o, value);
		}

		/// <summary>
		/// Runs open, which shows modal forms one after another, hands each new form to the next
		/// of onShown from a timer tick, and returns when open returns.
		/// </summary>
		public static void modal(Action open, params Action<Form>[] onShown)
		{
			var seen = Application.OpenForms.Cast<Form>().ToList();
			int next = 0;
			System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
			t.Interval = 200;
			t.Tick += (s, e) => {
				Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => !seen.Contains(x) && x.Visible);
				if(f != null)
				{
					seen.Add(f);
					if(++next == onShown.Length)
						t.Stop();
					onShown[next - 1](f);
				}
			};
			t.Start();
			open();
			t.Stop();
		}
	}
}
