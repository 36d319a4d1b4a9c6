// Stand-in for the Exchange management shell and its directory: the part of Windows PowerShell's
// hosting API that ChooseFromSetup calls. A pipeline runs its commands on the organisation that
// Organisation.cs keeps in the state file.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ExchangeStandIn;

namespace System.Management.Automation
{
	public class PSObject
	{
		public readonly Dictionary<string, PSPropertyInfo> Properties = new Dictionary<string, PSPropertyInfo>(StringComparer.OrdinalIgnoreCase);

		internal PSObject(params object[] nameValues)
		{
			for (int i = 0; i < nameValues.Length; i += 2)
				Properties[(string)nameValues[i]] = new PSPropertyInfo { Value = nameValues[i + 1] };
		}
	}

	public class PSPropertyInfo
	{
		public object Value { get; internal set; }
	}

	public class PSSnapInInfo
	{
	}

	public class PSSnapInException : Exception
	{
	}
}

namespace System.Management.Automation.Runspaces
{
	public class RunspaceConfiguration
	{
		public static RunspaceConfiguration Create()
		{
			return new RunspaceConfiguration();
		}

		// Only the Exchange 2010 snap-in is registered here; any other name throws, as an
		// unregistered snap-in does.
		public PSSnapInInfo AddPSSnapIn(string name, out PSSnapInException warning)
		{
			warning = null;
			if (name != "Microsoft.Exchange.Management.PowerShell.E2010")
				throw new ArgumentException("The Windows PowerShell snap-in '" + name + "' is not installed on this machine.");
			return new PSSnapInInfo();
		}
	}

	public static class RunspaceFactory
	{
		public static Runspace CreateRunspace(RunspaceConfiguration runspaceConfiguration)
		{
			return new Runspace();
		}
	}

	public class Runspace : IDisposable
	{
		public void Open()
		{
		}

		public Pipeline CreatePipeline()
		{
			return new Pipeline();
		}

		public void Dispose()
		{
		}
	}

	public class Command
	{
		internal readonly string Text;

		public Command(string command)
		{
			Text = command;
		}
	}

	public class CommandCollection : List<Command>
	{
		public void AddScript(string scriptContents)
		{
			Add(new Command(scriptContents));
		}
	}

	public class Pipeline : IDisposable
	{
		public readonly CommandCollection Commands = new CommandCollection();

		// Reads the organisation afresh, runs each command on it and gives the last one's output.
		public Collection<PSObject> Invoke()
		{
			Organisation org = Organisation.Load();
			Collection<PSObject> results = new Collection<PSObject>();
			foreach (Command command in Commands) results = org.Run(command.Text);
			return results;
		}

		public void Dispose()
		{
		}
	}
}
