/*
 * Main window of the volume viewer. It picks a dataset file, shows the header dimensions at once,
 * then builds a VolDataset that receives this form and can report back through the public progress
 * methods. loadingFinished fills in the dataset statistics and enables the slice viewer. It then
 * runs the gradient precalculation on the calling thread and only afterwards enables the scene
 * viewer. Both viewer windows get the shared volData and the bare file name, while the help menu
 * opens files under the directory captured at startup.
 */
using System;
using System.IO;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Threading;

namespace vol.gui
{
	public class VolPack : System.Windows.Forms.Form
	{
		
		/// <summary>
		/// Bare file name without its directory, handed to both viewer windows; empty until a file
		/// is chosen.
		/// </summary>
		private string fileName = "";
        /// <summary>
        /// Dataset shared by both viewers; null until the first load and replaced on each later
        /// load.
        /// </summary>
        private VolDataset volData;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Button bSliceViewer;
        private System.Windows.Forms.Button bSceneViewer;
        private System.Windows.Forms.Button bLoadData;
        private System.Windows.Forms.Label lWidth;
        private System.Windows.Forms.Label lHeight;
        private System.Windows.Forms.Label lDepth;
        private System.Windows.Forms.Label lMinVal;
        private System.Windows.Forms.Label lMaxVal;
        private System.Windows.Forms.Label lVoxel;
        private System.Windows.Forms.StatusBar statusBar;
        private System.Windows.Forms.Label lSize;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lLoadingFinished;
        private System.Windows.Forms.Label lCalculation;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem menuItem6;
        private string currDir = "";


