/*
 * Hosts a window that shows one slice of a volume at a time. A SlicePanel fills the area to the
 * left of the docked control panel and above the slice scroll bar, and the controls pass their
 * input to it. The slice bar's range follows the chosen axis, and its scroll events move the panel
 * to the new slice and update the status bar. The zoom and option controls call the matching panel
 * methods. The viewer owns a TransferDlg built on the slice panel's transfer function, which is
 * hidden rather than closed so the same dialog can be shown again; the parameterless constructor,
 * used by Main, leaves volData null.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using vol.slice;

namespace vol.gui
{
    /// <summary>
    /// Viewer showing single slices of a volume dataset.
    /// </summary>
    public class SliceViewer : System.Windows.Forms.Form
    {
        /// <summary>
        /// Null when the window is built by the parameterless constructor; printStatusBar checks
        /// for this.
        /// </summary>
        private VolDataset  volData;
        private string      fileName    = "";
        /// <summary>
        /// Counts the resolution doublings done by button2_Click, starting at 1; doubling stops
        /// once it reaches 3.
        /// </summary>
        private float       res         = 1;
        private SlicePanel  slicePanel  = null;

        /// <summary>
        /// Created once per viewer and hidden on close, so the same dialog and panel are shown on
        /// each bTransfer click.
        /// </summary>
        private TransferDlg transferDlg;

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton3;
        private System.Windows.Forms.Button bZoomIn;
        private System.Windows.Forms.Button b11;
        private System.Windows.Forms.Button bFull;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button bZoomOut;
        private System.Windows.Forms.CheckBox cTrilinear;
        private System.Windows.Forms.CheckBox cInvert;
        private System.Windows.Forms.CheckBox cBlend;
        private System.Windows.Forms.Button bTransfer;
        private System.Windows.Forms.HScrollBar hSliceBar;
        private System.Windows.Forms.StatusBar statusBar;
        private System.Windows.Forms.StatusBarPanel pDataRes;
        private System.Windows.Forms.StatusBarPanel pImageRes;
        private System.Windows.Forms.StatusBarPanel pSlice;
        
        private System.Windows.Forms.StatusBarPanel pIntensity;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public SliceViewer()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Runs before any volume is loaded; with no volData the status bar keeps its
            // placeholder text.
            printStatusBar();

            // The slice panel is not docked, so its bounds are set by hand to the free area: from
            // the left edge to panel1, and from the top to the slice bar. SliceViewer_Resize
            // repeats this.
            slicePanel = new SlicePanel();
            slicePanel.Parent = this;
            slicePanel.SetBounds(0,0,panel1.Location.X,hSliceBar.Location.Y);
            Controls.Add(slicePanel);

            transferDlg    = new TransferDlg();
            transferDlg.Owner = this;
            printStatusBar();
        }
        /// <summary>
        /// Needs a non-null dataset. Its depth sets the first slice range because the z-slices
        /// button starts checked.
        /// </summary>
        public SliceViewer(VolDataset volData,string fileName)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Stored so printStatusBar and the axis buttons can read the volume's sizes later.
            this.volData = volData;
        
            slicePanel = new SlicePanel(volData);
            slicePanel.Parent = this;
            slicePanel.SetBounds(0,0,panel1.Location.X,hSliceBar.Location.Y);
            Controls.Add(slicePanel);

            this.fileName = fileName; 
            this.Text = "SliceViewer build - " + fileName;
            hSliceBar.Minimum = 0;
            // One step per slice index, so a depth of 34 gives values 0 to 33.
            hSliceBar.Maximum = volData.getDepth()-1;
            // The largest value a user can reach on a scroll bar is Maximum - LargeChange + 1, so
            // a LargeChange of 1 lets the last slice be reached.
            hSliceBar.LargeChange = 1;
            slicePanel.fullScreen();

            // The cast throws InvalidCastException if the slice panel's transfer function is not a
            // LinearFkt.
            TransferPanel tp = new TransferPanel((vol.transfer.LinearFkt) slicePanel.getTransferFktRef(),
                                                  slicePanel);
            transferDlg      = new TransferDlg(tp);
            transferDlg.Owner = this;
            // Runs alongside the dialog's own Closing handler; both hide the dialog and cancel the
            // close.
            transferDlg.Closing += new System.ComponentModel.CancelEventHandler(this.transferDlg_Closing);
            slicePanel.Focus();
        }

        /// <summary>
        /// Fills the volume size, texture size and current slice fields from volData and the slice
        /// controller; without a dataset it leaves them as they are.
        /// </summary>
        private void printStatusBar(){
            if (volData == null || slicePanel == null) return;
            pDataRes.Text = "volume: " + volData.getWidth()
                + " x " + volData.getHeight() + " x " 
                + volData.getDepth();
            SliceController sCntrl = slicePanel.getSliceControllerRef();
            pImageRes.Text = "res: "+ sCntrl.getTexWidth()
                        + " x " + sCntrl.getTexHeight();
            // Uses the bar's current value as the slice index shown.
            pSlice.Text    = "slice: " + hSliceBar.Value;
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
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.pDataRes = new System.Windows.Forms.StatusBarPanel();
            this.pImageRes = new System.Windows.Forms.StatusBarPanel();
            this.pSlice = new System.Windows.Forms.StatusBarPanel();
            this.pIntensity = new System.Windows.Forms.StatusBarPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.cInvert = new System.Windows.Forms.CheckBox();
            this.cTrilinear = new System.Windows.Forms.CheckBox();
            this.cBlend = new System.Windows.Forms.CheckBox();
            this.bTransfer = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.bZoomOut = new System.Windows.Forms.Button();
            this.b11 = new System.Windows.Forms.Button();
            this.bFull = new System.Windows.Forms.Button();
            this.bZoomIn = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.hSliceBar = new System.Windows.Forms.HScrollBar();
            ((System.ComponentModel.ISupportInitialize)(this.pDataRes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pImageRes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pSlice)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pIntensity)).BeginInit();
            this.panel1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 344);
            this.statusBar.Name = "statusBar";
            this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
                                                                                          this.pDataRes,
                                                                                          this.pImageRes,
                                                                                          this.pSlice,
                                                                                          this.pIntensity});
            this.statusBar.ShowPanels = true;
            this.statusBar.Size = new System.Drawing.Size(464, 22);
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
            // pSlice
            // 
            this.pSlice.Text = "slice:";
            this.pSlice.Width = 60;
            // 
            // pIntensity
            // 
            this.pIntensity.Text = "intensity:";
            this.pIntensity.Width = 90;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox3);
            this.panel1.Controls.Add(this.groupBox2);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(368, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(96, 344);
            this.panel1.TabIndex = 2;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.cInvert);
            this.groupBox3.Controls.Add(this.cTrilinear);
            this.groupBox3.Controls.Add(this.cBlend);
            this.groupBox3.Controls.Add(this.bTransfer);
            this.groupBox3.Location = new System.Drawing.Point(8, 192);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(80, 120);
            this.groupBox3.TabIndex = 9;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Options";
            // 
            // cInvert
            // 
            this.cInvert.Location = new System.Drawing.Point(8, 64);
            this.cInvert.Name = "cInvert";
            this.cInvert.Size = new System.Drawing.Size(64, 24);
            this.cInvert.TabIndex = 1;
            this.cInvert.Text = "invert";
            this.cInvert.CheckedChanged += new System.EventHandler(this.cInvert_CheckedChanged);
            // 
            // cTrilinear
            // 
            this.cTrilinear.Location = new System.Drawing.Point(8, 40);
            this.cTrilinear.Name = "cTrilinear";
            this.cTrilinear.Size = new System.Drawing.Size(64, 24);
            this.cTrilinear.TabIndex = 0;
            this.cTrilinear.Text = "trilinear";
            this.cTrilinear.CheckedChanged += new System.EventHandler(this.cTrilinear_CheckedChanged);
            // 
            // cBlend
            // 
            this.cBlend.Location = new System.Drawing.Point(8, 88);
            this.cBlend.Name = "cBlend";
            this.cBlend.Size = new System.Drawing.Size(64, 24);
            this.cBlend.TabIndex = 2;
            this.cBlend.Text = "blend";
            this.cBlend.CheckedChanged += new System.EventHandler(this.cBlend_CheckedChanged);
            // 
            // bTransfer
            // 
            this.bTransfer.Location = new System.Drawing.Point(8, 16);
            this.bTransfer.Name = "bTransfer";
            this.bTransfer.Size = new System.Drawing.Size(64, 23);
            this.bTransfer.TabIndex = 10;
            this.bTransfer.Text = "transfer";
            this.bTransfer.Click += new System.EventHandler(this.bTransfer_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.bZoomOut);
            this.groupBox2.Controls.Add(this.b11);
            this.groupBox2.Controls.Add(this.bFull);
            this.groupBox2.Controls.Add(this.bZoomIn);
            this.groupBox2.Location = new System.Drawing.Point(8, 112);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(80, 72);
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
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButton3);
            this.groupBox1.Controls.Add(this.radioButton2);
            this.groupBox1.Controls.Add(this.radioButton1);
            this.groupBox1.Location = new System.Drawing.Point(8, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(80, 96);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Slice-Stack";
            // 
            // radioButton3
            // 
            this.radioButton3.Location = new System.Drawing.Point(8, 64);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.Size = new System.Drawing.Size(64, 24);
            this.radioButton3.TabIndex = 2;
            this.radioButton3.Text = "x-slices";
            this.radioButton3.CheckedChanged += new System.EventHandler(this.radioButton3_CheckedChanged);
            // 
            // radioButton2
            // 
            this.radioButton2.Location = new System.Drawing.Point(8, 40);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(64, 24);
            this.radioButton2.TabIndex = 1;
            this.radioButton2.Text = "y-slices";
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
            // 
            // radioButton1
            // 
            this.radioButton1.Checked = true;
            this.radioButton1.Location = new System.Drawing.Point(8, 16);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(64, 24);
            this.radioButton1.TabIndex = 0;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "z-slices";
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // hSliceBar
            // 
            this.hSliceBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.hSliceBar.Location = new System.Drawing.Point(0, 328);
            this.hSliceBar.Maximum = 33;
            this.hSliceBar.Name = "hSliceBar";
            this.hSliceBar.Size = new System.Drawing.Size(368, 16);
            this.hSliceBar.TabIndex = 4;
            this.hSliceBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hSliceBar_Scroll);
            // 
            // SliceViewer
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(464, 366);
            this.Controls.Add(this.hSliceBar);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.statusBar);
            this.Name = "SliceViewer";
            this.Text = "SliceViewer build";
            this.Resize += new System.EventHandler(this.SliceViewer_Resize);
            this.Click += new System.EventHandler(this.SliceViewer_Click);
            this.Load += new System.EventHandler(this.SliceViewer_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pDataRes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pImageRes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pSlice)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pIntensity)).EndInit();
            this.panel1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main() 
        {
            Application.Run(new SliceViewer());
        }


        private void SliceViewer_Resize(object sender, System.EventArgs e)
        {
            // panel1 docks right and hSliceBar docks bottom, so their positions change with the
            // window size, and the undocked slice panel is refit to the area they leave.
            slicePanel.SetBounds(0,0,panel1.Location.X,hSliceBar.Location.Y);

        }

        private void SliceViewer_Load(object sender, System.EventArgs e)
        {
            // For a viewer built with a dataset, this fills the status bar fields once the form
            // loads.
            printStatusBar();
            slicePanel.MouseMove += new MouseEventHandler(slicePanel_MouseMove);
        }

        private void slicePanel_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
        }

        public void showIntensity(float intensity){
            // Uses the float's default formatting, so 0.5 is shown as "intensity: 0.5".
            pIntensity.Text = "intensity: " + intensity;
        }
        
        public void showSlice(int slice){
            pSlice.Text = "slice: " + slice;
            // Setting Value outside Minimum..Maximum throws ArgumentOutOfRangeException. A change
            // made in code does not raise Scroll, so moveToSlice is not called again from here.
            hSliceBar.Value = slice;
        }

        public void showImgRes(int width, int height){
            pImageRes.Text = "res: "+width+" x "+height;
        }

        private void SliceViewer_Click(object sender, System.EventArgs e)
        {
            slicePanel.Focus();
        }

        private void b11_Click(object sender, System.EventArgs e)
        {
            slicePanel.image11();
        }

        private void hScrollBar1_ValueChanged(object sender, System.EventArgs e)
        {
            slicePanel.moveToSlice(hSliceBar.Value);
            Console.WriteLine("max: "+hSliceBar.Maximum);
            pSlice.Text    = "slice: " + hSliceBar.Value;
        }

        private void bZoomIn_Click(object sender, System.EventArgs e)
        {
            slicePanel.zoomIn();
        }

        private void bZoomOut_Click(object sender, System.EventArgs e)
        {
            slicePanel.zoomOut();
        }

        private void bFull_Click(object sender, System.EventArgs e)
        {
            slicePanel.fullScreen();
        }

        private void radioButton1_CheckedChanged(object sender, System.EventArgs e)
        {
            // Each axis button sets the slice range to the volume's size along that axis minus
            // one, then switches the panel's slice direction: z uses the depth, y the height and x
            // the width.
            hSliceBar.Maximum = volData.getDepth()-1;
            slicePanel.zSlices();
        }

        private void radioButton2_CheckedChanged(object sender, System.EventArgs e)
        {
            hSliceBar.Maximum = volData.getHeight()-1;
            slicePanel.ySlices();
        }

        private void radioButton3_CheckedChanged(object sender, System.EventArgs e)
        {
            hSliceBar.Maximum = volData.getWidth()-1;
            slicePanel.xSlices();
        }

        private void hSliceBar_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
        {
            // NewValue is the position the thumb is moving to, because Value may not be updated
            // yet when Scroll is raised.
            pSlice.Text    = "slice: " + e.NewValue;
            slicePanel.moveToSlice(e.NewValue);
        }

        private void cTrilinear_CheckedChanged(object sender, System.EventArgs e)
        {
            // A checked box selects trilinear sampling; an unchecked box selects nearest-neighbour
            // sampling.
            if(cTrilinear.Checked){
                slicePanel.setSampleMode(SliceRender.TRILINEAR);
            }
            else{
                slicePanel.setSampleMode(SliceRender.NEAREST);
            }
        }

        private void cInvert_CheckedChanged(object sender, System.EventArgs e)
        {
            slicePanel.setInverted(cInvert.Checked);
        }

        private void numericUpDown1_ValueChanged(object sender, System.EventArgs e)
        {
            
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
            // Each press doubles the resolution on all three axes. res goes from 1 to 2 to 3, so
            // there are at most two doublings, a factor of 4 per axis.
            if(res<3){
                slicePanel.getSliceControllerRef().scaleResolution(2.0f,2.0f,2.0f);
                res = res+1;
                // Repaints the panel right away at the new resolution.
                slicePanel.Refresh();
            }
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            if(res>1){
                slicePanel.getSliceControllerRef().scaleResolution( 0.5f, 0.5f, 0.5f );
                slicePanel.Refresh();
            }            
        }

        private void bTransfer_Click(object sender, System.EventArgs e)
        {
            transferDlg.Show();            
        }

        private void transferDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling keeps the dialog and its panel alive for the next bTransfer click.
            transferDlg.Hide();
            e.Cancel = true;
        }

        private void cBlend_CheckedChanged(object sender, System.EventArgs e)
        {
            slicePanel.setBlending(cBlend.Checked);
        }

    }
}
