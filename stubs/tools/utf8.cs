// Stand-in for the outside converter resource\utf8.exe, run as utf8.exe "in" "out": writes the
// input as UTF-8, reading it by its byte-order mark (UTF-16 or UTF-8) and otherwise in the
// system's default encoding.
using System;
using System.IO;
using System.Text;

class Utf8
{
	static int Main(string[] args)
	{
		try
		{
			StreamReader reader = new StreamReader(args[0], Encoding.Default, true);
			string text = reader.ReadToEnd();
			reader.Close();
			File.WriteAllText(args[1], text, Encoding.UTF8);
			return 0;
		}
		catch (Exception ex)
		{
			Console.Error.WriteLine(ex.Message);
			return 1;
		}
	}
}
