// Stand-in for System.Management (WMI), which Mono does not implement. Only queries of the
// Win32_LogicalDisk class, answered from the drive folders ManagementObject knows.
namespace System.Management
{
	using System;
	using System.Collections;
	using System.IO;

	public class ManagementObjectSearcher
	{
		private string query;

		public ManagementObjectSearcher(string queryString)
		{
			query = queryString;
		}

		public ArrayList Get()
		{
			if (query.ToLower().IndexOf("win32_logicaldisk") < 0)
				throw new ManagementException("Invalid class");

			ArrayList disks = new ArrayList();
			foreach (DirectoryInfo d in ManagementObject.Drives())
			{
				ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + d.Name + "\"");
				disk.Get();
				disks.Add(disk);
			}
			return disks;
		}
	}
}
