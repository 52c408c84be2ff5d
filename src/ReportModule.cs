/*
 * Builds a browsable report from a raw evidence folder: it checks files against the SHA-1 list in
 * CheckSumTXT, optionally mirrors the folder, reads command start and end times from COFEE.log,
 * then writes one XML page per top-level output file or folder plus index.html, menu.html and
 * menu.js. Generate drives everything through several DirectoryWalker passes, each pairing a
 * directory callback with a file callback and passing the output folder or the menu writer as the
 * state object. The passes must run in order: verification and log parsing fill VerifyResult,
 * StartTime and EndTime, the page pass fills NoRecord and the correlation data, and the menu pass
 * reads NoRecord and reuses AppCount.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Text.RegularExpressions;
using System.Collections;
using System.Windows.Forms;
using System.Diagnostics;

namespace COFEE
{
	// Report Module
	public class ReportModule
	{
		/// <summary>
		/// Optional name-to-key map consulted before the 32-character truncation when looking a
		/// name up in ToolManager's Applications table.
		/// </summary>
		Hashtable backward = new Hashtable();
		/// <summary>
		/// Per-file outcome of checksum verification; HashNotFound is also used as the folder-level
		/// result when a file has no checksum entry.
		/// </summary>
		private enum EnumHashResult
		   	{
				Success = 0,
				HashMismatch = 1,
				HashNotFound = 2,
				FileNotFound = 3,
			};

		/// <summary>
		/// Aggregate hash result for the folder ProcessDir is building; ProcessDir resets it to
		/// Success and TraceFile lowers it file by file.
		/// </summary>
		private EnumHashResult HashResult = EnumHashResult.Success;
		/// <summary>
		/// Full paths of every file under the folder ProcessDir is building, collected by TraceFile
		/// and cleared before each folder.
		/// </summary>
		ArrayList paths = new ArrayList();
		/// <summary>
		/// Denominator of the "[n/total]" progress lines, counted by CountDir and CountFile before
		/// the page pass.
		/// </summary>
		private int nTotalCount = 0;
		/// <summary>
		/// Numerator of the progress lines, incremented once per page written.
		/// </summary>
		private int nCurrentCount = 0;

		/// <summary>
		/// Names of folders and files whose page says "-- No Record --"; the menu pass draws them
		/// in gray.
		/// </summary>
		private Hashtable NoRecord = new Hashtable();

		/// <summary>
		/// Empty placeholder files created for checksum entries whose file was absent, deleted at
		/// the end of Generate.
		/// </summary>
		ArrayList MissingPaths = new ArrayList();

		/// <summary>
		/// Created in Generate before the page pass, fed by ProcessFile through add, then
		/// correlated and printed.
		/// </summary>
		Correlation corr = null;

		public string RawInputFolder = "";
		public string OutputFolder = "";
		public string OutputFormat = "";

		/// <summary>
		/// Destination root for the mirror copy; Generate appends the raw folder's last path
		/// segment to it before copying.
		/// </summary>
		public string DuplicateRawInputFolder = "";
		public bool bDuplicateRawInputFolder = false;

		/// <summary>
		/// StartTime and EndTime hold timestamps from COFEE.log keyed by the MD5 of "|command|",
		/// with an occurrence number appended for repeats, e.g. the second run of a command is
		/// stored under that hash followed by "2".
		/// </summary>
		Hashtable StartTime = new Hashtable();
		Hashtable EndTime = new Hashtable();
		/// <summary>
		/// AppCount has two uses: while COFEE.log is read it counts runs per command hash, and
		/// after it is cleared it counts menu entries per application key so repeated tools get a
		/// "(2)", "(3)" suffix.
		/// </summary>
		Hashtable AppCount = new Hashtable();
		/// <summary>
		/// VerifyResult maps the lowercased path listed in CheckSumTXT to its verification outcome.
		/// </summary>
		Hashtable VerifyResult = new Hashtable();

		/// <summary>
		/// Timestamps of the first Start and the last End log line whose command begins with
		/// "extracting", shown on the ExtractedData page.
		/// </summary>
		string ExtractStartTime = string.Empty;
		string ExtractEndTime = string.Empty;

		public ReportModule()
		{
		}

		// count file's number
		private void CountFile(FileInfo file, int level, object obj)
		{
			// Counts one expected page per file at level 0 or 1, skipping .log and .pfx files
			// because those get no page of their own; the extension tests are substring matches,
			// so ".catalog" would also be skipped.
			if (level <= 1 &&
			    !Regex.IsMatch(file.Extension, "log", RegexOptions.IgnoreCase) &&
			    !Regex.IsMatch(file.Extension, "pfx", RegexOptions.IgnoreCase))
			{
				++nTotalCount;
			}
		}

		private void CountDir(DirectoryInfo dir, int level, object obj)
		{
			// Each level-1 directory becomes exactly one page in ProcessDir, so it adds one to the
			// total.
			if (level == 1)
			{
				++nTotalCount;
			}
		}

		// collect the files of each directory and their hash result
		public void TraceFile(FileInfo file, int level, object obj)
		{
			// Called during ProcessDir's inner walk with obj set to RawInputFolder, so the
			// relative path computed here has the same form as the CheckSumTXT entries.
			paths.Add(file.FullName);
			// CheckSumTXT names files with "\" as the separator, whatever the platform's.
			string strPath = file.FullName.Replace(((string)obj) + Path.DirectorySeparatorChar, "").Replace(Path.DirectorySeparatorChar, '\\');
			// Lowercased because Generate stores VerifyResult keys lowercased.
			strPath = strPath.ToLower();

			// A file with no checksum entry makes the folder HashNotFound, and a mismatch makes it
			// HashMismatch; whichever happens last wins, and Success survives only if every file
			// verified as Success or FileNotFound.
			if (VerifyResult.ContainsKey(strPath))
			{
				switch ((EnumHashResult)VerifyResult[strPath])
				{
					case EnumHashResult.Success:
					case EnumHashResult.FileNotFound:
						break;

					case EnumHashResult.HashMismatch:
					case EnumHashResult.HashNotFound:
						HashResult = EnumHashResult.HashMismatch;
						break;
				}
			}
			else
			{
				HashResult = EnumHashResult.HashNotFound;
			}
		}

        // build the report page for each tool output folder
        private void ProcessDir(DirectoryInfo dir, int level, object obj)
        {
            // Declared outside the try so the finally block can close a page that an exception
            // left half written.
            XmlTextWriter writer = null;
            try
            {
                // Only level-1 directories get a page; deeper folders are reached through the
                // inner walk below.
                if (level == 1)
                {
                    paths.Clear();
                    string strpath = (string)obj;

                    // Reset before the inner walk so this folder's result is not coloured by the
                    // previous folder.
                    HashResult = EnumHashResult.Success;

                    // Inner walk over this folder only, with TraceDir doing nothing and TraceFile
                    // filling paths and HashResult.
                    new DirectoryWalker(
                        new DirectoryWalker.ProcessDirCallback(TraceDir), 
                        new DirectoryWalker.ProcessFileCallback(TraceFile)).
                        Walk(dir.FullName, this.RawInputFolder);

                    // The page name is the folder name without its last extension, e.g.
                    // "netstat.txt" gives "netstat.xml"; a leading dot is kept because index must
                    // be above zero.
                    string fn = dir.Name;

                    int index = fn.LastIndexOf(".");
                    if (index > 0)
                    {
                        fn = fn.Substring(0, index);
                    }

                    nCurrentCount++;
                    // Progress line such as "[3/12]" followed by the page path.
                    Global.CofeeBuffer.Put("[" + nCurrentCount + "/" + nTotalCount + "]" + strpath + @"\" + fn + "." + this.OutputFormat.ToLower() + "\r\n");

                    // obj is the format subfolder passed in by Generate, so pages land beside
                    // main.xml.
                    writer = new XmlTextWriter(strpath + @"\" + fn + ".xml", Encoding.UTF8);
                    writer.WriteStartDocument();
                    writer.WriteProcessingInstruction("xml-stylesheet", "href='style.xsl' type='text/xsl'");
                    writer.WriteStartElement("Raw");

                    if (paths.Count > 0)
                    {
                        // Every file is copied flat into images or raw by turning its path below
                        // the raw folder into one name, e.g. "tool.out\sub\a.jpg" becomes
                        // "tool.out_sub_a.jpg".
                        foreach (string strfile in paths)
                        {
                            // remove the path item
                            string strfile2 = strfile.Replace(dir.FullName, dir.Name);
                            string strExtension = Path.GetExtension(strfile);

                            // Any extension containing "jpg" is treated as an image and shown
                            // inline; everything else is linked as a raw file.
                            if (Regex.IsMatch(strExtension, "jpg", RegexOptions.IgnoreCase))
                            {
                                // copy jpg file into output folder 
                                string path_out = OutputFolder + "\\images\\" + strfile2.Replace(Path.DirectorySeparatorChar, '_');
                                File.Copy(strfile, path_out, true);

                                //write the image files header
                                writer.WriteStartElement("images");
                                writer.WriteElementString("image", @"..\images\" + strfile2.Replace(Path.DirectorySeparatorChar, '_'));
                                writer.WriteEndElement();
                            }
                            else
                            {
                                // copy raw file into output folder 
                                string ffn = OutputFolder + "\\raw\\" + strfile2.Replace(Path.DirectorySeparatorChar, '_');
                                //copy src files to dst folder
                                File.Copy(strfile, ffn, true);

                                // write the raw files header 
                                writer.WriteStartElement("file");
                                writer.WriteElementString("name", strfile2);
                                writer.WriteElementString("location", @"..\raw\" + strfile2.Replace(Path.DirectorySeparatorChar, '_'));
                                writer.WriteEndElement();
                            }
                        }
                    }
                    else
                    {
                        // An empty folder still gets a page, marked as having no record so the
                        // menu shows it in gray.
                        writer.WriteElementString("content", "-- No Record --");
                        NoRecord.Add(dir.Name, null);
                    }

                    // The folder name is mapped to a ToolManager key: through backward if present,
                    // otherwise by cutting it to at most 32 characters.
                    string newKey = dir.Name;
                    if (backward.Contains(newKey))
                    {
                        newKey = (string)(backward[newKey]);
                    }
                    else
                    {
                        newKey = dir.Name.Substring(0, dir.Name.Length > 32 ? 32 : dir.Name.Length);
                    }

                    if (ToolManager.instance().Applications.ContainsKey(newKey))
                    {
                        Hashtable table = (Hashtable)(ToolManager.instance().Applications[newKey]);

                        writer.WriteStartElement("commands");
                        writer.WriteElementString("command", (string)table["Tool"] + " " + (string)table["Arguments"]);
                        writer.WriteEndElement();
                        writer.WriteElementString("company", (string)table["VendorCompany"]);
                        writer.WriteElementString("link", (string)table["VendorLink"]);
                        writer.WriteElementString("description", (string)table["Description"]);
                        writer.WriteElementString("title", (string)table["Description"]);

                        // Times are first looked up by the part of the name before the first dot;
                        // otherwise by the MD5 of the command with %OUTFILE% replaced by the
                        // folder name, wrapped in "|" exactly as Generate hashed the log lines.
                        if (dir.Name.IndexOf(".") > 0 &&
                            StartTime.ContainsKey(dir.Name.Substring(0, dir.Name.IndexOf("."))))
                        {
                            writer.WriteElementString("START_TIME", (string)StartTime[dir.Name.Substring(0, dir.Name.IndexOf("."))]);
                            writer.WriteElementString("END_TIME", (string)EndTime[dir.Name.Substring(0, dir.Name.IndexOf("."))]);
                        }
                        else
                        {
                            string cmd = (string)table["Tool"] + " " + (string)table["Arguments"];
                            cmd = cmd.Replace("%OUTFILE%", dir.Name);
                            string md5Str = new MD5().CalcStr("|" + cmd + "|");

                            writer.WriteElementString("START_TIME", (string)StartTime[md5Str]);
                            writer.WriteElementString("END_TIME", (string)EndTime[md5Str]);
                        }

                        // 'HASH_RESULT' is written directly
                        switch (HashResult)
                        {
                            case EnumHashResult.HashNotFound:
                                break;

                            case EnumHashResult.FileNotFound:
                                break;

                            case EnumHashResult.Success:
                                writer.WriteElementString("hash", "Success");
                                break;

                            case EnumHashResult.HashMismatch:
                                writer.WriteElementString("hash", "Hash Mismatch");
                                break;
                        }

                    }
                    // add external data
                    else if (newKey == "ExtractedData")
                    {
                        writer.WriteStartElement("commands");
                        writer.WriteElementString("command", @"extract.exe 'Documents and Settings\<*>\Application Data\Microsoft\Office\Recent\index.dat' %OUTFILE%");
                        writer.WriteEndElement();
                        writer.WriteStartElement("commands");
                        writer.WriteElementString("command", @"extract.exe 'Documents and Settings\<*>\Application Data\Mozilla\Firefox\Profiles\<*>\history.dat' %OUTFILE%");
                        writer.WriteEndElement();
                        writer.WriteStartElement("commands");
                        writer.WriteElementString("command", @"extract.exe 'Documents and Settings\<*>\Application Data\Mozilla\Firefox\Profiles\<*>\formhistory.dat' %OUTFILE%");
                        writer.WriteEndElement();
                        writer.WriteStartElement("commands");
                        writer.WriteElementString("command", @"extract.exe 'Documents and Settings\<*>\Application Data\Mozilla\Firefox\Profiles\<*>\signons.txt' %OUTFILE%");
                        writer.WriteEndElement();
                        writer.WriteStartElement("commands");
                        writer.WriteElementString("command", @"extract.exe 'Documents and Settings\<*>\Application Data\Mozilla\Firefox\Profiles\<*>\cookies.txt' %OUTFILE%");
                        writer.WriteEndElement();
                        writer.WriteStartElement("commands");
                        writer.WriteElementString("command", @"extract.exe 'Documents and Settings\<*>\Cookies\index.dat' %OUTFILE%");
                        writer.WriteEndElement();
                        writer.WriteStartElement("commands");
                        writer.WriteElementString("command", @"extract.exe 'Documents and Settings\<*>\Local Settings\History\History.IE5\index.dat' %OUTFILE%");
                        writer.WriteEndElement();
                        writer.WriteStartElement("commands");
                        writer.WriteElementString("command", @"extract.exe 'Documents and Settings\<*>\UserData\index.dat' %OUTFILE%");
                        writer.WriteEndElement();
                        writer.WriteElementString("company", @"gardaDor");
                        writer.WriteElementString("link", "");
                        writer.WriteElementString("description", "Retrieve the following evidence under \"Optional Evidence\" : " + "\r\n" +
                                "\t1. Mozilla Browser History" + "\r\n" +
                                "\t2. Mozilla auto-complete inputs" + "\r\n" +
                                "\t3. Mozilla web input encrypted password" + "\r\n" +
                                "\t4. Mozilla User Encryption keys Database (Encoded)" + "\r\n" +
                                "\t5. Mozilla client certificate Database (Encoded)" + "\r\n" +
                                "\t6. Mozilla client Browser Cookies" + "\r\n" +
                                "\t7. Internet Explorer Browser Cookies (Encoded)" + "\r\n" +
                                "\t8. Internet Explorer Browser History (Encoded)" + "\r\n" +
                                "\t9. User Data index.dat (Encoded)" + "\r\n" +
                                "\t10. MS Office Recent index.dat (Encoded)");
                        // These two values come from the log lines whose command begins with
                        // "extracting".
                        writer.WriteElementString("START_TIME", ExtractStartTime);
                        writer.WriteElementString("END_TIME", ExtractEndTime);
                        writer.WriteElementString("title", "Extracted Data");
                    }
                    // Closes the Raw element; the finally block closes the writer again.
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                    writer.Close();
                }
            }
            catch (Exception e)
            {
                // Errors are reported to the console, the system log and the on-screen buffer, and
                // the walk carries on with the next entry.
                Console.WriteLine(e.Message);
                Global.SysLog.WriteLine(e.Message);
                Global.CofeeBuffer.Put(e.Message + "\r\n");
            }
            finally
            {
                // A page left by a failure is closed too.
                if (writer != null)
                    writer.Close();
            }
        }

		// progress file
		private void ProcessFile(FileInfo file, int level, object obj)
		{
			XmlTextWriter writer = null;
			try
			{
				// Only files at level 0 or 1 become pages, and only when the output format
				// contains "xml" and the name has a dot.
				if (level <= 1)
				{
					string strpath = (string)obj;
					if (file.Name.IndexOf(".") >= 0 && Regex.IsMatch(this.OutputFormat, "xml", RegexOptions.IgnoreCase))
					{
						string strExtension = file.Extension;

						// Log files are skipped because they are shown as the error part of their
						// sibling page, except COFEE.log, which gets a page of its own.
						if (!Regex.IsMatch(strExtension, "log", RegexOptions.IgnoreCase) || Regex.IsMatch(file.Name, @"COFEE\.log", RegexOptions.IgnoreCase))
						{
							// copy raw file into output folder
							if (Regex.IsMatch(strExtension, "pfx", RegexOptions.IgnoreCase))
							{
								// .pfx and *_windump.txt files get no page; they are copied into
								// raw so the links written for the matching .cer and .cap pages
								// resolve. strpath is the format subfolder, so "..\raw" is the raw
								// folder beside it.
								File.Copy(file.FullName, strpath + "\\..\\raw\\" + file.Name, true);
							}
							else if (Regex.IsMatch(file.Name, @".*_windump\.txt", RegexOptions.IgnoreCase))
							{
								File.Copy(file.FullName, strpath + "\\..\\raw\\" + file.Name, true);
							}
							else
							{
								//////////////////////////////////////////////////////////////////////////////
								// if extension is .cer
								// add the name with extension .pfx to output file list
								// if extension is .cap
								// add the name with _windump.txt to output file list
								//////////////////////////////////////////////////////////////////////////////
								corr.add(file.FullName);

								// From here on a page is written, so the progress counter
								// advances.
								++nCurrentCount;
								Global.CofeeBuffer.Put("[" + nCurrentCount + "/" + nTotalCount + "]" + strpath + "\\" + file.Name.Substring(0, file.Name.LastIndexOf(".")) + "." + OutputFormat.ToLower() + "\r\n");
								writer = new XmlTextWriter(strpath + "\\" + file.Name.Substring(0, file.Name.LastIndexOf(".")) + ".xml", Encoding.UTF8);
								writer.WriteStartDocument();
								writer.WriteProcessingInstruction("xml-stylesheet", "href='style.xsl' type='text/xsl'");
								writer.WriteStartElement("Raw");

								// start replace text according to extension
								if (Regex.IsMatch(strExtension, "txt", RegexOptions.IgnoreCase) ||
										Regex.IsMatch(file.Name, @"COFEE\.log", RegexOptions.IgnoreCase))
								{
									string strContent = "";
									// Only files under 1 MiB (1048576 bytes) are inlined; larger
									// ones are linked instead.
									if (file.Length < 1048576)
									{
										ReadFile readFile;
										// Every text file except CaseNotes.txt is first converted
										// by the bundled utf8.exe into a shared temporary file,
										// which is read and then deleted, so these conversions
										// must not overlap.
										if (!Regex.IsMatch(file.Name, @"^CaseNotes\.txt$"))
										{
											// convert to widechar before reading
											Process p = new Process();
											p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
											p.StartInfo.FileName = Application.StartupPath + "\\resource\\utf8.exe";
											p.StartInfo.Arguments = "\"" + file.FullName + "\" \"" + Application.StartupPath + "\\resource\\utf8.txt\"";
											p.Start();
											p.WaitForExit();
											p.Close();
											readFile = new ReadFile(Application.StartupPath + "\\resource\\utf8.txt");
										}
										else
										{
											readFile = new ReadFile(file.FullName);
										}
										while (readFile.Peek() >= 0)
										{
											string inputLine = readFile.ReadLine();

											// remove these lines --> filename -- [host 127.0.0.1 ]  or [127.0.0.1]
											if ((Regex.IsMatch(file.Name, @"COFEE\.log", RegexOptions.IgnoreCase)) ||
												(!Regex.IsMatch(inputLine, @"^(.*) -- \[(\S+) (.*)\]\s?$") &&
												!Regex.IsMatch(inputLine, @"^\[(\S+)\]\s?$")))
											{
												// filter out characters that are invalid for xml
												// http://www.w3.org/TR/2006/REC-xml-20060816/#charsets
												// Char ::= #x9 | #xA | #xD | [#x20-#xD7FF] | [#xE000-#xFFFD] | [#x10000-#x10FFFF]
												char[] chars = inputLine.ToCharArray();
												string validLine = "";
												for (int i = 0; i < chars.Length; i++)
												{
													char c = chars[i];
													// Each UTF-16 char is tested on its own, so
													// surrogate halves (0xD800-0xDFFF) fall outside
													// every range and characters beyond U+FFFF are
													// removed along with control characters.
													if ((c == 0x9) || (c == 0xA) || (c == 0xD) ||
														((c >= 0x20) && (c <= 0xD7FF)) ||
														((c >= 0xE000) && (c <= 0xFFFD)))
													{
														validLine = validLine + c;
													}
												}
												strContent += validLine + "\r\n";
											}
										}
										readFile.Close();
										// remove the temporary txt file
										File.Delete(Application.StartupPath + "\\resource\\utf8.txt");
										// A body of only whitespace is emptied so the next check
										// marks it as no record.
										if (Regex.IsMatch(strContent, "^[\\s\\t\\n]*$"))
										{
											strContent = string.Empty;
										}
									}
									else
									{
										// large file cannot be displayed, a copy is made instead
										strContent = "File is too large to display.";
										writer.WriteStartElement("file");
										writer.WriteElementString("name", file.Name.Replace("\\", "_"));
										writer.WriteElementString("location", @"..\raw\" + file.Name);
										writer.WriteEndElement();
										File.Copy(file.FullName, strpath + "\\..\\raw\\" + file.Name, true);
									}
									// Empty or whitespace-only content becomes "-- No Record --"
									// and the file name is remembered for gray menu colouring.
									if (Regex.IsMatch(strContent, "^[ \t\n]*$"))
									{
										strContent = "-- No Record --";
										NoRecord.Add(file.Name, null);
									}

									// append case notes
									if (Regex.IsMatch(file.Name, @"^CaseNotes\.txt$"))
									{
										strContent += "\r\n";
										strContent = strContent + "Examiner At Scene : " + ToolManager.instance().reportCaseNotes.Examiner + "\r\n";
										strContent = strContent + "Date : " + ToolManager.instance().reportCaseNotes.Date + "\r\n";
										strContent = strContent + "Scene Description : " + ToolManager.instance().reportCaseNotes.Description + "\r\n";
									}

									writer.WriteElementString("content", strContent);
									// check relative error log
									string strPath = file.FullName.Substring(0, file.FullName.LastIndexOf(".")) + ".log";
									if (File.Exists(strPath) && !Regex.IsMatch(file.Name, @"COFEE\.log", RegexOptions.IgnoreCase))
									{
										strContent = "";
										ReadFile readFile = new ReadFile(strPath);
										while (readFile.Peek() >= 0)
										{
											strContent = strContent + readFile.ReadLine() + "\r\n";
										}
										readFile.Close();
										writer.WriteElementString("error", strContent);
									}
								}
								else if (Regex.IsMatch(strExtension, "jpg", RegexOptions.IgnoreCase))
								{
									// Images are shown inline from the shared images folder.
									writer.WriteElementString("image", @"..\images\" + file.Name);
									File.Copy(file.FullName, strpath + "\\..\\images\\" + file.Name, true);
								}
								else
								{
									writer.WriteStartElement("file");
									writer.WriteElementString("name", file.Name.Replace("\\", "_"));
									writer.WriteElementString("location", @"..\raw\" + file.Name);
									writer.WriteEndElement();
									File.Copy(file.FullName, strpath + "\\..\\raw\\" + file.Name, true);
									// A .cer page also links the matching .pfx copied earlier,
									// named by replacing the matched "cer" text with "PFX", e.g.
									// "key.cer" links "key.PFX".
									Regex regex1 = new Regex("cer", RegexOptions.IgnoreCase);
									Match match1 = regex1.Match(strExtension);
									if (match1.Success)
									{
										string strCerFileName = file.Name.Replace(match1.Groups[0].Value, "PFX");
										writer.WriteStartElement("file");
										writer.WriteElementString("name", strCerFileName.Replace("\\", "_"));
										writer.WriteElementString("location", @"..\raw\" + strCerFileName);
										writer.WriteEndElement();
									}

									// A .cap page also links the converted text, e.g. "case.cap"
									// links "case_windump.txt".
									Regex regex2 = new Regex("cap", RegexOptions.IgnoreCase);
									Match match2 = regex2.Match(strExtension);
									if (match2.Success)
									{
										writer.WriteStartElement("file");
										writer.WriteElementString("name", file.Name.Replace(strExtension, "_windump.txt"));
										writer.WriteElementString("location", @"..\raw\" + file.Name.Replace(strExtension, "_windump.txt"));
										writer.WriteEndElement();

									}
								}
								// end replace text according to extension

								string newKey = file.Name;
								if (backward.Contains(newKey))
								{
									newKey = (string)(backward[newKey]);
								}
								else
								{
									newKey = file.Name.Substring(0, file.Name.Length > 32 ? 32 : file.Name.Length);
								}


								if (ToolManager.instance().Applications.ContainsKey(newKey))
								{
									Hashtable table = (Hashtable)(ToolManager.instance().Applications[newKey]);

									writer.WriteStartElement("commands");
									writer.WriteElementString("command", (string)table["Tool"] + " " + (string)table["Arguments"]);
									writer.WriteEndElement();
									writer.WriteElementString("company", (string)table["VendorCompany"]);
									writer.WriteElementString("link", (string)table["VendorLink"]);
									writer.WriteElementString("description", (string)table["Description"]);
									writer.WriteElementString("title", (string)table["Description"]);
									// Times are tried under the name before the first dot, then
									// under the MD5 of the command with %OUTFILE% replaced;
									// version.txt uses a fixed "|ver |" hash, and if that key is
									// still missing the command is hashed again with double quotes
									// removed.
									if (StartTime.ContainsKey(file.Name.Substring(0, file.Name.IndexOf("."))))
									{
										writer.WriteElementString("START_TIME", (string)StartTime[file.Name.Substring(0, file.Name.IndexOf("."))]);
										writer.WriteElementString("END_TIME", (string)EndTime[file.Name.Substring(0, file.Name.IndexOf("."))]);
									}
									else
									{
										//linkinfo.exe cc0b804f2efbb88396a546b9ea91415a_w2003_linkinfo.txt >cc0b804f2efbb88396a546b9ea91415a_w2003_linkinfo.txt
										string cmd = (string)table["Tool"] + " " + (string)table["Arguments"];
										cmd = cmd.Replace("%OUTFILE%", file.Name);
										string md5Str = new MD5().CalcStr("|" + cmd + "|");

										if (file.Name == "version.txt")
										{
											md5Str = new MD5().CalcStr("|ver |");
										}
										if (!StartTime.ContainsKey(md5Str))
										{
											cmd = cmd.Replace("\"", "");
											md5Str = new MD5().CalcStr("|" + cmd + "|");
										}

										writer.WriteElementString("START_TIME", (string)StartTime[md5Str]);
										writer.WriteElementString("END_TIME", (string)EndTime[md5Str]);
									}

									// modify absolute path to relative path;
									string path1 = file.FullName.Replace(RawInputFolder + Path.DirectorySeparatorChar, "");
									path1 = path1.ToLower();

                                    if (path1 == "version.txt")
                                    {
                                        path1 = @".\" + path1;
                                    }

									// Unlike folder pages, file pages always get a hash element,
									// including "File Missing" for placeholders and "Hash Not
									// Found" for unlisted files.
									if (VerifyResult.ContainsKey(path1))
									{
										switch ((EnumHashResult)VerifyResult[path1])
										{
											case EnumHashResult.Success:
												writer.WriteElementString("hash", "Success");
												break;

											case EnumHashResult.HashMismatch:
												writer.WriteElementString("hash", "Hash Mismatch");
												break;

											case EnumHashResult.FileNotFound:
												writer.WriteElementString("hash", "File Missing");
												break;
										}
									}
									else
									{
										writer.WriteElementString("hash", "Hash Not Found");
									}
								}
								// Closes Raw; an unknown tool still produces a page with content
								// but without commands, times or hash.
								writer.WriteEndElement();

								writer.WriteEndDocument();
								writer.Close();
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				Global.SysLog.WriteLine(e.Message);
				Global.CofeeBuffer.Put(e.Message + "\r\n");
			}
			finally
			{
				// A page left by a failure is closed too.
				if (writer != null)
					writer.Close();
			}
		}

		//build menu directory
		private void ProcessMenuDir(DirectoryInfo dir, int level, object obj)
		{
			try
			{
				// The walker's state object is the menu.js writer supplied by Generate.
				WriteFile menu = (WriteFile)obj;
				// A level-0 directory opens a new aux2 folder node, so the level-1 links written
				// after it hang under that node.
				if (level == 0)
				{
					menu.WriteLine("     aux2 = insFld(aux1, gFld('" + dir.Name.ToUpper() + "', 'main.xml'))");
				}
				else if (level == 1)
				{
					string newKey = dir.Name;
					if (backward.Contains(newKey))
					{
						newKey = (string)(backward[newKey]);
					}
					else
					{
						// Same ToolManager key lookup as the page pass, so menu entries match page
						// contents.
						newKey = dir.Name.Substring(0, dir.Name.Length > 32 ? 32 : dir.Name.Length);
					}

					if (ToolManager.instance().Applications.ContainsKey(newKey))
					{
						Hashtable table = (Hashtable)(ToolManager.instance().Applications[newKey]);
						// The link target is the folder name without its last extension plus the
						// output format, mirroring the page name ProcessDir chose.
						int index = dir.Name.LastIndexOf(".");
						string url = "";
						if (index > 0)
						{
							url = dir.Name.Substring(0, index) + "." + OutputFormat.ToLower();
						}
						else
						{
							url = dir.Name + "." + OutputFormat.ToLower();
						}

						string htmlcolor = "blue";
						// change color for no record
						if (NoRecord.ContainsKey(dir.Name))
						{
							htmlcolor = "gray";
						}

						// The first entry for an application is unnumbered; later ones show their
						// running count, e.g. a third run is labelled with "(3)".
						if (!AppCount.ContainsKey(newKey))
						{
							AppCount.Add(newKey, 1);
							menu.WriteLine("       insDoc(aux2, gLnk('R', '<font color = " + htmlcolor + ">" +
								(string)table["Tool"] + " " + (string)table["Arguments"] + "</font>', '" + url + "'))");
						}
						else
						{
							AppCount[newKey] = (int)AppCount[newKey] + 1;
							menu.WriteLine("       insDoc(aux2, gLnk('R', '<font color = " + htmlcolor + ">" +
								(string)table["Tool"] + " " + (string)table["Arguments"] + " (" + (int)AppCount[newKey] + ")</font>', '" + url + "'))");
						}
					}
					else
					{
						// Unknown folders get no menu entry, except ExtractedData, which links to
						// a fixed page name.
						if (newKey == "ExtractedData")
						{
							menu.WriteLine("       insDoc(aux2, gLnk('R', '<font color = blue>ExtractedData</font>', 'ExtractedData.xml'))");
						}
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				Global.SysLog.WriteLine(e.Message);
				Global.CofeeBuffer.Put(e.Message + "\r\n");
			}
		}

		//build menu for file
		private void ProcessMenuFile(FileInfo file, int level, object obj)
		{
			try
			{
				if (level <= 1)
				{
					WriteFile menu = (WriteFile)obj;
					if (file.Name.IndexOf(".") >= 0)
					{
						string strExtension = file.Extension;

						// The same skip rules as ProcessFile keep the menu in step with the pages
						// that exist.
						if (!Regex.IsMatch(strExtension, "log", RegexOptions.IgnoreCase) || Regex.IsMatch(file.Name, @"COFEE\.log", RegexOptions.IgnoreCase))
						{
							// Converted capture text is left out of the menu because it is reached
							// through the .cap page.
							if (!Regex.IsMatch(file.Name, "^(.*_windump\\.txt)", RegexOptions.IgnoreCase))
							{
								// case.cap --> windump should be removed --> case.txt (converted version of .cap) should shown instead

								string newKey = file.Name;
								if (backward.Contains(newKey))
								{
									newKey = (string)(backward[newKey]);
								}
								else
								{
									newKey = file.Name.Substring(0, file.Name.Length > 32 ? 32 : file.Name.Length);
								}

								// replace the last extension with the output format
								string strHtml = file.Name.Substring(0, file.Name.LastIndexOf(".")) + "." + OutputFormat.ToLower();

								if (ToolManager.instance().Applications.ContainsKey(newKey))
								{
									Hashtable table = (Hashtable)(ToolManager.instance().Applications[newKey]);
									string htmlcolor = "blue";
									if (NoRecord.ContainsKey(file.Name))
									{
										htmlcolor = "gray";
									}
									if (!AppCount.ContainsKey(newKey))
									{
										AppCount.Add(newKey, 1);
										menu.WriteLine("       insDoc(aux2, gLnk('R', '<font color = " + htmlcolor + ">" +
											(string)table["Tool"] + " " + (string)table["Arguments"] + "</font>', '" + strHtml + "'))");
									}
									else
									{
										AppCount[newKey] = (int)AppCount[newKey] + 1;
										menu.WriteLine("       insDoc(aux2, gLnk('R', '<font color = " + htmlcolor + ">" +
											(string)table["Tool"] + " " + (string)table["Arguments"] + " (" + (int)AppCount[newKey] + ")</font>', '" + strHtml + "'))");
									}
								}
								else
								{
									// Unlike folders, files with no ToolManager entry are still
									// listed, labelled with their key.
									menu.WriteLine("       insDoc(aux2, gLnk('R', '<font color = blue>" + newKey + "</font>', '" + strHtml + "'))");
								}

							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				Global.SysLog.WriteLine(e.Message);
				Global.CofeeBuffer.Put(e.Message + "\r\n");
			}
		}

		/// <summary>
		/// Used only to satisfy the walker when ProcessDir collects a folder's files.
		/// </summary>
		private void TraceDir(DirectoryInfo dir, int level, object obj)
		{
			// do nothing
		}

		private void ProcessJsDir(DirectoryInfo dir, int level, object obj)
		{
		}

		/// <summary>
		/// Copies every file from the application's js folder into the output format folder, where
		/// menu.html loads its scripts.
		/// </summary>
		private void ProcessJsFile(FileInfo file, int level, object obj)
		{
			try
			{
					File.Copy(file.FullName, OutputFolder + "\\" + OutputFormat.ToLower() + "\\" + file.Name, true);
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				Global.SysLog.WriteLine(e.Message);
				Global.CofeeBuffer.Put(e.Message + "\r\n");
			}
		}

		private void DuplicateDir(DirectoryInfo dir, int level, object obj)
		{
			try
			{
				// The mirror path is made by textual substitution of the raw root with the
				// duplicate root.
				string strdstpath = dir.FullName.Replace(RawInputFolder, DuplicateRawInputFolder);
				Directory.CreateDirectory(strdstpath);
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				Global.SysLog.WriteLine(e.Message);
				Global.CofeeBuffer.Put(e.Message + "\r\n");
			}
		}

		private void DuplicateFile(FileInfo file, int level, object obj)
		{
			try
			{
				string strdstfile = file.FullName.Replace(RawInputFolder, DuplicateRawInputFolder);
				File.Copy(file.FullName, strdstfile, true);
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				Global.SysLog.WriteLine(e.Message);
				Global.CofeeBuffer.Put(e.Message + "\r\n");
			}
		}

		// check that a path listed in the checksum file resolves to a location under the raw input folder
		private bool IsInsideRawInputFolder(string relativePath)
		{
			try
			{
				// Both paths are normalised so ".." segments are resolved; the trailing separator
				// on the base stops a sibling such as "case10" passing as inside "case1". For
				// example "..\other\x" resolves outside and is rejected. Malformed paths throw and
				// are treated as outside.
				string basePath = Path.GetFullPath(RawInputFolder + @"\");
				string fullPath = Path.GetFullPath(RawInputFolder + @"\" + relativePath);
				return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void Generate()
		{
			try
			{
				// COFEE.log is the marker that the chosen folder is a raw input folder; without it
				// nothing is generated.
				if (!File.Exists(RawInputFolder + "/COFEE.log"))
				{
					Global.CofeeBuffer.Put("Raw Input Folder is not valid");
					return;
				}

				// Verify HASH
				Global.CofeeBuffer.Put("Verifying Checksum ... ");

				if (File.Exists(RawInputFolder + "//CheckSumTXT"))
				{
					char[] sep = new char[1];
					sep[0] = ' ';
					ReadFile csr = new ReadFile(RawInputFolder + "//CheckSumTXT");
					while (csr.Peek() >= 0)
					{
						string str = csr.ReadLine();
						// Only lines of 40 hex digits, whitespace and a path are used, e.g. a
						// digest followed by " sub\file.txt"; other lines are ignored.
						if (Regex.IsMatch(str, @"^[0-9a-fA-F]{40}\s(.*)$"))
						{
							// The path may contain spaces, so every piece after the digest is
							// rejoined with single spaces, which restores the original text even
							// where spaces were doubled.
							string[] strArray = str.Split(sep);
							string filePath = strArray[1];
							for (int loop = 2; loop < strArray.Length; ++loop)
							{
								filePath = filePath + " " + strArray[loop];
							}

							// Entries pointing outside the raw folder are dropped before any file
							// is hashed or created.
							if (!IsInsideRawInputFolder(filePath))
							{
								continue;
							}

							if (File.Exists(RawInputFolder + @"\" + filePath))
							{
								// The expected digest is lowercased before comparison.
								bool bResult = new SHA1().Verify(RawInputFolder + @"\" + filePath, strArray[0].ToLower());

								if (bResult)
								{
									VerifyResult.Add(filePath.ToLower(), EnumHashResult.Success);
								}
								else
								{
									VerifyResult.Add(filePath.ToLower(), EnumHashResult.HashMismatch);
								}
							}
							else
							{
								// A missing file gets an empty placeholder so the walks still
								// visit it and its page can report "File Missing"; the placeholder
								// is deleted at the end of Generate.
								VerifyResult.Add(filePath.ToLower(), EnumHashResult.FileNotFound);

								WriteFile file = new WriteFile(RawInputFolder + @"\" + filePath);
								file.Write("");
								MissingPaths.Add(RawInputFolder + @"\" + filePath);
							}
						}
					}
					csr.Close();

					Global.CofeeBuffer.Put("Done" + "\r\n");
				}
				else
				{
					Global.CofeeBuffer.Put("Skipped" + "\r\n");
				}


				// The mirror is made after verification, so the raw folder is not copied before
				// its files are checked.
				if (bDuplicateRawInputFolder)
				{
					// add subfolder under case name
					DuplicateRawInputFolder += RawInputFolder.Substring(RawInputFolder.LastIndexOf(Path.DirectorySeparatorChar));

					//avoid assigning the same name
					if (DuplicateRawInputFolder.ToLower() != RawInputFolder.ToLower())
					{
						Directory.CreateDirectory(DuplicateRawInputFolder);
						new DirectoryWalker(
							new DirectoryWalker.ProcessDirCallback(DuplicateDir),
							new DirectoryWalker.ProcessFileCallback(DuplicateFile)).Walk(RawInputFolder, null);
					}

				}

				// Read COFEE Log
				StartTime.Clear();
				EndTime.Clear();
				AppCount.Clear();

				if (File.Exists(RawInputFolder + @"\COFEE.log"))
				{

					ReadFile readFile = new ReadFile(RawInputFolder + @"\COFEE.log");
					while (readFile.Peek() >= 0)
					{
						string inputLine = readFile.ReadLine();

						//time -- [vol vol_win2008 e] Start <command>
						Regex regex = new Regex(@"^(.*) -- \[(\S+) ((\S+)\s.*)\]\s?$");
						Match m = regex.Match(inputLine);
						if (m.Success)
						{
							// Start lines key StartTime by the MD5 of "|command|"; a repeated
							// command gets its run number appended, e.g. the second run is stored
							// under the hash plus "2".
							if (m.Groups[2].ToString() == "Start")
							{
								string md5Str = new MD5().CalcStr("|" + m.Groups[3].ToString() + "|");

								if (StartTime.ContainsKey(md5Str))
								{
									AppCount[md5Str] = (int)AppCount[md5Str] + 1;
									StartTime.Add((md5Str + (int)AppCount[md5Str]), m.Groups[1].ToString());
								}
								else
								{
									AppCount.Add(md5Str, 1);
									StartTime.Add(md5Str, m.Groups[1].ToString());
								}

								// add extract start time
								if (ExtractStartTime == string.Empty && m.Groups[4].ToString() == "extracting")
								{
									// Only the first extraction start is kept.
									ExtractStartTime = m.Groups[1].ToString();
								}

							}
							else if (m.Groups[2].ToString() == "End")
							{
								// End lines reuse the run count set by the latest Start of the
								// same command, so ends pair with starts in order.
								string md5Str = new MD5().CalcStr("|" + m.Groups[3].ToString() + "|");

								if (EndTime.ContainsKey(md5Str))
								{
									EndTime.Add((md5Str + (int)AppCount[md5Str]), m.Groups[1].ToString());
								}
								else
								{
									EndTime.Add(md5Str, m.Groups[1].ToString());
								}

								// add extract end time
								if (m.Groups[4].ToString() == "extracting")
								{
									// Each later extraction end overwrites this, so the last one
									// is kept.
									ExtractEndTime = m.Groups[1].ToString();
								}

							}
						}

					}
					readFile.Close();
				}

				// The folder's last segment is expected to look like "\case-host-time": for
				// "\c-host-01", time becomes "01" and machine_name becomes "host", taken between
				// the first and last hyphen.
				string machine_name = RawInputFolder.Substring(RawInputFolder.LastIndexOf(Path.DirectorySeparatorChar));
				string time = machine_name.Substring(machine_name.LastIndexOf("-") + 1);
				machine_name = machine_name.Substring(machine_name.IndexOf("-") + 1);
				machine_name = machine_name.Substring(0, machine_name.LastIndexOf("-"));

				if (File.Exists(OutputFolder + "\\index.html"))
				{
					File.Delete(OutputFolder + "\\index.html");
				}
				// index.html is a two-frame page: the tree menu on the left and the selected XML
				// page on the right, starting at main.xml.
				WriteFile index = new WriteFile(OutputFolder + "\\index.html");
				index.WriteLine("<html>");
				index.WriteLine("<head>");
				index.WriteLine("<title>COFEE</title>");
				// shortcut icon
				index.WriteLine("<link rel='shortcut icon' href='" + OutputFormat.ToLower() + "/favicon.ico'>");
				index.WriteLine("</head>");

				index.WriteLine("<FRAMESET cols='250,*' frameborder='no' border='0' framespacing='0'>");
				index.WriteLine("<FRAME src='" + OutputFormat.ToLower() + "/menu.html' name='treeframe'>");
				index.WriteLine("<FRAME src='" + OutputFormat.ToLower() + "/main.xml' name='basefrm'>");
				index.WriteLine("</FRAMESET>");
				// do not remove it or the XML/HTML can't be loaded during initial loading
				index.WriteLine("<body></body>");
				index.WriteLine("</html>");

				// Pages go into a subfolder named after the output format; images and raw sit
				// beside it, which is why pages use "..\images" and "..\raw".
				string strOutFullPath = OutputFolder + "\\" + OutputFormat.ToLower();
				Directory.CreateDirectory(strOutFullPath);
				Directory.CreateDirectory(OutputFolder + "\\images");
				Directory.CreateDirectory(OutputFolder + "\\raw");

				// create output page
				XmlTextWriter writer = new XmlTextWriter(strOutFullPath + @"\main.xml", Encoding.UTF8);
				writer.WriteStartDocument();
				writer.WriteProcessingInstruction("xml-stylesheet", "href='style.xsl' type='text/xsl'");
				writer.WriteStartElement("Raw");

				writer.WriteElementString("title", "System Information");
				writer.WriteElementString("content", "Machine Name : " + machine_name + "\r\n" + "System Time : " + time);
				writer.WriteEndElement();
				writer.WriteEndDocument();
				writer.Close();

				// Must exist before the page pass, because ProcessFile calls add on it.
				corr = new Correlation();

				// count output items
				new DirectoryWalker(
					new DirectoryWalker.ProcessDirCallback(CountDir),
					new DirectoryWalker.ProcessFileCallback(CountFile)).Walk(RawInputFolder, null);

				// do folder processing
				new DirectoryWalker(
					new DirectoryWalker.ProcessDirCallback(ProcessDir),
					new DirectoryWalker.ProcessFileCallback(ProcessFile)).Walk(RawInputFolder, strOutFullPath);

				corr.correlate();

				// clear all data in hashtable
				AppCount.Clear();



				// copy js files
				new DirectoryWalker(
					new DirectoryWalker.ProcessDirCallback(ProcessJsDir),
					new DirectoryWalker.ProcessFileCallback(ProcessJsFile)).Walk(Application.StartupPath + @"\js", null);

				// generate side menu
				if (File.Exists(strOutFullPath + "\\menu.html"))
				{
					File.Delete(strOutFullPath + "\\menu.html");
				}
				// menu.html is static and only loads the tree scripts, including menu.js written
				// next.
				WriteFile menu = new WriteFile(strOutFullPath + "\\menu.html");
				menu.WriteLine("<!--");
				menu.WriteLine("(Please keep all copyright notices.)");
				menu.WriteLine("This frameset document includes the Treeview script.");
				menu.WriteLine("Script found at: http://www.treeview.net");
				menu.WriteLine("Author: Marcelino Alves Martins");
				menu.WriteLine("-->");
				menu.WriteLine("<html>");
				menu.WriteLine("<head>");
				menu.WriteLine("<style>");
				menu.WriteLine("   BODY {background-color: white}");
				menu.WriteLine("   TD {font-size: 10pt; ");
				menu.WriteLine("       font-family: verdana,helvetica; ");
				// dynamic icon not able to change hand cursor style, do not show underline
				menu.WriteLine("	   text-decoration: none;");
				menu.WriteLine("	   white-space:nowrap;}");
				menu.WriteLine("   A  {text-decoration: none;");
				menu.WriteLine("       color: black}");
				menu.WriteLine("</style>");
				menu.WriteLine("<!-- Code for browser detection -->");
				menu.WriteLine("<script src='ua.js'></script>");
				menu.WriteLine("<!-- Infrastructure code for the tree -->");
				menu.WriteLine("<script src='ftiens4.js'></script>");
				menu.WriteLine("<script src='menu.js'></script>");
				menu.WriteLine("</head>");
				menu.WriteLine("<body topmargin=16 marginheight=16>");
				menu.WriteLine("<!-- Removing this link will make the script stop from working -->");
				menu.WriteLine("<div style='position:absolute; top:0; left:0; '><table border=0><tr><td><font size=-2><a style='font-size:7pt;text-decoration:none;color:silver' href='http://www.treemenu.net/' target=_blank>JavaScript Tree Menu</a></font></td></tr></table></div>");
				menu.WriteLine("<!-- Build the browser's objects and display default view of the tree. -->");
				menu.WriteLine("<script>initializeDocument()</script>");
				menu.WriteLine("<noscript>");
				menu.WriteLine("A tree for site navigation will open here if you enable JavaScript in your browser.");
				menu.WriteLine("</noscript>");
				menu.WriteLine("</html>");

				if (File.Exists(strOutFullPath + "\\menu.js"))
				{
					File.Delete(strOutFullPath + "\\menu.js");
				}
				// menu.js builds the tree: a root node, a System Information folder (aux1) and a
				// Main folder (aux2); the menu walk then adds further aux2 folders and their
				// links.
				menu = new WriteFile(strOutFullPath + "\\menu.js");
				// start write js menu file
				menu.WriteLine("// Decide if the names are links or just the icons");
				menu.WriteLine("USETEXTLINKS = 1  //replace 0 with 1 for hyperlinks");
				menu.WriteLine("");
				menu.WriteLine("// Decide if the tree is to start all open or just showing the root folders");
				menu.WriteLine("STARTALLOPEN = 0 //replace 0 with 1 to show the whole tree");
				menu.WriteLine("");
				// change icon path to empty
				menu.WriteLine("ICONPATH = '' //change if the gif's folder is a subfolder, for example: 'images/'");
				menu.WriteLine("");
				menu.WriteLine("foldersTree = gFld('<i>COFEE Report</i>', 'main.xml')");
				// add System Information parent
				menu.WriteLine("  aux1 = insFld(foldersTree, gFld('System Information', 'main.xml'))");
				// sub level shall start at level 2.
				menu.WriteLine("     aux2 = insFld(aux1, gFld('Main', 'main.xml'))");

				// Do menu folder
				new DirectoryWalker(
					new DirectoryWalker.ProcessDirCallback(ProcessMenuDir),
					new DirectoryWalker.ProcessFileCallback(ProcessMenuFile)).Walk(RawInputFolder, menu);

				// A Correlation folder is added only when print returns true, with one link per
				// name in CorrList pointing to a page of that name.
				if (corr.print(strOutFullPath))
				{
					menu.WriteLine("     aux2 = insFld(aux1, gFld('Correlation', 'main.xml'))");
					if (corr.CorrList.Count > 0)
					{
						foreach (string corrName in corr.CorrList)
						{
							menu.WriteLine("       insDoc(aux2, gLnk('R', '<font color = blue>" + corrName + "</font>', '" + corrName + ".xml'))");
						}
					}
				}
				// end menu.js code

				// delete the placeholder files of missing items
				foreach (string newpath in MissingPaths)
				{
					// Removes the empty placeholders created during verification, so only real
					// files remain in the raw folder.
					File.Delete(newpath);
				}

				Global.CofeeBuffer.Put("Finished" + "\r\n");
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				Global.CofeeBuffer.Put(e.Message + "\r\n");
				Global.SysLog.WriteLine(e.Message);
			}
		}
	}
}
