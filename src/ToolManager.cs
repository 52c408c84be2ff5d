/*
 * Keeps one shared registry of tool definitions, a run order of tools and a table of checksums for
 * the bin folder, and passes settings on to the tool and report generators. Tool definitions are
 * XML files in the tools folder, keyed by the first 32 characters of each file name. WriteToolInfo
 * adds one to memory and disk; LoadApplications rebuilds the registry from disk. RefreshHash
 * rewrites the BinCheckSum file from the current bin contents and then calls ReadHash to reload
 * it. LoadSequence looks lines up in Applications, so the registry has to be loaded first.
 */
using System;
using System.Management;
using System.Collections;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.VisualBasic.FileIO;

namespace COFEE
{
	public class ToolManager
	{
		/// <summary>
		/// Created on the first call to instance(); every later call returns this same object.
		/// </summary>
		static ToolManager _self = null;

		public enum ToolGenerateResult
		{
			HashMismatch,
			InComplete,
			Success
		}

		public class ReportCaseNotes
		{
			public string Examiner;
			public string Date;
			public string Description;
			public ReportCaseNotes()
			{
			}
		}

		public class ToolCaseNotes
		{
			public string Type;
			public string ID;
			public string ConsoleOperator;
			public string USBOperator;
			public string Description;
			public ToolCaseNotes()
			{
			}
		}

		/// <summary>
		/// Maps a 32-character tool id to a Hashtable of element name to text, plus "FileName" and
		/// a "Require" ArrayList of file names.
		/// </summary>
		public Hashtable Applications;
		/// <summary>
		/// Ordered tool ids; a saved sequence holds one id per line in this order.
		/// </summary>
		public ArrayList RunningSequence;

		public ReportCaseNotes reportCaseNotes = new ReportCaseNotes();
		public ToolCaseNotes toolCaseNotes = new ToolCaseNotes();
		/// <summary>
		/// Starts as InComplete; nothing in this class changes it.
		/// </summary>
		public ToolGenerateResult eToolGenerateResult = ToolGenerateResult.InComplete;

		// toolGenerate
		public string COFEESrc = "";
		// Disk
		public string COFEEDrive = "";
		public string OutputDrive = "";
		// COFEE
		public string BinDir = "";
		public string COFEELabel = "";
		public string COFEESerial = "";
		// Report Generate
		public string RawInputFolder = "";
		public string OutputFolder = "";
		public string OutputFormat = "";
        public string DuplicateRawInputFolder = "";
        public bool bDuplicateRawInputFolder = false;

        //checksum
        public Hashtable CheckSum;
        public int nThread = 1;
		private ToolManager(  )
		{
			try
			{
				Applications = new Hashtable();
				// Both collections are created before the checksum file is touched, so they exist
				// even when the load below throws.
				RunningSequence = new ArrayList();   

				System.IO.FileInfo SumFile = new System.IO.FileInfo(Application.StartupPath + "\\BinCheckSum");
				// If BinCheckSum is missing, reading Length throws FileNotFoundException, which
				// the catch below logs, and CheckSum stays unset.
				if (SumFile.Length>0)  //No operation after Update.
					ReadHash();
			}

			catch(Exception ex) 
			{
				System.Console.WriteLine(ex.Message);//ErrorMessage CheckName
				Global.CofeeBuffer.Put(ex.Message + Environment.NewLine);
				Global.SysLog.WriteLine(ex.Message);
			}
		}

		public static ToolManager instance()
		{
			if (_self == null)
				_self = new ToolManager();

			return _self;
		}

		private void DummyDelegate(DirectoryInfo dir, int level, Object obj)
		{
		}
	
