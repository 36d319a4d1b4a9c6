// Stand-in for the Exchange management shell and its directory: the Exchange organisation that
// both of them serve. It lives in the plain text file that EXCHANGE_STANDIN_STATE names (README.md
// gives its format); every pipeline and every directory call reads it afresh, and every change is
// written back.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Text;

namespace ExchangeStandIn
{
	internal class Agent
	{
		public string Name;
		public bool Enabled;
	}

	internal class Classification
	{
		public string Name, DisplayName, SenderDescription;
		public Guid ClassificationID;
		public bool RetainClassificationEnabled;
	}

	internal class Organisation
	{
		public const string ConfigurationNamingContext = "CN=Configuration,DC=exchange,DC=local";
		const string Container = "CN=Default,CN=Message Classifications,CN=Transport Settings,CN=First Organization,CN=Microsoft Exchange,CN=Services," + ConfigurationNamingContext;

		// The parameters that each cmdlet takes; any other is refused, as the shell refuses it.
		static readonly Dictionary<string, string[]> Cmdlets = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
		{
			{ "Get-TransportAgent", new string[0] },
			{ "Install-TransportAgent", new[] { "Name", "TransportAgentFactory", "AssemblyPath", "Confirm" } },
			{ "Uninstall-TransportAgent", new[] { "Identity", "Confirm" } },
			{ "Enable-TransportAgent", new[] { "Identity", "Confirm" } },
			{ "Disable-TransportAgent", new[] { "Identity", "Confirm" } },
			{ "Set-TransportAgent", new[] { "Identity", "Priority", "Confirm" } },
			{ "Get-MessageClassification", new string[0] },
			{ "New-MessageClassification", new[] { "Name", "DisplayName", "SenderDescription", "Confirm" } },
			{ "Set-MessageClassification", new[] { "Identity", "Name", "RetainClassificationEnabled", "Confirm" } },
			{ "Remove-MessageClassification", new[] { "Identity", "Confirm" } },
		};

		List<Agent> agents = new List<Agent>();
		List<Classification> classifications = new List<Classification>();
		Dictionary<string, ServiceControllerStatus> services = new Dictionary<string, ServiceControllerStatus>(StringComparer.OrdinalIgnoreCase);

		static string StateFile
		{
			get { return Environment.GetEnvironmentVariable("EXCHANGE_STANDIN_STATE") ?? "exchange-state.txt"; }
		}

		public static Organisation Load()
		{
			Organisation org = new Organisation();
			if (!File.Exists(StateFile)) return org;
			foreach (string sLine in File.ReadAllLines(StateFile))
			{
				string[] f = sLine.Split('|');
				if (f[0] == "agent")
					org.agents.Add(new Agent { Name = f[1], Enabled = bool.Parse(f[2]) });
				else if (f[0] == "classification")
					org.classifications.Add(new Classification { Name = f[1], DisplayName = f[2], SenderDescription = f[3], ClassificationID = new Guid(f[4]), RetainClassificationEnabled = bool.Parse(f[5]) });
				else if (f[0] == "service")
					org.services[f[1]] = (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), f[2]);
				else if (sLine.Trim().Length > 0 && !sLine.StartsWith("#"))
					throw new FormatException(StateFile + ": unknown line '" + sLine + "'");
			}
			return org;
		}

		void Save()
		{
			File.WriteAllLines(StateFile, agents.Select(a => "agent|" + a.Name + "|" + a.Enabled)
				.Concat(classifications.Select(c => string.Join("|", "classification", c.Name, c.DisplayName, c.SenderDescription, c.ClassificationID, c.RetainClassificationEnabled)))
				.Concat(services.Select(s => "service|" + s.Key + "|" + s.Value)));
		}

		// Exchange's one service here, MSExchangeTransport, is running unless the state file gives
		// it another status.
		public ServiceControllerStatus ServiceStatus(string sService)
		{
			if (string.Compare(sService, "MSExchangeTransport", true) != 0)
				throw new InvalidOperationException("Service " + sService + " was not found on computer '.'.");
			ServiceControllerStatus status;
			return services.TryGetValue(sService, out status) ? status : ServiceControllerStatus.Running;
		}

		public void SetServiceStatus(string sService, ServiceControllerStatus status)
		{
			services[sService] = status;
			Save();
		}

