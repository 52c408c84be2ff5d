using System;

namespace COFEE
{
	/// <summary>
	/// The placeholder tool that Add Tool copies into an OS folder of bin for a Windows version the
	/// tool does not support.
	/// </summary>
	public class Unsupport
	{
		static int Main(string[] args)
		{
			Console.WriteLine("This tool is not supported on this version of Windows.");
			return 1;
		}
	}
}