		private void ReadToolInfo(FileInfo file, int level, Object obj)
		{
			FileStream FS = null;
			try
			{
				// Any file without a .xml extension is skipped.
				if(file.Extension != ".xml")
					return;
		
				FS  = new FileStream(file.FullName, FileMode.Open, FileAccess.Read );
				XmlTextReader xmlReader = new XmlTextReader( FS );
				// With a null resolver, external DTDs and entities are not fetched.
				xmlReader.XmlResolver = null;
				Hashtable Vars = new Hashtable();
                Vars.Add("FileName", file.Name);
				Vars.Add("Require" , new ArrayList());
				String nodeName = "";

				while ( xmlReader.Read() ) 
				{
					if (xmlReader.NodeType == XmlNodeType.Element) 
					{
						// Remembers the latest element name, so each text node is filed under its
						// nearest opening element.
						nodeName = xmlReader.Name;
					} 
					else if (xmlReader.NodeType == XmlNodeType.Text) 
					{
						if(nodeName=="Require")
						{
							((ArrayList)Vars["Require"]).Add( xmlReader.Value );
						}
						else
						{
							// Hashtable.Add throws on a repeated element name or on an element
							// named FileName, and then the whole file is logged and left out.
							Vars.Add( nodeName, xmlReader.Value );
						}
					}
				}

				string str = (string)Vars["FileName"];
				// Recovers the id that WriteToolInfo put in front of ".xml". A name shorter than
				// 32 characters throws here, so the file is skipped.
				str = str.Substring(0,32);
				// If two files share an id, the first one loaded is kept.
				if(!Applications.ContainsKey(str))
				{
					Applications.Add(str, Vars );
				}

				xmlReader.Close();
				FS.Close();
			}
			catch(Exception ex) 
			{
				System.Console.WriteLine(ex.Message);//ErrorMessage CheckName
				Global.CofeeBuffer.Put(ex.Message + Environment.NewLine);
				Global.SysLog.WriteLine(ex.Message);
			}
			finally
			{
				// A skipped file is closed too, so it is not left locked.
				if (FS != null)
					FS.Close();
			}
		}
		
		public void WriteToolInfo(Hashtable app)
		{
			try
			{
				MD5 md5 = new MD5();
				// The id comes from Tool and Arguments wrapped in "|" delimiters, so the same
				// command line always maps to the same file name.
				String TM5 = md5.CalcStr( "|" + (string)app["Tool"] + " " + (string)app["Arguments"] + "|" );
				app["FileName"] = TM5 + ".xml";
				// Add throws for an id already in the table, so a duplicate entry writes no file.
				// The in-memory entry is added before the file is written and stays even if
				// writing fails.
				Applications.Add(TM5, app);

				FileStream FS  = new FileStream( Application.StartupPath + "\\tools\\"+TM5+".xml", FileMode.Create, FileAccess.Write );
				XmlTextWriter xmlWriter = new XmlTextWriter( FS, Encoding.UTF8);

				// Write out a nicely formatted headder
				xmlWriter.WriteStartDocument();
				xmlWriter.WriteStartElement("ROOT");

				foreach(Object key in app.Keys)
				{
					String nodeName = (String)key;
					// Each Require item becomes its own element, and ReadToolInfo joins them back
					// into a list.
					if (nodeName=="Require")
					{
						ArrayList AL = (ArrayList)app[nodeName];
						
						foreach(Object obj in AL)
						{
							xmlWriter.WriteElementString( nodeName, (String)obj );
						}

					}
					else 
					{
						// FileName is not written because ReadToolInfo rebuilds it from the file
						// name. Any other value that is not a string fails the cast and stops the
						// write.
						if(nodeName!="FileName")
						{
							xmlWriter.WriteElementString( nodeName, (String)app[nodeName] );
						}
					}

				}

				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndDocument();
				xmlWriter.Close();
				FS.Close();
			}
			catch(Exception ex) 
			{
				System.Console.WriteLine(ex.Message);//ErrorMessage CheckName
				Global.CofeeBuffer.Put(ex.Message + Environment.NewLine);
				Global.SysLog.WriteLine(ex.Message);
			}
		}

		public void LoadApplications()
		{
			try
			{
				// Clearing first means tool files deleted from disk drop out of the registry.
				ToolManager.instance().Applications.Clear();
				string strFolder = Application.StartupPath + "\\tools";                                            
			
                if (Directory.Exists(strFolder))
				{
					DirectoryWalker DW = new DirectoryWalker(
							new DirectoryWalker.ProcessDirCallback(DummyDelegate),
							new DirectoryWalker.ProcessFileCallback(ReadToolInfo) );

					// ReadToolInfo runs for each file the walker reports; directories need no
					// work.
					DW.Walk(strFolder, null);
				}
			}
			catch(Exception ex) 
			{
				System.Console.WriteLine(ex.Message);//ErrorMessage CheckName
				Global.CofeeBuffer.Put(ex.Message + Environment.NewLine);
				Global.SysLog.WriteLine(ex.Message);
			}
		}
		public class HashPair
		{
			public string md5;
			public string sha1;
			public HashPair()
			{
			}
		}
	
