using System;
using System.IO;

namespace COFEE
{
	/// <summary>
	/// SHA1 digests as lowercase hex, as the collected CheckSumTXT lists them.
	/// </summary>
	public class SHA1
	{
		public SHA1()
		{
		}

		public string CalcFile(string path)
		{
			FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
			byte[] hash = System.Security.Cryptography.SHA1.Create().ComputeHash(fs);
			fs.Close();
			return MD5.Hex(hash);
		}

		/// <summary>
		/// True when the file's digest equals the given lowercase hex.
		/// </summary>
		public bool Verify(string path, string hex)
		{
			return CalcFile(path) == hex;
		}
	}
}
