/*
 * Console entry point that casts one ray at a VolumeBox2 and prints the two returned points, or
 * "null" when there are none. It then concatenates two 3x3 matrices and prints the result.
 */
namespace vol
{
	using System;
	using vol.scene;
	using vol.geom;
	using vol.raycast;
	public class Test
	{
		public Test()
		{
		}


		[STAThread]
		private static void  Main(System.String[] args)
		{
			VolumeBox2 box = new VolumeBox2();

			Vector3D[] p = null;

			Ray r = new Ray(new Vector3D(-2, 0, -2, 1), new Vector3D(0, 0, 1));
			p = box.calcIntersections(r);
			if(p != null)
			{
				System.Console.WriteLine(p[0]);
				System.Console.WriteLine(p[1]);
			}
			else
			{
				System.Console.WriteLine("null");
			}


			Matrix3D m1 = new Matrix3D(new Vector3D(2, 3.1f, -0.3f), new Vector3D(5, 1.3f, -0.9f), new Vector3D(2.5f, 1, 0.8f));

			Matrix3D m2 = new Matrix3D(new Vector3D(3.2f, 7.1f, 0.9f), new Vector3D(-5, 3.2f, 0.35f), new Vector3D(3, 1, 0.4f));
			m2.concat(m1);
			System.Console.WriteLine(m2);
			System.Console.WriteLine();


			// Waits for Enter so the console output stays visible before the program exits.
			System.Console.ReadLine();
			
		}
	}
}