		public void ReadHash()
		{
			FileStream FS = null;
			try
			{
				// A new table on each call, so a reload replaces the old entries completely.
				CheckSum =  new Hashtable();
				FS  = new FileStream( Application.StartupPath + "\\BinCheckSum", FileMode.Open );
				XmlTextReader xmlReader = new XmlTextReader( FS );
				xmlReader.XmlResolver = null;
				String nodeName = "";
				string key="";
				while ( xmlReader.Read() ) 
				{
					if (xmlReader.NodeType == XmlNodeType.Element) 
					{
						nodeName = xmlReader.Name;
					} 
					else if (xmlReader.NodeType == XmlNodeType.Text) 
					{
						// A name element opens a new pair, and the md5 and sha1 values that follow
						// fill it in. A repeated name throws, which ends parsing with the entries
						// read so far.
						if (nodeName=="name")
						{
							key = xmlReader.Value;
							CheckSum.Add(xmlReader.Value,new HashPair());
						}
						if (nodeName=="md5")
						{
							((HashPair)CheckSum[key]).md5 = xmlReader.Value;
						}
						if (nodeName=="sha1")
						{
							((HashPair)CheckSum[key]).sha1 = xmlReader.Value;
						}
					}
				}
				xmlReader.Close();
			}
			catch(Exception ex) 
			{
				System.Console.WriteLine(ex.Message);//ErrorMessage CheckName
				Global.SysLog.WriteLine(ex.Message);
				Global.CofeeBuffer.Put(ex.Message + Environment.NewLine);
			}
			finally
			{
				// Closed on a failed load too, so a later refresh can delete the file.
				if (FS != null)
					FS.Close();
			}
		}
		
		private void HashCreater(FileInfo file, int level, Object obj)
		{
			try
			{
				// The pattern is not anchored, so any extension that contains exe, bat or dll
				// matches, for example .exe or .DLL.
				if (Regex.IsMatch(file.Extension,"exe|bat|dll",RegexOptions.IgnoreCase))
				{
					HashCreatorUtils w = (HashCreatorUtils) obj;
					w.XmlWriter.WriteStartElement("FILE_ENTITY");
					// Stores the path relative to bin. For example, <start>\bin\WinXP\tool.exe is
					// stored as WinXP\tool.exe.
					w.XmlWriter.WriteElementString("name", file.FullName.Substring(w.BasePath.Length + 1));
					w.XmlWriter.WriteElementString("md5", new MD5().CalcFile(file.FullName));
					w.XmlWriter.WriteElementString("sha1", new SHA1().CalcFile(file.FullName));
					w.XmlWriter.WriteEndElement();
				}
			}
			catch(Exception ex) 
			{
				System.Console.WriteLine(ex.Message);//ErrorMessage CheckName
				Global.SysLog.WriteLine(ex.Message);
				Global.CofeeBuffer.Put(ex.Message + Environment.NewLine);
			}
		}
		private class HashCreatorUtils
		{
			public XmlTextWriter XmlWriter;
			public string BasePath;
			public HashCreatorUtils()
			{
			}

		}

