/*
 * Checks ToolManager.ToolGenerate, which writes tools, case notes, runner.bat and a label onto the
 * tool drive after checking tool checksums. Each test resets the fixture, registers tools with
 * AppFixture.AddTool, lists their keys in save/fast.cfs and calls RefreshHash so the stored
 * checksums match bin. Changing a bin file after RefreshHash is how a mismatch is made.
 * ToolManager is one shared instance, so what one Generate sets stays for the next, and the "App"
 * collection keeps these tests from running together.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace COFEE.Tests
{
	[Collection("App")]
	public class GenerateTests
	{
		private void Generate()
		{
			// As frmMain's Generate sets the manager up for the chosen drives.
			ToolManager tm = ToolManager.instance();
			// The sequence is loaded first and ToolGenerate runs last, once every field it reads
			// has been set.
			tm.LoadSequence("fast");
			tm.COFEESrc = AppFixture.Root + "\\bin";
			tm.BinDir = AppFixture.Root + "\\bin";
			tm.COFEEDrive = "e:";
			tm.OutputDrive = "f:";
			// The runner matches this serial padded, upper-cased and split by a dash: "1a2b3c"
			// becomes "001A-2B3C", as the first test asserts.
			tm.COFEESerial = "1a2b3c";
			tm.COFEELabel = "CASE-01";
			tm.toolCaseNotes.Type = "Theft";
			tm.toolCaseNotes.ID = "42";
			tm.toolCaseNotes.ConsoleOperator = "Ann";
			tm.toolCaseNotes.USBOperator = "Bob";
			tm.toolCaseNotes.Description = "-EMPTY-";
			tm.ToolGenerate();
		}

		[Fact]
		public void ToolsNotesAndRunnerAreWrittenOntoTheDrive()
		{
			AppFixture.Reset();
			string key = AppFixture.AddTool("pslist.exe", "", "process");
			string dumper = AppFixture.AddTool("dumper.exe", "/out=%OUTFILE%", "file");
			// pslist is listed twice with dumper between, so the runner must keep the file's order
			// and give the second run its own output.
			File.WriteAllText(Path.Combine(AppFixture.Root, "save", "fast.cfs"), key + "\n" + dumper + "\n" + key + "\n");
			ToolManager.instance().RefreshHash();
			// The definitions as a later start reads them back.
			ToolManager.instance().LoadApplications();

			Generate();

			Assert.Equal(ToolManager.ToolGenerateResult.Success, ToolManager.instance().eToolGenerateResult);
			string drive = Path.Combine(AppFixture.Drives, "E:");
			Assert.Equal("tool pslist.exe", File.ReadAllText(Path.Combine(drive, "tools", "pslist.exe")));
			Assert.Contains("Case ID : 42\r\nConsole Operator : Ann\r\n", File.ReadAllText(Path.Combine(drive, "tools", "CaseNotes.txt")));
			string runner = File.ReadAllText(Path.Combine(drive, "runner.bat"));
			Assert.Contains("find /i \"001A-2B3C\"", runner);
			// Each run is wrapped by Start and End lines appended to COFEE.log, with standard
			// output going to the key's .txt file and standard error to its .log file.
			Assert.Contains("echo %DATE% %TIME% -- [Start pslist.exe ]>>COFEE.log\r\n" +
				"\"%TOOLS%\\pslist.exe\"  > \"" + key + ".txt\" 2> \"" + key + ".log\"\r\n" +
				"echo %DATE% %TIME% -- [End pslist.exe ]>>COFEE.log\r\n", runner);
			// An output named in the arguments is written by the tool itself, as the log shows it.
			Assert.Contains("[Start dumper.exe /out=" + dumper + ".txt]>>COFEE.log\r\n" +
				"\"%TOOLS%\\dumper.exe\" /out=" + dumper + ".txt 2> \"" + dumper + ".log\"\r\n", runner);
			// Outputs follow sequence order, so pslist's first run comes before dumper's.
			Assert.True(runner.IndexOf(key + ".txt") < runner.IndexOf(dumper + ".txt"));
			// A second run of a tool writes its own output, as the report counts it.
			Assert.True(runner.IndexOf(dumper + ".txt") < runner.IndexOf(
				"\"%TOOLS%\\pslist.exe\"  > \"" + key + "2.txt\" 2> \"" + key + "2.log\"\r\n"));
			// The runner also runs ver, logged like a listed tool, though ver is not in fast.cfs.
			Assert.Contains("[Start ver ]", runner);
			// The label file sits beside the drive folder, named as the drive plus ".label".
			Assert.Equal("CASE-01", File.ReadAllText(drive + ".label"));
		}

		[Fact]
		public void ChangedToolStopsWithHashMismatch()
		{
			AppFixture.Reset();
			string key = AppFixture.AddTool("pslist.exe", "", "process");
			File.WriteAllText(Path.Combine(AppFixture.Root, "save", "fast.cfs"), key + "\n");
			ToolManager.instance().RefreshHash();
			// The bin copy changes after RefreshHash stored its checksum, so the stored and
			// current hashes differ.
			File.WriteAllText(Path.Combine(AppFixture.Root, "bin", "pslist.exe"), "changed");
			// With the earlier runner removed, its absence afterwards shows that nothing was
			// written once the mismatch was found.
			File.Delete(Path.Combine(AppFixture.Drives, "E:", "runner.bat"));

			Generate();

			Assert.Equal(ToolManager.ToolGenerateResult.HashMismatch, ToolManager.instance().eToolGenerateResult);
			Assert.False(File.Exists(Path.Combine(AppFixture.Drives, "E:", "runner.bat")));
		}

		[Fact]
		public void OsDependentToolsGoIntoOsFoldersAndRenamedOnesUnderRandomNames()
		{
			AppFixture.Reset();
			string key = AppFixture.AddTool("osdep.exe", "-a", "misc");
			Hashtable app = (Hashtable)ToolManager.instance().Applications[key];
			// Flags set directly in the loaded definition: OsDependence makes one copy per OS
			// folder, and Rename gives those copies a new name.
			app["OsDependence"] = "TRUE";
			app["Rename"] = "TRUE";
			foreach (string os in new string[] { "WinXP", "Win2k", "Win2k03" })
				File.WriteAllText(Path.Combine(AppFixture.Root, "bin", os, "osdep.exe"), os);
			File.WriteAllText(Path.Combine(AppFixture.Root, "save", "fast.cfs"), key + "\n");
			ToolManager.instance().RefreshHash();

			Generate();

			Assert.Equal(ToolManager.ToolGenerateResult.Success, ToolManager.instance().eToolGenerateResult);
			string tools = Path.Combine(AppFixture.Drives, "E:", "tools");
			string[] copies = Directory.GetFiles(Path.Combine(tools, "Win2k"));
			Assert.Single(copies);
			string name = Path.GetFileName(copies[0]);
			Assert.NotEqual("osdep.exe", name);
			Assert.Equal("Win2k", File.ReadAllText(copies[0]));
			// Every OS folder uses the same new name, so the runner reaches the right copy through
			// %OS%.
			Assert.Equal("Win2k03", File.ReadAllText(Path.Combine(tools, "Win2k03", name)));
			string runner = File.ReadAllText(Path.Combine(AppFixture.Drives, "E:", "runner.bat"));
			Assert.Contains("[Start osdep.exe -a]>>COFEE.log\r\n\"%TOOLS%\\%OS%\\" + name + "\" -a > \"" + key + ".txt\"", runner);

			// Each OS copy is checked, not only the WinXP one.
			File.AppendAllText(Path.Combine(AppFixture.Root, "bin", "Win2k", "osdep.exe"), "changed");
			// No RefreshHash this time, so the changed Win2k copy no longer matches its stored
			// hash.
			Generate();
			Assert.Equal(ToolManager.ToolGenerateResult.HashMismatch, ToolManager.instance().eToolGenerateResult);
		}

		[Fact]
		public void BadLabelOrSystemDriveDisablesGenerate()
		{
			AppFixture.Reset();
			Directory.CreateDirectory(Path.Combine(AppFixture.Drives, "C:"));
			frmMain main = null;
			// The form is built inside UI.Answer, so any message it shows while loading is
			// answered instead of blocking the test.
			UI.Answer(delegate { main = new frmMain(); main.Show(); }, null);
			try
			{
				Button generate = (Button)UI.Get(main, "btnToolGenerate");
				ComboBox drives = (ComboBox)UI.Get(main, "dlCOFEEUSB");
				Assert.Equal("f:", (string)drives.SelectedItem);
				Assert.True(generate.Enabled);
				((TextBox)UI.Get(main, "txtLabel")).Text = "CASE/01";
				// A slash in the label disables Generate, and choosing another output drive does
				// not enable it again; only a valid label does.
				Assert.False(generate.Enabled);
				((ComboBox)UI.Get(main, "dlOutputUSB")).SelectedItem = "e:";
				Assert.False(generate.Enabled);
				((TextBox)UI.Get(main, "txtLabel")).Text = "CASE-01";
				Assert.True(generate.Enabled);
				drives.SelectedItem = "c:";
				// Choosing c: as the tool drive disables Generate even though the label is valid.
				Assert.False(generate.Enabled);

				// A drive gone before the click: its error is logged and Generate can be clicked again.
				drives.SelectedItem = "e:";
				Directory.Delete(Path.Combine(AppFixture.Drives, "E:"), true);
				string log = Path.Combine(AppFixture.Root, "log", "system.log");
				// The log length before the click marks where this click's entries begin, so only
				// those are searched for "Not found".
				long logged = new FileInfo(log).Length;
				ArrayList messages = UI.Answer(delegate { UI.Click(main, "btnToolGenerate"); }, null);
				Assert.Contains("unable to determine the size", (string)messages[0]);
				Assert.Contains("Not found", File.ReadAllText(log).Substring((int)logged));
				Assert.True(generate.Enabled);
			}
			finally
			{
				// Restores the drives for later tests: C: is removed and E: is made again after
				// this test deleted it.
				main.Close();
				Directory.Delete(Path.Combine(AppFixture.Drives, "C:"));
				Directory.CreateDirectory(Path.Combine(AppFixture.Drives, "E:"));
			}
		}
	}
}
