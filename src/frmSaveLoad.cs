/*
 * Dialog that lists the sequence files in the "save" folder under the application's startup path
 * and lets the user pick one to load, save under, or delete. The constructor fills a two-column
 * list through a DirectoryWalker whose file callback adds one row per file. In save mode it also
 * appends a "[ New Record ]" placeholder row and a name box. Accept hands the chosen name, without
 * extension, to ToolManager.instance() to save or load, and sets DialogResult to OK to close the
 * dialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace COFEE
{
    public class frmSaveLoad : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button btnAccept;
        private System.Windows.Forms.Button btnCancel;
        private CustomizedListBox lbSequence;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Label lblSaveAs;
        private System.Windows.Forms.TextBox txtSaveAs;
        private System.Windows.Forms.Label lblMessage;
        /// <summary>
        /// Chooses the Accept branch: true saves under the typed name, false loads the selected
        /// row.
        /// </summary>
        private bool bSave = false;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Pixel widths of the list's two columns, indexed by column, so it needs one entry per
        /// column of the ColumnCount of 2 set in the constructor.
        /// </summary>
        private int[] ColumnWidth = new int[]{200,80};

        public frmSaveLoad(string message, string caption, bool save)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            this.Text = caption;
            lblMessage.Text = message;
            this.bSave = save;
            lbSequence.bToolTips = false;

            // The name label and box exist only in save mode.
            lblSaveAs.Visible = txtSaveAs.Visible = save;

            lbSequence.ColumnCount = 2;
            for(int index=0; index<lbSequence.ColumnCount; ++index)
            {
                lbSequence.SetWidth(index, ColumnWidth[index]);
            }

            LoadSequenceList();

            // The placeholder is added after the saved files, so it is the last row, which is what
            // btnAccept_Click checks before removing it.
            if (save)
            {
                int row = lbSequence.NewRow();
                lbSequence.Set(row 
                                ,0
                                ,"[ New Record ]");
                lbSequence.Set(row
                                ,1
                                ,"");
                lbSequence.SelectedIndex = row;
                txtSaveAs.Text = "Enter Name Here";
                // These handlers are hooked up only in save mode and all select the whole text, so
                // typing replaces the prompt instead of adding to it.
                txtSaveAs.Enter += new EventHandler(txtSaveAs_Enter);
                txtSaveAs.MouseDown += new MouseEventHandler(txtSaveAs_MouseDown);
                txtSaveAs.GotFocus += new EventHandler(txtSaveAs_GotFocus);
                txtSaveAs.Focus();
            }

            // In load mode with no saved files, nothing is selected, so Accept and Delete start
            // disabled.
            btnAccept.Enabled = btnDelete.Enabled = (lbSequence.SelectedIndex >= 0);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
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
            this.btnAccept = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lbSequence = new COFEE.CustomizedListBox();
            this.btnDelete = new System.Windows.Forms.Button();
            this.lblSaveAs = new System.Windows.Forms.Label();
            this.txtSaveAs = new System.Windows.Forms.TextBox();
            this.lblMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnAccept
            // 
            this.btnAccept.Location = new System.Drawing.Point(136, 424);
            this.btnAccept.Name = "btnAccept";
            this.btnAccept.TabIndex = 1;
            this.btnAccept.Text = "Accept";
            this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(216, 424);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            // 
            // lbSequence
            // 
            this.lbSequence.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.lbSequence.Location = new System.Drawing.Point(8, 40);
            this.lbSequence.Name = "lbSequence";
            this.lbSequence.Size = new System.Drawing.Size(280, 342);
            this.lbSequence.TabIndex = 3;
            this.lbSequence.SelectedIndexChanged += new System.EventHandler(this.lbSequence_SelectedIndexChanged);
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new System.Drawing.Point(8, 424);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.TabIndex = 4;
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // lblSaveAs
            // 
            this.lblSaveAs.Location = new System.Drawing.Point(8, 392);
            this.lblSaveAs.Name = "lblSaveAs";
            this.lblSaveAs.TabIndex = 5;
            this.lblSaveAs.Text = "Save As";
            // 
            // txtSaveAs
            // 
            this.txtSaveAs.Location = new System.Drawing.Point(112, 392);
            this.txtSaveAs.Name = "txtSaveAs";
            this.txtSaveAs.Size = new System.Drawing.Size(176, 20);
            this.txtSaveAs.TabIndex = 6;
            this.txtSaveAs.Text = "";
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(8, 8);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(280, 23);
            this.lblMessage.TabIndex = 7;
            // 
            // frmSaveLoad
            // 
            this.AcceptButton = this.btnAccept;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(298, 453);
            this.ControlBox = false;
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.txtSaveAs);
            this.Controls.Add(this.lblSaveAs);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.lbSequence);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnAccept);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "frmSaveLoad";
            this.Text = "frmSaveLoad";
            this.ResumeLayout(false);

        }
        #endregion

        public void LoadDir(System.IO.DirectoryInfo d, int level, object obj)
        {
        }

        public void LoadFile(System.IO.FileInfo f, int level, object obj) 
        {
            // These two names are left out of the list, so they can be neither loaded nor deleted
            // here. A file named "run1.cfs" shows as "run1": the text after the last dot is cut
            // off.
            if (f.Name != "fast.cfs" && f.Name != "normal.cfs")
            {
                int row = lbSequence.NewRow();
                lbSequence.Set(row 
                                                    ,0
                                                    ,f.Name.Substring(0, f.Name.LastIndexOf(".")));
                lbSequence.Set(row
                                                    ,1
                                                    ,"");
            }
        }

        private void LoadSequenceList()
        {
            if (Directory.Exists(Application.StartupPath + "\\save"))
            {
                DirectoryWalker walker;
                // LoadDir is empty, so directories add no rows.
                walker = new DirectoryWalker(new DirectoryWalker.ProcessDirCallback(LoadDir)
                                                , new DirectoryWalker.ProcessFileCallback(LoadFile));
                walker.Walk(Application.StartupPath + "\\save", null);
            }
        }

        private void lbSequence_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            btnDelete.Enabled = btnAccept.Enabled = (lbSequence.SelectedIndex >= 0);
            // Picking a row copies its name into the box, so Accept saves over that record.
            // Picking the placeholder copies "[ New Record ]", which Accept refuses.
            if (lbSequence.SelectedIndex >= 0)
                txtSaveAs.Text = (string)lbSequence.Get(0);
        }

        private void btnAccept_Click(object sender, System.EventArgs e)
        {
            if (bSave)
            {
                // An empty name, the placeholder row or the prompt text is refused, and the dialog
                // stays open because no DialogResult is set.
                if (txtSaveAs.Text != "" && txtSaveAs.Text != "[ New Record ]" && txtSaveAs.Text != "Enter Name Here")
                {
	                int iVersion = 0;
                    DialogResult drRes = DialogResult.OK;
		                // Each row is checked against the typed name, or the name plus "V" and
		                // iVersion once that is above zero. Yes stops the loop by pushing i past
		                // the end. Cancel returns with the dialog still open. For rows "foo" then
		                // "fooV1", answering No at "foo" sets iVersion to 1. "fooV1" then matches
		                // without a second prompt, since drRes is still No, and the record is
		                // saved as "fooV2".
		                for (int i=0;i<lbSequence.Count();i++)
		                {
		                    string a = txtSaveAs.Text;
			                if (iVersion>0)
				                a = txtSaveAs.Text+"V"+iVersion.ToString();
			                if ((string)lbSequence.Get(i, 0)==a)
			                {
				                if (iVersion==0)
				                   drRes = MessageBox.Show(this, "Do you want to overwrite the Record?", "Overwrite", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				                if (drRes==DialogResult.Yes)
				                   i = lbSequence.Count();
				                else if (drRes==DialogResult.No)
				                    iVersion++;
				                else if (drRes==DialogResult.Cancel)
				                    return;
			                }
		                }
	                if (iVersion>0)
		                txtSaveAs.Text = txtSaveAs.Text+"V"+iVersion.ToString();

                    ToolManager.instance().SaveSequence(txtSaveAs.Text);
                    // Drops the placeholder row once a save succeeds.
                    if ((string)lbSequence.Get(lbSequence.Count()-1, 0) == "[ New Record ]")
                        lbSequence.Remove(lbSequence.Count()-1);
                    this.DialogResult = DialogResult.OK ;
                }
            }
            else 
            {
                // Load mode takes the name from the list rather than the text box.
                ToolManager.instance().LoadSequence((string)lbSequence.Get(0));
                this.DialogResult = DialogResult.OK ;
            }
        }

        private void txtSaveAs_Enter(object sender, EventArgs e)
        {
            txtSaveAs.SelectAll();
        }

        private void txtSaveAs_MouseDown(object sender, MouseEventArgs e)
        {
            txtSaveAs.SelectAll();
        }

        private void txtSaveAs_GotFocus(object sender, EventArgs e)
        {
            txtSaveAs.SelectAll();
        }

        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            // The placeholder row of save mode is no saved sequence, so it is kept.
            if (lbSequence.SelectedIndex>=0 && (string)lbSequence.Get(0) != "[ New Record ]")
            {
       	        // Rebuilds the same save-folder path and ".cfs" extension that the list stripped
       	        // when it showed the name.
       	        File.Delete(Application.StartupPath + "\\save\\" + (string)lbSequence.Get(0) + ".cfs");
                lbSequence.Remove(lbSequence.SelectedIndex);
            }
        }
    }
}
