/*
 * Registers four parsers with VerticalCorrelation, each reading one tool's saved output. The base
 * class picks a parser through the file's code in hKey. Each parser marks ResultSet[pid] with its
 * tool label and stores an empty string, because only the presence of the key is used. Every
 * parser also offers its name for the pid to Naming, which keeps the shortest name seen across all
 * tools.
 */
using System.Collections;
using System.Text.RegularExpressions;
using System.Xml.XPath;

namespace COFEE
{
	/// <summary>
	/// Correlates processes reported by several commands.
	/// </summary>
	public class ProcessesCorrelation : VerticalCorrelation
	{
		public ProcessesCorrelation() : base("Processes_Correlation")
		{
			// Each code selects a tool label. That label is also the key in hParser and the marker
			// stored under each pid.
			hKey.Add("a858d57c6328dbe27d026776ddf3641c", "PsList");
			hKey.Add("e102b80c8e0f807904fc65eb3fca199d", "TaskList");
			hKey.Add("101630f35064e6f66380c766b602b8b2", "CmdLine");
			hKey.Add("dfb5ace2e71dbb79794768664990059e", "PStat");
			hParser.Add("PsList", new Parser(ParsePsList));
			hParser.Add("TaskList", new Parser(ParseTaskList));
			hParser.Add("CmdLine", new Parser(ParseCmdLine));
			hParser.Add("PStat", new Parser(ParsePStat));
			Description = "Correlate Commands among Processes";
			// These strings are only listed in the report.
			Command.Add("pslist.exe");
			Command.Add("tasklist.exe /svc");
			Command.Add("cmdline.exe");
			Command.Add("pstat.exe");
		}
		
		private void ParsePsList(string fn)
		{
			ReadFile rf = new ReadFile(fn);
			bool ver = false;
			// If no header with version 1.22, 1.26 or 1.28 is found, ver stays false and no rows
			// are recorded.
			Regex re_ver = new Regex(@"PsList (\d\.\d\d) - Process Information Lister");
			Regex re_126 = new Regex(@"^(\S+)\s+(\d+)\s+(\d+)\s+(\d+)\s+(\d+)\s+(\d+)\s+(\d+:\d{2}:\d{2}\.\d{3})\s+(\d+:\d{2}:\d{2}\.\d{3})$");
			Regex re_122 = new Regex(@"^(\S+)\s+(\d+)\s+(\d+)\s+(\d+)\s+(\d+)\s+(\d+)\s+(\d+:\d{2}:\d{2}\.\d{3})\s+(\d+:\d{2}:\d{2}\.\d{3})\s+(\d+:\d{2}:\d{2}\.\d{3})$");
			Regex re_x = null;
			while(rf.Peek()>=0)
			{
				string line = rf.ReadLine();
				if(ver==false)
				{
					Match m = re_ver.Match(line);
					if(m.Success)
					{
						if(m.Groups[1].Value=="1.22")
						{
							re_x = re_122;
							ver = true;
						}
						else if(m.Groups[1].Value=="1.26" || m.Groups[1].Value=="1.28")
						{
							re_x = re_126;
							ver = true;
						}
					}
				}
				else
				{
					Match m = re_x.Match(line);
					if(m.Success)
					{
						// Group 2 is the pid and group 1 is the process name.
						if(!ResultSet.ContainsKey(m.Groups[2].Value))
						{
							ResultSet.Add(m.Groups[2].Value, new Hashtable());
						}
						if(!((Hashtable)ResultSet[m.Groups[2].Value]).ContainsKey("PsList"))
						{
							((Hashtable)ResultSet[m.Groups[2].Value]).Add("PsList", "");
						}
						// The shorter name wins. For example, "svchost" (7 characters) replaces an
						// earlier "svchost.exe" (11 characters), and a longer name never replaces
						// a shorter one.
						if(!Naming.ContainsKey(m.Groups[2].Value))
						{
							Naming.Add(m.Groups[2].Value, m.Groups[1].Value);
						}
						else if(((string)Naming[m.Groups[2].Value]).Length>m.Groups[1].Value.Length)
						{
							Naming[m.Groups[2].Value] = m.Groups[1].Value;
						}
					}
				}
			}
			rf.Close();
		}
		
