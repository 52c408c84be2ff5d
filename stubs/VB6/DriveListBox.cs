// Stand-in for the VB6 compatibility library's DriveListBox, which no package serves: a drop-down
// list of the drives, which here are the folders named like "E:" in the working directory.
namespace Microsoft.VisualBasic.Compatibility.VB6
{
	using System;
	using System.IO;
	using System.Windows.Forms;

	public class DriveListBox : ComboBox
	{
		public DriveListBox()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
			Sorted = true;
			foreach (DirectoryInfo d in new DirectoryInfo(Environment.CurrentDirectory).GetDirectories("?:"))
			{
				if (Char.IsLetter(d.Name[0]))
					Items.Add(d.Name.ToLower());
			}
			// As the real list, it starts with a drive chosen; here, having no current drive, the first.
			if (Items.Count > 0)
				SelectedIndex = 0;
		}

		/// <summary>
		/// The selected drive, such as "e:", or "" when none is selected.
		/// </summary>
		public string Drive
		{
			get { return SelectedIndex < 0 ? "" : (string)Items[SelectedIndex]; }
		}
	}
}
