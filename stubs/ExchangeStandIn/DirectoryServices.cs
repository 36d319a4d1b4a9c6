// Stand-in for the Exchange management shell and its directory: the part of
// System.DirectoryServices that ChooseFromSetup calls, reading the directory objects that
// Organisation.cs derives from the state file. Paths are "GC://" or "LDAP://", then an optional
// server, "rootdse" or a host name, and a distinguished name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using ExchangeStandIn;

namespace System.DirectoryServices
{
	public class DirectoryEntry : IDisposable
	{
		public DirectoryEntry() : this("")
		{
		}

		public DirectoryEntry(string path)
		{
			Path = path;
			Server = Regex.Match(path, @"^(?:(?:GC|LDAP)://)?([^/=,]*(?=/|$))?");
			DistinguishedName = path.Substring(Server.Length).TrimStart('/');
		}

		public string Path { get; private set; }

		// The path's scheme and server ("GC://host"), then its distinguished name.
		internal readonly Match Server;
		internal readonly string DistinguishedName;

		// The object's attributes, or null when there is none at the path.
		internal Dictionary<string, object> Find()
		{
			return Organisation.Load().Find(Server.Groups[1].Value, DistinguishedName);
		}

		public PropertyCollection Properties
		{
			get
			{
				Dictionary<string, object> attributes = Find();
				if (attributes == null) throw new COMException("There is no such object on the server.", unchecked((int)0x80072030));
				return new PropertyCollection(attributes);
			}
		}

		public string NativeGuid
		{
			get { return BitConverter.ToString((byte[])Properties["objectGUID"].Value).Replace("-", ""); }
		}

		public object Invoke(string methodName, params object[] args)
		{
			if (methodName != "GET") throw new NotSupportedException(methodName);
			return Properties[(string)args[0]].Value;
		}

		public static bool Exists(string path)
		{
			return new DirectoryEntry(path).Find() != null;
		}

		public void Dispose()
		{
		}
	}

	public class PropertyCollection
	{
		readonly Dictionary<string, object> attributes;

		internal PropertyCollection(Dictionary<string, object> attributes)
		{
			this.attributes = attributes;
		}

		public PropertyValueCollection this[string propertyName]
		{
			get
			{
				object value;
				attributes.TryGetValue(propertyName, out value);
				return new PropertyValueCollection { Value = value };
			}
		}
	}

	public class PropertyValueCollection
	{
		public object Value { get; internal set; }
	}

	public class SearchResult
	{
		public string Path { get; internal set; }
	}

	public class SearchResultCollection : IEnumerable
	{
		internal List<SearchResult> Results = new List<SearchResult>();

		public IEnumerator GetEnumerator()
		{
			return Results.GetEnumerator();
		}
	}

	public class DirectorySearcher : IDisposable
	{
		readonly DirectoryEntry searchRoot;

		public DirectorySearcher(DirectoryEntry searchRoot)
		{
			this.searchRoot = searchRoot;
		}

		// "(attribute=value)" or "(&(a=b)(c=d))", where * matches any text and \hh is a byte.
		public string Filter { get; set; }

		public SearchResult FindOne()
		{
			return FindAll().Results.FirstOrDefault();
		}

		public SearchResultCollection FindAll()
		{
			if (!Regex.IsMatch(Filter, @"^(\([^()=]+=[^()]*\)|\(&(\([^()=]+=[^()]*\))+\))$"))
				throw new ArgumentException("The (" + Filter + ") search filter is invalid.");
			MatchCollection terms = Regex.Matches(Filter, @"\(([^()&=]+)=([^()]*)\)");

			SearchResultCollection found = new SearchResultCollection();
			foreach (Dictionary<string, object> o in Organisation.Load().Objects())
			{
				string sDN = (string)o["distinguishedName"];
				if (sDN.EndsWith(searchRoot.DistinguishedName, StringComparison.OrdinalIgnoreCase) && terms.Cast<Match>().All(t => Matches(o, t.Groups[1].Value, t.Groups[2].Value)))
					found.Results.Add(new SearchResult { Path = searchRoot.Server.Value + "/" + sDN });
			}
			return found;
		}

		// A byte array is matched as one character per byte, so that \hh escapes can match it.
		static bool Matches(Dictionary<string, object> o, string sAttribute, string sPattern)
		{
			object value;
			if (!o.TryGetValue(sAttribute, out value)) return false;
			string sValue = value as string ?? Encoding.GetEncoding("iso-8859-1").GetString((byte[])value);
			string sRegex = string.Join(".*", sPattern.Split('*').Select(s => Regex.Escape(Regex.Replace(s, @"\\([0-9a-fA-F]{2})", m => ((char)Convert.ToByte(m.Groups[1].Value, 16)).ToString()))));
			return Regex.IsMatch(sValue, "^" + sRegex + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		}

		public void Dispose()
		{
		}
	}
}
