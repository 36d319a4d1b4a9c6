// Stand-in for the Windows service control manager: the part of System.ServiceProcess that
// ChooseFromSetup calls to restart Exchange's MSExchangeTransport service. The service's status is
// kept with the organisation in the state file (Organisation.cs), and each change is made at once.
using System;
using ExchangeStandIn;

namespace System.ServiceProcess
{
	public enum ServiceControllerStatus
	{
		Stopped = 1, StartPending, StopPending, Running, ContinuePending, PausePending, Paused
	}

	public class ServiceController
	{
		readonly string serviceName;

		public ServiceController(string name)
		{
			serviceName = name;
		}

		public ServiceControllerStatus Status
		{
			get { return Organisation.Load().ServiceStatus(serviceName); }
		}

		// Only a running or paused service can be stopped, and only a stopped one started.
		public void Stop()
		{
			Organisation org = Organisation.Load();
			ServiceControllerStatus status = org.ServiceStatus(serviceName);
			if (status != ServiceControllerStatus.Running && status != ServiceControllerStatus.Paused)
				throw new InvalidOperationException("Cannot stop " + serviceName + " service on computer '.'.");
			org.SetServiceStatus(serviceName, ServiceControllerStatus.Stopped);
		}

		public void Start()
		{
			Organisation org = Organisation.Load();
			if (org.ServiceStatus(serviceName) != ServiceControllerStatus.Stopped)
				throw new InvalidOperationException("Cannot start service " + serviceName + " on computer '.'.");
			org.SetServiceStatus(serviceName, ServiceControllerStatus.Running);
		}

		// Nothing here changes a status while it is waited for, so any other status times out at once.
		public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
		{
			if (Status != desiredStatus) throw new TimeoutException("Time out has expired and the operation has not been completed.");
		}
	}
}
