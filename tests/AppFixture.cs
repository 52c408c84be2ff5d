using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using COFEE;
using Xunit;

namespace COFEE.Tests
{
	/// <summary>
	/// The run-time folder the program reads at Application.StartupPath, which under the test host
	/// is the host's own folder: the fixture lays out what the build puts next to Security.exe and
	/// removes what it made at the end. The working folder holds the drive folders E: and F:, and a
	/// reader takes what the program puts into Global.CofeeBuffer, as frmMain's console does.
	/// </summary>
	public class AppFixture : IDisposable
	{
		public static string Root = Application.StartupPath;
		public static string Drives = Path.Combine(Path.GetTempPath(), "security-tests-" + Guid.NewGuid().ToString("N"));
		public static ArrayList Console = ArrayList.Synchronized(new ArrayList());
		private static string[] Made = new string[] { "save", "tools", "bin", "js", "resource", "log", "BinCheckSum" };
		private ArrayList created = new ArrayList();

		public AppFixture()
		{
			foreach (string name in Made)
			{
				if (!File.Exists(Path.Combine(Root, name)) && !Directory.Exists(Path.Combine(Root, name)))
					created.Add(name);
			}
			string built = AppDomain.CurrentDomain.BaseDirectory;
			foreach (string dir in new string[] { "save", "tools", "bin/WinXP", "bin/Win2k", "bin/Win2k03", "js", "resource", "log" })
				Directory.CreateDirectory(Path.Combine(Root, dir));
			foreach (string dir in new string[] { "js", "resource", "bin", "save" })
			{
				foreach (string f in Directory.GetFiles(Path.Combine(built, dir)))
					File.Copy(f, Path.Combine(Root, dir, Path.GetFileName(f)), true);
			}
			Directory.CreateDirectory(Path.Combine(Drives, "E:"));
			Directory.CreateDirectory(Path.Combine(Drives, "F:"));
			Environment.CurrentDirectory = Drives;
			Environment.SetEnvironmentVariable("SystemDrive", "C:");

			Thread reader = new Thread(new ThreadStart(Read));
			reader.IsBackground = true;
			reader.Start();
		}

		private static void Read()
		{
			while (true)
				Console.Add(Global.CofeeBuffer.Get());
		}

		/// <summary>
		/// Starts each test from the shipped state: the empty profiles, no tools, no checksums.
		/// </summary>
		public static void Reset()
		{
			foreach (string f in Directory.GetFiles(Path.Combine(Root, "save")))
				File.Delete(f);
			File.WriteAllText(Path.Combine(Root, "save", "fast.cfs"), "");
			File.WriteAllText(Path.Combine(Root, "save", "normal.cfs"), "");
			foreach (string f in Directory.GetFiles(Path.Combine(Root, "tools")))
				File.Delete(f);
			foreach (string f in Directory.GetFiles(Path.Combine(Root, "bin"), "*", SearchOption.AllDirectories))
			{
				if (Path.GetFileName(f) != "unsupport.exe")
					File.Delete(f);
			}
			File.Delete(Path.Combine(Root, "BinCheckSum"));
			ToolManager.instance().LoadApplications();
			ToolManager.instance().RunningSequence.Clear();
			ToolManager.instance().CheckSum = null;
			Console.Clear();
		}

		/// <summary>
		/// A tool in bin with its definition in tools, as Add Tool leaves it; returns its key.
		/// </summary>
		public static string AddTool(string tool, string arguments, string family)
		{
			File.WriteAllText(Path.Combine(Root, "bin", tool), "tool " + tool);
			Hashtable app = new Hashtable();
			app["Tool"] = tool;
			app["Arguments"] = arguments;
			app["Description"] = "Runs " + tool;
			app["VendorCompany"] = "Vendor";
			app["VendorLink"] = "";
			app["Family"] = family;
			app["OutFormat"] = "txt";
			app["OsDependence"] = "FALSE";
			app["Rename"] = "FALSE";
			app["Require"] = new ArrayList();
			ToolManager.instance().WriteToolInfo(app);
			return ((string)app["FileName"]).Substring(0, 32);
		}

		/// <summary>
		/// True once the console got the message; the reader may take a moment after the Put.
		/// </summary>
		public static bool Said(string message)
		{
			for (int i = 0; i < 50 && !Console.Contains(message); i++)
				Thread.Sleep(100);
			return Console.Contains(message);
		}

		public void Dispose()
		{
			Environment.CurrentDirectory = Path.GetTempPath();
			Directory.Delete(Drives, true);
			foreach (string name in created)
			{
				if (Directory.Exists(Path.Combine(Root, name)))
					Directory.Delete(Path.Combine(Root, name), true);
				else
					File.Delete(Path.Combine(Root, name));
			}
		}
	}
}