		public void RefreshHash()
		{
			try
			{
				if(File.Exists(Application.StartupPath + "\\BinCheckSum"))
				{
					// Deleted first, then rewritten in full, so entries for files removed from bin
					// do not remain.
					File.Delete(Application.StartupPath + "\\BinCheckSum");
				}					

				HashCreatorUtils Ps = new HashCreatorUtils();
				Ps.BasePath = Application.StartupPath + "\\bin";
				Ps.XmlWriter = new XmlTextWriter( Application.StartupPath + "\\BinCheckSum", Encoding.UTF8);
				// Write out a nicely formatted headder
				Ps.XmlWriter.WriteStartDocument();
				Ps.XmlWriter.WriteStartElement("COFEE");

				DirectoryWalker DW = new DirectoryWalker(
					new DirectoryWalker.ProcessDirCallback(DummyDelegate),
					new DirectoryWalker.ProcessFileCallback(HashCreater) );

				DW.Walk(Application.StartupPath + "\\bin", Ps);
			
				Ps.XmlWriter.WriteEndElement();
				Ps.XmlWriter.WriteEndDocument();
				// The writer has to be closed before ReadHash opens the same file to load it.
				Ps.XmlWriter.Close();
				ReadHash();
			}
			catch(Exception ex) 
			{
				System.Console.WriteLine(ex.Message);//ErrorMessage CheckName
				Global.SysLog.WriteLine(ex.Message);
				Global.CofeeBuffer.Put(ex.Message + Environment.NewLine);
			}
		}

		
		public void ToolGenerate()
		{
			// Each call uses a new module that copies the current settings, so the settings must
			// be set before this call.
			ToolModule tm = new ToolModule();

			tm.COFEESrc = COFEESrc;
			tm.COFEEDrive = COFEEDrive;
			tm.OutputDrive = OutputDrive;
			tm.BinDir = BinDir;
			tm.COFEELabel = COFEELabel;
			tm.COFEESerial = COFEESerial;

			tm.Generate();
		}

		public void ReportGenerate()
		{
			// As with ToolGenerate, the report settings are copied into a new module at call time.
			ReportModule rm = new ReportModule();

			rm.RawInputFolder = RawInputFolder;
			rm.OutputFolder = OutputFolder;
			rm.OutputFormat = OutputFormat;
            rm.DuplicateRawInputFolder = DuplicateRawInputFolder;
            rm.bDuplicateRawInputFolder = bDuplicateRawInputFolder;

			rm.Generate();
		}
		public void SaveSequence(string fn)
		{
			try
			{
				// An existing save with this name is replaced, not appended to.
				if(File.Exists(Application.StartupPath+"\\save\\"+fn+".cfs"))
				{
					File.Delete(Application.StartupPath+"\\save\\"+fn+".cfs");
				}

				WriteFile WF = new WriteFile(Application.StartupPath+"\\save\\"+fn+".cfs");

				for(int i=0; i<RunningSequence.Count; i++)
				{
					WF.WriteLine( (string) RunningSequence[i]);
				}
			}
			catch(Exception ex) 
			{
				System.Console.WriteLine(ex.Message);//ErrorMessage CheckName
				Global.CofeeBuffer.Put(ex.Message + Environment.NewLine);
				Global.SysLog.WriteLine(ex.Message);
			}
		}

		public void LoadSequence(string fn)
		{
			try
			{
				ReadFile RF = new ReadFile(Application.StartupPath+"\\save\\"+fn+".cfs");

				// Cleared only after the file opens, so a missing save file leaves the current
				// sequence as it was.
				RunningSequence.Clear();

				while(RF.Peek()>=0)
				{
					string ll = RF.ReadLine();
					// Lines that are not exactly 32 lowercase letters or digits are ignored.
					if ((Regex.IsMatch(ll,@"^[a-z0-9]{32}$")))
					{
						// Ids not in Applications are dropped, so LoadApplications must run first.
						Hashtable item  = (Hashtable) Applications[ll];

						if (item!=null)
						{
							string fp = @"\bin\";

							// Only the exact string "TRUE" selects the WinXP subfolder, and
							// required files are then looked for there as well.
							if ((string)item["OsDependence"]=="TRUE")
								fp += @"WinXP\";

							if(File.Exists(Application.StartupPath + fp + ((string)item["Tool"])))
							{
								bool FilePass = true;
								ArrayList AL = (ArrayList) item["Require"];

								if (AL!=null)
								{
									foreach(object obj in AL)
									{
										if(!File.Exists(Application.StartupPath + fp + ((string)obj)))
										{
											// One missing required file is enough to drop the
											// tool. Dropped lines cause no message.
											FilePass = false;
										}
									}
								}

								if (FilePass)
								{
									// A repeated line adds the id again, so a tool can appear in
									// the sequence more than once.
									RunningSequence.Add(ll);
								}
							}
						}
					}
				}

				RF.Close();
			}
			catch(Exception ex) 
			{
				System.Console.WriteLine(ex.Message);//ErrorMessage CheckName
				Global.CofeeBuffer.Put(ex.Message + Environment.NewLine);
				Global.SysLog.WriteLine(ex.Message);
			}
		}
	}
}
