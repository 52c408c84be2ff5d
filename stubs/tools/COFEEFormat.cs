// Stand-in for resource\COFEEFormat.exe, run as COFEEFormat.exe e: -- formatting is the device's
// work, so this empties the drive folder (a folder named like "E:" in the working directory).
// Errors go to standard error, which is how the caller tells a failed format.
using System;
using System.IO;

class COFEEFormat
{
	static int Main(string[] args)
	{
		DirectoryInfo drive = null;
		foreach (DirectoryInfo d in new DirectoryInfo(Environment.CurrentDirectory).GetDirectories("?:"))
		{
			if (args.Length > 0 && String.Compare(d.Name, args[0].Substring(0, Math.Min(2, args[0].Length)), true) == 0)
				drive = d;
		}
		if (drive == null)
		{
			Console.Error.WriteLine("The specified drive does not exist.");
			return 1;
		}
		foreach (FileInfo f in drive.GetFiles())
			f.Delete();
		foreach (DirectoryInfo d in drive.GetDirectories())
			d.Delete(true);
		Console.WriteLine("Format complete.");
		return 0;
	}
}
