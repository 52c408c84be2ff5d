using System;
using System.Collections;
using System.IO;

namespace COFEE
{
	/// <summary>
	/// Joins the report's correlations: processes, services and opened files per process.
	/// </summary>
	public class Correlation
	{
		public ArrayList CorrList = new ArrayList();
		private ProcessesCorrelation processes = new ProcessesCorrelation();
		private ServicesCorrelation services = new ServicesCorrelation();
		private LsofCorrelation lsof = new LsofCorrelation();

		public Correlation()
		{
		}

		/// <summary>
		/// Hands the file to each correlation that knows the 32-character code its name starts
		/// with; other files are left out.
		/// </summary>
		public void add(string fn)
		{
			string name = Path.GetFileName(fn);
			if (name.Length < 32)
				return;
			string code = name.Substring(0, 32);

			if (processes.knows(fn))
				processes.add(fn);
			if (services.knows(fn))
				services.add(fn);
			// pslist.exe, openports.exe -netstat and handle.exe -a
			if (code == "a858d57c6328dbe27d026776ddf3641c")
				lsof.pslist = fn;
			if (code == "6d33b717f0c3fb1ba58e1a4322fb8e4d")
				lsof.openports = fn;
			if (code == "3cef586a5f728441474ea860267f19b7")
				lsof.handle = fn;
		}

		public void correlate()
		{
			processes.correlate();
			services.correlate();
			lsof.correlate();
		}

		/// <summary>
		/// Prints each correlation into the folder and lists the pages written in CorrList; false
		/// when none was.
		/// </summary>
		public bool print(string outfolder)
		{
			CorrList.Clear();
			if (processes.print(outfolder))
				CorrList.Add("Processes_Correlation");
			if (services.print(outfolder))
				CorrList.Add("Services_Correlation");
			if (lsof.print(outfolder))
				CorrList.Add("Lsof");
			return CorrList.Count > 0;
		}
	}
}
