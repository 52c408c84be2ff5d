using System;
using System.IO;
using System.Windows.Forms;

namespace COFEE
{
	/// <summary>
	/// Runs one instance of the program: a lock on a file in the temporary folder marks the
	/// running instance until its form closes.
	/// </summary>
	public class SingleApplication
	{
		public SingleApplication()
		{
		}

		/// <summary>
		/// Runs the form as the application, or returns false at once when another instance runs.
		/// </summary>
		public static bool Run(Form form)
		{
			FileStream lockFile = new FileStream(Path.Combine(Path.GetTempPath(), "COFEE.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
			try
			{
				lockFile.Lock(0, 1);
			}
			catch (IOException)
			{
				lockFile.Close();
				return false;
			}
			Application.Run(form);
			lockFile.Close();
			return true;
		}
	}
}
