/*
 * Drives the main window the way clicks would, by calling its private handlers through Gui.call
 * and reading its labels through Gui.text. Gui.modal answers each modal form a handler opens from
 * a timer tick, and Gui.load waits until the viewer buttons are enabled. A failed action is
 * recognised by the title of the box that appears, "Fehlermeldung".
 */
using System;
using System.IO;
using System.Windows.Forms;
using vol;
using vol.gui;
using Xunit;

namespace vol.tests
{
	public class MainWindowTests
	{
		[Fact]
		public void loadingShowsStatisticsAndEnablesBothViewers()
		{
			VolPack main = Gui.load(Gui.makeDat(32, 16, 8, Gui.ramp));
			VolDataset data = Gui.get<VolDataset>(main, "volData");

			// The ramp has 32*16*8 = 4096 voxels, which lVoxel shows as "4.096". The minimum is
			// ramp(0,0,0) = 100, and the maximum is ramp(31,15,7) = 31 + 480 + 3584 + 100 = 4195.
			Assert.Equal("4.096", Gui.text(main, "lVoxel"));
			Assert.Equal("100", Gui.text(main, "lMinVal"));
			Assert.Equal("" + Gui.ramp(31, 15, 7), Gui.text(main, "lMaxVal"));
			Assert.True(Gui.get<Button>(main, "bSliceViewer").Enabled);
			// samples are little-endian, x fastest, then y, then z
			Assert.Equal(Gui.ramp(5, 3, 2), data.getVal(5, 3, 2));
			Assert.True(data.getGradMaxVal() > 0);

			// cancelling the dialog changes nothing
			Gui.load(null, main);
			// After a cancel the same dataset object stays in place, not merely one with equal
			// statistics.
			Assert.Same(data, Gui.get<VolDataset>(main, "volData"));
			Assert.Equal("4.096", Gui.text(main, "lVoxel"));

			// a second file replaces the first one's statistics
			Gui.load(Gui.makeDat(8, 4, 2, Gui.ramp), main);
			// The second file has 8*4*2 = 64 voxels.
			Assert.NotSame(data, Gui.get<VolDataset>(main, "volData"));
			Assert.Equal("64", Gui.text(main, "lVoxel"));
			main.Close();
		}

		[Fact]
		public void aFileOpenForReadingElsewhereLoadsAndALockedOneShowsTheErrorBox()
		{
			string path = Gui.makeDat(8, 4, 2, Gui.ramp);
			using(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				// A reader that shares the file for reading does not stop the load.
				VolPack main = Gui.load(path);
				Assert.Equal("64", Gui.text(main, "lVoxel"));
				main.Close();
			}
			using(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
			{
				VolPack main = new VolPack();
				main.Show();
				// FileShare.None holds the file exclusively, so the load must fail. The second
				// callback gets the error box, records its title and closes it so that the handler
				// can return.
				Gui.get<FileDialog>(main, "openFileDialog1").FileName = path;
				string title = null;
				Gui.modal(() => Gui.call(main, "bLoadData_Click", null, EventArgs.Empty), f => Gui.press(f, "Open"), f => {
					title = f.Text;
					f.Close();
				});
				Assert.Equal("Fehlermeldung", title);
				// After the failed load no dataset is kept.
				Assert.Null(Gui.get<VolDataset>(main, "volData"));
				main.Close();
			}
		}

		[Fact]
		public void beendenClosesTheWindow()
		{
			VolPack main = new VolPack();
			main.Show();
			Gui.call(main, "menuItem4_Click", null, EventArgs.Empty);
			// Beenden disposes the form, so it cannot be shown again.
			Assert.True(main.IsDisposed);
		}

		[Fact]
		public void infoShowsLogoAndOkClosesIt()
		{
			VolPack main = new VolPack();
			main.Show();
			Form shown = null;
			Gui.modal(() => Gui.call(main, "menuItem3_Click", null, EventArgs.Empty), f => {
				shown = f;
				Assert.NotNull(Gui.get<PictureBox>(f, "pictureBox1").Image);
				Gui.call(f, "button1_Click", null, EventArgs.Empty);
			});
			Assert.IsType<Info>(shown);
			Assert.Equal("VolPack Vers.: build", Gui.text(shown, "label2"));
			Assert.False(shown.Visible);
			main.Close();
		}

		[Fact]
		public void documentationThatCannotOpenShowsTheErrorBox()
		{
			VolPack main = new VolPack();
			main.Show();
			// Documentation opened from a directory that does not exist must end in the error box.
			Gui.set(main, "currDir", "/nonexistent");
			string title = null;
			Gui.modal(() => Gui.call(main, "menuItem6_Click", null, EventArgs.Empty), f => {
				title = f.Text;
				f.Close();
			});
			Assert.Equal("Fehlermeldung", title);
			main.Close();
		}
	}
}
