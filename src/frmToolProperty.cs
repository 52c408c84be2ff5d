/*
 * Edits one tool's properties in a dialog, reading and writing them as a Hashtable with string
 * keys. SetToolInfo fills the controls from such a table, and GetToolInfo reads them back.
 * GetToolInfo cuts chosen paths down to bare file names and maps the output format between display
 * names and extensions. On OK, unless the form is read-only, the parent must accept the
 * GetToolInfo table; then the chosen executables and required files are copied under the
 * application's bin folder, either to one shared place or to per-OS folders. The OS checkboxes and
 * browse buttons keep the per-OS path boxes in step with the shared choice.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace COFEE
{
	public class frmToolProperty : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.Label lblArguments;
		private System.Windows.Forms.Label lblFamily;
		private System.Windows.Forms.Label lblVendorName;
		private System.Windows.Forms.Label lblVendorLink;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.TextBox txtArguments;
		private System.Windows.Forms.TextBox txtVendorName;
		private System.Windows.Forms.TextBox txtVendorLink;
		private System.Windows.Forms.ComboBox cbFamily;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.TextBox txtToolNameXP;
		private System.Windows.Forms.Button btnSelectToolXP;
		private System.Windows.Forms.Button btnSelectTool2000;
		private System.Windows.Forms.TextBox txtToolName2000;
		private System.Windows.Forms.Button btnSelectTool2003;
		private System.Windows.Forms.TextBox txtToolName2003;
		private System.Windows.Forms.CheckBox cbToolNameXP;
		private System.Windows.Forms.CheckBox cbToolName2000;
		private System.Windows.Forms.CheckBox cbToolName2003;
		private System.Windows.Forms.CheckBox cbOS;
		private System.Windows.Forms.Label lblFileName;
		private System.Windows.Forms.GroupBox gbTool;
		private System.Windows.Forms.CheckBox cbRename;
		private System.Windows.Forms.Panel pl;
		private System.Windows.Forms.Label lblRequire;
		private System.Windows.Forms.ListBox lbRequire;
		private System.Windows.Forms.Button btnAddRequre;
		private System.Windows.Forms.Label lblOutFormat;
		private System.Windows.Forms.ComboBox cbOutFormat;
		/// <summary>
		/// Owner form passed to the constructor; btnOK_Click calls its IsValid on the GetToolInfo
		/// table before any file is copied.
		/// </summary>
		private frmToolSelection parent;
		/// <summary>
		/// Two-way lookup between output-format display names and extensions, filled in the
		/// constructor from FFName and FFExt.
		/// </summary>
		private Hashtable FFName2Ext = new Hashtable();
		private Hashtable FFExt2Name = new Hashtable();
		/// <summary>
		/// Matches FFExt by index and holds the same strings as cbOutFormat's items, so any
		/// selected item is a key of FFName2Ext; e.g. index 1 pairs Image with jpg.
		/// </summary>
		private string[] FFName = new string[]{"Text","Image","Directory","Memory Dump"};
		private string[] FFExt = new string[]{"txt","jpg","dir","dd"};
		private System.Windows.Forms.ToolTip ttArguments;
		
		/// <summary>
		/// ReadOnly disables the panel holding every editable control and hides Cancel, moving OK
		/// into Cancel's place so one button closes the dialog.
		/// </summary>
		public frmToolProperty(frmToolSelection p, Boolean ReadOnly)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// output format
			for (int i=0; i<FFName.Length; i++)
			{
				// Hashtable.Add throws on a repeated key, so the names must be distinct and so
				// must the extensions.
				FFName2Ext.Add(FFName[i], FFExt[i]);
				FFExt2Name.Add(FFExt[i], FFName[i]);
			}
			// Defaults the format to Text, so GetToolInfo has a lookup key even if SetToolInfo is
			// never called.
			cbOutFormat.SelectedIndex = 0;
			// override default button
			this.AcceptButton = btnOK;
			this.CancelButton = btnCancel;
			//
			parent = p;
			this.txtDescription.Text = "";
			this.lblFileName.Text = "";
			//
			cbOS.Checked = true;
			this.txtToolNameXP.Text = "";
			this.txtToolName2000.Text = "";
			this.txtToolName2003.Text = "";
			//
			this.txtArguments.Text = "";
			//
			this.txtVendorName.Text = "";
			this.txtVendorLink.Text = "";
			// tool tips
			ttArguments = new ToolTip(new System.ComponentModel.Container());
			// Delays are in milliseconds: half a second before showing, three seconds on screen.
			ttArguments.InitialDelay = 500;
			ttArguments.ReshowDelay = 500;
			ttArguments.AutoPopDelay = 3000;
			ttArguments.SetToolTip(txtArguments, txtArguments.Text);
			txtArguments.MouseEnter += new System.EventHandler(this.txtArguments_MouseEnter);
			txtArguments.MouseLeave += new System.EventHandler(this.txtArguments_MouseLeave);
			// is enable
			pl.Enabled = !ReadOnly;
			if (ReadOnly) {
				btnCancel.Visible = false;
				btnOK.Location = btnCancel.Location;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is only disposed when present; it stays null unless something assigns it.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Expects the keys GetToolInfo writes, with Require holding an ArrayList. Required files
		/// are appended to the list box rather than replacing its items, so a second call repeats
		/// them.
		/// </summary>
		public void SetToolInfo(Hashtable app)
		{
			txtDescription.Text = (string)app["Description"];
			lblFileName.Text = (string)app["FileName"];
			// OS
			cbOS.Checked = ((string)app["OsDependence"]=="FALSE");
			// Only one tool name is stored, so all three OS boxes show the same value.
			txtToolNameXP.Text = (string)app["Tool"];
			txtToolName2000.Text = (string)app["Tool"];
			txtToolName2003.Text = (string)app["Tool"];
			// argments
			txtArguments.Text = (string)app["Arguments"];
			// vendor
			txtVendorName.Text = (string)app["VendorCompany"];
			txtVendorLink.Text = (string)app["VendorLink"];
			// family
			cbFamily.SelectedItem = app["Family"];
			// The stored value is an extension such as dd; the combo shows its name, here Memory
			// Dump.
			cbOutFormat.SelectedItem = FFExt2Name[app["OutFormat"]];
			// rename
			cbRename.Checked = ((string)app["Rename"]=="TRUE");
			// ref
			ArrayList reference = (ArrayList)app["Require"];
			foreach (object r in reference) {
				lbRequire.Items.Add(r);
			}
		}
		/// <summary>
		/// Builds a new table from the controls on each call. Paths keep only the part after the
		/// last separator, e.g. C:\tools\foo.exe becomes foo.exe.
		/// </summary>
		public Hashtable GetToolInfo()
		{
			Hashtable app = new Hashtable();
			app["Description"] = this.txtDescription.Text;
			app["FileName"] = this.lblFileName.Text;
			// Tool comes from the first OS, in XP, 2000, 2003 order, that is checked and has a
			// path; if none qualifies, the key is not set.
			if (cbToolNameXP.Checked && this.txtToolNameXP.Text!="")
			{
				if (txtToolNameXP.Text.IndexOf(Path.DirectorySeparatorChar)>=0)
					app["Tool"] = txtToolNameXP.Text.Substring(txtToolNameXP.Text.LastIndexOf(Path.DirectorySeparatorChar)+1);
				else
					app["Tool"] = txtToolNameXP.Text;
			}
			else if (cbToolName2000.Checked && this.txtToolName2000.Text!="")
			{
				if (txtToolName2000.Text.IndexOf(Path.DirectorySeparatorChar)>=0)
					app["Tool"] = txtToolName2000.Text.Substring(txtToolName2000.Text.LastIndexOf(Path.DirectorySeparatorChar)+1);
				else
					app["Tool"] = txtToolName2000.Text;
			}
			else if (cbToolName2003.Checked && this.txtToolName2003.Text!="")
			{
				if (txtToolName2003.Text.IndexOf(Path.DirectorySeparatorChar)>=0) 
					app["Tool"] = txtToolName2003.Text.Substring(txtToolName2003.Text.LastIndexOf(Path.DirectorySeparatorChar)+1);
				else
					app["Tool"] = txtToolName2003.Text;
			}
			app["Arguments"] = this.txtArguments.Text;
			app["VendorCompany"] = txtVendorName.Text;
			app["VendorLink"] = txtVendorLink.Text;
			app["Family"] = cbFamily.SelectedItem;
			// Maps the shown name back to its extension, e.g. Directory to dir.
			app["OutFormat"] = FFName2Ext[cbOutFormat.SelectedItem];
			// OS Dependence
			if (!cbOS.Checked)
				app["OsDependence"] = "TRUE";
			else
				app["OsDependence"] = "FALSE";
			if (cbRename.Checked)
				app["Rename"] = "TRUE";
			else
				app["Rename"] = "FALSE";
			// Reference
			ArrayList reference = new ArrayList();
			// The list is stored before it is filled; the table holds this same ArrayList, so the
			// later Adds appear in it.
			app["Require"] = reference;
			reference.Clear();
			foreach(string r in lbRequire.Items){
				string filename;
				if (r.IndexOf(Path.DirectorySeparatorChar)>=0)
					filename = r.Substring(r.LastIndexOf(Path.DirectorySeparatorChar)+1);
				else
					filename=r;
				reference.Add(filename);
			}
			return app;
		}
#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblDescription = new System.Windows.Forms.Label();
			this.lblArguments = new System.Windows.Forms.Label();
			this.lblFamily = new System.Windows.Forms.Label();
			this.lblVendorName = new System.Windows.Forms.Label();
			this.lblVendorLink = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.txtToolNameXP = new System.Windows.Forms.TextBox();
			this.txtArguments = new System.Windows.Forms.TextBox();
			this.txtVendorName = new System.Windows.Forms.TextBox();
			this.txtVendorLink = new System.Windows.Forms.TextBox();
			this.btnSelectToolXP = new System.Windows.Forms.Button();
			this.cbFamily = new System.Windows.Forms.ComboBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnSelectTool2000 = new System.Windows.Forms.Button();
			this.txtToolName2000 = new System.Windows.Forms.TextBox();
			this.btnSelectTool2003 = new System.Windows.Forms.Button();
			this.txtToolName2003 = new System.Windows.Forms.TextBox();
			this.cbOS = new System.Windows.Forms.CheckBox();
			this.cbToolNameXP = new System.Windows.Forms.CheckBox();
			this.cbToolName2000 = new System.Windows.Forms.CheckBox();
			this.cbToolName2003 = new System.Windows.Forms.CheckBox();
			this.lblFileName = new System.Windows.Forms.Label();
			this.gbTool = new System.Windows.Forms.GroupBox();
			this.cbRename = new System.Windows.Forms.CheckBox();
			this.pl = new System.Windows.Forms.Panel();
			this.cbOutFormat = new System.Windows.Forms.ComboBox();
			this.lblOutFormat = new System.Windows.Forms.Label();
			this.btnAddRequre = new System.Windows.Forms.Button();
			this.lbRequire = new System.Windows.Forms.ListBox();
			this.lblRequire = new System.Windows.Forms.Label();
			this.gbTool.SuspendLayout();
			this.pl.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(16, 8);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(64, 23);
			this.lblDescription.TabIndex = 0;
			this.lblDescription.Text = "Description";
			// 
			// lblArguments
			// 
			this.lblArguments.Location = new System.Drawing.Point(16, 152);
			this.lblArguments.Name = "lblArguments";
			this.lblArguments.Size = new System.Drawing.Size(80, 23);
			this.lblArguments.TabIndex = 3;
			this.lblArguments.Text = "Arguments";
			// 
			// lblFamily
			// 
			this.lblFamily.Location = new System.Drawing.Point(16, 176);
			this.lblFamily.Name = "lblFamily";
			this.lblFamily.Size = new System.Drawing.Size(80, 23);
			this.lblFamily.TabIndex = 4;
			this.lblFamily.Text = "Family";
			// 
			// lblVendorName
			// 
			this.lblVendorName.Location = new System.Drawing.Point(16, 224);
			this.lblVendorName.Name = "lblVendorName";
			this.lblVendorName.Size = new System.Drawing.Size(80, 23);
			this.lblVendorName.TabIndex = 7;
			this.lblVendorName.Text = "Vendor Name";
			// 
			// lblVendorLink
			// 
			this.lblVendorLink.Location = new System.Drawing.Point(16, 248);
			this.lblVendorLink.Name = "lblVendorLink";
			this.lblVendorLink.Size = new System.Drawing.Size(80, 23);
			this.lblVendorLink.TabIndex = 8;
			this.lblVendorLink.Text = "Vendor Link";
			// 
			// txtDescription
			// 
			this.txtDescription.Location = new System.Drawing.Point(104, 8);
			this.txtDescription.MaxLength = 100;
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.Size = new System.Drawing.Size(224, 20);
			this.txtDescription.TabIndex = 1;
			this.txtDescription.Text = "";
			// 
			// txtToolNameXP
			// 
			this.txtToolNameXP.Enabled = false;
			this.txtToolNameXP.Location = new System.Drawing.Point(96, 16);
			this.txtToolNameXP.MaxLength = 100;
			this.txtToolNameXP.Name = "txtToolNameXP";
			this.txtToolNameXP.Size = new System.Drawing.Size(192, 20);
			this.txtToolNameXP.TabIndex = 3;
			this.txtToolNameXP.Text = "";
			// 
			// txtArguments
			// 
			this.txtArguments.Location = new System.Drawing.Point(104, 152);
			this.txtArguments.MaxLength = 100;
			this.txtArguments.Name = "txtArguments";
			this.txtArguments.Size = new System.Drawing.Size(224, 20);
			this.txtArguments.TabIndex = 12;
			this.txtArguments.Text = "";
			// 
			// txtVendorName
			// 
			this.txtVendorName.Location = new System.Drawing.Point(104, 224);
			this.txtVendorName.MaxLength = 100;
			this.txtVendorName.Name = "txtVendorName";
			this.txtVendorName.Size = new System.Drawing.Size(224, 20);
			this.txtVendorName.TabIndex = 16;
			this.txtVendorName.Text = "";
			// 
			// txtVendorLink
			// 
			this.txtVendorLink.Location = new System.Drawing.Point(104, 248);
			this.txtVendorLink.MaxLength = 100;
			this.txtVendorLink.Name = "txtVendorLink";
			this.txtVendorLink.Size = new System.Drawing.Size(224, 20);
			this.txtVendorLink.TabIndex = 17;
			this.txtVendorLink.Text = "";
			// 
			// btnSelectToolXP
			// 
			this.btnSelectToolXP.Location = new System.Drawing.Point(288, 16);
			this.btnSelectToolXP.Name = "btnSelectToolXP";
			this.btnSelectToolXP.Size = new System.Drawing.Size(24, 23);
			this.btnSelectToolXP.TabIndex = 4;
			this.btnSelectToolXP.Text = "...";
			this.btnSelectToolXP.Click += new System.EventHandler(this.btnSelectTool_Click);
			// 
			// cbFamily
			// 
			this.cbFamily.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbFamily.Items.AddRange(new object[] {
															"network",
															"process",
															"services",
															"users",
															"password",
															"policy",
															"registry",
															"log",
															"file",
															"memory",
															"opt_tool",
															"misc"});
			this.cbFamily.Location = new System.Drawing.Point(104, 176);
			this.cbFamily.Name = "cbFamily";
			this.cbFamily.Size = new System.Drawing.Size(224, 21);
			this.cbFamily.TabIndex = 13;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(176, 440);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 21;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(256, 440);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 22;
			this.btnCancel.Text = "Cancel";
			// 
			// btnSelectTool2000
			// 
			this.btnSelectTool2000.Enabled = false;
			this.btnSelectTool2000.Location = new System.Drawing.Point(288, 40);
			this.btnSelectTool2000.Name = "btnSelectTool2000";
			this.btnSelectTool2000.Size = new System.Drawing.Size(24, 23);
			this.btnSelectTool2000.TabIndex = 7;
			this.btnSelectTool2000.Text = "...";
			this.btnSelectTool2000.Click += new System.EventHandler(this.btnSelectTool2000_Click);
			// 
			// txtToolName2000
			// 
			this.txtToolName2000.Enabled = false;
			this.txtToolName2000.Location = new System.Drawing.Point(96, 40);
			this.txtToolName2000.MaxLength = 100;
			this.txtToolName2000.Name = "txtToolName2000";
			this.txtToolName2000.Size = new System.Drawing.Size(192, 20);
			this.txtToolName2000.TabIndex = 6;
			this.txtToolName2000.Text = "";
			// 
			// btnSelectTool2003
			// 
			this.btnSelectTool2003.Enabled = false;
			this.btnSelectTool2003.Location = new System.Drawing.Point(288, 64);
			this.btnSelectTool2003.Name = "btnSelectTool2003";
			this.btnSelectTool2003.Size = new System.Drawing.Size(24, 23);
			this.btnSelectTool2003.TabIndex = 10;
			this.btnSelectTool2003.Text = "...";
			this.btnSelectTool2003.Click += new System.EventHandler(this.btnSelectTool2003_Click);
			// 
			// txtToolName2003
			// 
			this.txtToolName2003.Enabled = false;
			this.txtToolName2003.Location = new System.Drawing.Point(96, 64);
			this.txtToolName2003.MaxLength = 100;
			this.txtToolName2003.Name = "txtToolName2003";
			this.txtToolName2003.Size = new System.Drawing.Size(192, 20);
			this.txtToolName2003.TabIndex = 9;
			this.txtToolName2003.Text = "";
			// 
			// cbOS
			// 
			this.cbOS.Checked = true;
			this.cbOS.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbOS.Location = new System.Drawing.Point(104, 88);
			this.cbOS.Name = "cbOS";
			this.cbOS.Size = new System.Drawing.Size(176, 16);
			this.cbOS.TabIndex = 11;
			this.cbOS.Text = "Use the same tool for all OS";
			this.cbOS.CheckedChanged += new System.EventHandler(this.cbOS_CheckedChanged);
			// 
			// cbToolNameXP
			// 
			this.cbToolNameXP.Checked = true;
			this.cbToolNameXP.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbToolNameXP.Enabled = false;
			this.cbToolNameXP.Location = new System.Drawing.Point(8, 16);
			this.cbToolNameXP.Name = "cbToolNameXP";
			this.cbToolNameXP.Size = new System.Drawing.Size(48, 16);
			this.cbToolNameXP.TabIndex = 2;
			this.cbToolNameXP.Text = "XP";
			this.cbToolNameXP.CheckedChanged += new System.EventHandler(this.cbToolNameXP_CheckedChanged);
			// 
			// cbToolName2000
			// 
			this.cbToolName2000.Checked = true;
			this.cbToolName2000.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbToolName2000.Enabled = false;
			this.cbToolName2000.Location = new System.Drawing.Point(8, 40);
			this.cbToolName2000.Name = "cbToolName2000";
			this.cbToolName2000.Size = new System.Drawing.Size(48, 16);
			this.cbToolName2000.TabIndex = 5;
			this.cbToolName2000.Text = "2000";
			this.cbToolName2000.CheckedChanged += new System.EventHandler(this.cbToolName2000_CheckedChanged);
			// 
			// cbToolName2003
			// 
			this.cbToolName2003.Checked = true;
			this.cbToolName2003.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbToolName2003.Enabled = false;
			this.cbToolName2003.Location = new System.Drawing.Point(8, 64);
			this.cbToolName2003.Name = "cbToolName2003";
			this.cbToolName2003.Size = new System.Drawing.Size(48, 16);
			this.cbToolName2003.TabIndex = 8;
			this.cbToolName2003.Text = "2003";
			this.cbToolName2003.CheckedChanged += new System.EventHandler(this.cbToolName2003_CheckedChanged);
			// 
			// lblFileName
			// 
			this.lblFileName.Location = new System.Drawing.Point(8, 440);
			this.lblFileName.Name = "lblFileName";
			this.lblFileName.Size = new System.Drawing.Size(72, 23);
			this.lblFileName.TabIndex = 36;
			this.lblFileName.Visible = false;
			// 
			// gbTool
			// 
			this.gbTool.Controls.Add(this.cbToolNameXP);
			this.gbTool.Controls.Add(this.txtToolNameXP);
			this.gbTool.Controls.Add(this.btnSelectToolXP);
			this.gbTool.Controls.Add(this.cbToolName2000);
			this.gbTool.Controls.Add(this.txtToolName2003);
			this.gbTool.Controls.Add(this.btnSelectTool2003);
			this.gbTool.Controls.Add(this.txtToolName2000);
			this.gbTool.Controls.Add(this.btnSelectTool2000);
			this.gbTool.Controls.Add(this.cbToolName2003);
			this.gbTool.Controls.Add(this.cbOS);
			this.gbTool.Location = new System.Drawing.Point(8, 32);
			this.gbTool.Name = "gbTool";
			this.gbTool.Size = new System.Drawing.Size(320, 112);
			this.gbTool.TabIndex = 37;
			this.gbTool.TabStop = false;
			this.gbTool.Text = "Tool";
			// 
			// cbRename
			// 
			this.cbRename.Checked = true;
			this.cbRename.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbRename.Location = new System.Drawing.Point(176, 392);
			this.cbRename.Name = "cbRename";
			this.cbRename.Size = new System.Drawing.Size(152, 24);
			this.cbRename.TabIndex = 20;
			this.cbRename.Text = "Randomizing Tool Name";
			// 
			// pl
			// 
			this.pl.Controls.Add(this.cbOutFormat);
			this.pl.Controls.Add(this.lblOutFormat);
			this.pl.Controls.Add(this.btnAddRequre);
			this.pl.Controls.Add(this.lbRequire);
			this.pl.Controls.Add(this.lblRequire);
			this.pl.Controls.Add(this.lblFamily);
			this.pl.Controls.Add(this.txtArguments);
			this.pl.Controls.Add(this.cbRename);
			this.pl.Controls.Add(this.gbTool);
			this.pl.Controls.Add(this.txtDescription);
			this.pl.Controls.Add(this.lblVendorLink);
			this.pl.Controls.Add(this.lblVendorName);
			this.pl.Controls.Add(this.txtVendorLink);
			this.pl.Controls.Add(this.lblArguments);
			this.pl.Controls.Add(this.lblDescription);
			this.pl.Controls.Add(this.cbFamily);
			this.pl.Controls.Add(this.txtVendorName);
			this.pl.Location = new System.Drawing.Point(0, 8);
			this.pl.Name = "pl";
			this.pl.Size = new System.Drawing.Size(336, 424);
			this.pl.TabIndex = 39;
			// 
			// cbOutFormat
			// 
			this.cbOutFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbOutFormat.Items.AddRange(new object[] {
															 "Text",
															 "Image",
															 "Directory",
															 "Memory Dump"});
			this.cbOutFormat.Location = new System.Drawing.Point(104, 200);
			this.cbOutFormat.Name = "cbOutFormat";
			this.cbOutFormat.Size = new System.Drawing.Size(224, 21);
			this.cbOutFormat.TabIndex = 45;
			// 
			// lblOutFormat
			// 
			this.lblOutFormat.Location = new System.Drawing.Point(16, 200);
			this.lblOutFormat.Name = "lblOutFormat";
			this.lblOutFormat.Size = new System.Drawing.Size(80, 23);
			this.lblOutFormat.TabIndex = 44;
			this.lblOutFormat.Text = "Output Format";
			// 
			// btnAddRequre
			// 
			this.btnAddRequre.Location = new System.Drawing.Point(296, 272);
			this.btnAddRequre.Name = "btnAddRequre";
			this.btnAddRequre.Size = new System.Drawing.Size(24, 23);
			this.btnAddRequre.TabIndex = 19;
			this.btnAddRequre.Text = "+";
			this.btnAddRequre.Click += new System.EventHandler(this.btnAddRequre_Click);
			// 
			// lbRequire
			// 
			this.lbRequire.Location = new System.Drawing.Point(104, 272);
			this.lbRequire.Name = "lbRequire";
			this.lbRequire.Size = new System.Drawing.Size(192, 56);
			this.lbRequire.TabIndex = 18;
			// 
			// lblRequire
			// 
			this.lblRequire.Location = new System.Drawing.Point(16, 272);
			this.lblRequire.Name = "lblRequire";
			this.lblRequire.Size = new System.Drawing.Size(80, 23);
			this.lblRequire.TabIndex = 39;
			this.lblRequire.Text = "Require File(s)";
			// 
			// frmToolProperty
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(336, 471);
			this.ControlBox = false;
			this.Controls.Add(this.pl);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblFileName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "frmToolProperty";
			this.Text = "Tool Property";
			this.gbTool.ResumeLayout(false);
			this.pl.ResumeLayout(false);
			this.ResumeLayout(false);

		}
#endregion

		/// <summary>
		/// Checks run in order: a tool path in the XP box, then a family. A failed check only shows
		/// a message and leaves DialogResult unset, so a modal dialog stays open.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if (txtToolNameXP.Text!="")
			{
				// if family is selected
				if (cbFamily.SelectedIndex >= 0)
				{
					// Set before validation, so a read-only form closes with OK without checks or
					// copies; a rejected table below overrides this with Abort.
					this.DialogResult = DialogResult.OK;
					// is enabled
					if (pl.Enabled)
					{
						// is valid command?
						if (parent.IsValid(GetToolInfo()))
						{
							// The target name is the XP path's file name, used in every OS folder
							// even when 2000 or 2003 picked a different file.
							string filename;
							// copy selected tool to specific directory
							if (txtToolNameXP.Text.LastIndexOf(Path.DirectorySeparatorChar)>=0)
								filename = txtToolNameXP.Text.Substring(txtToolNameXP.Text.LastIndexOf(Path.DirectorySeparatorChar)+1);
							else 
								filename = txtToolNameXP.Text;
							
							string target;
							// if the same tool is used for all OS
							if (cbOS.Checked)
							{
								target = Application.StartupPath + "\\bin\\" + filename;
								// Compares full paths without regard to case, skipping the copy
								// when the picked file already is the target, e.g. a tool chosen
								// from bin itself.
								if (Path.GetFullPath(txtToolNameXP.Text).ToLower() != Path.GetFullPath(target).ToLower())
									File.Copy(txtToolNameXP.Text, target, true);
							}
							else
							{
								// if WXP
								if (cbToolNameXP.Checked)
								{
									// Per-OS copies go into the OS folders, e.g. bin\WinXP\foo.exe. An
									// unchecked OS, or one with no tool picked, gets unsupport.exe
									// under the name it would have used.
									target = Application.StartupPath + "\\bin\\WinXP\\" + filename;
									if (Path.GetFullPath(txtToolNameXP.Text).ToLower() != Path.GetFullPath(target).ToLower())
										File.Copy(txtToolNameXP.Text, target, true);
								}
								else
									File.Copy(Application.StartupPath + "\\bin\\unsupport.exe",
										Application.StartupPath + "\\bin\\WinXP\\" + filename, true);
								// if W2K
								if (cbToolName2000.Checked && txtToolName2000.Text != "")
								{
									target = Application.StartupPath + "\\bin\\Win2k\\" + filename;
									if (Path.GetFullPath(txtToolName2000.Text).ToLower() != Path.GetFullPath(target).ToLower())
										File.Copy(txtToolName2000.Text, target, true);
								}
								else
									File.Copy(Application.StartupPath + "\\bin\\unsupport.exe",
										Application.StartupPath + "\\bin\\Win2k\\" + filename, true);
								// if W2K3
								if (cbToolName2003.Checked && txtToolName2003.Text != "")
								{
									target = Application.StartupPath +"\\bin\\Win2k03\\" + filename;
									if (Path.GetFullPath(txtToolName2003.Text).ToLower() != Path.GetFullPath(target).ToLower())
										File.Copy(txtToolName2003.Text, target, true);
								}
								else
									File.Copy(Application.StartupPath + "\\bin\\unsupport.exe",
										Application.StartupPath + "\\bin\\Win2k03\\" + filename, true);
							}
							string filename2;
							// copy reference to specific directory, the OS folders for separate OS tools
							foreach(string r in lbRequire.Items){
								// With no separator, LastIndexOf gives -1, so the substring starts
								// at 0 and keeps the whole name.
								filename2 = r.Substring(r.LastIndexOf(Path.DirectorySeparatorChar)+1);
								// One pass with an empty prefix targets bin itself; otherwise each
								// required file goes into all three OS folders, e.g.
								// bin\Win2k\x.dll.
								foreach (string os in cbOS.Checked ? new string[] { "" } : new string[] { "WinXP\\", "Win2k\\", "Win2k03\\" })
								{
									target = Application.StartupPath + "\\bin\\" + os + filename2;
									if (Path.GetFullPath(r).ToLower()!=Path.GetFullPath(target).ToLower())
										File.Copy(r, target, true);
								}
							}
						}
						else
						{
							// Abort also closes a modal dialog, so the caller sees the rejection
							// through the result.
							this.DialogResult = DialogResult.Abort;
							MessageBox.Show(this, "The Command has already existed", 
								"Error", MessageBoxButtons.OK,MessageBoxIcon.Error);
						}
					}
				}
				else
					MessageBox.Show(this, "Please classify the tool as a family", 
						"Error", MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
			else
				MessageBox.Show(this, "Please select the tool you want to add", 
					"Error", MessageBoxButtons.OK,MessageBoxIcon.Error);
		}

		/// <summary>
		/// Handles the XP browse button. While the shared-tool box is checked, the pick is mirrored
		/// into the 2000 and 2003 boxes so all three agree.
		/// </summary>
		private void btnSelectTool_Click(object sender, System.EventArgs e)
		{
			FileDialog fd = new OpenFileDialog();
			fd.Filter="Executable (*.exe)|*.exe|Batch Script (*.bat)|*.bat";
			if (fd.ShowDialog() ==DialogResult.OK)
			{
				this.txtToolNameXP.Text = fd.FileName;
				if (cbOS.Checked) 
				{
					this.txtToolName2000.Text = fd.FileName;
					this.txtToolName2003.Text = fd.FileName;
				}
			}
		}

		private void cbOS_CheckedChanged(object sender, System.EventArgs e)
		{
			// Unchecking the shared-tool box enables the per-OS checkboxes and the 2000/2003
			// browse buttons. The path text boxes stay disabled, so paths come only from the file
			// dialogs.
			this.btnSelectTool2000.Enabled = 
				this.btnSelectTool2003.Enabled = 
				this.cbToolNameXP.Enabled = 
				this.cbToolName2000.Enabled = 
				this.cbToolName2003.Enabled = !this.cbOS.Checked;
			// Rechecking copies the XP path over the other two, discarding any per-OS picks.
			if (cbOS.Checked)
				 this.txtToolName2003.Text = this.txtToolName2000.Text = this.txtToolNameXP.Text;
		}

		private void cbToolNameXP_CheckedChanged(object sender, System.EventArgs e)
		{
			// Without its browse button an unchecked OS gets no path; btnOK_Click then copies
			// unsupport.exe in its place.
			this.btnSelectToolXP.Enabled = cbToolNameXP.Checked;
		}

		private void cbToolName2000_CheckedChanged(object sender, System.EventArgs e)
		{
			this.btnSelectTool2000.Enabled = cbToolName2000.Checked;
		}

		private void cbToolName2003_CheckedChanged(object sender, System.EventArgs e)
		{
			this.btnSelectTool2003.Enabled = cbToolName2003.Checked;
		}

		private void btnSelectTool2000_Click(object sender, System.EventArgs e)
		{
			FileDialog fd = new OpenFileDialog();
			fd.Filter="Executable (*.exe)|*.exe|Batch Script (*.bat)|*.bat";
			if (fd.ShowDialog() ==DialogResult.OK)
				this.txtToolName2000.Text = fd.FileName;
		}

		private void btnSelectTool2003_Click(object sender, System.EventArgs e)
		{
			FileDialog fd = new OpenFileDialog();
			fd.Filter="Executable (*.exe)|*.exe|Batch Script (*.bat)|*.bat";
			if (fd.ShowDialog() ==DialogResult.OK)
				this.txtToolName2003.Text = fd.FileName;
		}

		/// <summary>
		/// Adds the full path; GetToolInfo and btnOK_Click reduce it to the file name. Nothing
		/// stops the same file being added twice.
		/// </summary>
		private void btnAddRequre_Click(object sender, System.EventArgs e)
		{
			FileDialog fd = new OpenFileDialog();
			fd.Filter="Dynamic Link Library (*.dll)|*.dll|Executable (*.exe)|*.exe|All Type (*.*)|*.*";
			if (fd.ShowDialog() ==DialogResult.OK)
				this.lbRequire.Items.Add(fd.FileName);
		}

		private void txtArguments_MouseEnter(object sender, System.EventArgs e)
		{
			// The tooltip shows only while the mouse is over the arguments box, with the arguments
			// typed so far.
			ttArguments.SetToolTip(txtArguments, txtArguments.Text);
			ttArguments.Active = true;
		}

		private void txtArguments_MouseLeave(object sender, System.EventArgs e)
		{
			// The tip stays off until the next MouseEnter sets it again.
			ttArguments.Active = false;
		}
	}
}
