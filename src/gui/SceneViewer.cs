/*
 * Shows a volume dataset through a ScenePanel that fills the area left of the right-docked control
 * panel and above the status bar, and passes the button, radio, checkbox and slider events to that
 * panel. The data constructor builds the panel from a VolDataset and opens a TransferDlg around
 * the panel's transfer function. Closing that dialog only hides it, so the same instance can be
 * shown again. A high-quality render starts a timer that adds 100 ms to the displayed time on each
 * tick until finishedRendering stops it. The status bar shows the volume dimensions and texture
 * resolution once both the dataset and the panel exist.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using vol;
using vol.transfer;
namespace vol.gui
{
	public class SceneViewer : Form
	{
	    private String fileName  = "";
	    private float res = 1; 
	    /// <summary>
	    /// Degrees-to-radians factor, for example 90 * gradRad is about 1.5708.
	    /// </summary>
	    const float gradRad = (float) (System.Math.PI / 180.0);
	    private ScenePanel scenePanel = null;
	    private VolDataset volData; 
	    private TransferDlg transferDlg;


		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button bZoomIn;
		private System.Windows.Forms.Button b11;
		private System.Windows.Forms.Button bFull;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Button bZoomOut;
		private System.Windows.Forms.Button bTransfer;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.StatusBarPanel pDataRes;
		private System.Windows.Forms.StatusBarPanel pImageRes;
		private System.Windows.Forms.RadioButton rbAverage;
		private System.Windows.Forms.RadioButton rbComp;
		private System.Windows.Forms.RadioButton rbFirstHit;
		private System.Windows.Forms.RadioButton rbMIP;
		private System.Windows.Forms.CheckBox cShading;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.StatusBarPanel pTime;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Button bImage;
		private System.Windows.Forms.Button bToggleView;
		private System.Windows.Forms.CheckBox cGradient;
		private System.Windows.Forms.TrackBar trackBar1;
		private System.ComponentModel.IContainer components;
        
		public SceneViewer()
		{

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Both calls return at once in this constructor: the first because scenePanel is still
			// null, the second because volData is never set here.
			printStatusBar();
			scenePanel = new ScenePanel();
			scenePanel.Parent = this;
		    // Width is the control panel's left edge and height is the status bar's top edge, so
		    // at designer size the scene area is 392 x 360.
		    scenePanel.SetBounds(0,0,panel1.Location.X,statusBar.Location.Y);
		    Controls.Add(scenePanel);
		    
		    transferDlg = new TransferDlg();
		    transferDlg.Owner = this;
			printStatusBar();
		}
		
		public SceneViewer(VolDataset volData, String fileName)
		{
		
		    //
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.volData = volData;
			// InitializeComponent must run first because the bounds below read panel1 and
			// statusBar, which it creates.
			scenePanel = new ScenePanel(volData);
			scenePanel.Parent = this;
		    scenePanel.SetBounds(0,0,panel1.Location.X,statusBar.Location.Y);
		    Controls.Add(scenePanel);
		    this.fileName = fileName;
		    Text = "SceneViewer build - "+fileName;
		    scenePanel.fullScreen();
		    // The transfer function is cast to LinearFkt, and the cast throws if the panel returns
		    // another transfer type.
		    TransferPanel tp = new TransferPanel((LinearFkt) scenePanel.getTransferFktRef(),scenePanel); 
		    transferDlg = new TransferDlg(tp);
		    transferDlg.Owner = this;
		    // Hooked so that closing the dialog can be cancelled, which keeps transferDlg usable
		    // for later bTransfer_Click calls.
		    transferDlg.Closing += new System.ComponentModel.CancelEventHandler(this.transferDlg_Closing);
		    scenePanel.Focus();
		}
		
		private void printStatusBar() {
		    // Needs both the dataset and the panel, because the second line reads the panel's
		    // texture size.
		    if (volData == null || scenePanel == null) return;
		    pDataRes.Text = "volume: "+ volData.getWidth()+ " x " +  volData.getHeight() + " x "+ volData.getDepth();
		    Texture2D tex = scenePanel.getTexRef();
		    pImageRes.Text ="res: " + tex.getWidth() + " x " + tex.getHeight();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.pDataRes = new System.Windows.Forms.StatusBarPanel();
			this.pImageRes = new System.Windows.Forms.StatusBarPanel();
			this.pTime = new System.Windows.Forms.StatusBarPanel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.cShading = new System.Windows.Forms.CheckBox();
			this.cGradient = new System.Windows.Forms.CheckBox();
			this.bTransfer = new System.Windows.Forms.Button();
			this.bImage = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.bZoomOut = new System.Windows.Forms.Button();
			this.b11 = new System.Windows.Forms.Button();
			this.bFull = new System.Windows.Forms.Button();
			this.bZoomIn = new System.Windows.Forms.Button();
			this.bToggleView = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rbMIP = new System.Windows.Forms.RadioButton();
			this.rbAverage = new System.Windows.Forms.RadioButton();
			this.rbComp = new System.Windows.Forms.RadioButton();
			this.rbFirstHit = new System.Windows.Forms.RadioButton();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.trackBar1 = new System.Windows.Forms.TrackBar();
			((System.ComponentModel.ISupportInitialize)(this.pDataRes)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pImageRes)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pTime)).BeginInit();
			this.panel1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
			this.SuspendLayout();
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 360);
			this.statusBar.Name = "statusBar";
			this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						 this.pDataRes,
																						 this.pImageRes,
																						 this.pTime});
			this.statusBar.ShowPanels = true;
			this.statusBar.Size = new System.Drawing.Size(488, 22);
			this.statusBar.SizingGrip = false;
			this.statusBar.TabIndex = 1;
			this.statusBar.Text = "statusBar1";
			// 
			// pDataRes
			// 
			this.pDataRes.Text = "dat:";
			this.pDataRes.Width = 130;
			// 
			// pImageRes
			// 
			this.pImageRes.Text = "res:";
			this.pImageRes.Width = 80;
			// 
			// pTime
			// 
			this.pTime.Text = "time:";
			this.pTime.Width = 90;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.groupBox3);
			this.panel1.Controls.Add(this.groupBox2);
			this.panel1.Controls.Add(this.groupBox1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel1.Location = new System.Drawing.Point(392, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(96, 360);
			this.panel1.TabIndex = 2;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.cShading);
			this.groupBox3.Controls.Add(this.cGradient);
			this.groupBox3.Controls.Add(this.bTransfer);
			this.groupBox3.Controls.Add(this.bImage);
			this.groupBox3.Location = new System.Drawing.Point(8, 240);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(80, 120);
			this.groupBox3.TabIndex = 9;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Options";
			// 
			// cShading
			// 
			this.cShading.Location = new System.Drawing.Point(8, 88);
			this.cShading.Name = "cShading";
			this.cShading.Size = new System.Drawing.Size(64, 24);
			this.cShading.TabIndex = 1;
			this.cShading.Text = "shading";
			this.cShading.CheckedChanged += new System.EventHandler(this.cShading_CheckedChanged);
			// 
			// cGradient
			// 
			this.cGradient.Enabled = false;
			this.cGradient.Location = new System.Drawing.Point(8, 64);
			this.cGradient.Name = "cGradient";
			this.cGradient.Size = new System.Drawing.Size(64, 24);
			this.cGradient.TabIndex = 0;
			this.cGradient.Text = "gradient";
			this.cGradient.CheckedChanged += new System.EventHandler(this.cGradient_CheckedChanged);
			// 
			// bTransfer
			// 
			this.bTransfer.Location = new System.Drawing.Point(8, 16);
			this.bTransfer.Name = "bTransfer";
			this.bTransfer.Size = new System.Drawing.Size(64, 23);
			this.bTransfer.TabIndex = 10;
			this.bTransfer.Text = "transfer";
			this.bTransfer.Click += new System.EventHandler(this.bTransfer_Click);
			this.bTransfer.MouseHover += new System.EventHandler(this.bTransfer_MouseHover);
			// 
			// bImage
			// 
			this.bImage.Location = new System.Drawing.Point(8, 40);
			this.bImage.Name = "bImage";
			this.bImage.Size = new System.Drawing.Size(64, 23);
			this.bImage.TabIndex = 11;
			this.bImage.Text = "image";
			this.bImage.Click += new System.EventHandler(this.bImage_Click);
			this.bImage.MouseHover += new System.EventHandler(this.bImage_MouseHover);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.bZoomOut);
			this.groupBox2.Controls.Add(this.b11);
			this.groupBox2.Controls.Add(this.bFull);
			this.groupBox2.Controls.Add(this.bZoomIn);
			this.groupBox2.Controls.Add(this.bToggleView);
			this.groupBox2.Location = new System.Drawing.Point(8, 136);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(80, 96);
			this.groupBox2.TabIndex = 8;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Extend";
			// 
			// bZoomOut
			// 
			this.bZoomOut.Location = new System.Drawing.Point(40, 16);
			this.bZoomOut.Name = "bZoomOut";
			this.bZoomOut.Size = new System.Drawing.Size(32, 23);
			this.bZoomOut.TabIndex = 5;
			this.bZoomOut.Text = "-";
			this.bZoomOut.Click += new System.EventHandler(this.bZoomOut_Click);
			// 
			// b11
			// 
			this.b11.Location = new System.Drawing.Point(8, 40);
			this.b11.Name = "b11";
			this.b11.Size = new System.Drawing.Size(32, 23);
			this.b11.TabIndex = 6;
			this.b11.Text = "1:1";
			this.b11.Click += new System.EventHandler(this.b11_Click);
			// 
			// bFull
			// 
			this.bFull.Location = new System.Drawing.Point(40, 40);
			this.bFull.Name = "bFull";
			this.bFull.Size = new System.Drawing.Size(32, 23);
			this.bFull.TabIndex = 7;
			this.bFull.Text = "full";
			this.bFull.Click += new System.EventHandler(this.bFull_Click);
			// 
			// bZoomIn
			// 
			this.bZoomIn.Location = new System.Drawing.Point(8, 16);
			this.bZoomIn.Name = "bZoomIn";
			this.bZoomIn.Size = new System.Drawing.Size(32, 23);
			this.bZoomIn.TabIndex = 3;
			this.bZoomIn.Text = "+";
			this.bZoomIn.Click += new System.EventHandler(this.bZoomIn_Click);
			// 
			// bToggleView
			// 
			this.bToggleView.Location = new System.Drawing.Point(8, 64);
			this.bToggleView.Name = "bToggleView";
			this.bToggleView.Size = new System.Drawing.Size(64, 23);
			this.bToggleView.TabIndex = 8;
			this.bToggleView.Text = "sceView";
			this.bToggleView.Click += new System.EventHandler(this.bToggleView_Click);
			this.bToggleView.MouseHover += new System.EventHandler(this.bToggleView_MouseHover);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.rbMIP);
			this.groupBox1.Controls.Add(this.rbAverage);
			this.groupBox1.Controls.Add(this.rbComp);
			this.groupBox1.Controls.Add(this.rbFirstHit);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(80, 120);
			this.groupBox1.TabIndex = 4;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Method";
			// 
			// rbMIP
			// 
			this.rbMIP.Checked = true;
			this.rbMIP.Location = new System.Drawing.Point(8, 88);
			this.rbMIP.Name = "rbMIP";
			this.rbMIP.Size = new System.Drawing.Size(64, 24);
			this.rbMIP.TabIndex = 3;
			this.rbMIP.TabStop = true;
			this.rbMIP.Text = "MIP";
			this.rbMIP.CheckedChanged += new System.EventHandler(this.rbMIP_CheckedChanged);
			// 
			// rbAverage
			// 
			this.rbAverage.Location = new System.Drawing.Point(8, 64);
			this.rbAverage.Name = "rbAverage";
			this.rbAverage.Size = new System.Drawing.Size(64, 24);
			this.rbAverage.TabIndex = 2;
			this.rbAverage.Text = "Average";
			this.rbAverage.CheckedChanged += new System.EventHandler(this.rbAverage_CheckedChanged);
			// 
			// rbComp
			// 
			this.rbComp.Location = new System.Drawing.Point(8, 40);
			this.rbComp.Name = "rbComp";
			this.rbComp.Size = new System.Drawing.Size(64, 24);
			this.rbComp.TabIndex = 1;
			this.rbComp.Text = "Compos";
			this.rbComp.CheckedChanged += new System.EventHandler(this.rbComp_CheckedChanged);
			// 
			// rbFirstHit
			// 
			this.rbFirstHit.Location = new System.Drawing.Point(8, 16);
			this.rbFirstHit.Name = "rbFirstHit";
			this.rbFirstHit.Size = new System.Drawing.Size(64, 24);
			this.rbFirstHit.TabIndex = 0;
			this.rbFirstHit.Text = "First Hit";
			this.rbFirstHit.CheckedChanged += new System.EventHandler(this.rbFirstHit_CheckedChanged);
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// trackBar1
			// 
			this.trackBar1.Location = new System.Drawing.Point(392, 360);
			this.trackBar1.Name = "trackBar1";
			this.trackBar1.Size = new System.Drawing.Size(96, 45);
			this.trackBar1.TabIndex = 3;
			this.trackBar1.Value = 3;
			this.trackBar1.Visible = false;
			this.trackBar1.Scroll += new System.EventHandler(this.trackBar1_Scroll);
			// 
			// SceneViewer
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(488, 382);
			this.Controls.Add(this.trackBar1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.statusBar);
			this.Name = "SceneViewer";
			this.Text = "SceneViewer build";
			this.Resize += new System.EventHandler(this.SceneViewer_Resize);
			this.Click += new System.EventHandler(this.SceneViewer_Click);
			this.Load += new System.EventHandler(this.SceneViewer_Load);
			((System.ComponentModel.ISupportInitialize)(this.pDataRes)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pImageRes)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pTime)).EndInit();
			this.panel1.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new SliceViewer());
		}

        /// <summary>
        /// Test for a resize event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SceneViewer_Resize(object sender, System.EventArgs e)
        {

            // panel1 is docked right, so its X follows the form width and the scene area grows or
            // shrinks with it.
            scenePanel.SetBounds(0, 0, panel1.Location.X, statusBar.Location.Y);
        }

        private void SceneViewer_Load(object sender, System.EventArgs e)
        {
		scenePanel.Focus();	
		printStatusBar();
        }
        
	/// <summary>
	/// Stops the timer started by bImage_Click, which freezes the time last written to pTime.
	/// </summary>
	public void finishedRendering() {
	    timer1.Stop();
	}
	
        /// <summary>
        /// Uses the same format as printStatusBar, so either call can refresh the resolution panel.
        /// </summary>
        public void showImgRes(int width, int height) {
		    pImageRes.Text = "res: "+width+" x "+height;
	}

	private void SceneViewer_Click(object sender, System.EventArgs e)
	{
	    scenePanel.Focus();
	}

	private void b11_Click(object sender, System.EventArgs e)
	{
	    scenePanel.image11();
	}


	private void hScrollBar1_ValueChanged(object sender, System.EventArgs e)
	{
	
	}

	private void bZoomIn_Click(object sender, System.EventArgs e)
	{
	    scenePanel.zoomIn();
	}

	private void bZoomOut_Click(object sender, System.EventArgs e)
	{
	    scenePanel.zoomOut();
	}

	private void bFull_Click(object sender, System.EventArgs e)
	{
	    scenePanel.fullScreen();
	}
	
	private void rbFirstHit_CheckedChanged(object sender, System.EventArgs e)
	{
	     // CheckedChanged fires on both the button being cleared and the one being set, so the
	     // method is only set by the newly checked button.
	     if(rbFirstHit.Checked) {
	        scenePanel.setRenderMethod(ScenePanel.method.FIRST_HIT);
	     }
	}

	private void rbComp_CheckedChanged(object sender, System.EventArgs e)
	{
	    // The gradient option belongs to compositing only: leaving compositing disables the
	    // checkbox and hides the slider.
	    if(!rbComp.Checked) {
	        cGradient.Enabled = false;
                trackBar1.Visible = false;	        
            } else {
                cGradient.Enabled = true;
            }
	    if(rbComp.Checked) {
	        // Clearing the checkbox fires cGradient_CheckedChanged when it was checked, which
	        // turns gradient calculation off and hides the slider before compositing starts.
	        cGradient.Checked = false;
	        // Resets the slider to its designer value 3, which trackBar1_Scroll turns into 0.3;
	        // setting Value from code does not raise Scroll.
	        trackBar1.Value = 3;
	        scenePanel.setRenderMethod(ScenePanel.method.COMPOSITING);
	    }
	}
	
	private void rbAverage_CheckedChanged(object sender, System.EventArgs e)
	{
	    if(rbAverage.Checked) {
	       scenePanel.setRenderMethod(ScenePanel.method.AVERAGE);
	     }
	}

	private void cGradient_CheckedChanged(object sender, System.EventArgs e)
	{
	    scenePanel.setGradientCalc(cGradient.Checked);
	    // The slider is shown only while gradient calculation is on.
	    trackBar1.Visible = cGradient.Checked;
	}

	
	private void cShading_CheckedChanged(object sender, System.EventArgs e)
	{
	    scenePanel.setPhongShading(cShading.Checked);
	}

	
	private void numericUpDown1_ValueChanged(object sender, System.EventArgs e)
	{
	
	}

	private void button2_Click(object sender, System.EventArgs e)
	{
	
	}

	private void button1_Click(object sender, System.EventArgs e)
	{
	
	}
	
	private void bTransfer_Click(object sender, System.EventArgs e)
	{
	    // The dialog lives for the form's lifetime, and Show brings the same hidden instance back.
	    transferDlg.Show();
	}
	
	private void transferDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
	{
	    transferDlg.Hide();
	    // Cancelling the close keeps the dialog object alive so it can be reused.
	    e.Cancel = true;
	}

	private void cBlend_CheckedChanged(object sender, System.EventArgs e)
	{
	
	}

	private void rbMIP_CheckedChanged(object sender, System.EventArgs e)
	{
	   if(rbMIP.Checked) {
	      scenePanel.setRenderMethod(ScenePanel.method.MIP);
	    }
	}

	private void bImage_Click(object sender, System.EventArgs e)
	{
	    // Resetting before Start makes each render's time count from zero.
	    renderTime = 0;
	    pTime.Text = "time: 0ms";
	    timer1.Start();
	    scenePanel.renderHighQuality();
	}

	private void bToggleView_Click(object sender, System.EventArgs e)
	{
	    int viewMode = scenePanel.getViewMode();
	    // Only scene and image view are toggled; any other mode leaves the view and the button text
	    // unchanged. The button text names the mode the next click switches to.
	    if(viewMode == ScenePanel.IMAGE) {
	        scenePanel.setViewMode(ScenePanel.SCENE);
	        bToggleView.Text = "imgView";
	    }
	    else if(viewMode == ScenePanel.SCENE) {
	        scenePanel.setViewMode(ScenePanel.IMAGE);
                bToggleView.Text = "sceView";
            }
	    
	}

	private void hSliceBar_MouseHover(object sender, System.EventArgs e)
	{
	    Console.WriteLine("move");
	}

	private void SceneViewer_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
	{
	    Console.WriteLine(e.KeyCode);
	}

		private int renderTime = 0;

	private void timer1_Tick(object sender, System.EventArgs e)
	{
	    // Adds 100 per tick, which matches the Windows Forms timer's default 100 ms interval since
	    // no Interval is set.
	    renderTime+=100;
	    pTime.Text = "time: "+renderTime+"ms";
	}

	private void bImage_MouseHover(object sender, System.EventArgs e)
	{
	    // Registers the tooltip text on hover, and the ToolTip component then shows it.
	    toolTip1.SetToolTip(bImage,"render high quality image");
	}

	private void bTransfer_MouseHover(object sender, System.EventArgs e)
	{
	    toolTip1.SetToolTip(bTransfer,"edit transfer function");
	}

	private void bToggleView_MouseHover(object sender, System.EventArgs e)
	{
	    toolTip1.SetToolTip(bToggleView,"switch scene/image view");
	}

	private void trackBar1_Scroll(object sender, System.EventArgs e)
	{
	    // With the TrackBar's default 0 to 10 range this passes 0.0 to 1.0, for example a value of
	    // 3 gives 0.3.
	    scenePanel.setGradientDependency(trackBar1.Value/10f);
	}	
	}
}
