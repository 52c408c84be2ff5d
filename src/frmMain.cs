/*
 * Runs the main window, which gathers settings for two jobs and hands them to the ToolManager
 * singleton: tool generation onto chosen drives and report generation from a raw input folder.
 * Startup fills the mode list from .cfs profiles in the save folder, loads applications and the
 * selected sequence, and starts a thread that moves text from Global.CofeeBuffer into the console
 * box. Changes to drives, label and folders re-run CheckToolGenerate or CheckReportGenerate, which
 * enable the Generate buttons. Generation copies the form's fields onto ToolManager and then calls
 * it. Closing the window, or a false result from SingleApplication.Run, aborts the console thread
 * through ToExit.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Management;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.Compatibility.VB6;

namespace COFEE
{
	public class frmMain : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tpTool;
		private System.Windows.Forms.TabPage tpReport;

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.GroupBox gbCaseLabel;
		private System.Windows.Forms.TextBox txtLabel;
		private System.Windows.Forms.GroupBox gbToolGeneration;
		private System.Windows.Forms.Label lblCOFEESource;
		private System.Windows.Forms.Label lblCOFEEUSB;
		private System.Windows.Forms.CheckBox cbOutputUSB;


		private System.Windows.Forms.GroupBox gbCheckSum;
		private System.Windows.Forms.GroupBox gbCaseNotes;
		private System.Windows.Forms.Label lblCaseDescription;
		private System.Windows.Forms.Label lblConsoleOperator;
		private System.Windows.Forms.Label lblCaseID;
		private System.Windows.Forms.Label lblCaseType;
		private System.Windows.Forms.Button btnToolGenerate;
		private System.Windows.Forms.Button btnMoreOption;
		private System.Windows.Forms.RichTextBox txtConsole;
		private System.Windows.Forms.MenuItem muExit;
		private System.Windows.Forms.Label lblMode;
		private System.Windows.Forms.ComboBox cbMode;
		private Microsoft.VisualBasic.Compatibility.VB6.DriveListBox dlOutputUSB;
		private Microsoft.VisualBasic.Compatibility.VB6.DriveListBox dlCOFEEUSB;
		private System.Windows.Forms.TextBox txtCOFEESource;
		private System.Windows.Forms.MenuItem muAbout;
		private System.Windows.Forms.MenuItem muUserGuide;
		private System.Windows.Forms.MenuItem muFile;
		private System.Windows.Forms.MenuItem muHelp;
		private System.Windows.Forms.TextBox txtToolUSBOperator;
		private System.Windows.Forms.TextBox txtToolConsoleOperator;
		private System.Windows.Forms.TextBox txtToolCaseID;
		private System.Windows.Forms.TextBox txtToolCaseType;
		private System.Windows.Forms.Button btnRefreshCheckSum;
		private System.Windows.Forms.GroupBox gbReport;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnReportGenerate;
		private System.Windows.Forms.Label lblRawInputFolder;
		private System.Windows.Forms.Label lblOutputFolder;
		private System.Windows.Forms.Label lblOutputFormat;
		private System.Windows.Forms.CheckBox cbDuplicateRawInputFolder;
		private System.Windows.Forms.ComboBox cbOutputFormat;
		private System.Windows.Forms.Button btnRawInputFolder;
		private System.Windows.Forms.Button btnOutputFolder;
		private System.Windows.Forms.Button btnDuplicateRawInputFolder;
		private System.Windows.Forms.TextBox txtRawInputFolder;
		private System.Windows.Forms.TextBox txtOutputFolder;
		private System.Windows.Forms.TextBox txtDuplicateRawInputFolder;
		private System.Windows.Forms.TextBox txtToolCaseDescription;
		private System.Windows.Forms.Label lblSceneDescription;
		private System.Windows.Forms.Label lblDate;
		private System.Windows.Forms.Label lblExaminerAtScene;
		private System.Windows.Forms.TextBox txtSceneDescription;
		private System.Windows.Forms.TextBox txtDate;
		private System.Windows.Forms.TextBox txtExaminerAtScene;
		private System.Windows.Forms.MenuItem muLog;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// This instance is replaced in the constructor by one with its own container and delays,
		/// so settings made here would be lost.
		/// </summary>
		private System.Windows.Forms.ToolTip ttCOFEESource = new System.Windows.Forms.ToolTip();
		private System.Windows.Forms.Label lblUSBOperator;
		private System.Windows.Forms.MenuItem muSeperator;
		private System.Windows.Forms.MenuItem muFileList;

		/// <summary>
		/// Stays false until the constructor has set up the lists, so that
		/// cbMode_SelectedIndexChanged does not log the initial selection made at startup.
		/// </summary>
		private bool bStarted = false;
		/// <summary>
		/// Created on first use in LoadDiskInfo and kept, but reloaded on every call, so each check
		/// sees the current drives.
		/// </summary>
		private DiskCollection DiskColl = null;
		private System.Windows.Forms.MenuItem muFormatDevice;
		private System.Windows.Forms.MenuItem muFileSeperator;
		
		
		
		public frmMain()
		{
			InitializeComponent();
			// The save folder under the startup path must exist, since GetFiles throws for a
			// missing directory.
			System.IO.DirectoryInfo mydir = new DirectoryInfo(System.Windows.Forms.Application.StartupPath + "\\save\\");
			System.IO.FileInfo[] filearr = mydir.GetFiles();
			System.IO.FileInfo myFile;
			string testext, justname;
			bool bOtherFiles = false;


			for (int i = 0; i <= (filearr.Length - 1); i++)
			{
				myFile = filearr[i];
				// Keeps the last three characters as the extension. For "default.cfs" (11
				// characters) it removes the first 8 and leaves "cfs".
				testext = myFile.Name.Remove(0, myFile.Name.Length - 3);
				if (testext == "cfs")
				{
					// Drops the four-character ".cfs" suffix, so "default.cfs" shows as "default"
					// in the mode list.
					justname = myFile.Name.Remove(myFile.Name.Length - 4, 4);
					this.cbMode.Items.Add(justname);
				}
				// Any file not ending in "cfs" is skipped and only counted for the single warning
				// below.
				if (testext != "cfs")
				{
					bOtherFiles = true;
				}
			}
			if (bOtherFiles)
			{
				System.Windows.Forms.MessageBox.Show("There were files in the profile directory (SAVE) which do not appear to be proper COFEE profiles.\nThese files were not added."); 
			}
			
			
			
			
			Global.SysLog.WriteLine("Start COFEE");
			this.txtCOFEESource.Text = System.Windows.Forms.Application.StartupPath + "\\bin";
			ttCOFEESource = new System.Windows.Forms.ToolTip(new System.ComponentModel.Container());
			ttCOFEESource.InitialDelay = 500;
			ttCOFEESource.ReshowDelay = 500;
			ttCOFEESource.AutoPopDelay = 3000;
			ttCOFEESource.SetToolTip(txtCOFEESource, txtCOFEESource.Text);
			// Needs at least one profile to have been added above, because selecting index 0 of an
			// empty list throws.
			this.cbMode.SelectedIndex = 0;
			this.dlOutputUSB.Enabled = this.cbOutputUSB.Checked;
			this.cbOutputFormat.SelectedIndex = 0;
			ToolManager.instance().LoadApplications();

			if (!System.IO.Directory.Exists(System.Windows.Forms.Application.StartupPath + "\\log"))
			{
				System.IO.Directory.CreateDirectory(System.Windows.Forms.Application.StartupPath + "\\log");
			}

			this.Closing += new CancelEventHandler(this.frmMain_Closing);
			// Loads the sequence for the mode just selected; btnMoreOption_Click and
			// ToolGenerateProgress load it again so the current choice is used.
			ToolManager.instance().LoadSequence(this.cbMode.SelectedItem.ToString());



			this.txtConsole.AppendText("Welcome to COFEE" + Environment.NewLine);
			// Set before the drive lists are changed below, so later mode changes are logged.
			bStarted = true;
			// The chained assignment sets dlOutputUSB first and then dlCOFEEUSB, both to the last
			// drive in the list.
			this.dlCOFEEUSB.SelectedIndex = this.dlOutputUSB.SelectedIndex = this.dlCOFEEUSB.Items.Count - 1;
			// Sets the initial state of both Generate buttons from the defaults filled in above.
			CheckToolGenerate();
			CheckReportGenerate();



			// The console thread is a foreground thread. The process stays alive until ToExit
			// aborts it. It hands its text to the form's thread, which needs the window for that.
			this.CreateHandle();
			stdout = new Thread(new ThreadStart(ConsoleOut));
			stdout.Start();

		}

		private Thread stdout;

		/// <summary>
		/// Loops forever, appending each item from Global.CofeeBuffer to the console. It ends only
		/// through the Abort in ToExit. The text is appended on the form's thread, since Mono's
		/// controls hang when another thread uses them.
		/// </summary>
		private void ConsoleOut()
		{
			while (true)
			{
				// Each item is captured in its own local, so every queued append writes the text
				// read in that pass of the loop.
				string text = (string) Global.CofeeBuffer.Get();
				// BeginInvoke queues the append on the form's thread and does not wait, so this
				// loop goes on to the next item at once.
				txtConsole.BeginInvoke(new MethodInvoker(delegate { txtConsole.AppendText(text); }));
			}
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmMain));
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tpTool = new System.Windows.Forms.TabPage();
			this.btnToolGenerate = new System.Windows.Forms.Button();
			this.gbToolGeneration = new System.Windows.Forms.GroupBox();
			this.cbMode = new System.Windows.Forms.ComboBox();
			this.gbCaseNotes = new System.Windows.Forms.GroupBox();
			this.txtToolCaseDescription = new System.Windows.Forms.TextBox();
			this.txtToolUSBOperator = new System.Windows.Forms.TextBox();
			this.txtToolConsoleOperator = new System.Windows.Forms.TextBox();
			this.txtToolCaseID = new System.Windows.Forms.TextBox();
			this.txtToolCaseType = new System.Windows.Forms.TextBox();
			this.lblCaseDescription = new System.Windows.Forms.Label();
			this.lblUSBOperator = new System.Windows.Forms.Label();
			this.lblConsoleOperator = new System.Windows.Forms.Label();
			this.lblCaseID = new System.Windows.Forms.Label();
			this.lblCaseType = new System.Windows.Forms.Label();
			this.gbCheckSum = new System.Windows.Forms.GroupBox();
			this.btnRefreshCheckSum = new System.Windows.Forms.Button();
			this.btnMoreOption = new System.Windows.Forms.Button();
			this.gbCaseLabel = new System.Windows.Forms.GroupBox();
			this.txtLabel = new System.Windows.Forms.TextBox();
			this.dlOutputUSB = new Microsoft.VisualBasic.Compatibility.VB6.DriveListBox();
			this.dlCOFEEUSB = new Microsoft.VisualBasic.Compatibility.VB6.DriveListBox();
			this.txtCOFEESource = new System.Windows.Forms.TextBox();
			this.cbOutputUSB = new System.Windows.Forms.CheckBox();
			this.lblCOFEESource = new System.Windows.Forms.Label();
			this.lblCOFEEUSB = new System.Windows.Forms.Label();
			this.lblMode = new System.Windows.Forms.Label();
			this.tpReport = new System.Windows.Forms.TabPage();
			this.btnReportGenerate = new System.Windows.Forms.Button();
			this.gbReport = new System.Windows.Forms.GroupBox();
			this.btnDuplicateRawInputFolder = new System.Windows.Forms.Button();
			this.btnOutputFolder = new System.Windows.Forms.Button();
			this.btnRawInputFolder = new System.Windows.Forms.Button();
			this.cbOutputFormat = new System.Windows.Forms.ComboBox();
			this.txtDuplicateRawInputFolder = new System.Windows.Forms.TextBox();
			this.txtOutputFolder = new System.Windows.Forms.TextBox();
			this.txtRawInputFolder = new System.Windows.Forms.TextBox();
			this.cbDuplicateRawInputFolder = new System.Windows.Forms.CheckBox();
			this.lblOutputFormat = new System.Windows.Forms.Label();
			this.lblOutputFolder = new System.Windows.Forms.Label();
			this.lblRawInputFolder = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.txtSceneDescription = new System.Windows.Forms.TextBox();
			this.txtDate = new System.Windows.Forms.TextBox();
			this.txtExaminerAtScene = new System.Windows.Forms.TextBox();
			this.lblSceneDescription = new System.Windows.Forms.Label();
			this.lblDate = new System.Windows.Forms.Label();
			this.lblExaminerAtScene = new System.Windows.Forms.Label();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.muFile = new System.Windows.Forms.MenuItem();
			this.muFormatDevice = new System.Windows.Forms.MenuItem();
			this.muFileSeperator = new System.Windows.Forms.MenuItem();
			this.muExit = new System.Windows.Forms.MenuItem();
			this.muHelp = new System.Windows.Forms.MenuItem();
			this.muUserGuide = new System.Windows.Forms.MenuItem();
			this.muFileList = new System.Windows.Forms.MenuItem();
			this.muLog = new System.Windows.Forms.MenuItem();
			this.muSeperator = new System.Windows.Forms.MenuItem();
			this.muAbout = new System.Windows.Forms.MenuItem();
			this.txtConsole = new System.Windows.Forms.RichTextBox();
			this.tabControl1.SuspendLayout();
			this.tpTool.SuspendLayout();
			this.gbToolGeneration.SuspendLayout();
			this.gbCaseNotes.SuspendLayout();
			this.gbCheckSum.SuspendLayout();
			this.gbCaseLabel.SuspendLayout();
			this.tpReport.SuspendLayout();
			this.gbReport.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tpTool);
			this.tabControl1.Controls.Add(this.tpReport);
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(592, 328);
			this.tabControl1.TabIndex = 0;
			// 
			// tpTool
			// 
			this.tpTool.Controls.Add(this.btnToolGenerate);
			this.tpTool.Controls.Add(this.gbToolGeneration);
			this.tpTool.Location = new System.Drawing.Point(4, 22);
			this.tpTool.Name = "tpTool";
			this.tpTool.Size = new System.Drawing.Size(584, 302);
			this.tpTool.TabIndex = 0;
			this.tpTool.Text = "Tool";
			this.tpTool.Click += new System.EventHandler(this.tpTool_Click);
			// 
			// btnToolGenerate
			// 
			this.btnToolGenerate.Location = new System.Drawing.Point(496, 272);
			this.btnToolGenerate.Name = "btnToolGenerate";
			this.btnToolGenerate.TabIndex = 4;
			this.btnToolGenerate.Text = "Generate";
			this.btnToolGenerate.Click += new System.EventHandler(this.btnToolGenerate_Click);
			// 
			// gbToolGeneration
			// 
			this.gbToolGeneration.Controls.Add(this.cbMode);
			this.gbToolGeneration.Controls.Add(this.gbCaseNotes);
			this.gbToolGeneration.Controls.Add(this.gbCheckSum);
			this.gbToolGeneration.Controls.Add(this.btnMoreOption);
			this.gbToolGeneration.Controls.Add(this.gbCaseLabel);
			this.gbToolGeneration.Controls.Add(this.dlOutputUSB);
			this.gbToolGeneration.Controls.Add(this.dlCOFEEUSB);
			this.gbToolGeneration.Controls.Add(this.txtCOFEESource);
			this.gbToolGeneration.Controls.Add(this.cbOutputUSB);
			this.gbToolGeneration.Controls.Add(this.lblCOFEESource);
			this.gbToolGeneration.Controls.Add(this.lblCOFEEUSB);
			this.gbToolGeneration.Controls.Add(this.lblMode);
			this.gbToolGeneration.Location = new System.Drawing.Point(8, 8);
			this.gbToolGeneration.Name = "gbToolGeneration";
			this.gbToolGeneration.Size = new System.Drawing.Size(568, 256);
			this.gbToolGeneration.TabIndex = 3;
			this.gbToolGeneration.TabStop = false;
			this.gbToolGeneration.Text = "Tool Generation";
			// 
			// cbMode
			// 
			this.cbMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbMode.Location = new System.Drawing.Point(112, 88);
			this.cbMode.Name = "cbMode";
			this.cbMode.Size = new System.Drawing.Size(168, 21);
			this.cbMode.TabIndex = 12;
			this.cbMode.SelectedIndexChanged += new System.EventHandler(this.cbMode_SelectedIndexChanged);
			// 
			// gbCaseNotes
			// 
			this.gbCaseNotes.Controls.Add(this.txtToolCaseDescription);
			this.gbCaseNotes.Controls.Add(this.txtToolUSBOperator);
			this.gbCaseNotes.Controls.Add(this.txtToolConsoleOperator);
			this.gbCaseNotes.Controls.Add(this.txtToolCaseID);
			this.gbCaseNotes.Controls.Add(this.txtToolCaseType);
			this.gbCaseNotes.Controls.Add(this.lblCaseDescription);
			this.gbCaseNotes.Controls.Add(this.lblUSBOperator);
			this.gbCaseNotes.Controls.Add(this.lblConsoleOperator);
			this.gbCaseNotes.Controls.Add(this.lblCaseID);
			this.gbCaseNotes.Controls.Add(this.lblCaseType);
			this.gbCaseNotes.Location = new System.Drawing.Point(288, 8);
			this.gbCaseNotes.Name = "gbCaseNotes";
			this.gbCaseNotes.Size = new System.Drawing.Size(272, 240);
			this.gbCaseNotes.TabIndex = 11;
			this.gbCaseNotes.TabStop = false;
			this.gbCaseNotes.Text = "Case Notes";
			// 
			// txtToolCaseDescription
			// 
			this.txtToolCaseDescription.Location = new System.Drawing.Point(104, 112);
			this.txtToolCaseDescription.MaxLength = 2000;
			this.txtToolCaseDescription.Multiline = true;
			this.txtToolCaseDescription.Name = "txtToolCaseDescription";
			this.txtToolCaseDescription.Size = new System.Drawing.Size(160, 120);
			this.txtToolCaseDescription.TabIndex = 9;
			this.txtToolCaseDescription.Text = "";
			// 
			// txtToolUSBOperator
			// 
			this.txtToolUSBOperator.Location = new System.Drawing.Point(104, 88);
			this.txtToolUSBOperator.MaxLength = 50;
			this.txtToolUSBOperator.Name = "txtToolUSBOperator";
			this.txtToolUSBOperator.Size = new System.Drawing.Size(160, 20);
			this.txtToolUSBOperator.TabIndex = 8;
			this.txtToolUSBOperator.Text = "";
			// 
			// txtToolConsoleOperator
			// 
			this.txtToolConsoleOperator.Location = new System.Drawing.Point(104, 64);
			this.txtToolConsoleOperator.MaxLength = 50;
			this.txtToolConsoleOperator.Name = "txtToolConsoleOperator";
			this.txtToolConsoleOperator.Size = new System.Drawing.Size(160, 20);
			this.txtToolConsoleOperator.TabIndex = 7;
			this.txtToolConsoleOperator.Text = "";
			// 
			// txtToolCaseID
			// 
			this.txtToolCaseID.Location = new System.Drawing.Point(104, 40);
			this.txtToolCaseID.MaxLength = 50;
			this.txtToolCaseID.Name = "txtToolCaseID";
			this.txtToolCaseID.Size = new System.Drawing.Size(160, 20);
			this.txtToolCaseID.TabIndex = 6;
			this.txtToolCaseID.Text = "";
			// 
			// txtToolCaseType
			// 
			this.txtToolCaseType.Location = new System.Drawing.Point(104, 16);
			this.txtToolCaseType.MaxLength = 50;
			this.txtToolCaseType.Name = "txtToolCaseType";
			this.txtToolCaseType.Size = new System.Drawing.Size(160, 20);
			this.txtToolCaseType.TabIndex = 5;
			this.txtToolCaseType.Text = "";
			// 
			// lblCaseDescription
			// 
			this.lblCaseDescription.Location = new System.Drawing.Point(8, 112);
			this.lblCaseDescription.Name = "lblCaseDescription";
			this.lblCaseDescription.TabIndex = 4;
			this.lblCaseDescription.Text = "Case Description";
			// 
			// lblUSBOperator
			// 
			this.lblUSBOperator.Location = new System.Drawing.Point(8, 88);
			this.lblUSBOperator.Name = "lblUSBOperator";
			this.lblUSBOperator.Size = new System.Drawing.Size(96, 23);
			this.lblUSBOperator.TabIndex = 3;
			this.lblUSBOperator.Text = "USB Operator";
			// 
			// lblConsoleOperator
			// 
			this.lblConsoleOperator.Location = new System.Drawing.Point(8, 64);
			this.lblConsoleOperator.Name = "lblConsoleOperator";
			this.lblConsoleOperator.Size = new System.Drawing.Size(96, 23);
			this.lblConsoleOperator.TabIndex = 2;
			this.lblConsoleOperator.Text = "Console Operator";
			// 
			// lblCaseID
			// 
			this.lblCaseID.Location = new System.Drawing.Point(8, 40);
			this.lblCaseID.Name = "lblCaseID";
			this.lblCaseID.Size = new System.Drawing.Size(96, 23);
			this.lblCaseID.TabIndex = 1;
			this.lblCaseID.Text = "Case ID";
			// 
			// lblCaseType
			// 
			this.lblCaseType.Location = new System.Drawing.Point(8, 16);
			this.lblCaseType.Name = "lblCaseType";
			this.lblCaseType.Size = new System.Drawing.Size(96, 23);
			this.lblCaseType.TabIndex = 0;
			this.lblCaseType.Text = "Case Type";
			// 
			// gbCheckSum
			// 
			this.gbCheckSum.Controls.Add(this.btnRefreshCheckSum);
			this.gbCheckSum.Location = new System.Drawing.Point(120, 152);
			this.gbCheckSum.Name = "gbCheckSum";
			this.gbCheckSum.Size = new System.Drawing.Size(160, 48);
			this.gbCheckSum.TabIndex = 10;
			this.gbCheckSum.TabStop = false;
			this.gbCheckSum.Text = "CheckSum Info";
			// 
			// btnRefreshCheckSum
			// 
			this.btnRefreshCheckSum.Location = new System.Drawing.Point(8, 16);
			this.btnRefreshCheckSum.Name = "btnRefreshCheckSum";
			this.btnRefreshCheckSum.Size = new System.Drawing.Size(144, 23);
			this.btnRefreshCheckSum.TabIndex = 12;
			this.btnRefreshCheckSum.Text = "Refresh";
			this.btnRefreshCheckSum.Click += new System.EventHandler(this.btnRefreshCheckSum_Click);
			// 
			// btnMoreOption
			// 
			this.btnMoreOption.Location = new System.Drawing.Point(8, 120);
			this.btnMoreOption.Name = "btnMoreOption";
			this.btnMoreOption.Size = new System.Drawing.Size(272, 23);
			this.btnMoreOption.TabIndex = 9;
			this.btnMoreOption.Text = "More Options (Advanced)";
			this.btnMoreOption.Click += new System.EventHandler(this.btnMoreOption_Click);
			// 
			// gbCaseLabel
			// 
			this.gbCaseLabel.Controls.Add(this.txtLabel);
			this.gbCaseLabel.Location = new System.Drawing.Point(8, 152);
			this.gbCaseLabel.Name = "gbCaseLabel";
			this.gbCaseLabel.Size = new System.Drawing.Size(104, 48);
			this.gbCaseLabel.TabIndex = 8;
			this.gbCaseLabel.TabStop = false;
			this.gbCaseLabel.Text = "USB Label";
			// 
			// txtLabel
			// 
			this.txtLabel.Location = new System.Drawing.Point(8, 16);
			this.txtLabel.MaxLength = 11;
			this.txtLabel.Name = "txtLabel";
			this.txtLabel.Size = new System.Drawing.Size(88, 20);
			this.txtLabel.TabIndex = 0;
			this.txtLabel.Text = "COFEE";
			this.txtLabel.TextChanged += new System.EventHandler(this.txtLabel_TextChanged);
			// 
			// dlOutputUSB
			// 
			this.dlOutputUSB.Location = new System.Drawing.Point(112, 64);
			this.dlOutputUSB.Name = "dlOutputUSB";
			this.dlOutputUSB.Size = new System.Drawing.Size(168, 21);
			this.dlOutputUSB.TabIndex = 5;
			this.dlOutputUSB.Click += new System.EventHandler(this.dlOutputUSB_Click);
			this.dlOutputUSB.SelectedIndexChanged += new System.EventHandler(this.dlOutputUSB_SelectedIndexChanged);
			// 
			// dlCOFEEUSB
			// 
			this.dlCOFEEUSB.Location = new System.Drawing.Point(112, 40);
			this.dlCOFEEUSB.Name = "dlCOFEEUSB";
			this.dlCOFEEUSB.Size = new System.Drawing.Size(168, 21);
			this.dlCOFEEUSB.TabIndex = 4;
			this.dlCOFEEUSB.Click += new System.EventHandler(this.dlCOFEEUSB_Click);
			this.dlCOFEEUSB.SelectedIndexChanged += new System.EventHandler(this.dlCOFEEUSB_SelectedIndexChanged);
			// 
			// txtCOFEESource
			// 
			this.txtCOFEESource.Location = new System.Drawing.Point(112, 16);
			this.txtCOFEESource.Name = "txtCOFEESource";
			this.txtCOFEESource.ReadOnly = true;
			this.txtCOFEESource.Size = new System.Drawing.Size(168, 20);
			this.txtCOFEESource.TabIndex = 3;
			this.txtCOFEESource.Text = "";
			this.txtCOFEESource.MouseEnter += new System.EventHandler(this.txtCOFEESource_MouseEnter);
			this.txtCOFEESource.MouseLeave += new System.EventHandler(this.txtCOFEESource_MouseLeave);
			// 
			// cbOutputUSB
			// 
			this.cbOutputUSB.Location = new System.Drawing.Point(8, 64);
			this.cbOutputUSB.Name = "cbOutputUSB";
			this.cbOutputUSB.Size = new System.Drawing.Size(100, 23);
			this.cbOutputUSB.TabIndex = 2;
			this.cbOutputUSB.Text = "Output USB";
			this.cbOutputUSB.CheckedChanged += new System.EventHandler(this.cbOutputUSB_CheckedChanged);
			// 
			// lblCOFEESource
			// 
			this.lblCOFEESource.Location = new System.Drawing.Point(8, 16);
			this.lblCOFEESource.Name = "lblCOFEESource";
			this.lblCOFEESource.TabIndex = 0;
			this.lblCOFEESource.Text = "COFEE Source";
			// 
			// lblCOFEEUSB
			// 
			this.lblCOFEEUSB.Location = new System.Drawing.Point(8, 40);
			this.lblCOFEEUSB.Name = "lblCOFEEUSB";
			this.lblCOFEEUSB.TabIndex = 1;
			this.lblCOFEEUSB.Text = "COFEE USB";
			// 
			// lblMode
			// 
			this.lblMode.Location = new System.Drawing.Point(8, 88);
			this.lblMode.Name = "lblMode";
			this.lblMode.Size = new System.Drawing.Size(104, 23);
			this.lblMode.TabIndex = 10;
			this.lblMode.Text = "Mode";
			// 
			// tpReport
			// 
			this.tpReport.Controls.Add(this.btnReportGenerate);
			this.tpReport.Controls.Add(this.gbReport);
			this.tpReport.Location = new System.Drawing.Point(4, 22);
			this.tpReport.Name = "tpReport";
			this.tpReport.Size = new System.Drawing.Size(584, 302);
			this.tpReport.TabIndex = 1;
			this.tpReport.Text = "Report";
			// 
			// btnReportGenerate
			// 
			this.btnReportGenerate.Location = new System.Drawing.Point(496, 272);
			this.btnReportGenerate.Name = "btnReportGenerate";
			this.btnReportGenerate.TabIndex = 1;
			this.btnReportGenerate.Text = "Generate";
			this.btnReportGenerate.Click += new System.EventHandler(this.btnReportGenerate_Click);
			// 
			// gbReport
			// 
			this.gbReport.Controls.Add(this.btnDuplicateRawInputFolder);
			this.gbReport.Controls.Add(this.btnOutputFolder);
			this.gbReport.Controls.Add(this.btnRawInputFolder);
			this.gbReport.Controls.Add(this.cbOutputFormat);
			this.gbReport.Controls.Add(this.txtDuplicateRawInputFolder);
			this.gbReport.Controls.Add(this.txtOutputFolder);
			this.gbReport.Controls.Add(this.txtRawInputFolder);
			this.gbReport.Controls.Add(this.cbDuplicateRawInputFolder);
			this.gbReport.Controls.Add(this.lblOutputFormat);
			this.gbReport.Controls.Add(this.lblOutputFolder);
			this.gbReport.Controls.Add(this.lblRawInputFolder);
			this.gbReport.Controls.Add(this.groupBox1);
			this.gbReport.Location = new System.Drawing.Point(8, 8);
			this.gbReport.Name = "gbReport";
			this.gbReport.Size = new System.Drawing.Size(568, 256);
			this.gbReport.TabIndex = 0;
			this.gbReport.TabStop = false;
			this.gbReport.Text = "Report Generation";
			// 
			// btnDuplicateRawInputFolder
			// 
			this.btnDuplicateRawInputFolder.Enabled = false;
			this.btnDuplicateRawInputFolder.Location = new System.Drawing.Point(256, 120);
			this.btnDuplicateRawInputFolder.Name = "btnDuplicateRawInputFolder";
			this.btnDuplicateRawInputFolder.Size = new System.Drawing.Size(24, 23);
			this.btnDuplicateRawInputFolder.TabIndex = 23;
			this.btnDuplicateRawInputFolder.Text = "...";
			this.btnDuplicateRawInputFolder.Click += new System.EventHandler(this.btnDuplicateRawInputFolder_Click);
			// 
			// btnOutputFolder
			// 
			this.btnOutputFolder.Location = new System.Drawing.Point(256, 40);
			this.btnOutputFolder.Name = "btnOutputFolder";
			this.btnOutputFolder.Size = new System.Drawing.Size(24, 23);
			this.btnOutputFolder.TabIndex = 22;
			this.btnOutputFolder.Text = "...";
			this.btnOutputFolder.Click += new System.EventHandler(this.btnOutputFolder_Click);
			// 
			// btnRawInputFolder
			// 
			this.btnRawInputFolder.Location = new System.Drawing.Point(256, 16);
			this.btnRawInputFolder.Name = "btnRawInputFolder";
			this.btnRawInputFolder.Size = new System.Drawing.Size(24, 23);
			this.btnRawInputFolder.TabIndex = 21;
			this.btnRawInputFolder.Text = "...";
			this.btnRawInputFolder.Click += new System.EventHandler(this.btnRawInputFolder_Click);
			// 
			// cbOutputFormat
			// 
			this.cbOutputFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbOutputFormat.Enabled = false;
			this.cbOutputFormat.Items.AddRange(new object[] {
																												"XML"});
			this.cbOutputFormat.Location = new System.Drawing.Point(112, 64);
			this.cbOutputFormat.Name = "cbOutputFormat";
			this.cbOutputFormat.Size = new System.Drawing.Size(168, 21);
			this.cbOutputFormat.TabIndex = 20;
			// 
			// txtDuplicateRawInputFolder
			// 
			this.txtDuplicateRawInputFolder.Enabled = false;
			this.txtDuplicateRawInputFolder.Location = new System.Drawing.Point(8, 120);
			this.txtDuplicateRawInputFolder.Name = "txtDuplicateRawInputFolder";
			this.txtDuplicateRawInputFolder.ReadOnly = true;
			this.txtDuplicateRawInputFolder.Size = new System.Drawing.Size(248, 20);
			this.txtDuplicateRawInputFolder.TabIndex = 19;
			this.txtDuplicateRawInputFolder.Text = "";
			// 
			// txtOutputFolder
			// 
			this.txtOutputFolder.Enabled = false;
			this.txtOutputFolder.Location = new System.Drawing.Point(112, 40);
			this.txtOutputFolder.Name = "txtOutputFolder";
			this.txtOutputFolder.ReadOnly = true;
			this.txtOutputFolder.Size = new System.Drawing.Size(144, 20);
			this.txtOutputFolder.TabIndex = 18;
			this.txtOutputFolder.Text = "";
			// 
			// txtRawInputFolder
			// 
			this.txtRawInputFolder.Enabled = false;
			this.txtRawInputFolder.Location = new System.Drawing.Point(112, 16);
			this.txtRawInputFolder.Name = "txtRawInputFolder";
			this.txtRawInputFolder.ReadOnly = true;
			this.txtRawInputFolder.Size = new System.Drawing.Size(144, 20);
			this.txtRawInputFolder.TabIndex = 17;
			this.txtRawInputFolder.Text = "";
			// 
			// cbDuplicateRawInputFolder
			// 
			this.cbDuplicateRawInputFolder.Location = new System.Drawing.Point(8, 88);
			this.cbDuplicateRawInputFolder.Name = "cbDuplicateRawInputFolder";
			this.cbDuplicateRawInputFolder.Size = new System.Drawing.Size(160, 32);
			this.cbDuplicateRawInputFolder.TabIndex = 16;
			this.cbDuplicateRawInputFolder.Text = "Duplicate Raw Input Folder";
			this.cbDuplicateRawInputFolder.CheckedChanged += new System.EventHandler(this.cbDuplicateRawInputFolder_CheckedChanged);
			// 
			// lblOutputFormat
			// 
			this.lblOutputFormat.Location = new System.Drawing.Point(8, 64);
			this.lblOutputFormat.Name = "lblOutputFormat";
			this.lblOutputFormat.TabIndex = 15;
			this.lblOutputFormat.Text = "Output Format";
			// 
			// lblOutputFolder
			// 
			this.lblOutputFolder.Location = new System.Drawing.Point(8, 40);
			this.lblOutputFolder.Name = "lblOutputFolder";
			this.lblOutputFolder.TabIndex = 14;
			this.lblOutputFolder.Text = "Output Folder";
			// 
			// lblRawInputFolder
			// 
			this.lblRawInputFolder.Location = new System.Drawing.Point(8, 16);
			this.lblRawInputFolder.Name = "lblRawInputFolder";
			this.lblRawInputFolder.TabIndex = 13;
			this.lblRawInputFolder.Text = "Raw Input Folder";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.txtSceneDescription);
			this.groupBox1.Controls.Add(this.txtDate);
			this.groupBox1.Controls.Add(this.txtExaminerAtScene);
			this.groupBox1.Controls.Add(this.lblSceneDescription);
			this.groupBox1.Controls.Add(this.lblDate);
			this.groupBox1.Controls.Add(this.lblExaminerAtScene);
			this.groupBox1.Location = new System.Drawing.Point(288, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(272, 240);
			this.groupBox1.TabIndex = 12;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Case Notes";
			// 
			// txtSceneDescription
			// 
			this.txtSceneDescription.Location = new System.Drawing.Point(112, 64);
			this.txtSceneDescription.MaxLength = 2000;
			this.txtSceneDescription.Multiline = true;
			this.txtSceneDescription.Name = "txtSceneDescription";
			this.txtSceneDescription.Size = new System.Drawing.Size(152, 168);
			this.txtSceneDescription.TabIndex = 15;
			this.txtSceneDescription.Text = "";
			// 
			// txtDate
			// 
			this.txtDate.Location = new System.Drawing.Point(112, 40);
			this.txtDate.MaxLength = 50;
			this.txtDate.Name = "txtDate";
			this.txtDate.ReadOnly = true;
			this.txtDate.Size = new System.Drawing.Size(152, 20);
			this.txtDate.TabIndex = 14;
			this.txtDate.Text = "";
			// 
			// txtExaminerAtScene
			// 
			this.txtExaminerAtScene.Location = new System.Drawing.Point(112, 16);
			this.txtExaminerAtScene.MaxLength = 50;
			this.txtExaminerAtScene.Name = "txtExaminerAtScene";
			this.txtExaminerAtScene.Size = new System.Drawing.Size(152, 20);
			this.txtExaminerAtScene.TabIndex = 13;
			this.txtExaminerAtScene.Text = "";
			// 
			// lblSceneDescription
			// 
			this.lblSceneDescription.Location = new System.Drawing.Point(8, 64);
			this.lblSceneDescription.Name = "lblSceneDescription";
			this.lblSceneDescription.TabIndex = 12;
			this.lblSceneDescription.Text = "Scene Description";
			// 
			// lblDate
			// 
			this.lblDate.Location = new System.Drawing.Point(8, 40);
			this.lblDate.Name = "lblDate";
			this.lblDate.Size = new System.Drawing.Size(96, 23);
			this.lblDate.TabIndex = 11;
			this.lblDate.Text = "Date";
			// 
			// lblExaminerAtScene
			// 
			this.lblExaminerAtScene.Location = new System.Drawing.Point(8, 16);
			this.lblExaminerAtScene.Name = "lblExaminerAtScene";
			this.lblExaminerAtScene.Size = new System.Drawing.Size(104, 23);
			this.lblExaminerAtScene.TabIndex = 10;
			this.lblExaminerAtScene.Text = "Examiner at Scene";
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																																							this.muFile,
																																							this.muHelp});
			// 
			// muFile
			// 
			this.muFile.Index = 0;
			this.muFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
					this.muFormatDevice,
					this.muFileSeperator,
					this.muExit});
			this.muFile.Text = "&File";
			// 
			// muFormatDevice
			// 
			this.muFormatDevice.Index = 0;
			this.muFormatDevice.Text = "Format &Device";
			this.muFormatDevice.Click += new System.EventHandler(this.muFormatDevice_Click);
			// 
			// muFileSeperator
			// 
			this.muFileSeperator.Index = 1;
			this.muFileSeperator.Text = "-";
			// 
			// muExit
			// 
			this.muExit.Index = 2;
			this.muExit.Text = "E&xit";
			this.muExit.Click += new System.EventHandler(this.muExit_Click);
			// 
			// muHelp
			// 
			this.muHelp.Index = 1;
			this.muHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																																						this.muUserGuide,
																																						this.muFileList,
																																						this.muLog,
																																						this.muSeperator,
																																						this.muAbout});
			this.muHelp.Text = "&Help";
			// 
			// muUserGuide
			// 
			this.muUserGuide.Enabled = false;
			this.muUserGuide.Index = 0;
			this.muUserGuide.Text = "User Guide";
			this.muUserGuide.Visible = false;
			this.muUserGuide.Click += new System.EventHandler(this.muUserGuide_Click);
			// 
			// muFileList
			// 
			this.muFileList.Enabled = false;
			this.muFileList.Index = 1;
			this.muFileList.Text = "File List";
			this.muFileList.Visible = false;
			this.muFileList.Click += new System.EventHandler(this.muFileList_Click);
			// 
			// muLog
			// 
			this.muLog.Index = 2;
			this.muLog.Text = "&Log";
			this.muLog.Click += new System.EventHandler(this.muLog_Click);
			// 
			// muSeperator
			// 
			this.muSeperator.Index = 3;
			this.muSeperator.Text = "-";
			// 
			// muAbout
			// 
			this.muAbout.Index = 4;
			this.muAbout.Text = "&About";
			this.muAbout.Click += new System.EventHandler(this.muAbout_Click);
			// 
			// txtConsole
			// 
			this.txtConsole.HideSelection = false;
			this.txtConsole.Location = new System.Drawing.Point(0, 328);
			this.txtConsole.Name = "txtConsole";
			this.txtConsole.ReadOnly = true;
			this.txtConsole.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
			this.txtConsole.Size = new System.Drawing.Size(592, 104);
			this.txtConsole.TabIndex = 1;
			this.txtConsole.TabStop = false;
			this.txtConsole.Text = "";
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(594, 435);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.txtConsole);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.Name = "frmMain";
			this.Text = "COFEE V1.1.2, September 2009";
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.tabControl1.ResumeLayout(false);
			this.tpTool.ResumeLayout(false);
			this.gbToolGeneration.ResumeLayout(false);
			this.gbCaseNotes.ResumeLayout(false);
			this.gbCheckSum.ResumeLayout(false);
			this.gbCaseLabel.ResumeLayout(false);
			this.tpReport.ResumeLayout(false);
			this.gbReport.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args) 
		{
			// Constructing the form already starts the console thread, before the single-instance
			// check runs.
			frmMain frmMain1 = new frmMain();

			// When Run returns false, ToExit aborts the console thread; that foreground thread
			// would otherwise keep the process alive.
			if (! SingleApplication.Run(frmMain1))
			{
				frmMain1.ToExit();
			}
			
		}


		private void btnMoreOption_Click(object sender, System.EventArgs e)
		{
			Global.SysLog.WriteLine("Open \"More Option\" Dialog");
			// Reloads the sequence for the current mode before the dialog opens. After OK, the
			// mode list goes back to its first entry.
			ToolManager.instance().LoadSequence(this.cbMode.SelectedItem.ToString());
			frmToolSelection frmToolSel1 = new frmToolSelection();
			frmToolSel1.ShowInTaskbar = false;
			if (frmToolSel1.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
			{
				this.cbMode.SelectedIndex = 0;
			}
		}


		private void muExit_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
			// Environment.Exit ends the process even while the foreground console thread is still
			// running.
			Environment.Exit(0);
		}

		private void cbOutputUSB_CheckedChanged(object sender, System.EventArgs e)
		{
			// The output drive list can be used only while the box is ticked; when it is unticked,
			// the output drive follows the COFEE drive.
			this.dlOutputUSB.Enabled = this.cbOutputUSB.Checked;

			if (this.dlOutputUSB.Enabled)
			{
				Global.SysLog.WriteLine("Enable Output USB Selection");
			}
			else
			{
				Global.SysLog.WriteLine("Disable Output USB Selection");
			}

		}


		private void dlCOFEEUSB_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// While no separate output drive is chosen, the output list is refreshed and set to
			// the same index, so both jobs target one drive.
			if (! this.cbOutputUSB.Checked)
			{
				this.dlOutputUSB.Refresh();
				this.dlOutputUSB.SelectedIndex = this.dlCOFEEUSB.SelectedIndex;
			}
			Global.SysLog.WriteLine("Change COFEE USB to " + this.dlCOFEEUSB.Drive);
			this.CheckToolGenerate();

		}

		/// <summary>
		/// Returns the volume serial of the drive whose first letter matches, as lowercase hex
		/// (serial 305419896 gives "12345678"). It returns "" when Load fails or no letter matches.
		/// The callers treat "0" as the CD-ROM case.
		/// </summary>
		private String LoadDiskInfo(String drive) 
		{ 
			// Sets the arrow to an hourglass, while checking if the drive is 
			// a CD-ROM or other type, and determining the serial number. 
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

			try 
			{ 
				// Create the drive collection the first time it is needed. 
				if (DiskColl == null)
				{
					DiskColl = new DiskCollection(); 
				}
				// A failed load shows a message box on every call, and CheckToolGenerate calls
				// this twice per check.
				if (DiskColl.Load() != true)
				{
					MessageBox.Show(this, "Unable to retrieve disk info!" );
					return "";
				}

				// Iterate through the disks in the collection.   
				foreach (DiskCollection.LogicalDriveInfo disk in DiskColl) 
				{ 
					// Find out which drive was selected 
					if (disk.Name.Substring(0,1).ToLower() == drive.Substring(0,1).ToLower()) 
					{ 
						return disk.Volumeserialnumber.ToString("x");
					} 
				} 

			} 
			finally 
			{ 
				// Runs on every exit, including the early returns, so the wait cursor never stays
				// on.
				this.Cursor = System.Windows.Forms.Cursors.Default; 
			} 
			return "";
		}

		private void dlOutputUSB_Click(object sender, System.EventArgs e)
		{
			this.dlOutputUSB.Refresh();
		}

		private void dlCOFEEUSB_Click(object sender, System.EventArgs e)
		{
			this.dlCOFEEUSB.Refresh();

		}

		private void txtCOFEESource_MouseEnter(object sender, System.EventArgs e)
		{
			ttCOFEESource.Active = true;
		}

		private void txtCOFEESource_MouseLeave(object sender, System.EventArgs e)
		{
			ttCOFEESource.Active = false;
		}

		private void ToolGenerateProgress()
		{
			this.btnToolGenerate.Enabled = false;

			// Both drive names are compared case-insensitively with the SystemDrive environment
			// variable.
			if (dlCOFEEUSB.Drive.ToUpper() == Environment.GetEnvironmentVariable("SystemDrive").ToUpper() ||
				dlOutputUSB.Drive.ToUpper() == Environment.GetEnvironmentVariable("SystemDrive").ToUpper())
			{
				MessageBox.Show(this, "You have selected System Drive, please selected again!", "Wrong Drive is Selected", System.Windows.Forms.MessageBoxButtons.OK, 
					System.Windows.Forms.MessageBoxIcon.Error);
				return;
			}

			// A serial of "0" for either drive stops generation with the CD-ROM message.
			if (LoadDiskInfo(dlOutputUSB.Drive) == "0" || LoadDiskInfo(dlCOFEEUSB.Drive) == "0")
			{
				MessageBox.Show(this, "You have selected a CD-ROM, please selected again!", "Wrong Drive is Selected", System.Windows.Forms.MessageBoxButtons.OK,   System.Windows.Forms.MessageBoxIcon.Error);
				return;
			}
			
			string total = "";
			double iTotal, iMegTotal, iRoundedTotal;
			bool bAllowedToGenerate = false;
			try
			{

				// Queries WMI Win32_LogicalDisk by the first two characters of the drive, such as
				// "E:". A missing size or a failed query lands in the catch below.
				ManagementObject disk = new ManagementObject(@"win32_logicaldisk.deviceid=""" + dlCOFEEUSB.Drive.Substring(0,2)  + @"""");
				disk.Get();
				total = disk["size"].ToString();
				iTotal = Convert.ToDouble(total);
				// Converts bytes to MiB with two decimals. 1073741824 bytes gives 1024, which
				// passes the 800 limit but draws the under-1800 warning; 2147483648 gives 2048 and
				// draws no warning.
				iMegTotal = iTotal / (1024 * 1024);
				iRoundedTotal = Math.Round(iMegTotal,2);
				bAllowedToGenerate = true;
				if (iRoundedTotal < 800)
				{
					MessageBox.Show(this, "The selected drive is only " + iRoundedTotal.ToString() + "MiB in size, and is too small to use with COFEE."); 
					bAllowedToGenerate = false;
				}
				if (iRoundedTotal>= 800 )
				{
					
					if (bAllowedToGenerate)
					{
						if (iRoundedTotal < 1800)
						{
							MessageBox.Show(this, "The selected drive is " + iRoundedTotal.ToString() + "MiB in size.  COFEE will allow you to continue, however the recommended size for the drive is 2GiB or greater!"); 
						}
						// The sequence and every setting below must be assigned before
						// ToolGenerate, which reads them from the singleton.
						ToolManager.instance().LoadSequence(this.cbMode.SelectedItem.ToString());
						Global.SysLog.WriteLine("Start Tool Generation");
						ToolManager.instance().COFEESrc = System.Windows.Forms.Application.StartupPath + "\\bin";
						// The serial saved for the tool comes from the output drive, not from the
						// drive being written.
						ToolManager.instance().COFEESerial = this.LoadDiskInfo(this.dlOutputUSB.Drive);
						ToolManager.instance().COFEEDrive = this.dlCOFEEUSB.Drive.Substring(0, 2);
						ToolManager.instance().OutputDrive = this.dlOutputUSB.Drive.Substring(0, 2);
						ToolManager.instance().BinDir = this.txtCOFEESource.Text;
						ToolManager.instance().COFEELabel = this.txtLabel.Text;
						// Empty case-note fields are stored as the "-EMPTY-" placeholder rather
						// than as empty strings.
						ToolManager.instance().toolCaseNotes.Type = this.txtToolCaseType.Text == "" ? 
							"-EMPTY-" : this.txtToolCaseType.Text;
						ToolManager.instance().toolCaseNotes.ID = this.txtToolCaseID.Text == "" ? 
							"-EMPTY-" : this.txtToolCaseID.Text;
						ToolManager.instance().toolCaseNotes.ConsoleOperator = this.txtToolConsoleOperator.Text == "" ? 
							"-EMPTY-" : this.txtToolConsoleOperator.Text;
						ToolManager.instance().toolCaseNotes.USBOperator = this.txtToolUSBOperator.Text == "" ? 
							"-EMPTY-" : this.txtToolUSBOperator.Text;
						ToolManager.instance().toolCaseNotes.Description = this.txtToolCaseDescription.Text == "" ? 
							"-EMPTY-" : this.txtToolCaseDescription.Text;
						ToolManager.instance().ToolGenerate();
						// eToolGenerateResult is read after the call; any value other than Success
						// or InComplete is reported as interrupted.
						if (ToolManager.instance().eToolGenerateResult == ToolManager.ToolGenerateResult.Success)
						{
							MessageBox.Show(this, "Done");
						}
						else if (ToolManager.instance().eToolGenerateResult ==  ToolManager.ToolGenerateResult.InComplete)
						{
							MessageBox.Show(this, "Incomplete");
						}
						else
						{
							MessageBox.Show(this, "Interrupted");
						}
						// The button is enabled again on this path and in the catch. The earlier
						// returns leave it disabled.
						this.btnToolGenerate.Enabled = true;

					}
				}
			}
			catch (Exception ex)
			{
				// Generation reports its own failures, so a failure of the size query ends up
				// here: its error is logged, the drive-size message shown and Generate enabled
				// again, so that the user can try again.
				Console.WriteLine(ex.Message);
				Global.SysLog.WriteLine(ex.Message);
				Global.CofeeBuffer.Put(ex.Message + Environment.NewLine);
				MessageBox.Show(this, "COFEE was unable to determine the size of the drive.  If this drive was recently connected,\nplease wait until Windows has finished recognizing the drive and try again.");
				this.btnToolGenerate.Enabled = true;
			}

		}

		private void FormatUSB()
		{
		}


		/// <summary>
		/// Generation runs on the form's thread, since Mono's controls hang when another thread
		/// uses them; the console shows its messages as the form gets to them.
		/// </summary>
		private void btnToolGenerate_Click(object sender, System.EventArgs e)
		{
			ToolGenerateProgress();
		}

		private String SetRandomLabel()
		{
			// Builds four random decimal digits, each from 0 to 9, for example "0427".
			System.Random myrandom = new System.Random();
			String myruid = "";
			for (int i = 0 ; i < 4 ; i++ )
				myruid = myruid + myrandom.Next(10).ToString();
			return myruid;
		}

		public void PromptMessage(String msg) 
		{
			// Shows the message without an owner window, unlike the form's other message boxes.
			System.Windows.Forms.MessageBox.Show(msg);
		}

		private void muAbout_Click(object sender, System.EventArgs e)
		{
			// Opened without a modal loop, so the main window stays usable while it is shown.
			frmAbout frmAbout1 = new frmAbout();
			frmAbout1.Show();
		}

		public void ToExit()
		{
			// The same line is logged on a normal close too, because frmMain_Closing also calls
			// ToExit.
			Global.SysLog.WriteLine("Open Another Instance");
			// Stops the endless ConsoleOut loop; it is the only way that loop ends.
			stdout.Abort();
		}

		private void frmMain_Closing(object sender, CancelEventArgs e)
		{
			Global.SysLog.WriteLine("End COFEE");
			this.ToExit();
		}

		private void btnRefreshCheckSum_Click(object sender, EventArgs e)
		{
			// The checksum work is left wholly to ToolManager; "Done" appears once the call
			// returns.
			ToolManager.instance().RefreshHash();
			MessageBox.Show("Done");
		}

		private void btnRawInputFolder_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog MyFolderDlg = new FolderBrowserDialog();
			// The new-folder button is hidden because the raw input must already exist.
			MyFolderDlg.ShowNewFolderButton = false;

			if (MyFolderDlg.ShowDialog(this)== DialogResult.OK)
				txtRawInputFolder.Text = MyFolderDlg.SelectedPath;
			// Runs whether or not the dialog was confirmed, so the Generate button always reflects
			// the current text.
			CheckReportGenerate();
		}

		private void btnOutputFolder_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog MyFolderDlg = new FolderBrowserDialog();

			if (MyFolderDlg.ShowDialog(this)== DialogResult.OK)
				txtOutputFolder.Text = MyFolderDlg.SelectedPath;
			CheckReportGenerate();

		}

		private void btnDuplicateRawInputFolder_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog MyFolderDlg = new FolderBrowserDialog();

			// Unlike the other two folders, this one does not affect whether report generation is
			// enabled.
			if (MyFolderDlg.ShowDialog(this)== DialogResult.OK)
				txtDuplicateRawInputFolder.Text = MyFolderDlg.SelectedPath;
		}

		private void cbDuplicateRawInputFolder_CheckedChanged(object sender, EventArgs e)
		{
			// Only the browse button follows the box; the text box stays disabled, and a path
			// chosen earlier is kept when the box is unticked.
			btnDuplicateRawInputFolder.Enabled = cbDuplicateRawInputFolder.Checked;
		}


		private void ReportGenerateProgress()
		{
			btnReportGenerate.Enabled = false;

			ToolManager.instance().RawInputFolder = txtRawInputFolder.Text;
			ToolManager.instance().OutputFolder = txtOutputFolder.Text;
			// Reads the selected item, which the constructor sets to index 0, the only entry
			// ("XML").
			ToolManager.instance().OutputFormat = (string)cbOutputFormat.Items[cbOutputFormat.SelectedIndex];
			ToolManager.instance().DuplicateRawInputFolder = txtDuplicateRawInputFolder.Text;
			// The flag is passed separately, so ToolManager gets the duplicate path even when
			// copying is turned off.
			ToolManager.instance().bDuplicateRawInputFolder = cbDuplicateRawInputFolder.Checked;
			ToolManager.instance().reportCaseNotes.Examiner = txtExaminerAtScene.Text == string.Empty ? 
				"- EMPTY -" : txtExaminerAtScene.Text;
			// The report date is taken when generation runs, not from txtDate, which shows the
			// date the form loaded.
			ToolManager.instance().reportCaseNotes.Date = System.DateTime.Now.ToShortDateString();
			ToolManager.instance().reportCaseNotes.Description = txtSceneDescription.Text == string.Empty ? 
				"- EMPTY -" : txtSceneDescription.Text;
			ToolManager.instance().ReportGenerate();
			// The folder is opened in the shell; an error goes to the console as in muFileList_Click.
			try
			{
				// The question is asked only after ReportGenerate has returned; the output folder
				// opens only on Yes.
				if (DialogResult.Yes == MessageBox.Show(this, "Do you want to open target folder?",
					"Report Generation is Completed", MessageBoxButtons.YesNo, 
					MessageBoxIcon.Information, MessageBoxDefaultButton.Button1))
					OpenInShell(txtOutputFolder.Text);
			}
			catch (Exception exception)
			{
				Global.CofeeBuffer.Put(exception.Message + Environment.NewLine);
				Global.SysLog.WriteLine(exception.Message);
			}

			btnReportGenerate.Enabled = true;
		}


		private void btnReportGenerate_Click(object sender, EventArgs e)
		{
			ReportGenerateProgress();
		}

		private void CheckToolGenerate()
		{
			// The label must be one or more letters, digits, underscores, spaces or hyphens:
			// "CASE-01" passes, while "A.B" or an empty label fails. Both drives must differ from
			// the system drive and must not give a serial of "0".
			btnToolGenerate.Enabled = Regex.IsMatch(txtLabel.Text, "^([0-9a-zA-Z_ ]|-)+$") && 
				dlCOFEEUSB.Drive.ToUpper() != Environment.GetEnvironmentVariable("SystemDrive").ToUpper() && 
				dlOutputUSB.Drive.ToUpper() != Environment.GetEnvironmentVariable("SystemDrive").ToUpper() && 
				LoadDiskInfo(dlOutputUSB.Drive) != "0" && LoadDiskInfo(dlCOFEEUSB.Drive) != "0";
		}

		private void CheckReportGenerate()
		{
			// Needs both a raw input folder and an output folder; a duplicate folder is not
			// required.
			this.btnReportGenerate.Enabled = this.txtRawInputFolder.Text != "" && 
				this.txtOutputFolder.Text != "";
		}

		private void txtLabel_TextChanged(object sender, System.EventArgs e)
		{
			CheckToolGenerate();
			Global.SysLog.WriteLine("Change COFEE Label");
		}

		private void dlOutputUSB_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Global.SysLog.WriteLine("Change Output USB to " + dlOutputUSB.Drive);
			CheckToolGenerate();
		}

		private void cbMode_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// SelectedIndex is -1 when nothing is selected, so the index is checked before the
			// items are read.
			if (this.bStarted && this.cbMode.SelectedIndex >= 0)
			{
				Global.SysLog.WriteLine("Change Mode to " + (string) this.cbMode.Items[this.cbMode.SelectedIndex]);
			}
		}

		private void frmMain_Load(object sender, System.EventArgs e)
		{
			// Shows today's date in the read-only box when the form loads.
			this.txtDate.Text = DateAndTime.Now.Date.ToShortDateString();		
		}

		private void muLog_Click(object sender, System.EventArgs e)
		{
			// Opens the log file written by Global.SysLog under the startup folder; an error goes to
			// the console as in muFileList_Click.
			try
			{
				OpenInShell(System.Windows.Forms.Application.StartupPath + "\\log\\system.log");
			}
			catch (Exception exception)
			{
				Global.CofeeBuffer.Put(exception.Message + Environment.NewLine);
				Global.SysLog.WriteLine(exception.Message);
			}
		}

		/// <summary>
		/// Hands a file or folder to the desktop's default application; on Unix through xdg-open,
		/// which takes the path as the file system names it.
		/// </summary>
		private void OpenInShell(string path)
		{
			// On Unix the full path is quoted so that paths with spaces reach xdg-open as one
			// argument; elsewhere Process.Start opens the path with its associated program.
			if (Environment.OSVersion.Platform == PlatformID.Unix)
				Process.Start("xdg-open", "\"" + Path.GetFullPath(path) + "\"");
			else
				Process.Start(path);
		}

		private void muFileList_Click(object sender, System.EventArgs e)
		{
			try 
			{
				// Opens the list only if the file exists; this calls Process.Start directly rather
				// than OpenInShell. The menu item is hidden and disabled in the designer.
				if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\filelists.html"))
				{
					System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath + "\\filelists.html");
				}

			}
			catch (Exception exception)
			{
				Global.CofeeBuffer.Put(exception.Message + Environment.NewLine);
				Global.SysLog.WriteLine(exception.Message);
			}
		}

		private void muFormatDevice_Click(object sender, System.EventArgs e)
		{
			// Opens the format window without a modal loop; the format work itself lives in
			// frmFormat.
			frmFormat frmFormat1= new frmFormat();
			frmFormat1.Show();
		}

		private void muUserGuide_Click(object sender, System.EventArgs e)
		{
			
		}

		private void tpTool_Click(object sender, System.EventArgs e)
		{
		
		}




	}
}
