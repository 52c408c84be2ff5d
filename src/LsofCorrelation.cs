/*
 * Builds a per-process report by joining three saved tool outputs: a process list, network
 * connections that carry an owning pid, and a handle listing. Set the three path fields, then call
 * correlate(), then print(). correlate() fills ResultSet with one entry per pid string from the
 * process list and attaches connections, an owner and file handles to those entries. print() turns
 * ResultSet into a plain-text block inside Lsof.xml.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;

namespace COFEE
{
	/// <summary>
	/// Lists opened files and network connections per process.
	/// </summary>
	public class LsofCorrelation
	{
		private string Name = string.Empty;
		protected string Description = string.Empty;
		/// <summary>
		/// Paths to the saved outputs; an empty path makes both correlate() and print() stop at
		/// once.
		/// </summary>
		public string pslist = string.Empty;
		public string openports = string.Empty;
		public string handle = string.Empty;
		public string output = string.Empty;
		protected ArrayList Command = new ArrayList();
		/// <summary>
		/// Maps a pid string to a Hashtable with the process columns, plus optional "Conn" and
		/// "File" lists and a "User" entry; it stays null until correlate() runs.
		/// </summary>
		private Hashtable ResultSet = null;
		
		public LsofCorrelation()
		{
			Name = "List Opened Files";
			Description = "List opened files with network connection";
			// These strings are only written into the report's command list.
			Command.Add("pslist.exe");
			Command.Add("openports.exe -netstat");
			Command.Add("handle.exe -a");
		}
		
		/// <summary>
		/// Correlate specific commands.
		/// </summary>
		public void correlate()
		{
			if(pslist==string.Empty || openports==string.Empty || handle==string.Empty)
				return;
			
			string pid = string.Empty;
			ResultSet = new Hashtable();
			
			ReadFile rf = new ReadFile(pslist);
			bool ver = false;
			// The version in the header picks the row layout: 1.22 rows end in three time columns,
			// while 1.26 and 1.28 rows end in two. Only the first two times are kept.
			Regex re_ver = new Regex(@"PsList (\d\.\d\d) - Process Information Lister");
			Regex re_126 = new Regex(@"^(\S+)\s+(\d+)\s+(\d+)\s+(\d+)\s+(\d+)\s+(\d+)\s+(\d+:\d{2}:\d{2}\.\d{3})\s+(\d+:\d{2}:\d{2}\.\d{3})$");
			Regex re_122 = new Regex(@"^(\S+)\s+(\d+)\s+(\d+)\s+(\d+)\s+(\d+)\s+(\d+)\s+(\d+:\d{2}:\d{2}\.\d{3})\s+(\d+:\d{2}:\d{2}\.\d{3})\s+(\d+:\d{2}:\d{2}\.\d{3})$");
			Regex re_x = null;
			while(rf.Peek()>=0)
			{
				string line = rf.ReadLine();
				// Lines before the version header are skipped.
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
						else
						{
							// An unsupported version clears pslist, so a later print() returns
							// false.
							pslist = string.Empty;
							rf.Close();
							return;
						}
					}
				}
				else
				{
					Match m = re_x.Match(line);
					if(m.Success)
					{
						Hashtable ht = new Hashtable();
						ht.Add("Name", m.Groups[1].Value);
						pid = m.Groups[2].Value;
						ht.Add("Pri", m.Groups[3].Value);
						ht.Add("Thd", m.Groups[4].Value);
						ht.Add("Hnd", m.Groups[5].Value);
						ht.Add("Priv", m.Groups[6].Value);
						ht.Add("CpuTime", m.Groups[7].Value);
						ht.Add("ElapsedTime", m.Groups[8].Value);
						// A pid that appears twice in the process list makes Hashtable.Add throw.
						ResultSet.Add(pid, ht);
					}
				}
			}
			rf.Close();
			
			ReadFile rf0 = new ReadFile(openports);
			Regex re_0 = new Regex(@"^\s(TCP|UDP)\s+(\d{1,3}(\.\d{1,3}){3}):(\d+)\s+(\d{1,3}(\.\d{1,3}){3}):(\d+)\s+(\S+)\s+(\d+)$");
			while(rf0.Peek()>=0)
			{
				string line = rf0.ReadLine();
				Match m = re_0.Match(line);
				if(m.Success)
				{
					Hashtable ht = new Hashtable();
					ht.Add("Proto", m.Groups[1].Value);
					ht.Add("LocalAddr", m.Groups[2].Value);
					ht.Add("LocalPort", m.Groups[4].Value);
					ht.Add("RemoteAddr", m.Groups[5].Value);
					ht.Add("RemotePort", m.Groups[7].Value);
					ht.Add("State", m.Groups[8].Value);
					pid = m.Groups[9].Value;
					// Connections whose pid is missing from the process list are dropped.
					if(ResultSet.ContainsKey(pid))
					{
						// The connection list is created on the first connection for that pid.
						if(!((Hashtable)ResultSet[pid]).ContainsKey("Conn"))
							((Hashtable)ResultSet[pid]).Add("Conn", new ArrayList());
						((ArrayList)((Hashtable)ResultSet[pid])["Conn"]).Add(ht);
					}
				}
			}
			rf0.Close();
			
			ReadFile rf1 = new ReadFile(handle);
			// A header line such as "name.exe pid: 4 owner" sets pid, and each following indented
			// "hex: File (RW-) path" line is attached to that pid.
			while(rf1.Peek()>=0)
			{
				Regex re_1 = new Regex(@"^(\S+)\.\S+\s+pid:\s+(\d+)\s+(\S.*)$");
				Regex re_2 = new Regex(@"^\s+(\S+):\s+(File\s+\(\S{3}\))\s+(\S.*)$");
				string line = rf1.ReadLine();
				Match m = re_1.Match(line);
				if(m.Success)
				{
					pid = m.Groups[2].Value;
					if(ResultSet.ContainsKey(pid))
					{
						((Hashtable)ResultSet[pid]).Add("User", m.Groups[3]);
					}
				}
				else
				{
					// Only handles of type File match; other handle types are ignored.
					m = re_2.Match(line);
					if(m.Success)
					{
						if(ResultSet.ContainsKey(pid))
						{
							// The file list is created on the first file handle for that pid.
							if(!((Hashtable)ResultSet[pid]).ContainsKey("File"))
								((Hashtable)ResultSet[pid]).Add("File", new ArrayList());
							Hashtable ht = new Hashtable();
							ht.Add("Hnd", m.Groups[1].Value);
							ht.Add("Type", m.Groups[2].Value);
							ht.Add("Path", m.Groups[3].Value);
							((ArrayList)((Hashtable)ResultSet[pid])["File"]).Add(ht);
						}
					}
				}
			}
			rf1.Close();
		}
		
		/// <summary>
		/// Print correlation result in XML format.
		/// </summary>
		/// <returns>false if no information correlated</returns>
		public bool print(string outfolder)
		{
			if(pslist==string.Empty || openports==string.Empty || handle==string.Empty)
				return false;
			
			// The file is always named Lsof.xml inside outfolder.
			XmlTextWriter w = new XmlTextWriter(outfolder+@"\Lsof.xml", System.Text.Encoding.UTF8);
			w.WriteStartDocument();
			w.WriteProcessingInstruction("xml-stylesheet", "href='style.xsl' type='text/xsl'");
			w.WriteStartElement("Raw");
			
			string content = string.Empty;
			// Hashtable key order is unspecified, so processes appear in no fixed order.
			foreach(string pid in ResultSet.Keys)
			{
				Hashtable commands = (Hashtable)ResultSet[pid];
				// Each process starts with a line like "svchost.exe [1234]", followed by its
				// tab-indented connections and then its files.
				content = content+commands["Name"]+" ["+pid+"]"+Environment.NewLine;
				
				if(commands.ContainsKey("Conn"))
				{
					foreach(Hashtable line in (ArrayList)commands["Conn"])
					{
						content = content+"\t"+line["Proto"]+"\t"+line["LocalAddr"]+":"+line["LocalPort"]+"\t"+line["RemoteAddr"]+":"+line["RemotePort"]+"\t"+line["State"]+Environment.NewLine;
					}
				}
				
				if(commands.ContainsKey("File"))
				{
					foreach(Hashtable line in (ArrayList)commands["File"])
					{
						content = content+"\t"+line["Hnd"]+":\t"+line["Type"]+"\t"+line["Path"]+Environment.NewLine;
					}
				}
				// A blank line separates one process from the next.
				content = content + Environment.NewLine;
			}
			
			// The text is written as element content, so XmlTextWriter escapes any markup
			// characters in it.
			w.WriteElementString("content", content);
			w.WriteElementString("description", Description);
			w.WriteElementString("title", Description);
			w.WriteElementString("company", " -- ");
			if(Command.Count>0)
			{
				// Each command gets its own "commands" wrapper element.
				foreach(object c in Command)
				{
					w.WriteStartElement("commands");
					w.WriteElementString("command", (string)c);
					w.WriteEndElement();
				}
			}

			w.WriteEndElement();
			w.WriteEndDocument();
			w.Close();
			
			return true;
		}
	}
}
