using System;
using System.IO;

namespace COFEE
{
	/// <summary>
	/// Walks a folder tree and reports each folder and file to its callback with its depth: the
	/// walked folder itself at level 0, its direct files and folders at level 1, deeper ones one more
	/// each. A folder is reported before its contents.
	/// </summary>
	public class DirectoryWalker
	{
		public delegate void ProcessDirCallback(DirectoryInfo dir, int level, object obj);
		public delegate void ProcessFileCallback(FileInfo file, int level, object obj);

		private ProcessDirCallback dirCallback;
		private ProcessFileCallback fileCallback;

		public DirectoryWalker(ProcessDirCallback dirCallback, ProcessFileCallback fileCallback)
		{
			this.dirCallback = dirCallback;
			this.fileCallback = fileCallback;
		}

		public void Walk(string path, object obj)
		{
			Walk(new DirectoryInfo(path), 0, obj);
		}

		private void Walk(DirectoryInfo dir, int level, object obj)
		{
			dirCallback(dir, level, obj);
			foreach (FileInfo file in dir.GetFiles())
			{
				fileCallback(file, level + 1, obj);
			}
			foreach (DirectoryInfo sub in dir.GetDirectories())
			{
				Walk(sub, level + 1, obj);
			}
		}
	}
}
