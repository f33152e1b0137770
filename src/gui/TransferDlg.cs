/*
 * Provides a window for editing a transfer function, with a TransferPanel filling the window above
 * a bottom strip that holds save and load buttons. The panel is either created here or passed in
 * by the caller, as SliceViewer does with one built on its slice panel. The buttons pick a file
 * through dialogs filtered to *.tf and hand the path to the panel's save or load method, showing
 * any exception in a message box. Closing an owned dialog only hides it.
 */
using System;
using System.Drawing; 
using System.ComponentModel; 
using System.Windows.Forms;

namespace vol.gui{
/// <summary>
/// Dialog zum Bearbeiten der Transferfunktion.
/// </summary>
public class TransferDlg : System.Windows.Forms.Form
{
	private System.Windows.Forms.ColorDialog colorDialog1;
	private System.Windows.Forms.Button button1;

	/// <summary>
	/// Erforderliche Designervariable.
	/// </summary>
	private System.ComponentModel.Container components = null;
    private System.Windows.Forms.Button button2;
    private System.Windows.Forms.Panel panel1;
    /// <summary>
    /// Set by either constructor, and both dock it to fill the window.
    /// </summary>
    private TransferPanel tfPanel = null;
    private System.Windows.Forms.SaveFileDialog saveFileDialog1;
    private System.Windows.Forms.OpenFileDialog openFileDialog1;

	public TransferDlg()
	{
		//
		// Erforderlich für die Windows Form-Designerunterstützung
		//
		InitializeComponent();

        tfPanel = new TransferPanel();
        tfPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        Controls.Add(tfPanel);
	}
    
    public TransferDlg(TransferPanel panel)
	{
		//
		// Erforderlich für die Windows Form-Designerunterstützung
		//
		InitializeComponent();

        // The caller's panel is used as given and becomes a child of this dialog.
        tfPanel = panel;
        tfPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        Controls.Add(tfPanel);
	}

	/// <summary>
	/// Die verwendeten Ressourcen bereinigen.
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
	#region Vom Windows Form-Designer generierter Code
	/// <summary>
	/// Erforderliche Methode für die Designerunterstützung. 
	/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
	/// </summary>
	private void InitializeComponent()
	{
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // colorDialog1
            // 
            this.colorDialog1.SolidColorOnly = true;
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.SystemColors.Control;
            this.button1.Location = new System.Drawing.Point(8, 4);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(64, 16);
            this.button1.TabIndex = 0;
            this.button1.Text = "save...";
            this.button1.Click += new System.EventHandler(this.button1_Click_1);
            // 
            // button2
            // 
            this.button2.BackColor = System.Drawing.SystemColors.Control;
            this.button2.Location = new System.Drawing.Point(80, 4);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(64, 16);
            this.button2.TabIndex = 1;
            this.button2.Text = "load...";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.button2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 78);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(376, 24);
            this.panel1.TabIndex = 2;
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.Filter = "TransferFkt-Dateien|*.tf|Alle Dateien|*.*";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "TransferFkt-Dateien|*.tf|Alle Dateien|*.*";
            // 
            // TransferDlg
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(376, 102);
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.Name = "TransferDlg";
            this.ShowInTaskbar = false;
            this.Text = "TransferDlg";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.TransferDlg_Closing);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

	private void TransferDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
	{
        // Closing only hides an owned form. The owning viewer shows this one instance again each
        // time; a dialog run on its own closes.
        if(Owner != null){
            Hide();
            e.Cancel = true;
        }
	}

	
	/// <summary>
	/// Der Haupteinstiegspunkt für die Anwendung.
	/// </summary>
	[STAThread]
	static void Main() 
	{
		// Runs the dialog alone with a new panel and no owner, so closing it ends the program.
		Application.Run(new TransferDlg());
	}

	private void button1_Click(object sender, System.EventArgs e)
	{
		// Reset clears the previous colour choice before the modal dialog opens.
		colorDialog1.Reset();
		colorDialog1.ShowDialog();
	}

    private void button1_Click_1(object sender, System.EventArgs e)
    {
        // If the file dialog is cancelled, nothing happens. Any exception from the panel's save is
        // caught and reported in an error box, so the dialog stays open.
        if(saveFileDialog1.ShowDialog() == DialogResult.OK){
            try{
                tfPanel.save(saveFileDialog1.FileName);
            }catch(Exception){
                MessageBox.Show("Fehler beim Speichern!", "Fehlermeldung");
            }
        }
    }

    private void button2_Click(object sender, System.EventArgs e)
    {
        if(openFileDialog1.ShowDialog() == DialogResult.OK){
            try{
                // Any exception while the panel loads the chosen file is caught and reported the
                // same way.
                tfPanel.load(openFileDialog1.FileName);
            }catch(Exception){
                MessageBox.Show("Fehler beim Öffnen!", "Fehlermeldung");
            }
        }
    }
}
}