		// Runs one command line: a cmdlet name, then -Parameter value pairs, -Switch and -Switch:$value.
		public Collection<PSObject> Run(string sScript)
		{
			List<KeyValuePair<string, bool>> tokens = Tokens(sScript);
			string sCmdlet = tokens[0].Key;
			if (!Cmdlets.ContainsKey(sCmdlet))
				throw new InvalidOperationException("The term '" + sCmdlet + "' is not recognized as the name of a cmdlet.");

			Dictionary<string, string> p = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			for (int i = 1; i < tokens.Count; i++)
			{
				if (!tokens[i].Value) throw new ArgumentException("A positional parameter cannot be found that accepts argument '" + tokens[i].Key + "'.");
				string[] nv = tokens[i].Key.Substring(1).Split(new[] { ':' }, 2);
				if (!Cmdlets[sCmdlet].Contains(nv[0], StringComparer.OrdinalIgnoreCase))
					throw new ArgumentException("A parameter cannot be found that matches parameter name '" + nv[0] + "'.");
				// The value stays text here, so -Confirm:$false gives the string "$false" rather
				// than the Boolean that PowerShell makes of it.
				if (nv.Length == 2) p[nv[0]] = nv[1];
				else if (i + 1 < tokens.Count && !tokens[i + 1].Value) p[nv[0]] = tokens[++i].Key;
				else p[nv[0]] = "$true";
			}

			Collection<PSObject> results = Invoke(sCmdlet.ToLowerInvariant(), p);
			if (!sCmdlet.StartsWith("Get-", StringComparison.OrdinalIgnoreCase)) Save();
			return results;
		}

		Collection<PSObject> Invoke(string sCmdlet, Dictionary<string, string> p)
		{
			Collection<PSObject> results = new Collection<PSObject>();
			switch (sCmdlet)
			{
				case "get-transportagent":
					foreach (Agent a in agents)
						results.Add(new PSObject("Identity", a.Name, "Enabled", a.Enabled, "Priority", agents.IndexOf(a) + 1));
					break;
				case "install-transportagent":
					if (agents.Any(a => string.Compare(a.Name, p["Name"], true) == 0))
						throw new InvalidOperationException("Transport agent '" + p["Name"] + "' already exists.");
					if (!File.Exists(p["AssemblyPath"]))
						throw new FileNotFoundException("The assembly '" + p["AssemblyPath"] + "' wasn't found.");
					agents.Add(new Agent { Name = p["Name"], Enabled = false });
					break;
				case "uninstall-transportagent":
					agents.Remove(FindAgent(p["Identity"]));
					break;
				case "enable-transportagent":
				case "disable-transportagent":
					FindAgent(p["Identity"]).Enabled = sCmdlet.StartsWith("enable");
					break;
				case "set-transportagent":
					Agent agent = FindAgent(p["Identity"]);
					int iPriority = int.Parse(p["Priority"]);
					if (iPriority < 1 || iPriority > agents.Count)
						throw new ArgumentOutOfRangeException("Priority", "The priority must be between 1 and " + agents.Count + ".");
					agents.Remove(agent);
					agents.Insert(iPriority - 1, agent);
					break;
				case "get-messageclassification":
					foreach (Classification c in classifications)
						results.Add(new PSObject("Identity", "Default\\" + c.Name, "DisplayName", c.DisplayName, "ClassificationID", c.ClassificationID));
					break;
				case "new-messageclassification":
					CheckNameFree(p["Name"]);
					classifications.Add(new Classification { Name = p["Name"], DisplayName = p["DisplayName"], SenderDescription = p["SenderDescription"], ClassificationID = Guid.NewGuid(), RetainClassificationEnabled = true });
					break;
				// The real cmdlet also accepts DisplayName, SenderDescription and other
				// parameters, but here it takes only Identity, Name, RetainClassificationEnabled
				// and Confirm, so any other parameter throws.
				case "set-messageclassification":
					Classification mc = FindClassification(p["Identity"]);
					if (p.ContainsKey("Name"))
					{
						if (string.Compare(mc.Name, p["Name"], true) != 0) CheckNameFree(p["Name"]);
						mc.Name = p["Name"];
					}
					// RetainClassificationEnabled is set only by the exact text "$true"; any other
					// value, such as "$false" or "1", turns it off.
					if (p.ContainsKey("RetainClassificationEnabled")) mc.RetainClassificationEnabled = p["RetainClassificationEnabled"] == "$true";
					break;
				case "remove-messageclassification":
					classifications.Remove(FindClassification(p["Identity"]));
					break;
			}
			return results;
		}

