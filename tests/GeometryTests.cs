/*
 * Checks the vector and matrix code and a turned volume box through their public methods, and runs
 * the console check's Main with its output captured. Gui.call runs a static method when it is
 * handed a Type, and Gui.ramp32 builds its dataset by loading a 32x16x8 ramp file into a main
 * window that is then hidden. Every vector comparison goes through near, which compares all four
 * coordinates.
 */
using System;
using System.IO;
using vol;
using vol.geom;
using vol.scene;
using Xunit;

namespace vol.tests
{
	public class GeometryTests
	{
		[Fact]
		public void consoleCheckPrintsTheMissAndTheProduct()
		{
			// Console.Out is swapped for a StringWriter and Console.In is fed a single newline, so
			// Main's printed lines can be read back and a console read gets an empty line; the
			// finally restores the real writer even when Main throws.
			StringWriter output = new StringWriter();
			TextWriter stdout = Console.Out;
			Console.SetOut(output);
			Console.SetIn(new StringReader("\n"));
			try
			{
				Gui.call(typeof(Test), "Main", (object)new string[0]);
			}
			finally
			{
				Console.SetOut(stdout);
			}
			// lines[1] is not compared, and each product row that is compared ends in a space
			// after its last number.
			string[] lines = output.ToString().Split('\n');
			Assert.Equal("null", lines[0]);
			Assert.Equal("44.15 20.05 -6.63 0 ", lines[2]);
			Assert.Equal("6.875 -10.99 -1.1 0 ", lines[3]);
		}

		/// <summary>
		/// All four coordinates are compared, w included, so a point (w 1) and a direction (w 0)
		/// are told apart; 3 is the number of decimal places that xUnit rounds both values to.
		/// </summary>
		private static void near(Vector3D expected, Vector3D actual)
		{
			for(int i = 0; i < 4; i++)
				Assert.Equal(expected.getCoordRef()[i], actual.getCoordRef()[i], 3);
		}

		[Fact]
		public void translateMovesPointsSetZWritesZAndTurnsKeepTheirSignedAxis()
		{
			// With w 1 the point moves by (5, -1, 2), so (1, 2, 3) becomes (6, 1, 5).
			near(new Vector3D(6, 1, 5, 1), Matrix3D.translate(5, -1, 2).mult(new Vector3D(1, 2, 3, 1)));
			// With w 0 the same matrix leaves the direction (1, 2, 3) unchanged.
			near(new Vector3D(1, 2, 3, 0), Matrix3D.translate(5, -1, 2).mult(new Vector3D(1, 2, 3, 0)));

			Vector3D v = new Vector3D(1, 2, 3, 1);
			v.setZ(7);
			near(new Vector3D(1, 2, 7, 1), v);

			// the axis stays put, and turning about -axis is turning back about axis
			Vector3D p = new Vector3D(0.3f, 0.5f, -0.2f, 1);
			// Each axis has unit length (0.6² + 0.8² = 1), and one points down the negative X
			// axis.
			foreach(Vector3D axis in new Vector3D[]{new Vector3D(0, -0.6f, 0.8f), new Vector3D(-0.6f, 0, 0.8f), new Vector3D(-1, 0, 0)})
			{
				near(axis, Matrix3D.rotateXYZ(0.7, axis).mult(axis));
				near(Matrix3D.rotateXYZ(-0.7, axis.mult(-1)).mult(p), Matrix3D.rotateXYZ(0.7, axis).mult(p));
			}
			// Turning about +Z or +X with rotateXYZ must match the single-axis matrices.
			near(Matrix3D.rotateZ(0.7).mult(p), Matrix3D.rotateXYZ(0.7, new Vector3D(0, 0, 1)).mult(p));
			near(Matrix3D.rotateX(0.7).mult(p), Matrix3D.rotateXYZ(0.7, new Vector3D(1, 0, 0)).mult(p));
		}

		[Fact]
		public void turnedBoxMapsAWorldPointToTheVoxelOfThePointTurnedBack()
		{
			VolDataset data = Gui.ramp32();
			// still is never turned and gives the reference mapping.
			VolumeBox2 box = new VolumeBox2(data), still = new VolumeBox2(data);
			box.rotateX(0.3f);
			box.rotateY(0.5f);
			Vector3D p = new Vector3D(0.4f, -0.2f, 0.1f, 1);

			// the model turns X first, then Y; turning back undoes Y first
			Vector3D back = Matrix3D.rotateX(-0.3f).mult(Matrix3D.rotateY(-0.5f).mult(p));
			// The model matrix applies X first and then Y, so it takes the turned-back point to
			// X-then-Y of that point.
			near(Matrix3D.rotateY(0.5f).mult(Matrix3D.rotateX(0.3f).mult(back)), box.getModelMatrixRef().mult(back));
			// Mapping p in the turned box must give the same voxel as mapping the turned-back
			// point in the unturned box.
			near(still.getMappingMatrixRef().mult(back), box.getMappingMatrixRef().mult(p));
			// Each inverse must undo its forward matrix to three decimal places.
			near(p, box.getMappingInvMatrixRef().mult(box.getMappingMatrixRef().mult(p)));
			near(p, box.getModelInvMatrixRef().mult(box.getModelMatrixRef().mult(p)));
		}
	}
}
