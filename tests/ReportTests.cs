/*
 * Runs report generation end to end through ToolManager: each test resets the shared run-time
 * state with AppFixture.Reset, lays out a raw folder as the runner would leave it, sets the report
 * options, calls ReportGenerate, then reads the pages written under the output folder's xml
 * folder. Tool outputs are named by the key AddTool returns, the first 32 characters of the tool's
 * definition file name. Console messages are checked through AppFixture.Said, because the
 * fixture's reader thread collects them after the Put.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Xunit;

namespace COFEE.Tests
{
	[Collection("App")]
	public class ReportTests
	{
		/// <summary>
		/// The folder name carries the machine name and time that main.xml is expected to show,
		/// HOST01 and 20261214101010, with no other "-" between them.
		/// </summary>
		private string raw = Path.Combine(AppFixture.Drives, "raw", "COFEE-HOST01-20261214101010");
		private string output = Path.Combine(AppFixture.Drives, "report");

		private void Generate(string rawFolder, string duplicate)
		{
			ToolManager tm = ToolManager.instance();
			tm.RawInputFolder = rawFolder;
			tm.OutputFolder = output;
			tm.OutputFormat = "XML";
			tm.DuplicateRawInputFolder = duplicate;
			// The duplicate copy is made only when a path is given; passing "" skips it.
			tm.bDuplicateRawInputFolder = duplicate != "";
			tm.reportCaseNotes.Examiner = "Ann";
			tm.reportCaseNotes.Date = "12/14/2026";
			tm.reportCaseNotes.Description = "- EMPTY -";
			tm.ReportGenerate();
		}

		private string Page(string name)
		{
			return File.ReadAllText(Path.Combine(output, "xml", name));
		}

		private void Write(string name, string text)
		{
			File.WriteAllText(Path.Combine(raw, name), text);
		}

		/// <summary>
		/// Writes a Start and an End line one second apart, as the runner echoes them into
		/// COFEE.log: second 1 gives 10:00:01.00 and 10:00:02.00. second + 1 must stay one digit to
		/// keep the two-digit field.
		/// </summary>
		private void Logged(StringBuilder log, string command, int second)
		{
			log.Append("12/14/2026 10:00:0" + second + ".00 -- [Start " + command + "]\r\n");
			log.Append("12/14/2026 10:00:0" + (second + 1) + ".00 -- [End " + command + "]\r\n");
		}

		[Fact]
		public void RawFolderBecomesReportWithHashesTimesAndCorrelations()
		{
			AppFixture.Reset();
			string pslist = AppFixture.AddTool("pslist.exe", "", "process");
			string tasklist = AppFixture.AddTool("tasklist.exe", "/svc", "process");
			string openports = AppFixture.AddTool("openports.exe", "-netstat", "network");
			string handle = AppFixture.AddTool("handle.exe", "-a", "file");
			string psservice = AppFixture.AddTool("psservice.exe", "", "services");
			string dumper = AppFixture.AddTool("dumper.exe", "%OUTFILE%", "file");
			Directory.CreateDirectory(Path.Combine(raw, dumper, "sub"));

			Write(pslist + ".txt", "PsList 1.26 - Process Information Lister\r\n" +
				"Name Pid Pri Thd Hnd Priv CPU Time Elapsed Time\r\n" +
				"System 4 8 50 300 0 0:00:01.000 1:00:00.000\r\n" +
				"svchost 880 8 10 200 1000 0:00:00.100 1:00:00.000\r\n");
			// Written as UTF-16 with a byte-order mark, so the check of its text on the page
			// covers an output that is not UTF-8.
			File.WriteAllText(Path.Combine(raw, tasklist + ".txt"), "svchost.exe    880 RpcSs\r\n", Encoding.Unicode);
			Write(openports + ".txt", " TCP 127.0.0.1:135 0.0.0.0:0 LISTENING 880\r\n");
			Write(handle + ".txt", "svchost.exe pid: 880 NT AUTHORITY\\SYSTEM\r\n   1C: File  (RW-)   C:\\Windows\\log.txt\r\n");
			// The runner sends a tool's errors to <key>.log, which the page is expected to show in
			// its error element.
			Write(handle + ".log", "Access denied\r\n");
			Write(psservice + ".txt", "SERVICE_NAME: RpcSs\r\nDISPLAY_NAME: Remote Procedure Call\r\n");
			Write(Path.Combine(dumper, "a.txt"), "a");
			Write(Path.Combine(dumper, "sub", "b.txt"), "b");
			Write("CaseNotes.txt", "Case Type : Theft\r\n");
			StringBuilder log = new StringBuilder();
			// The trailing space matches the runner's logged form of tool plus a space plus empty
			// arguments, as the command element and menu entry expect.
			Logged(log, "pslist.exe ", 1);
			Logged(log, "tasklist.exe /svc", 3);
			Logged(log, "dumper.exe " + dumper, 5);
			Write("COFEE.log", log.ToString());
			// One line per file: the SHA1 digest, then the path relative to the raw folder with
			// backslashes. tasklist's listed digest differs from its file and handle has no line,
			// giving the three hash states the pages expect.
			Write("CheckSumTXT", new SHA1().CalcFile(Path.Combine(raw, pslist + ".txt")) + " " + pslist + ".txt\r\n" +
				new string('0', 40) + " " + tasklist + ".txt\r\n" +
				new SHA1().CalcFile(Path.Combine(raw, dumper, "a.txt")) + " " + dumper + "\\a.txt\r\n" +
				new SHA1().CalcFile(Path.Combine(raw, dumper, "sub", "b.txt")) + " " + dumper + "\\sub\\b.txt\r\n");

			string duplicate = Path.Combine(AppFixture.Drives, "copy");
			Directory.CreateDirectory(output);
			Generate(raw, duplicate);

			Assert.True(AppFixture.Said("Finished\r\n"));
			Assert.True(File.Exists(Path.Combine(output, "index.html")));
			Assert.Contains("Machine Name : HOST01\r\nSystem Time : 20261214101010", Page("main.xml"));

			string page = Page(pslist + ".xml");
			Assert.Contains("<command>pslist.exe </command>", page);
			Assert.Contains("<company>Vendor</company>", page);
			Assert.Contains("<START_TIME>12/14/2026 10:00:01.00</START_TIME><END_TIME>12/14/2026 10:00:02.00</END_TIME>", page);
			Assert.Contains("<hash>Success</hash>", page);
			Assert.Contains("svchost 880", page);
			page = Page(tasklist + ".xml");
			Assert.Contains("<hash>Hash Mismatch</hash>", page);
			Assert.Contains("svchost.exe    880 RpcSs", page);
			page = Page(handle + ".xml");
			Assert.Contains("<hash>Hash Not Found</hash>", page);
			Assert.Contains("<error>Access denied", page);
			Assert.Contains("Examiner At Scene : Ann", Page("CaseNotes.xml"));

			page = Page(dumper + ".xml");
			Assert.Contains("<START_TIME>12/14/2026 10:00:05.00</START_TIME>", page);
			Assert.Contains("<hash>Success</hash>", page);
			// A file nested in a folder output is copied flat into raw, its path joined by "_":
			// dumper\sub\b.txt becomes dumper_sub_b.txt.
			Assert.Contains("<location>..\\raw\\" + dumper + "_sub_b.txt</location>", page);
			Assert.True(File.Exists(Path.Combine(output, "raw", dumper + "_sub_b.txt")));
			// The duplicate keeps the raw folder under its own name with its tree intact.
			Assert.True(File.Exists(Path.Combine(duplicate, Path.GetFileName(raw), dumper, "sub", "b.txt")));

			// The correlations join pid 880 and its service across the pslist, tasklist,
			// psservice, openports and handle outputs.
			Assert.Contains("880 (svchost)", Page("Processes_Correlation.xml"));
			Assert.Contains("RpcSs (Remote Procedure Call)", Page("Services_Correlation.xml"));
			Assert.Contains("127.0.0.1:135", Page("Lsof.xml"));
			Assert.Contains("C:\\Windows\\log.txt", Page("Lsof.xml"));
			string menu = Page("menu.js");
			Assert.Contains("gLnk('R', '<font color = blue>pslist.exe </font>', '" + pslist + ".xml')", menu);
			Assert.Contains("'Processes_Correlation.xml'", menu);
			Assert.Contains("'Services_Correlation.xml'", menu);
			Assert.Contains("'Lsof.xml'", menu);
			foreach (string view in new string[] { "menu.html", "style.xsl", "ftiens4.js", "tick.gif", "cross.gif" })
				Assert.True(File.Exists(Path.Combine(output, "xml", view)), view);
		}

		[Fact]
		public void FolderWithoutLogIsNotValid()
		{
			AppFixture.Reset();
			Directory.CreateDirectory(Path.Combine(AppFixture.Drives, "empty"));
			// An empty folder has no COFEE.log, so it is rejected before any page is written.
			Generate(Path.Combine(AppFixture.Drives, "empty"), "");
			Assert.True(AppFixture.Said("Raw Input Folder is not valid"));
		}
	}
}
