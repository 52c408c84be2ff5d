using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace COFEE
{
	/// <summary>
	/// This class parses command outputs identified by their file names.
	/// </summary>
	public class VerticalCorrelation
	{
		protected delegate void Parser(string fn);
		private string Name = string.Empty;
		protected string Description = string.Empty;
		protected Hashtable hKey;
		protected Hashtable hParser;
		protected ArrayList arrLog;
		protected Hashtable ResultSet;
		protected Hashtable Naming;
		protected ArrayList Command = new ArrayList();
		
		public VerticalCorrelation(string n)
		{
			hKey = new Hashtable();
			hParser = new Hashtable();
			arrLog = new ArrayList();
			ResultSet = new Hashtable();
			Naming = new Hashtable();
			Name = n;
		}
		
		/// <summary>
		/// The 32 characters after the last folder separator select the parser, so a file name must
		/// begin with a 32-character code. A name without a separator or with fewer than 32
		/// characters after it makes Substring throw.
		/// </summary>
		protected string File2Code(object fn)
		{
			string tmpfn = (string)fn;
			tmpfn = tmpfn.Substring(tmpfn.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
			tmpfn = tmpfn.Substring(1,32);
			return tmpfn;
		}
		
		/// <summary>
		/// True when the file's code selects one of this correlation's parsers.
		/// </summary>
		public bool knows(string fn)
		{
			return hKey.ContainsKey(File2Code(fn));
		}
		
		public void add(string fn)
		{
			arrLog.Add(fn);
		}
		
		public void correlate()
		{
			foreach(object f in arrLog)
			{
				// Files whose code has no entry in hKey are skipped without any message.
				object o = hKey[File2Code(f)];
				if(o!=null)
				{
					Parser p = (Parser)hParser[o];
					p((string)f);
				}
			}
		}
		
		public bool print(string outfolder)
		{
			// Only the number of added files is checked, so a report is still written when none of
			// them had a known code.
			if(arrLog.Count==0)
				return false;
			
			XmlTextWriter w = new XmlTextWriter(outfolder+@"\"+Name+".xml", System.Text.Encoding.UTF8);
			w.WriteStartDocument();
			w.WriteProcessingInstruction("xml-stylesheet", "href='style.xsl' type='text/xsl'");
			w.WriteStartElement("Raw");
			string content = "<table><tr><td></td>";
			foreach(object f in arrLog)
			{
				// The header row has one column per added file, in the order the files were added,
				// labelled with its parser name.
				content = content+"<td>"+hKey[File2Code(f)]+"  </td>";
			}
			content = content+"</tr>";
			ArrayList sortedKey = new ArrayList(ResultSet.Keys);
			// Keys are pid strings, so the sort is by text and not by number; for example "100"
			// sorts before "20".
			sortedKey.Sort();
			foreach(object o in sortedKey)
			{
				// The content string is raw HTML written as element text, so XmlTextWriter escapes
				// its angle brackets.
				content = content+"<td>"+o+" ("+Naming[o]+")</td>";
				foreach(object f in arrLog)
				{
					content = content+"<td>";
					Hashtable h = (Hashtable)ResultSet[o];
					// A tick means the command behind this column reported the pid. Two files that
					// share the same code show the same result; a file with an unknown code has none.
					if(hKey.ContainsKey(File2Code(f)) && h.ContainsKey(hKey[File2Code(f)]))
					{
						content = content+"<img src=tick.gif></img>";
					}
					else
					{
						content = content+"<img src=cross.gif></img>";
					}
					content = content+"</td>";
				}
				content = content+"</tr>";
			}
			content = content+"</table>"+Environment.NewLine;
			w.WriteElementString("content", content);
			w.WriteElementString("description", Description);
			w.WriteElementString("title", Description);
			w.WriteElementString("company", " -- ");
			if(Command.Count>0)
			{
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
