using System;
using System.IO;

namespace COFEE
{
	/// <summary>
	/// Reads a text file line by line, the counterpart of WriteFile. Opening a missing file throws,
	/// so callers keep their state when the file cannot be read.
	/// </summary>
	public class ReadFile: StreamReader
	{
		public ReadFile(string filename): base(filename){}
	}
}
