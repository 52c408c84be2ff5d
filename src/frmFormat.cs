/*
 * Shows a window where the user picks a drive and formats it by running a helper program from the
 * application's resource folder, optionally wiping the drive in between. The Format button handler
 * does all the work: it reads the selected drive letter, asks WMI for the drive's size, and stops
 * or warns on small drives. It then starts the external processes one after another and reports
 * each step to the read-only console box, to message boxes and to SysLog. The wipe checkbox only
 * changes the button caption; the click handler reads the checkbox again when it runs.
 */
namespace COFEE
{
	using System;
	using System.Diagnostics;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Management;

	using static COFEE.Global;

	public class frmFormat : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// Supplies the selected drive. Only the text before its first space is used, both as the
		/// WMI device id and as the helper's argument.
		/// </summary>
		private Microsoft.VisualBasic.Compatibility.VB6.DriveListBox dlFormatDrive;
		private System.Windows.Forms.CheckBox chkWipe;
		private System.Windows.Forms.Button btnFormat;
		/// <summary>
		/// Read-only progress log. Every step appends to it and nothing clears it, so text from
		/// repeated runs accumulates.
		/// </summary>
		private System.Windows.Forms.RichTextBox txtFormatConsole;
		private MainMenu mainMenu2;
		private MenuItem muFile;
		private MenuItem muClose;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmFormat()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Puts the checkbox and button caption into the same no-wipe state that
			// chkWipe_CheckedChanged would produce, so the two agree before the user touches
			// either.
			this.chkWipe.Checked = false;
			this.btnFormat.Text = "Format";
			txtFormatConsole.AppendText("Select Device to Format...");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Child components are released only on an explicit Dispose call, not during
			// finalization.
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmFormat));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.dlFormatDrive = new Microsoft.VisualBasic.Compatibility.VB6.DriveListBox();
			this.chkWipe = new System.Windows.Forms.CheckBox();
			this.btnFormat = new System.Windows.Forms.Button();
			this.txtFormatConsole = new System.Windows.Forms.RichTextBox();
			this.mainMenu2 = new System.Windows.Forms.MainMenu();
			this.muFile = new System.Windows.Forms.MenuItem();
			this.muClose = new System.Windows.Forms.MenuItem();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.dlFormatDrive,
																					this.chkWipe,
																					this.btnFormat});
			this.groupBox1.Location = new System.Drawing.Point(8, 6);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(432, 88);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Select Device to Format";
			// 
			// dlFormatDrive
			// 
			this.dlFormatDrive.Location = new System.Drawing.Point(16, 24);
			this.dlFormatDrive.Name = "dlFormatDrive";
			this.dlFormatDrive.Size = new System.Drawing.Size(168, 21);
			this.dlFormatDrive.TabIndex = 6;
			// 
			// chkWipe
			// 
			this.chkWipe.Location = new System.Drawing.Point(16, 56);
			this.chkWipe.Name = "chkWipe";
			this.chkWipe.Size = new System.Drawing.Size(408, 24);
			this.chkWipe.TabIndex = 1;
			this.chkWipe.Text = "Wipe and Format Drive (This will take significantly longer than format alone)";
			this.chkWipe.CheckedChanged += new System.EventHandler(this.chkWipe_CheckedChanged);
			// 
			// btnFormat
			// 
			this.btnFormat.Location = new System.Drawing.Point(232, 24);
			this.btnFormat.Name = "btnFormat";
			this.btnFormat.Size = new System.Drawing.Size(152, 23);
			this.btnFormat.TabIndex = 1;
			this.btnFormat.Text = "Format";
			this.btnFormat.Click += new System.EventHandler(this.btnFormat_Click);
			// 
			// txtFormatConsole
			// 
			this.txtFormatConsole.HideSelection = false;
			this.txtFormatConsole.Location = new System.Drawing.Point(8, 110);
			this.txtFormatConsole.Name = "txtFormatConsole";
			this.txtFormatConsole.ReadOnly = true;
			this.txtFormatConsole.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
			this.txtFormatConsole.Size = new System.Drawing.Size(432, 96);
			this.txtFormatConsole.TabIndex = 2;
			this.txtFormatConsole.TabStop = false;
			this.txtFormatConsole.Text = "";
			// 
			// mainMenu2
			// 
			this.mainMenu2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.muFile});
			// 
			// muFile
			// 
			this.muFile.Index = 0;
			this.muFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.muClose});
			this.muFile.Text = "&File";
			// 
			// muClose
			// 
			this.muClose.Index = 0;
			this.muClose.Text = "&Close";
			this.muClose.Click += new System.EventHandler(this.muClose_Click);
			// 
			// frmFormat
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(448, 217);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.txtFormatConsole,
																		  this.groupBox1});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu2;
			this.Name = "frmFormat";
			this.Text = "Format Device...";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Keeps the button caption in step with the checkbox; btnFormat_Click checks chkWipe
		/// itself, so the caption has no effect on what runs.
		/// </summary>
		private void chkWipe_CheckedChanged(object sender, System.EventArgs e)
		{
			if (chkWipe.Checked.Equals(true))
			{
				btnFormat.Text = "Format and Wipe";
			}
			else
			{
				btnFormat.Text = "Format";
			}
		}

		/// <summary>
		/// Checks the drive size first, then runs either a single format or the format, wipe and
		/// reformat sequence. The UI thread blocks on each process until it exits.
		/// </summary>
		private void btnFormat_Click(object sender, System.EventArgs e)
		{
			string deviceSize = "";
			double rawSize, convertToMB, roundedSize;
			bool driveSpaceAvailable = false;

			try
			{
				//Parse the Selected Item to return what corresponds to the physical Drive Letter
				String[] parsedFormatDrive = dlFormatDrive.Drive.Split(new char[]{' '});
				
				//Query the drive size from WMI
				ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + parsedFormatDrive[0] + "\"");
				// Get throws if WMI has no logical disk with that device id, and the outer catch
				// then reports a size problem.
				disk.Get();
				// If the size property is null, ToString throws and the outer catch reports the
				// same size message.
				deviceSize = disk["size"].ToString();
				rawSize = Convert.ToDouble(deviceSize);
				// 1048576 is 1024 × 1024, so bytes become MiB. For example, 1073741824 bytes gives
				// 1024.00, which passes the 800 check, shows the under-1800 warning, and then
				// formats.
				convertToMB = (rawSize / 1048576);
				roundedSize = System.Math.Round(convertToMB, 2);
				driveSpaceAvailable = true;

				// Below 800 MiB only this message is shown. The >= 800 branch is skipped, so
				// nothing is formatted.
				if (roundedSize < 800)
				{
					MessageBox.Show(this, "The selected drive is only "
						+ roundedSize.ToString()
						+ "MiB in size, and is smaller than the required 1GiB to Format.\n"
						+ "It is also recommended that a drive of at least 2GiB be used with COFEE.");
				}
				if (roundedSize >= 800)
				{
					if (driveSpaceAvailable)
					{
						// Between 800 and 1800 MiB the warning does not stop anything, and
						// formatting still goes ahead.
						if(roundedSize < 1800)
						{
							MessageBox.Show(this, "The selected drive is "
								+ roundedSize.ToString()
								+ "MiB in size.  COFEE will allow you to continue, however the "
								+ "recommended size for the drive is 2GiB or greater!");
						}

						// Errors while starting or reading the helper processes are caught below
						// and reported as an unknown error instead of the size message.
						try
						{
							// The wipe path runs format, sdelete and format again, in that order.
							// Each step runs only after the one before it succeeded, and any
							// failure returns at once.
							if (chkWipe.Checked.Equals(true))
							{
								txtFormatConsole.AppendText("\n\nFormatting ");
								txtFormatConsole.AppendText(parsedFormatDrive[0] + "...\n");

								Process formatDrive = new Process();
								{
									// UseShellExecute must be false for RedirectStandardError to
									// work, and the redirected error text decides success.
									formatDrive.StartInfo.UseShellExecute = false;
									formatDrive.StartInfo.RedirectStandardError = true;
									formatDrive.StartInfo.FileName = Application.StartupPath + "\\resource\\COFEEFormat.exe";
									formatDrive.StartInfo.Arguments = parsedFormatDrive[0];

									SysLog.WriteLine("Format Beginning...");
									formatDrive.Start();
								}

								// The format step succeeds only when standard error is empty. Its
								// exit code is not looked at. The error is read before the wait, so
								// that a full pipe cannot stop the utility.
								string errorLevel = formatDrive.StandardError.ReadToEnd();
								formatDrive.WaitForExit();

								bool formatComplete = false;

								if (errorLevel == "")
								{
									txtFormatConsole.AppendText("\n...Format Complete");
									SysLog.WriteLine("Formatting Complete");
									formatComplete = true;
								}

								if (errorLevel != "")
								{
									txtFormatConsole.AppendText("\nERROR ENCOUNTERED DURING FORMAT\n\n");
									txtFormatConsole.AppendText(errorLevel);
									txtFormatConsole.AppendText("\nFormatting NOT Completed");
									MessageBox.Show(this, errorLevel);
									SysLog.WriteLine("Error in Formatting!");
									SysLog.WriteLine(errorLevel);
									formatDrive.Close();
									return;
								}

								formatDrive.Close();
								// Repaints the form so the appended console text shows before the
								// next blocking process starts.
								this.Refresh();

								if (formatComplete)
								{
									txtFormatConsole.AppendText("\nWiping ");
									txtFormatConsole.AppendText(parsedFormatDrive[0] + "...");

									Process wipeDrive = new Process();
									{
										// This process's output is not redirected, so success is
										// judged from its exit code alone.
										wipeDrive.StartInfo.FileName = Application.StartupPath + "\\resource\\sdelete.exe";
										wipeDrive.StartInfo.Arguments = "-c " + parsedFormatDrive[0];

										SysLog.WriteLine("Wipe Beginning...");
										wipeDrive.Start();
										wipeDrive.WaitForExit();
									}

									if (wipeDrive.ExitCode != 0)
									{
										txtFormatConsole.AppendText("ERROR DURING WIPE");
										SysLog.WriteLine("ERROR DURING WIPE");
										MessageBox.Show(this, "ERROR DURING WIPING\n");
										wipeDrive.Close();
										return;
									}

									if (wipeDrive.ExitCode == 0)
									{
										txtFormatConsole.AppendText("\n...Wiping Complete");
										SysLog.WriteLine("...Wipe Completed.");
									}

									wipeDrive.Close();
									//run format again after wipe
							
									txtFormatConsole.AppendText("\n\nReformatting drive after Wipe" );
									txtFormatConsole.AppendText(parsedFormatDrive[0] + "...\n");

									// The second format uses the same settings and the same
									// standard-error rule as the first.
									Process formatDriveSecond = new Process();
									{
										formatDriveSecond.StartInfo.UseShellExecute = false;
										formatDriveSecond.StartInfo.RedirectStandardError = true;
										formatDriveSecond.StartInfo.FileName = Application.StartupPath + "\\resource\\COFEEFormat.exe";
										formatDriveSecond.StartInfo.Arguments = parsedFormatDrive[0];

										SysLog.WriteLine("Format Beginning...");
										formatDriveSecond.Start();
									}

									string errorLevelSecond = formatDriveSecond.StandardError.ReadToEnd();
									formatDriveSecond.WaitForExit();

									if (errorLevelSecond == "")
									{
										txtFormatConsole.AppendText("\n...Format Complete");
										SysLog.WriteLine("Formatting Complete");
									}

									if (errorLevelSecond != "")
									{
										txtFormatConsole.AppendText("\nERROR ENCOUNTERED DURING FORMAT\n\n");
										txtFormatConsole.AppendText(errorLevelSecond);
										txtFormatConsole.AppendText("\nFormatting NOT Completed");
										MessageBox.Show(this, errorLevelSecond);
										SysLog.WriteLine("Error in Formatting!");
										SysLog.WriteLine(errorLevelSecond);
										formatDriveSecond.Close();
										return;
									}

									formatDriveSecond.Close();
									this.Refresh();
								}
							}
							else
							{
								txtFormatConsole.AppendText("\n\nFormatting ");
								txtFormatConsole.AppendText(parsedFormatDrive[0] + "...\n");

								// The plain path runs the formatting helper once, with the same
								// settings as the wipe path.
								Process formatDrive = new Process();

								{
									formatDrive.StartInfo.UseShellExecute = false;
									formatDrive.StartInfo.RedirectStandardError = true;
									formatDrive.StartInfo.FileName =Application.StartupPath + "\\resource\\COFEEFormat.exe" ;
									formatDrive.StartInfo.Arguments = parsedFormatDrive[0];

									SysLog.WriteLine("Format beginning...");
									formatDrive.Start();
								}

								string errorLevel = formatDrive.StandardError.ReadToEnd();
								formatDrive.WaitForExit();    

								// errorLevel already holds the captured text, so closing the
								// process first does not change the checks below.
								formatDrive.Close();

								if (errorLevel == "")
								{
									txtFormatConsole.AppendText("\n...Format Complete");
									SysLog.WriteLine("\n...Format Complete");
									SysLog.WriteLine("Drive " + parsedFormatDrive[0] + " was formatted FAT32.");
								}

								if (errorLevel != "")
								{
									txtFormatConsole.AppendText("\nERROR ENCOUNTERED DURING FORMAT\n\n");
									txtFormatConsole.AppendText(errorLevel);
									txtFormatConsole.AppendText("\nFormatting NOT Completed");
									MessageBox.Show(this, errorLevel);
									SysLog.WriteLine("Error in Formatting!");
									SysLog.WriteLine(errorLevel);
									return;
								}
							}

							// Reached only when every step succeeded, because each failure
							// returned earlier.
							this.Focus();
						}
						catch
						{
							txtFormatConsole.AppendText("There was an unknown error running the format commands.");
							MessageBox.Show("Unknown Error in Formatting");
						}
					}
				}
			}
			catch
			{
				// Covers any exception raised before the size checks finish, including the
				// device-id split, the WMI lookup, a null size and the conversion to a number.
				MessageBox.Show(this, "COFEE was unable to determine the size of the drive.  If this drive was "
					+"recently connected,\nplease wait until Windows has finished recognizing the drive and try again.");
			}
        }

        private void muClose_Click(object sender, System.EventArgs e)
        {
            // Hides the window first, then closes it.
            this.Hide();
            this.Close();
        }
	}
}