		private void ParseTaskList(string fn)
		{
			ReadFile rf = new ReadFile(fn);
			// The name may contain spaces. With "System Idle Process 0 N/A", group 1 is "System
			// Idle Process" and group 2 is "0", because the pid must be digits followed by
			// whitespace and a non-space tail.
			Regex re_1 = new Regex(@"^(.*\S)\s+(\d+)\s+(\S.*)$");
			while(rf.Peek()>=0)
			{
				string line = rf.ReadLine();
				Match m = re_1.Match(line);
				if(m.Success)
				{
					if(!ResultSet.ContainsKey(m.Groups[2].Value))
					{
						ResultSet.Add(m.Groups[2].Value, new Hashtable());
					}
					if(!((Hashtable)ResultSet[m.Groups[2].Value]).ContainsKey("TaskList"))
					{
						((Hashtable)ResultSet[m.Groups[2].Value]).Add("TaskList", "");
					}
					if(!Naming.ContainsKey(m.Groups[2].Value))
					{
						Naming.Add(m.Groups[2].Value, m.Groups[1].Value);
					}
					else if(((string)Naming[m.Groups[2].Value]).Length>m.Groups[1].Value.Length)
					{
						Naming[m.Groups[2].Value] = m.Groups[1].Value;
					}
				}
			}
			rf.Close();
		}

		private void ParseCmdLine(string fn)
		{
			ReadFile rf = new ReadFile(fn);
			// A row has the form "pid - command line", and the whole command line competes for the
			// pid's name by length.
			Regex re_1 = new Regex(@"^(\d+)\s+\-\s+(\S.*)$");
			while(rf.Peek()>=0)
			{
				string line = rf.ReadLine();
				Match m = re_1.Match(line);
				if(m.Success)
				{
					if(!ResultSet.ContainsKey(m.Groups[1].Value))
					{
						ResultSet.Add(m.Groups[1].Value, new Hashtable());
					}
					if(!((Hashtable)ResultSet[m.Groups[1].Value]).ContainsKey("CmdLine"))
					{
						((Hashtable)ResultSet[m.Groups[1].Value]).Add("CmdLine", "");
					}
					if(!Naming.ContainsKey(m.Groups[1].Value))
					{
						Naming.Add(m.Groups[1].Value, m.Groups[2].Value);
					}
					else if(((string)Naming[m.Groups[1].Value]).Length>m.Groups[2].Value.Length)
					{
						Naming[m.Groups[1].Value] = m.Groups[2].Value;
					}
				}
			}
			rf.Close();
		}
		
		private void ParsePStat(string fn)
		{
			ReadFile rf = new ReadFile(fn);
			// Two times come first, then seven integers; the last integer (group 9) is the pid and
			// group 10 is the name. The \s* after the second time also accepts a number written
			// directly against it.
			Regex re_1 = new Regex(@"^\s+(\d+:\d{2}:\d{2}\.\d{3})\s+(\d+:\d{2}:\d{2}\.\d{3})\s*(\d+)\s+(\d+)\s+(\d+)\s+(\d+)\s+(\d+)\s+(\d+)\s+(\d+)\s+(\S+)$");
			while(rf.Peek()>=0)
			{
				string line = rf.ReadLine();
				Match m = re_1.Match(line);
				if(m.Success)
				{
					if(!ResultSet.ContainsKey(m.Groups[9].Value))
					{
						ResultSet.Add(m.Groups[9].Value, new Hashtable());
					}
					if(!((Hashtable)ResultSet[m.Groups[9].Value]).ContainsKey("PStat"))
					{
						((Hashtable)ResultSet[m.Groups[9].Value]).Add("PStat", "");
					}
					// The same shortest-name rule applies here, using group 10.
					if(!Naming.ContainsKey(m.Groups[9].Value))
					{
						Naming.Add(m.Groups[9].Value, m.Groups[10].Value);
					}
					else if(((string)Naming[m.Groups[9].Value]).Length>m.Groups[10].Value.Length)
					{
						Naming[m.Groups[9].Value] = m.Groups[10].Value;
					}
				}
			}
			rf.Close();
		}
	}
}
