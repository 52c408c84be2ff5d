/*
 * Starts the main window as the program does at launch and checks what it lists, loads and writes
 * to disk, plus the checksum refresh button and the about box. The main window is created inside
 * UI.Answer, so message boxes raised while it loads are closed and their texts returned for
 * assertions. Tests share the fixture folder and the ToolManager.instance() singleton, and each
 * one closes its form in a finally block.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace COFEE.Tests
{
	/// <summary>
	/// xUnit runs tests of one collection one at a time, which keeps the shared fixture files and
	/// the singleton from being changed by two tests at once.
	/// </summary>
	[Collection("App")]
	public class StartTests
	{
		/// <summary>
		/// main is assigned inside the delegate, so it is set once Answer returns; with a null
		/// answer, modal dialogs other than message boxes are left open.
		/// </summary>
		private frmMain Start(out ArrayList messages)
		{
			frmMain main = null;
			messages = UI.Answer(delegate { main = new frmMain(); main.Show(); }, null);
			return main;
		}

		[Fact]
		public void MainWindowListsProfilesDrivesAndLoadsTheFirstSequence()
		{
			AppFixture.Reset();
			string key = AppFixture.AddTool("pslist.exe", "", "process");
			File.WriteAllText(Path.Combine(AppFixture.Root, "save", "fast.cfs"), key + "\n");
			File.WriteAllText(Path.Combine(AppFixture.Root, "save", "normal.cfs"), key + "\n");
			// Empties the in-memory tool list, so the key later found in RunningSequence can only
			// come from what the form reloads at startup.
			ToolManager.instance().Applications.Clear();

			ArrayList messages;
			frmMain main = Start(out messages);
			try
			{
				Assert.Empty(messages);
				ArrayList modes = new ArrayList(((ComboBox)UI.Get(main, "cbMode")).Items);
				// Sorting makes the check independent of the order in which the profile files are
				// listed.
				modes.Sort();
				Assert.Equal(new object[] { "fast", "normal" }, modes.ToArray());
				Assert.Equal(new object[] { "e:", "f:" }, new ArrayList(((ComboBox)UI.Get(main, "dlCOFEEUSB")).Items).ToArray());
				Assert.Equal(new object[] { "e:", "f:" }, new ArrayList(((ComboBox)UI.Get(main, "dlOutputUSB")).Items).ToArray());
				Assert.StartsWith("Welcome", ((RichTextBox)UI.Get(main, "txtConsole")).Text);
				// LoadApplications read the definition back and LoadSequence kept the tool.
				Assert.Equal(new object[] { key }, ToolManager.instance().RunningSequence.ToArray());
				Assert.Contains("Start COFEE", File.ReadAllText(Path.Combine(AppFixture.Root, "log", "system.log")));
			}
			finally
			{
				main.Close();
			}
		}

		[Fact]
		public void StrayFileInSaveGivesTheWarningAndIsSkipped()
		{
			AppFixture.Reset();
			File.WriteAllText(Path.Combine(AppFixture.Root, "save", "notes.txt"), "");

			ArrayList messages;
			frmMain main = Start(out messages);
			try
			{
				Assert.Single(messages);
				Assert.Contains("do not appear to be proper COFEE profiles", (string)messages[0]);
				// The count stays at 2, so notes.txt added no entry.
				Assert.Equal(2, ((ComboBox)UI.Get(main, "cbMode")).Items.Count);
			}
			finally
			{
				main.Close();
			}
		}

		[Fact]
		public void CheckSumRefreshListsTheToolsUnderBin()
		{
			AppFixture.Reset();
			File.WriteAllText(Path.Combine(AppFixture.Root, "bin", "a.exe"), "a");
			File.WriteAllText(Path.Combine(AppFixture.Root, "bin", "WinXP", "b.dll"), "b");
			File.WriteAllText(Path.Combine(AppFixture.Root, "bin", "readme.txt"), "c");
			ArrayList messages;
			frmMain main = Start(out messages);
			try
			{
				// The click runs inside Answer so that the "Done" box it shows is closed and
				// captured.
				messages = UI.Answer(delegate { UI.Click(main, "btnRefreshCheckSum"); }, null);
				Assert.Equal(new object[] { "Done" }, messages.ToArray());
				string sums = File.ReadAllText(Path.Combine(AppFixture.Root, "BinCheckSum"));
				string b = Path.Combine(AppFixture.Root, "bin", "WinXP", "b.dll");
				// The expected entry uses the same hash helpers, with the name relative to bin, so
				// the subfolder appears as WinXP.
				Assert.Contains("<name>" + Path.Combine("WinXP", "b.dll") + "</name><md5>" + new MD5().CalcFile(b) +
					"</md5><sha1>" + new SHA1().CalcFile(b) + "</sha1>", sums);
				Assert.Contains("<name>a.exe</name>", sums);
				Assert.DoesNotContain("readme.txt", sums);
				Assert.Equal(3, ToolManager.instance().CheckSum.Count);
			}
			finally
			{
				main.Close();
			}
		}

		[Fact]
		public void AboutBoxOpensWithItsResources()
		{
			// Shown directly rather than through UI.Answer; only its images and icon are checked.
			frmAbout about = new frmAbout();
			about.Show();
			Assert.NotNull(((PictureBox)UI.Get(about, "pictureBox1")).Image);
			Assert.NotNull(((PictureBox)UI.Get(about, "pictureBox3")).Image);
			Assert.NotNull(about.Icon);
			about.Close();
		}
	}
}
