// Stand-in for System.Management (WMI), which Mono does not implement. Only the Win32_LogicalDisk
// class: a drive is a folder named like "E:" in the working directory, which is where Mono with
// MONO_IOMAP=all puts a path such as E:\x.
namespace System.Management
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Text;
	using System.Text.RegularExpressions;

	public class ManagementObject
	{
		private string deviceId;
		private string labelFile;
		private Hashtable properties = new Hashtable(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Takes a path such as win32_logicaldisk.deviceid="E:".
		/// </summary>
		public ManagementObject(string path)
		{
			Match m = Regex.Match(path, "^win32_logicaldisk\\.deviceid=\"(.*)\"$", RegexOptions.IgnoreCase);
			if (!m.Success)
				throw new ManagementException("Invalid object path");
			deviceId = m.Groups[1].Value;
		}

		public object this[string name]
		{
			get { return properties[name]; }
			set { properties[name] = value; }
		}

		/// <summary>
		/// Reads the disk's properties; an unknown drive throws "Not found" as WMI does.
		/// </summary>
		public void Get()
		{
			DirectoryInfo folder = null;
			foreach (DirectoryInfo d in Drives())
			{
				if (String.Compare(d.Name, deviceId, true) == 0)
					folder = d;
			}
			if (folder == null)
				throw new ManagementException("Not found");

			// The size is that of the file system holding the folder.
			DriveInfo mount = null;
			foreach (DriveInfo di in DriveInfo.GetDrives())
			{
				if (folder.FullName.StartsWith(di.RootDirectory.FullName) &&
					(mount == null || di.RootDirectory.FullName.Length > mount.RootDirectory.FullName.Length))
					mount = di;
			}
			// The serial is taken from the folder's full path, so each drive folder has its own.
			byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(folder.FullName));

			properties["Name"] = folder.Name.ToUpper();
			properties["DeviceID"] = folder.Name.ToUpper();
			properties["Size"] = (ulong)mount.TotalSize;
			properties["VolumeSerialNumber"] = BitConverter.ToString(hash, 0, 4).Replace("-", "");
			labelFile = folder.FullName + ".label";
			properties["VolumeName"] = File.Exists(labelFile) ? File.ReadAllText(labelFile) : "";
		}

		/// <summary>
		/// Keeps the volume name beside the drive folder, so later queries and runs return it.
		/// </summary>
		public void Put()
		{
			File.WriteAllText(labelFile, (string)properties["VolumeName"]);
		}

		internal static ArrayList Drives()
		{
			ArrayList drives = new ArrayList();
			foreach (DirectoryInfo d in new DirectoryInfo(Environment.CurrentDirectory).GetDirectories("?:"))
			{
				if (Char.IsLetter(d.Name[0]))
					drives.Add(d);
			}
			return drives;
		}
	}
}
