using System;
using System.IO;
using System.Text;

namespace COFEE
{
	/// <summary>
	/// MD5 digests as lowercase hex; tool keys are CalcStr of "|Tool Arguments|".
	/// </summary>
	public class MD5
	{
		public MD5()
		{
		}

		public string CalcStr(string str)
		{
			return Hex(System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(str)));
		}

		public string CalcFile(string path)
		{
			FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
			byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(fs);
			fs.Close();
			return Hex(hash);
		}

		public static string Hex(byte[] hash)
		{
			return BitConverter.ToString(hash).Replace("-", "").ToLower();
		}
	}
}
