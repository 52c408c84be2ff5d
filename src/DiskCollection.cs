using System;
using System.Collections;
using System.Management;

namespace COFEE
{
	/// <summary>
	/// The logical disks WMI reports (Win32_LogicalDisk), enumerated as LogicalDriveInfo.
	/// </summary>
	public class DiskCollection: IEnumerable
	{
		public class LogicalDriveInfo
		{
			public string Name;
			// 0 where the disk has no serial, as a CD-ROM drive without media.
			public uint Volumeserialnumber;
			public LogicalDriveInfo()
			{
			}
		}

		private ArrayList disks = new ArrayList();

		public DiskCollection()
		{
		}

		/// <summary>
		/// Fills the collection anew; false when WMI cannot be queried.
		/// </summary>
		public bool Load()
		{
			try
			{
				disks.Clear();
				ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk");
				foreach (ManagementObject disk in searcher.Get())
				{
					LogicalDriveInfo info = new LogicalDriveInfo();
					info.Name = (string)disk["Name"];
					string serial = (string)disk["VolumeSerialNumber"];
					info.Volumeserialnumber = (serial == null || serial == "") ? 0 : Convert.ToUInt32(serial, 16);
					disks.Add(info);
				}
				return true;
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
				Global.SysLog.WriteLine(ex.Message);
				return false;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return disks.GetEnumerator();
		}
	}
}
