/*
 * Drives frmFormat through its controls to check formatting and wiping against folders under
 * AppFixture.Drives that stand in for drives. Open shows the form, picks a drive by its list text
 * and sets the wipe box, so any files must be placed first. The "App" collection runs these tests
 * one at a time over the same fixture.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualBasic.Compatibility.VB6;
using Xunit;

namespace COFEE.Tests
{
	[Collection("App")]
	public class FormatTests
	{
		private frmFormat Open(string drive, bool wipe)
		{
			frmFormat format = new frmFormat();
			format.Show();
			DriveListBox list = (DriveListBox)UI.Get(format, "dlFormatDrive");
			// IndexOf gives -1 when the letter is not listed, which leaves no drive selected.
			list.SelectedIndex = list.Items.IndexOf(drive);
			((CheckBox)UI.Get(format, "chkWipe")).Checked = wipe;
			return format;
		}

		[Fact]
		public void FormatAndWipeEmptyTheDrive()
		{
			string drive = Path.Combine(AppFixture.Drives, "E:");
			Directory.CreateDirectory(Path.Combine(drive, "tools"));
			File.WriteAllText(Path.Combine(drive, "tools", "x.exe"), "x");
			File.WriteAllText(Path.Combine(drive, "runner.bat"), "x");

			frmFormat format = Open("e:", true);
			// Passing null answers no dialog, and the console text is read only after the click
			// has returned.
			UI.Answer(delegate { UI.Click(format, "btnFormat"); }, null);

			string console = ((RichTextBox)UI.Get(format, "txtFormatConsole")).Text;
			Assert.Contains("Formatting e:...\n\n...Format Complete\nWiping e:...\n...Wiping Complete", console);
			Assert.EndsWith("Reformatting drive after Wipee:...\n\n...Format Complete", console);
			Assert.Empty(Directory.GetFileSystemEntries(drive));
			format.Close();
		}

		[Fact]
		public void MissingDriveCannotBeSizedNorFormatted()
		{
			Directory.CreateDirectory(Path.Combine(AppFixture.Drives, "G:"));
			frmFormat format = Open("g:", false);
			Assert.Equal("g:", ((DriveListBox)UI.Get(format, "dlFormatDrive")).Drive);
			// The folder is removed after the form has listed g:, so the list still selects it
			// while the size lookup finds nothing.
			Directory.Delete(Path.Combine(AppFixture.Drives, "G:"));
			ArrayList messages = UI.Answer(delegate { UI.Click(format, "btnFormat"); }, null);
			format.Close();
			Assert.Contains("unable to determine the size", (string)messages[0]);

			// The format step as frmFormat runs it: an error on standard error.
			Process formatDrive = new Process();
			formatDrive.StartInfo.UseShellExecute = false;
			formatDrive.StartInfo.RedirectStandardError = true;
			formatDrive.StartInfo.FileName = AppFixture.Root + "\\resource\\COFEEFormat.exe";
			formatDrive.StartInfo.Arguments = "g:";
			formatDrive.Start();
			// Standard error is read to its end before WaitForExit, since waiting first can block
			// once the redirected pipe fills.
			string errorLevel = formatDrive.StandardError.ReadToEnd();
			formatDrive.WaitForExit();
			Assert.NotEqual("", errorLevel);
		}
	}
}
