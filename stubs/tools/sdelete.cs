// Stand-in for resource\sdelete.exe, run as sdelete.exe -c e: -- wiping free space is the
// device's work, so this only finds the drive folder (a folder named like "E:" in the working
// directory). An unknown drive gives a non-zero exit code, which is how the caller tells a
// failed wipe.
using System;
using System.IO;

class SDelete
{
	static int Main(string[] args)
	{
		string name = args.Length > 0 ? args[args.Length - 1] : "";
		foreach (DirectoryInfo d in new DirectoryInfo(Environment.CurrentDirectory).GetDirectories("?:"))
		{
			if (name.Length >= 2 && String.Compare(d.Name, name.Substring(0, 2), true) == 0)
			{
				Console.WriteLine("Free space cleaned on " + d.Name);
				return 0;
			}
		}
		Console.WriteLine("Could not find drive " + name);
		return 1;
	}
}
