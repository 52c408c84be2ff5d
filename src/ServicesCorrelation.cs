/*
 * Builds a per-service table from the saved output of four service-listing commands. hKey maps
 * keys to the tool names, and hParser maps each name to its parse method. Each parser reads one
 * output file line by line and, for every service it finds, sets ResultSet[service][tool] to "" to
 * record that this tool reported the service. The inherited Naming table keeps the shortest
 * display name any tool gave for each service, so the order the parsers run does not change the
 * chosen name.
 */
namespace COFEE
{
	using System.Text.RegularExpressions;
	using System.Collections;

	/// <summary>
	/// Summary description for ServicesCorrelation.
	/// </summary>
	public class ServicesCorrelation : VerticalCorrelation
	{
		public ServicesCorrelation() : base("Services_Correlation")
		{

			hKey.Add("df1e41bf0791c0244353854a21859a57","DumpSec");
			hKey.Add("0fca70acc3487eeccee1d28e76ed5a4b","PsService");
			hKey.Add("cda2a22b9b7a58b7e112d9b773d62688","ScList");
			hKey.Add("fdc242a41f70b999f2112635f3089adc","ScQuery");

			hParser.Add("DumpSec", new Parser(ParseDumpSec));
			hParser.Add("PsService", new Parser(ParsePsService));
			hParser.Add("ScList", new Parser(ParseScList));
			hParser.Add("ScQuery", new Parser(ParseScQuery));

			Description = "Correlate Different Commands among Services";
			// %COMPUTERNAME% and %Outfile% are placeholders left in the command text.
			Command.Add("dumpsec.exe /computer=%COMPUTERNAME% /rpt=services /saveas=tsv "+
							"/outfile=%Outfile%");
			Command.Add("psservice.exe");
			Command.Add("sclist.exe");
			Command.Add("sc.exe query");
		}

		private void ParseDumpSec(string fn)
		{
			ReadFile rf = new ReadFile(fn);
			// DumpSec rows are tab-separated: display name, service name, Stopped or Running, then
			// the remaining fields. "Windows Time\tW32Time\tRunning\tAuto" files "Windows Time"
			// under W32Time.
			Regex r = new Regex(@"^(.+\S)\t(\S.+\S)\t(Stopped|Running)\t(\S.+)$");
			while(rf.Peek()>=0)
			{
				string s = rf.ReadLine();
				Match m = r.Match(s);
				if (m.Success)
				{
					if (!ResultSet.ContainsKey(m.Groups[2].Value))
						ResultSet.Add(m.Groups[2].Value, new Hashtable()); 
					if (!((Hashtable)ResultSet[m.Groups[2].Value]).ContainsKey("DumpSec"))
						((Hashtable)ResultSet[m.Groups[2].Value]).Add("DumpSec","");
					// A display name replaces the stored one only when it is strictly shorter; on
					// equal lengths the first one is kept.
					if (!Naming.ContainsKey(m.Groups[2].Value))
						Naming.Add(m.Groups[2].Value,m.Groups[1].Value);
					else if (((string)Naming[m.Groups[2].Value]).Length > m.Groups[1].Value.Length)
						Naming[m.Groups[2].Value] = m.Groups[1].Value;
				}
			}
			rf.Close();
		}

		private void ParsePsService(string fn)
		{
			ReadFile rf = new ReadFile(fn);
			string Current = string.Empty;
			// Matches "KEY: value" lines. SERVICE_NAME starts a record, and the DISPLAY_NAME that
			// follows is credited to that service through Current.
			Regex r = new Regex(@"^(\S+): (.+)$");
			while(rf.Peek()>=0)
			{
				string s = rf.ReadLine();
				Match m = r.Match(s);
				if (m.Success)
				{
					if (m.Groups[1].Value == "SERVICE_NAME")
					{
						Current = m.Groups[2].Value;
						if (!ResultSet.ContainsKey(m.Groups[2].Value))
							ResultSet.Add(m.Groups[2].Value, new Hashtable()); 
						if (!((Hashtable)ResultSet[m.Groups[2].Value]).ContainsKey("PsService"))
							((Hashtable)ResultSet[m.Groups[2].Value]).Add("PsService","");
					}
					if (m.Groups[1].Value == "DISPLAY_NAME")
					{
						if (!Naming.ContainsKey(Current))
							Naming.Add(Current, m.Groups[2].Value);
						else if (((string)Naming[Current]).Length > m.Groups[2].Value.Length)
							Naming[Current] = m.Groups[2].Value;
					}
				}
			}
			rf.Close();
		}

		private void ParseScList(string fn)
		{
			ReadFile rf = new ReadFile(fn);
			// ScList lines start with a lowercase status, then the service name and display name,
			// each set apart by two or more spaces.
			Regex r = new Regex(@"^(stopped|running)\s\s+(\S.+\S)\s\s+(\S.*)$");
			while(rf.Peek()>=0)
			{
				string s = rf.ReadLine();
				Match m = r.Match(s);
				if (m.Success)
				{
					if (!ResultSet.ContainsKey(m.Groups[2].Value))
						ResultSet.Add(m.Groups[2].Value, new Hashtable()); 
					if (!((Hashtable)ResultSet[m.Groups[2].Value]).ContainsKey("ScList"))
						((Hashtable)ResultSet[m.Groups[2].Value]).Add("ScList","");
					if (!Naming.ContainsKey(m.Groups[2].Value))
						Naming.Add(m.Groups[2].Value,m.Groups[3].Value);
					else if (((string)Naming[m.Groups[2].Value]).Length > m.Groups[3].Value.Length)
						Naming[m.Groups[2].Value] = m.Groups[3].Value;
				}
			}
			rf.Close();
		}

		private void ParseScQuery(string fn)
		{
			ReadFile rf = new ReadFile(fn);
			string Current = string.Empty;
			// Uses the same "KEY: value" record scheme as ParsePsService, credited to ScQuery.
			Regex r = new Regex(@"^(\S+): (.+)$");
			while(rf.Peek()>=0)
			{
				string s = rf.ReadLine();
				Match m = r.Match(s);
				if (m.Success)
				{
					if (m.Groups[1].Value == "SERVICE_NAME")
					{
						Current = m.Groups[2].Value;
						if (!ResultSet.ContainsKey(m.Groups[2].Value))
							ResultSet.Add(m.Groups[2].Value, new Hashtable()); 
						if (!((Hashtable)ResultSet[m.Groups[2].Value]).ContainsKey("ScQuery"))
							((Hashtable)ResultSet[m.Groups[2].Value]).Add("ScQuery","");
					}
					if (m.Groups[1].Value == "DISPLAY_NAME")
					{
						if (!Naming.ContainsKey(Current))
							Naming.Add(Current, m.Groups[2].Value);
						else if (((string)Naming[Current]).Length > m.Groups[2].Value.Length)
							Naming[Current] = m.Groups[2].Value;
					}
				}
			}
			rf.Close();
		}
	}
}
