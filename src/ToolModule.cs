using System;
using System.Collections;
using System.IO;
using System.Management;
using System.Text;

namespace COFEE
{
	/// <summary>
	/// Puts the running sequence onto the COFEE drive: the tools, the case notes and the runner, a
	/// batch file that runs the tools on the examined machine and collects what they print into a
	/// folder on the output drive, as ReportModule reads it back.
	/// </summary>
	public class ToolModule
	{
		public string COFEESrc = "";
		public string COFEEDrive = "";
		public string OutputDrive = "";
		public string BinDir = "";
		public string COFEELabel = "";
		public string COFEESerial = "";

		private string[] OsFolders = new string[] { "WinXP", "Win2k", "Win2k03" };

		public ToolModule()
		{
		}

		public void Generate()
		{
			ToolManager tm = ToolManager.instance();
			tm.eToolGenerateResult = ToolManager.ToolGenerateResult.InComplete;
			try
			{
				// Every tool and required file, from each folder it is copied from, must match the
				// checksums before anything is copied.
				foreach (string key in tm.RunningSequence)
				{
					Hashtable app = (Hashtable)tm.Applications[key];
					ArrayList files = new ArrayList((ArrayList)app["Require"]);
					files.Add(app["Tool"]);
					foreach (string os in Folders(app))
					{
						foreach (string f in files)
						{
							string name = os == "" ? f : os + Path.DirectorySeparatorChar + f;
							if (!HashMatch(name))
							{
								Global.SysLog.WriteLine("Hash Mismatch: " + name);
								Global.CofeeBuffer.Put("Hash Mismatch: " + name + Environment.NewLine);
								tm.eToolGenerateResult = ToolManager.ToolGenerateResult.HashMismatch;
								return;
							}
						}
					}
				}

				string toolDir = COFEEDrive.ToUpper() + Path.DirectorySeparatorChar + "tools";
				Directory.CreateDirectory(toolDir);

				string serial = COFEESerial.ToUpper().PadLeft(8, '0');
				StringBuilder runner = new StringBuilder();
				runner.Append("@echo off\r\n");
				runner.Append("set TOOLS=%~d0\\tools\r\n");
				// The output drive is the one whose volume serial vol prints as COFEESerial.
				runner.Append("for %%d in (C D E F G H I J K L M N O P Q R S T U V W X Y Z) do vol %%d: 2>nul | find /i \"" +
					serial.Substring(0, 4) + "-" + serial.Substring(4) + "\" >nul && set OUTDRV=%%d:\r\n");
				runner.Append("if \"%OUTDRV%\"==\"\" exit /b 1\r\n");
				// ReportModule reads the machine name and time from the folder name, so neither the
				// prefix nor the time holds a "-".
				runner.Append("set STAMP=%DATE%%TIME%\r\n");
				foreach (string c in new string[] { "/", ":", ".", ",", "-", " " })
					runner.Append("set STAMP=%STAMP:" + c + "=%\r\n");
				runner.Append("set OUT=%OUTDRV%\\COFEE-%COMPUTERNAME%-%STAMP%\r\n");
				runner.Append("mkdir \"%OUT%\"\r\n");
				runner.Append("cd /d \"%OUT%\"\r\n");
				runner.Append("copy \"%TOOLS%\\CaseNotes.txt\" . >nul\r\n");
				runner.Append(Run("ver ", "ver", "version.txt", ""));
				runner.Append("set OS=WinXP\r\n");
				runner.Append("find \"5.00.\" version.txt >nul && set OS=Win2k\r\n");
				runner.Append("find \"5.2.\" version.txt >nul && set OS=Win2k03\r\n");

				Hashtable names = new Hashtable();
				Hashtable runs = new Hashtable();
				foreach (string key in tm.RunningSequence)
				{
					Hashtable app = (Hashtable)tm.Applications[key];
					string tool = (string)app["Tool"];
					bool osDependence = (string)app["OsDependence"] == "TRUE";

					// A tool is copied once, however often the sequence runs it; a renamed one under a
					// random name that only the runner knows.
					if (!names.ContainsKey(key))
					{
						names[key] = (string)app["Rename"] == "TRUE" ?
							Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + Path.GetExtension(tool) : tool;

						foreach (string os in Folders(app))
						{
							string from = os == "" ? BinDir : BinDir + Path.DirectorySeparatorChar + os;
							string to = os == "" ? toolDir : toolDir + Path.DirectorySeparatorChar + os;
							Directory.CreateDirectory(to);
							File.Copy(from + Path.DirectorySeparatorChar + tool, to + Path.DirectorySeparatorChar + (string)names[key], true);
							foreach (string r in (ArrayList)app["Require"])
								File.Copy(from + Path.DirectorySeparatorChar + r, to + Path.DirectorySeparatorChar + r, true);
						}
					}
					string runName = (string)names[key];

					// The n-th run of a tool writes under <key>n, as ReportModule counts repeated runs.
					runs[key] = runs.ContainsKey(key) ? (int)runs[key] + 1 : 1;
					string runKey = (int)runs[key] == 1 ? key : key + (int)runs[key];
					string format = (string)app["OutFormat"];
					string output = format == "dir" ? runKey : runKey + "." + format;
					// An empty Arguments element is not read back, so the entry may be missing.
					string arguments = Convert.ToString(app["Arguments"]);
					string exe = "\"%TOOLS%\\" + (osDependence ? "%OS%\\" : "") + runName + "\"";
					string redirect = output;
					if (arguments.IndexOf("%OUTFILE%") >= 0)
					{
						// The tool writes its output itself, under the name given in its arguments.
						arguments = arguments.Replace("%OUTFILE%", output);
						redirect = null;
						if (format == "dir")
							runner.Append("mkdir \"" + output + "\"\r\n");
					}
					runner.Append(Run(tool + " " + arguments, exe + " " + arguments, redirect, runKey + ".log"));
				}

				File.Delete(toolDir + Path.DirectorySeparatorChar + "CaseNotes.txt");
				WriteFile notes = new WriteFile(toolDir + Path.DirectorySeparatorChar + "CaseNotes.txt");
				notes.Write("Case Type : " + tm.toolCaseNotes.Type + "\r\n" +
					"Case ID : " + tm.toolCaseNotes.ID + "\r\n" +
					"Console Operator : " + tm.toolCaseNotes.ConsoleOperator + "\r\n" +
					"USB Operator : " + tm.toolCaseNotes.USBOperator + "\r\n" +
					"Case Description : " + tm.toolCaseNotes.Description + "\r\n");

				string runnerFile = COFEEDrive.ToUpper() + Path.DirectorySeparatorChar + "runner.bat";
				File.Delete(runnerFile);
				new WriteFile(runnerFile).Write(runner.ToString());

				ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + COFEEDrive + "\"");
				disk.Get();
				disk["VolumeName"] = COFEELabel;
				disk.Put();

				tm.eToolGenerateResult = ToolManager.ToolGenerateResult.Success;
			}
			catch(Exception ex)
			{
				System.Console.WriteLine(ex.Message);
				Global.CofeeBuffer.Put(ex.Message + Environment.NewLine);
				Global.SysLog.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// The folders under bin that a tool is copied from: the OS folders for a tool that is not
		/// the same for all OS, else bin itself.
		/// </summary>
		private string[] Folders(Hashtable app)
		{
			return (string)app["OsDependence"] == "TRUE" ? OsFolders : new string[] { "" };
		}

		/// <summary>
		/// A file in bin, by its name relative to bin, matches when its md5 and sha1 are those
		/// listed in BinCheckSum.
		/// </summary>
		private bool HashMatch(string name)
		{
			string path = BinDir + Path.DirectorySeparatorChar + name;
			ToolManager.HashPair pair = null;
			if (ToolManager.instance().CheckSum != null)
				pair = (ToolManager.HashPair)ToolManager.instance().CheckSum[name];
			return pair != null && File.Exists(path) &&
				new MD5().CalcFile(path) == pair.md5 && new SHA1().CalcFile(path) == pair.sha1;
		}

		/// <summary>
		/// The runner's lines for one command: the Start and End lines in COFEE.log around it, and
		/// its standard output into output and its errors into error where these are given.
		/// </summary>
		private string Run(string logged, string command, string output, string error)
		{
			// The logged command is echoed as it is, so characters cmd treats specially are escaped.
			string echo = logged.Replace("^", "^^").Replace("%", "%%").Replace("&", "^&")
				.Replace("<", "^<").Replace(">", "^>").Replace("|", "^|");
			string run = command;
			if (output != null)
				run += " > \"" + output + "\"";
			if (error != "")
				run += " 2> \"" + error + "\"";
			return "echo %DATE% %TIME% -- [Start " + echo + "]>>COFEE.log\r\n" + run + "\r\n" +
				"echo %DATE% %TIME% -- [End " + echo + "]>>COFEE.log\r\n";
		}
	}
}