		// Splits script text into words, each marked true when it is a -Parameter. Inside double
		// quotes (also the typographic ones) white space stays, and a $variable, which nothing here
		// defines, gives nothing; a backtick takes the next character as it is.
		static List<KeyValuePair<string, bool>> Tokens(string sScript)
		{
			List<KeyValuePair<string, bool>> tokens = new List<KeyValuePair<string, bool>>();
			StringBuilder sb = null;
			bool bQuoted = false, bParameter = false;
			for (int i = 0; i < sScript.Length; i++)
			{
				char ch = sScript[i];
				if (sb == null && char.IsWhiteSpace(ch)) continue;
				if (sb == null)
				{
					sb = new StringBuilder();
					bParameter = (ch == '-');
				}
				// A backtick gives the next character as it is, so inside double quotes `n is a
				// plain n, unlike PowerShell, where it is a newline. Single quotes do not quote
				// here either, so 'a b' splits into two words, where PowerShell keeps one string.
				if (ch == '`' && i + 1 < sScript.Length) sb.Append(sScript[++i]);
				else if ("\"\u201C\u201D\u201E".IndexOf(ch) >= 0) bQuoted = !bQuoted;
				else if (bQuoted && ch == '$' && i + 1 < sScript.Length && (char.IsLetterOrDigit(sScript[i + 1]) || sScript[i + 1] == '_'))
					while (i + 1 < sScript.Length && (char.IsLetterOrDigit(sScript[i + 1]) || sScript[i + 1] == '_')) i++;
				else if (!bQuoted && char.IsWhiteSpace(ch))
				{
					tokens.Add(new KeyValuePair<string, bool>(sb.ToString(), bParameter));
					sb = null;
				}
				else sb.Append(ch);
			}
			if (bQuoted) throw new FormatException("The string is missing the terminator: \".");
			if (sb != null) tokens.Add(new KeyValuePair<string, bool>(sb.ToString(), bParameter));
			return tokens;
		}

		Agent FindAgent(string sIdentity)
		{
			Agent agent = agents.FirstOrDefault(a => string.Compare(a.Name, sIdentity, true) == 0);
			if (agent == null) throw new ArgumentException("Transport agent '" + sIdentity + "' wasn't found.");
			return agent;
		}

		// An identity is "Default\<Name>", as Get-MessageClassification gives it, or the plain name.
		Classification FindClassification(string sIdentity)
		{
			string sName = sIdentity.StartsWith("Default\\", StringComparison.OrdinalIgnoreCase) ? sIdentity.Substring(8) : sIdentity;
			Classification mc = classifications.FirstOrDefault(c => string.Compare(c.Name, sName, true) == 0);
			if (mc == null) throw new ArgumentException("Message classification '" + sIdentity + "' wasn't found.");
			return mc;
		}

		void CheckNameFree(string sName)
		{
			if (classifications.Any(c => string.Compare(c.Name, sName, true) == 0))
				throw new InvalidOperationException("Message classification '" + sName + "' already exists.");
		}

		// The directory: the rootDSE, the containers above the classifications, and one object per
		// classification. sServer is the path's server part, such as "rootdse" or a host name.
		public Dictionary<string, object> Find(string sServer, string sDN)
		{
			// "<GUID=...>" binds to the object whose objectGUID is that GUID text.
			if (sDN.StartsWith("<GUID=", StringComparison.OrdinalIgnoreCase))
			{
				byte[] guid = new Guid(sDN.Substring(6).TrimEnd('>')).ToByteArray();
				return Objects().FirstOrDefault(o => ((byte[])o["objectGUID"]).SequenceEqual(guid));
			}
			if (sDN.Length == 0 && string.Compare(sServer, "rootdse", true) == 0)
				return Attributes("dnsHostName", System.Net.Dns.GetHostName(), "configurationNamingContext", ConfigurationNamingContext);
			Dictionary<string, object> found = Objects().FirstOrDefault(o => string.Compare((string)o["distinguishedName"], sDN, true) == 0);
			if (found == null && (sDN.Length == 0 || ("," + Container).EndsWith("," + sDN, StringComparison.OrdinalIgnoreCase)))
				found = Attributes("distinguishedName", sDN, "objectGUID", MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(sDN.ToLowerInvariant())));
			return found;
		}

		public IEnumerable<Dictionary<string, object>> Objects()
		{
			return classifications.Select(c => Attributes("distinguishedName", "CN=" + c.Name + "," + Container, "objectClass", "msExchMessageClassification",
				"cn", c.Name, "displayName", c.DisplayName, "msExchMessageClassificationID", c.ClassificationID.ToByteArray(), "objectGUID", c.ClassificationID.ToByteArray()));
		}

		static Dictionary<string, object> Attributes(params object[] nameValues)
		{
			Dictionary<string, object> attributes = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < nameValues.Length; i += 2) attributes[(string)nameValues[i]] = nameValues[i + 1];
			return attributes;
		}
	}
}