		public VolPack()
		{
			//
			// Erforderlich für die Windows Form-Designerunterstützung
			//
			InitializeComponent();
			
			// Captured once at construction, so the help file paths stay tied to the start
			// directory even if the working directory changes later.
			currDir = System.IO.Directory.GetCurrentDirectory();
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are freed only on an explicit Dispose, not on the finalizer path
			// where disposing is false.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.bSliceViewer = new System.Windows.Forms.Button();
			this.bSceneViewer = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.bLoadData = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lSize = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.lVoxel = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.lMaxVal = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.lMinVal = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.lDepth = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.lHeight = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lWidth = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.lLoadingFinished = new System.Windows.Forms.Label();
			this.lCalculation = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// bSliceViewer
			// 
			this.bSliceViewer.Enabled = false;
			this.bSliceViewer.Location = new System.Drawing.Point(12, 24);
			this.bSliceViewer.Name = "bSliceViewer";
			this.bSliceViewer.Size = new System.Drawing.Size(104, 23);
			this.bSliceViewer.TabIndex = 0;
			this.bSliceViewer.Text = "Slice Viewer";
			this.bSliceViewer.Click += new System.EventHandler(this.bSliceViewer_Click);
			// 
			// bSceneViewer
			// 
			this.bSceneViewer.Enabled = false;
			this.bSceneViewer.Location = new System.Drawing.Point(12, 56);
			this.bSceneViewer.Name = "bSceneViewer";
			this.bSceneViewer.Size = new System.Drawing.Size(104, 23);
			this.bSceneViewer.TabIndex = 1;
			this.bSceneViewer.Text = "Scene Viewer";
			this.bSceneViewer.Click += new System.EventHandler(this.bSceneViewer_Click);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Filter = "VolDataset-Dateien|*.dat|Alle Dateien|*.*";
			this.openFileDialog1.Title = "Datensatz laden";
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(208, 56);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(112, 16);
			this.progressBar.TabIndex = 2;
			// 
			// bLoadData
			// 
			this.bLoadData.Location = new System.Drawing.Point(208, 24);
			this.bLoadData.Name = "bLoadData";
			this.bLoadData.Size = new System.Drawing.Size(104, 23);
			this.bLoadData.TabIndex = 3;
			this.bLoadData.Text = "Datensatz laden...";
			this.bLoadData.Click += new System.EventHandler(this.bLoadData_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.lSize);
			this.groupBox1.Controls.Add(this.label14);
			this.groupBox1.Controls.Add(this.lVoxel);
			this.groupBox1.Controls.Add(this.label12);
			this.groupBox1.Controls.Add(this.lMaxVal);
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.Controls.Add(this.lMinVal);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.lDepth);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.lHeight);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.lWidth);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(184, 192);
			this.groupBox1.TabIndex = 4;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Volumendatensatz";
			// 
			// lSize
			// 
			this.lSize.Location = new System.Drawing.Point(80, 120);
			this.lSize.Name = "lSize";
			this.lSize.Size = new System.Drawing.Size(72, 16);
			this.lSize.TabIndex = 13;
			this.lSize.Text = "-";
			this.lSize.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label14
			// 
			this.label14.Location = new System.Drawing.Point(16, 120);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(48, 16);
			this.label14.TabIndex = 12;
			this.label14.Text = "size:";
			// 
			// lVoxel
			// 
			this.lVoxel.Location = new System.Drawing.Point(80, 96);
			this.lVoxel.Name = "lVoxel";
			this.lVoxel.Size = new System.Drawing.Size(72, 16);
			this.lVoxel.TabIndex = 11;
			this.lVoxel.Text = "-";
			this.lVoxel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(16, 96);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(48, 16);
			this.label12.TabIndex = 10;
			this.label12.Text = "voxel:";
			// 
			// lMaxVal
			// 
			this.lMaxVal.Location = new System.Drawing.Point(80, 168);
			this.lMaxVal.Name = "lMaxVal";
			this.lMaxVal.Size = new System.Drawing.Size(72, 16);
			this.lMaxVal.TabIndex = 9;
			this.lMaxVal.Text = "-";
			this.lMaxVal.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(16, 168);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(48, 16);
			this.label10.TabIndex = 8;
			this.label10.Text = "maxVal:";
			// 
			// lMinVal
			// 
			this.lMinVal.Location = new System.Drawing.Point(80, 144);
			this.lMinVal.Name = "lMinVal";
			this.lMinVal.Size = new System.Drawing.Size(72, 16);
			this.lMinVal.TabIndex = 7;
			this.lMinVal.Text = "-";
			this.lMinVal.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(16, 144);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(48, 16);
			this.label8.TabIndex = 6;
			this.label8.Text = "minVal:";
			// 
			// lDepth
			// 
			this.lDepth.Location = new System.Drawing.Point(80, 72);
			this.lDepth.Name = "lDepth";
			this.lDepth.Size = new System.Drawing.Size(72, 16);
			this.lDepth.TabIndex = 5;
			this.lDepth.Text = "-";
			this.lDepth.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(16, 72);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(48, 16);
			this.label6.TabIndex = 4;
			this.label6.Text = "depth:";
			// 
			// lHeight
			// 
			this.lHeight.Location = new System.Drawing.Point(80, 48);
			this.lHeight.Name = "lHeight";
			this.lHeight.Size = new System.Drawing.Size(72, 16);
			this.lHeight.TabIndex = 3;
			this.lHeight.Text = "-";
			this.lHeight.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 48);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(48, 16);
			this.label4.TabIndex = 2;
			this.label4.Text = "height:";
			// 
			// lWidth
			// 
			this.lWidth.Location = new System.Drawing.Point(80, 24);
			this.lWidth.Name = "lWidth";
			this.lWidth.Size = new System.Drawing.Size(72, 16);
			this.lWidth.TabIndex = 1;
			this.lWidth.Text = "-";
			this.lWidth.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "width:";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.bSliceViewer);
			this.groupBox2.Controls.Add(this.bSceneViewer);
			this.groupBox2.Location = new System.Drawing.Point(200, 104);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(128, 96);
			this.groupBox2.TabIndex = 5;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Rendern";
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 200);
			this.statusBar.Name = "statusBar";
			this.statusBar.SizingGrip = false;
			this.statusBar.Size = new System.Drawing.Size(336, 22);
			this.statusBar.TabIndex = 6;
			this.statusBar.Text = "  kein Datensatz geladen";
			// 
			// lLoadingFinished
			// 
			this.lLoadingFinished.Location = new System.Drawing.Point(280, 72);
			this.lLoadingFinished.Name = "lLoadingFinished";
			this.lLoadingFinished.Size = new System.Drawing.Size(40, 16);
			this.lLoadingFinished.TabIndex = 7;
			this.lLoadingFinished.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lCalculation
			// 
			this.lCalculation.Location = new System.Drawing.Point(208, 72);
			this.lCalculation.Name = "lCalculation";
			this.lCalculation.Size = new System.Drawing.Size(64, 16);
			this.lCalculation.TabIndex = 8;
			this.lCalculation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem2,
																					  this.menuItem1});
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem4});
			this.menuItem2.Text = "Programm";
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 1;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem5,
																					  this.menuItem6,
																					  this.menuItem3});
			this.menuItem1.Text = "Hilfe";
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.Text = "Info";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 0;
			this.menuItem4.Text = "Beenden";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 0;
			this.menuItem5.Text = "Dokumentation";
			this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 1;
			this.menuItem6.Text = "API-Doc";
			this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
			// 
			// VolPack
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(336, 222);
			this.Controls.Add(this.lCalculation);
			this.Controls.Add(this.lLoadingFinished);
			this.Controls.Add(this.statusBar);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.bLoadData);
			this.Controls.Add(this.progressBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.Name = "VolPack";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "VolPack build";
			this.Load += new System.EventHandler(this.VolPack_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Der Haupteinstiegspunkt für die Anwendung.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Application.Run pumps messages and blocks until this form closes; the STAThread
			// attribute above is required for WinForms.
			Application.Run(new VolPack());
		}

		/// <summary>
		/// Reachable only after loadingFinished has enabled the button, and each new load disables
		/// it again in initLoadProcess.
		/// </summary>
		private void bSliceViewer_Click(object sender, System.EventArgs e)
		{
			SliceViewer slice = new SliceViewer(volData, fileName);
			slice.Show();
			System.Console.WriteLine("" + fileName);
		}

		private void VolPack_Load(object sender, System.EventArgs e)
		{
		}

		private void bLoadData_Click(object sender, System.EventArgs e)
		{
			if (openFileDialog1.ShowDialog() == DialogResult.OK) 
			{
				// The reset runs before the header is read, so a failed header leaves both viewers
				// disabled and the statistics at "-".
				initLoadProcess();
                FileInfo fi = new FileInfo(openFileDialog1.FileName);
                fileName = fi.Name;
                statusBar.Text = "  File: " + fi.Name;
                // Decimal megabytes: a file of 16,777,216 bytes shows as 16.777216 MB.
                lSize.Text = "" + (fi.Length / 1e6f) + " MB";
                int[] header = VolDataset.readHeader(openFileDialog1.FileName);
                // A null header ends the load here, and volData keeps whatever it held before.
                if (header == null)
                {
                    MessageBox.Show("Fehler beim Öffnen!", "Fehlermeldung");
                    return;
                }
                // The header gives width, height and depth in that order; printVolInfo later
                // overwrites these preview values.
                lWidth.Text = "" + header[0];
                lHeight.Text = "" + header[1];
                lDepth.Text = "" + header[2];
                System.Console.WriteLine("size: " + header[0] + " " + header[1] + " " + header[2]);
				volData = new VolDataset(openFileDialog1.FileName, this);

			}
		}

		private void initLoadProcess(){
			progressBar.Value = 0;
			lCalculation.Text = "loading..";
			lLoadingFinished.Text = "";
			bSliceViewer.Enabled = false;
			bSceneViewer.Enabled = false;
			lVoxel.Text = "-";
			lMinVal.Text = "-";
			lMaxVal.Text = "-";
		}

		/// <summary>
		/// progress must lie within the bar's range, 0 to 100 by default, or ProgressBar.Value
		/// throws.
		/// </summary>
		public void setLoadingProgress(int progress){
			progressBar.Value = progress;
			lLoadingFinished.Text = "" + progress + " %";
		}

		/// <summary>
		/// Same range rule as setLoadingProgress; calculation "x" with progress 40 shows as "x 40
		/// %".
		/// </summary>
		public void setCalculationProgress(int progress, string calculation){
			progressBar.Value = progress;
			lLoadingFinished.Text = "" + calculation + " " + progress + " %";
		}

		/// <summary>
		/// Order matters: the statistics need volData, the slice viewer opens before gradients
		/// exist, and the scene viewer is enabled only after calcAllGradients returns. Thread.Sleep
		/// holds the calling thread for 200 ms.
		/// </summary>
		public void loadingFinished(){
			lLoadingFinished.Text = "100 %";
			printVolInfo();
			Thread.Sleep(200);
			bSliceViewer.Enabled = true;
			startNormalPrecalculation();
			lCalculation.Text = "finished";
			bSceneViewer.Enabled = true;
		}

		private void startNormalPrecalculation(){
			progressBar.Value = 0;
			lCalculation.Text = "precalc..";
			// Runs synchronously and reports through setLoadingProgress, so the form stays
			// busy until this returns.
			volData.calcAllGradients(this);
			lLoadingFinished.Text = "100 %";
		}

		private void printVolInfo(){
			lWidth.Text = "" + volData.getWidth();
			lHeight.Text = "" + volData.getHeight();
			lDepth.Text = "" + volData.getDepth();
			// Grouped with '.' and no decimals, so 256 x 256 x 128 voxels shows as 8.388.608.
			NumberFormatInfo nf = new NumberFormatInfo();
			nf.NumberDecimalDigits = 0;
			nf.NumberGroupSeparator = ".";
			string count = String.Format(nf, "{0:n}", volData.getWidth() * volData.getHeight() * volData.getDepth());
			lVoxel.Text = "" + count;
			lMinVal.Text = "" + volData.getMinVal();
			lMaxVal.Text = "" + volData.getMaxVal();
		}

        private void bSceneViewer_Click(object sender, System.EventArgs e)
        {
			SceneViewer sv = new SceneViewer(volData, fileName);
			sv.Show();
        }

        private void menuItem4_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void menuItem3_Click(object sender, System.EventArgs e)
        {
            Info i = new Info();
            i.ShowDialog(this);
        }

        private void menuItem5_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Process.Start hands the path to the shell, and any failure, such as a missing
                // file, ends in the same message box.
                System.Diagnostics.Process.Start(currDir + "/Doku/doku1.htm");
            }
            catch (Exception)
            {
                MessageBox.Show("Fehler beim Öffnen!", "Fehlermeldung");
            }
        }

        private void menuItem6_Click(object sender, System.EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(currDir + "/Documentation.chm");
            }
            catch (Exception)
            {
                MessageBox.Show("Fehler beim Öffnen!", "Fehlermeldung");
            }
        }
	}
}
