/*
 * Drives frmToolSelection and its frmToolProperty dialog through named controls to check adding
 * tools, per-OS copies, including, grouping, dragging, and saving or loading a run order. External
 * makes tool files outside bin so Add Tool has something to copy. Results are then read back from
 * bin, the tools definitions, BinCheckSum and the save folder. Row finds list rows by tool name,
 * and On feeds mouse and key events straight to the protected Control handlers.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace COFEE.Tests
{
	[Collection("App")]
	public class ToolSelectionTests
	{
		private string Bin(string name)
		{
			return Path.Combine(AppFixture.Root, "bin", name);
		}

		private string External(string name, string text)
		{
			// The file goes under a download folder beside the drive folders, so Add Tool has to
			// copy it into bin.
			string path = Path.Combine(AppFixture.Drives, "download", name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			return path;
		}

		private frmToolSelection Open()
		{
			frmToolSelection selection = new frmToolSelection();
			selection.Show();
			return selection;
		}

		/// <summary>
		/// Add Tool with the property dialog filled in by fill and answered with OK once.
		/// </summary>
		private ArrayList Add(frmToolSelection selection, Action<frmToolProperty> fill)
		{
			// Other forms, or the property dialog a second time, may appear during the click; the
			// flag limits fill and OK to the first frmToolProperty.
			bool answered = false;
			return UI.Answer(delegate { UI.Click(selection, "btnAdd"); }, delegate(Form f)
			{
				if (answered || !(f is frmToolProperty))
					return;
				answered = true;
				((ComboBox)UI.Get(f, "cbFamily")).SelectedItem = "process";
				((TextBox)UI.Get(f, "txtVendorName")).Text = "Acme";
				// Family and vendor are set before fill runs, so fill can override them.
				fill((frmToolProperty)f);
				UI.Click(f, "btnOK");
			});
		}

		private int Row(CustomizedListBox list, string tool)
		{
			// Only column 0 is compared, group label rows are scanned too, and -1 means no row
			// holds the name.
			for (int i = 0; i < list.Count(); i++)
			{
				if ((string)list.Get(i, 0) == tool)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Hands the list a mouse or key event, as the window system does: On(list, "OnMouseMove", args).
		/// </summary>
		private void On(Control list, string handler, EventArgs e)
		{
			// The handlers are protected, so reflection calls them on the list, raising its events
			// as real input would.
			typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { e });
		}

		private MouseEventArgs AtRow(CustomizedListBox list, int row)
		{
			// Aims 5 pixels in, at the row's vertical middle: with ItemHeight 16, row 2 gives y =
			// 40.
			return new MouseEventArgs(MouseButtons.Left, 1, 5, row * list.ItemHeight + list.ItemHeight / 2, 0);
		}

		private void Include(frmToolSelection selection, string tool)
		{
			CustomizedListBox whole = (CustomizedListBox)UI.Get(selection, "lbWhole");
			// The list is given focus before its row is selected and Include is clicked.
			whole.Focus();
			whole.SelectedIndex = Row(whole, tool);
			UI.Click(selection, "btnInclude");
		}

		[Fact]
		public void AddToolCopiesWritesDefinitionAndChecksum()
		{
			AppFixture.Reset();
			string tool = External("mytool.exe", "my tool");
			string require = External("helper.dll", "helper");
			frmToolSelection selection = Open();

			ArrayList messages = Add(selection, delegate(frmToolProperty f)
			{
				((TextBox)UI.Get(f, "txtToolNameXP")).Text = tool;
				((ListBox)UI.Get(f, "lbRequire")).Items.Add(require);
			});

			Assert.Empty(messages);
			Assert.Equal("my tool", File.ReadAllText(Bin("mytool.exe")));
			Assert.Equal("helper", File.ReadAllText(Bin("helper.dll")));
			// The key is the MD5 of the command text, name and arguments between bars, and it
			// names the definition file under tools.
			string key = new MD5().CalcStr("|mytool.exe |");
			string definition = File.ReadAllText(Path.Combine(AppFixture.Root, "tools", key + ".xml"));
			Assert.Contains("<VendorCompany>Acme</VendorCompany>", definition);
			Assert.Contains("<Require>helper.dll</Require>", definition);
			// BinCheckSum pairs each bin file's name with its MD5, here the MD5 of the copied
			// tool.
			Assert.Contains("<name>mytool.exe</name><md5>" + new MD5().CalcFile(Bin("mytool.exe")) + "</md5>",
				File.ReadAllText(Path.Combine(AppFixture.Root, "BinCheckSum")));
			Assert.Equal(0, Row((CustomizedListBox)UI.Get(selection, "lbWhole"), "mytool.exe"));

			// The same command again is refused.
			messages = Add(selection, delegate(frmToolProperty f) { ((TextBox)UI.Get(f, "txtToolNameXP")).Text = tool; });
			// The same command gives the same key, so the add is refused and the row count stays
			// at 1.
			Assert.Equal(new object[] { "The Command has already existed" }, messages.ToArray());
			Assert.Equal(1, ((CustomizedListBox)UI.Get(selection, "lbWhole")).Count());

			// The tool picked from bin itself, with other arguments, is not copied onto itself.
			messages = Add(selection, delegate(frmToolProperty f)
			{
				((TextBox)UI.Get(f, "txtToolNameXP")).Text = Bin("mytool.exe");
				((TextBox)UI.Get(f, "txtArguments")).Text = "-a";
			});
			// Other arguments make a new command, so it is accepted, while the bin file, being
			// both source and target, keeps its text.
			Assert.Empty(messages);
			Assert.Equal("my tool", File.ReadAllText(Bin("mytool.exe")));
			Assert.Equal(2, ((CustomizedListBox)UI.Get(selection, "lbWhole")).Count());
			selection.Close();
		}

		[Fact]
		public void SeparateOsToolsGoIntoTheOsFolders()
		{
			AppFixture.Reset();
			string tool = External("ostool.exe", "xp tool");
			string require = External("oshelper.dll", "helper");
			frmToolSelection selection = Open();

			// Unchecking cbOS makes the tool OS-specific, and unchecking cbToolName2000 leaves
			// Win2k without a tool of its own.
			Add(selection, delegate(frmToolProperty f)
			{
				((CheckBox)UI.Get(f, "cbOS")).Checked = false;
				((TextBox)UI.Get(f, "txtToolNameXP")).Text = tool;
				((CheckBox)UI.Get(f, "cbToolName2000")).Checked = false;
				((TextBox)UI.Get(f, "txtToolName2003")).Text = tool;
				((ListBox)UI.Get(f, "lbRequire")).Items.Add(require);
			});

			Assert.Equal("xp tool", File.ReadAllText(Bin(Path.Combine("WinXP", "ostool.exe"))));
			// Win2k receives a copy of unsupport.exe in place of a tool.
			Assert.Equal(File.ReadAllText(Bin("unsupport.exe")), File.ReadAllText(Bin(Path.Combine("Win2k", "ostool.exe"))));
			Assert.Equal("xp tool", File.ReadAllText(Bin(Path.Combine("Win2k03", "ostool.exe"))));
			// The checksum entry names the WinXP copy by its path under bin.
			Assert.Contains("<name>" + Path.Combine("WinXP", "ostool.exe") + "</name>",
				File.ReadAllText(Path.Combine(AppFixture.Root, "BinCheckSum")));
			// Its required file is in each OS folder, where the include check looks for it.
			foreach (string os in new string[] { "WinXP", "Win2k", "Win2k03" })
				Assert.Equal("helper", File.ReadAllText(Bin(Path.Combine(os, "oshelper.dll"))));
			// Including raises no message and adds exactly one row to lbRun.
			Assert.Empty(UI.Answer(delegate { Include(selection, "ostool.exe"); }, null));
			Assert.Equal(1, ((CustomizedListBox)UI.Get(selection, "lbRun")).Count());
			// LoadSequence finds it under bin/WinXP.
			string key = new MD5().CalcStr("|ostool.exe |");
			File.WriteAllText(Path.Combine(AppFixture.Root, "save", "os.cfs"), key + "\n");
			ToolManager.instance().LoadSequence("os");
			Assert.Equal(new object[] { key }, ToolManager.instance().RunningSequence.ToArray());

			// An OS left checked with no tool picked gets the placeholder as well.
			string xpOnly = External("xponly.exe", "xp only");
			Assert.Empty(Add(selection, delegate(frmToolProperty f)
			{
				((CheckBox)UI.Get(f, "cbOS")).Checked = false;
				((TextBox)UI.Get(f, "txtToolNameXP")).Text = xpOnly;
			}));
			// Here only the XP tool is picked and cbToolName2000 stays checked, yet both Win2k and
			// Win2k03 receive unsupport.exe.
			Assert.Equal("xp only", File.ReadAllText(Bin(Path.Combine("WinXP", "xponly.exe"))));
			Assert.Equal(File.ReadAllText(Bin("unsupport.exe")), File.ReadAllText(Bin(Path.Combine("Win2k", "xponly.exe"))));
			Assert.Equal(File.ReadAllText(Bin("unsupport.exe")), File.ReadAllText(Bin(Path.Combine("Win2k03", "xponly.exe"))));
			selection.Close();
		}

		[Fact]
		public void LoadSequenceDropsToolsWhoseFileIsGone()
		{
			AppFixture.Reset();
			string kept = AppFixture.AddTool("kept.exe", "", "misc");
			string gone = AppFixture.AddTool("gone.exe", "-x", "misc");
			File.Delete(Bin("gone.exe"));
			// gone.exe keeps its definition but loses its file, and the third line matches no key
			// at all.
			File.WriteAllText(Path.Combine(AppFixture.Root, "save", "fast.cfs"), gone + "\n" + kept + "\nnot a key\n");

			ToolManager.instance().LoadSequence("fast");

			// Only the defined key whose file still exists survives, in its listed position.
			Assert.Equal(new object[] { kept }, ToolManager.instance().RunningSequence.ToArray());
		}

		[Fact]
		public void IncludeGroupSaveAndLoadKeepTheOrder()
		{
			AppFixture.Reset();
			string a = AppFixture.AddTool("a.exe", "", "network");
			string b = AppFixture.AddTool("b.exe", "", "process");
			string c = AppFixture.AddTool("c.exe", "", "opt_tool");
			frmToolSelection selection = Open();

			// Included in the order c then a, which is the order Save writes.
			Include(selection, "c.exe");
			Include(selection, "a.exe");
			CustomizedListBox whole = (CustomizedListBox)UI.Get(selection, "lbWhole");
			((ContextMenu)UI.Get(selection, "muWhole")).MenuItems[6].PerformClick();
			// The menu item at index 6 regroups the whole list into five rows, the three tools
			// plus two group labels, with a label first.
			Assert.Equal(5, whole.Count());
			Assert.True(whole.IsGroupLabel(0));
			// b.exe lands at row 1, directly under the first label.
			Assert.Equal(3, Row(whole, "b.exe") + 2);
			// A row dragged onto another group stays in its own, and so do the rows it passes.
			int a0 = Row(whole, "a.exe"), c0 = Row(whole, "c.exe");
			// Presses on b.exe at row 1, moves over both the a and c rows and releases on the
			// lower one.
			On(whole, "OnMouseDown", AtRow(whole, 1));
			On(whole, "OnMouseMove", AtRow(whole, Math.Min(a0, c0)));
			On(whole, "OnMouseMove", AtRow(whole, Math.Max(a0, c0)));
			On(whole, "OnMouseUp", AtRow(whole, Math.Max(a0, c0)));
			Assert.Equal(new int[] { 1, a0, c0 }, new int[] { Row(whole, "b.exe"), Row(whole, "a.exe"), Row(whole, "c.exe") });
			// By family, a tool stands under the family Add Tool stored.
			((ContextMenu)UI.Get(selection, "muWhole")).MenuItems[5].PerformClick();
			// The row above c.exe is its family label, "opt_tool", as the fixture registered it.
			Assert.Equal("opt_tool", (string)whole.Get(Row(whole, "c.exe") - 1, 0));

			// Save Order writes save/mine.cfs; Load Order reads it back.
			UI.Answer(delegate { UI.Click(selection, "btnSave"); }, delegate(Form f)
			{
				((TextBox)UI.Get(f, "txtSaveAs")).Text = "mine";
				UI.Click(f, "btnAccept");
			});
			// Carriage returns are stripped, so the check holds whatever line ending Save writes;
			// c then a is the include order.
			Assert.Equal(c + "\n" + a + "\n", File.ReadAllText(Path.Combine(AppFixture.Root, "save", "mine.cfs")).Replace("\r", ""));
			// Cleared so the order checked later can only come from the loaded file.
			ToolManager.instance().RunningSequence.Clear();
			// A save without a name is listed as an empty row, which the key search passes over.
			File.WriteAllText(Path.Combine(AppFixture.Root, "save", ".cfs"), "");
			UI.Answer(delegate { UI.Click(selection, "btnLoad"); }, delegate(Form f)
			{
				CustomizedListBox saved = (CustomizedListBox)UI.Get(f, "lbSequence");
				saved.SelectedIndex = Row(saved, "mine");
				On(saved, "OnKeyDown", new KeyEventArgs(Keys.M));
				// The selection must still be on mine after the key press.
				Assert.Equal(Row(saved, "mine"), saved.SelectedIndex);
				UI.Click(f, "btnAccept");
			});
			UI.Click(selection, "btnOK");

			// After OK, the running sequence holds the loaded order, c then a.
			Assert.Equal(new object[] { c, a }, ToolManager.instance().RunningSequence.ToArray());
			selection.Close();
		}
	}
}
