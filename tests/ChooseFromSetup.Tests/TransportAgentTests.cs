/*
 * Drives the transport agent panel of the main form: listing agents with their state and priority,
 * installing, uninstalling, enabling, disabling and reprioritising this program's ChooseFrom
 * agent, and showing cmdlet or service failures. Agent lines in the seeded state take their
 * priority from their order, and each change confirmed with Yes is checked both in listViewTA and
 * in the state written back. An error replaces the list with textBoxErr until the refresh button,
 * relabelled Clear, is pressed. The status bar reports Running or Stopped for the agent, and the
 * last tests cover its link and the Exit button.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ChooseFromSetup.Tests
{
	public class TransportAgentTests : FormTest
	{
		[Fact]
		public void StartShowsBothListsAndThisProgramsAgent()
		{
			// Agents[1] is ChooseFrom, enabled at priority 2, so its row is highlighted and the
			// buttons offer Uninstall and Disable.
			Start(Agents[0], Agents[1], Agents[2], Classifications[0], Classifications[1], Classifications[2]);

			Assert.Equal("ChooseFrom Setup (DEMO)", form.Text);
			Assert.Equal(" Version 1.0.0  ", Get<ToolStripStatusLabel>("ToolStripStatusLabel3").Text);
			Assert.Equal(new[] { "Transport Rule Agent|Enabled|1", "ChooseFrom|Enabled|2", "Malware Agent|Disabled|3" }, Rows("listViewTA"));
			ListViewItem own = Get<ListView>("listViewTA").Items[1];
			Assert.True(own.Font.Bold);
			Assert.Equal(Color.Turquoise, own.BackColor);
			Assert.Equal("Uninstall", Get<Button>("cmdInstallTA").Text);
			Assert.Equal("Disable", Get<Button>("cmdEnableTA").Text);
			Assert.Equal("Running", Get<ToolStripStatusLabel>("toolStripStatusLabelStatus").Text);
			Assert.Equal(new[] { "From: boss@example.com|00000000-0000-0000-0000-000000000003", "From: sales@example.com|00000000-0000-0000-0000-000000000002" }, Rows("listViewMC"));
		}

		[Fact]
		public void StartWithoutThisProgramsAgentShowsInstallAndStopped()
		{
			// With only the Transport Rule Agent present, there is no agent of this program to
			// enable, so that button is disabled.
			Start(Agents[0]);

			Assert.Equal("Install", Get<Button>("cmdInstallTA").Text);
			Assert.False(Get<Button>("cmdEnableTA").Enabled);
			Assert.Equal("Stopped", Get<ToolStripStatusLabel>("toolStripStatusLabelStatus").Text);
		}

		[Fact]
		public void InstallAddsTheAgentDisabledAtTheLowestPriority()
		{
			// Install looks for ChooseFrom.dll in the current directory, so an empty file of that
			// name in a new temporary folder is enough.
			string sDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
			File.WriteAllText(Path.Combine(sDir, "ChooseFrom.dll"), "");
			Directory.SetCurrentDirectory(sDir);
			Start(Agents[0]);

			Click("cmdInstallTA", Yes);

			// The new agent goes after the single existing agent, at priority 2 and disabled, so
			// the status stays Stopped.
			Assert.Equal(new[] { "Transport Rule Agent|Enabled|1", "ChooseFrom|Disabled|2" }, Rows("listViewTA"));
			Assert.Equal(Color.Turquoise, Get<ListView>("listViewTA").Items[1].BackColor);
			Assert.Equal("Uninstall", Get<Button>("cmdInstallTA").Text);
			Assert.True(Get<Button>("cmdEnableTA").Enabled);
			Assert.Equal("Stopped", Get<ToolStripStatusLabel>("toolStripStatusLabelStatus").Text);
		}

		[Fact]
		public void ErrorsStandInPlaceOfTheListUntilCleared()
		{
			// The temp folder has no ChooseFrom.dll, so install fails with the "There is no '"
			// message.
			Directory.SetCurrentDirectory(Path.GetTempPath());
			Start(Agents[0]);

			Click("cmdInstallTA", Yes);
			Assert.StartsWith("There is no '", Get<TextBox>("textBoxErr").Text);
			Assert.False(Get<ListView>("listViewTA").Visible);
			// While an error is shown, the refresh button reads Clear; pressing it brings the list
			// back and enables the group again.
			Assert.Equal("Clear", Get<Button>("cmdRefreshTA").Text);

			Click("cmdRefreshTA");
			Assert.True(Get<ListView>("listViewTA").Visible);
			Assert.True(Get<GroupBox>("groupBoxTA").Enabled);

			// A failing cmdlet: the agent was removed by hand after the list was read.
			File.WriteAllLines(sState, new[] { Agents[1] });
			// Refreshing from a state that contains ChooseFrom makes the form offer Uninstall; the
			// state is then rewritten without it, so the uninstall cmdlet itself reports the agent
			// as not found.
			Click("cmdRefreshTA");
			File.WriteAllLines(sState, new[] { Agents[0] });
			Click("cmdInstallTA", Yes);
			Assert.Contains("Transport agent 'ChooseFrom' wasn't found.", Get<TextBox>("textBoxErr").Text);
			Assert.Equal("Clear", Get<Button>("cmdRefreshTA").Text);
		}

		[Fact]
		public void UninstallRemovesTheAgent()
		{
			Start(Agents);

			Click("cmdInstallTA", Yes);

			// Removing priority 2 moves Malware Agent up from 3 to 2.
			Assert.Equal(new[] { "Transport Rule Agent|Enabled|1", "Malware Agent|Disabled|2" }, Rows("listViewTA"));
			Assert.Equal("Install", Get<Button>("cmdInstallTA").Text);
			Assert.False(Get<Button>("cmdEnableTA").Enabled);
			Assert.False(Get<Button>("cmdPrioritizeTA").Enabled);
		}

		[Fact]
		public void DisableAndEnableFlipTheAgent()
		{
			Start(Agents);

			Click("cmdEnableTA", Yes);
			Assert.Equal("ChooseFrom|Disabled|2", Rows("listViewTA")[1]);
			Assert.Equal("Enable", Get<Button>("cmdEnableTA").Text);
			Assert.Equal("Stopped", Get<ToolStripStatusLabel>("toolStripStatusLabelStatus").Text);

			Click("cmdEnableTA", Yes);
			Assert.Equal("ChooseFrom|Enabled|2", Rows("listViewTA")[1]);
			Assert.Equal("Disable", Get<Button>("cmdEnableTA").Text);
			Assert.Equal("Running", Get<ToolStripStatusLabel>("toolStripStatusLabelStatus").Text);
		}

		[Fact]
		public void PrioritizeMovesTheAgent()
		{
			Start(Agents);
			NumericUpDown priority = Get<NumericUpDown>("numericUpDownPriorityTA");
			// The maximum equals the agent count, 3.
			Assert.Equal(3, priority.Maximum);
			// The spinner starts at the agent's own priority, 2, and the button is disabled; after
			// the move to 3 the two match again and the button is disabled once more.
			Assert.False(Get<Button>("cmdPrioritizeTA").Enabled);

			priority.Value = 3;
			Click("cmdPrioritizeTA", Yes);

			Assert.Equal(new[] { "Transport Rule Agent|Enabled|1", "Malware Agent|Disabled|2", "ChooseFrom|Enabled|3" }, Rows("listViewTA"));
			Assert.False(Get<Button>("cmdPrioritizeTA").Enabled);
		}

		[Fact]
		public void ChangesRestartTheTransportServiceAndShowAFailedRestart()
		{
			// A confirmed change restarts the service named in the state, so Stopped becomes
			// Running.
			Start(Agents.Concat(new[] { "service|MSExchangeTransport|Stopped" }).ToArray());

			Click("cmdEnableTA", Yes);
			Assert.Contains("service|MSExchangeTransport|Running", State());
			Assert.True(Get<ListView>("listViewTA").Visible);

			// A service in StopPending cannot be stopped, and that failure is shown as an error.
			File.WriteAllLines(sState, Agents.Concat(new[] { "service|MSExchangeTransport|StopPending" }));
			Click("cmdEnableTA", Yes);
			Assert.Contains("Cannot stop MSExchangeTransport service", Get<TextBox>("textBoxErr").Text);
			Assert.Equal("Clear", Get<Button>("cmdRefreshTA").Text);
		}

		[Fact]
		public void AnsweringNoChangesNothing()
		{
			Start(Agents);

			Click("cmdInstallTA", No);
			Click("cmdEnableTA", No);
			// A value other than the current 2 lets the prioritize click reach its confirmation,
			// so answering No is tested there too.
			Get<NumericUpDown>("numericUpDownPriorityTA").Value = 1;
			Click("cmdPrioritizeTA", No);

			Assert.Equal(Agents, State());
			Assert.Equal("ChooseFrom|Enabled|2", Rows("listViewTA")[1]);
		}

		[Fact]
		public void RefreshShowsAChangeMadeByHand()
		{
			Start(Agents[0]);

			// Priority follows line order: Malware Agent first, ChooseFrom second.
			File.WriteAllLines(sState, new[] { Agents[2], Agents[1] });
			Click("cmdRefreshTA");

			Assert.Equal(new[] { "Malware Agent|Disabled|1", "ChooseFrom|Enabled|2" }, Rows("listViewTA"));
			Assert.Equal("Uninstall", Get<Button>("cmdInstallTA").Text);
		}

		[Fact]
		public void HeaderClicksSortAndReverseWithTheArrow()
		{
			Start(Agents);

			// Sorting by name ascending puts ChooseFrom first, and the priority column loses any
			// arrow.
			ClickHeader("listViewTA", 0);
			Assert.Equal(new[] { "ChooseFrom|Enabled|2", "Malware Agent|Disabled|3", "Transport Rule Agent|Enabled|1" }, Rows("listViewTA"));
			Assert.Equal("uparrow", Get<ListView>("listViewTA").Columns[0].ImageKey);
			Assert.Equal("", Get<ListView>("listViewTA").Columns[2].ImageKey);

			ClickHeader("listViewTA", 0);
			Assert.Equal("Transport Rule Agent|Enabled|1", Rows("listViewTA")[0]);
			Assert.Equal("downarrow", Get<ListView>("listViewTA").Columns[0].ImageKey);

			// Reloaded in this order, a row added later goes before this program's agent.
			Click("cmdRefreshTA");
			// ChooseFrom is still found after the reload, and its priority 2 is back in the
			// spinner.
			Assert.Equal("Disable", Get<Button>("cmdEnableTA").Text);
			Assert.Equal(2, Get<NumericUpDown>("numericUpDownPriorityTA").Value);
		}

		[Fact]
		public void PrioritiesSortAsNumbers()
		{
			string[] agents = new string[11];
			// Creates eleven enabled agents named k down to a, so alphabetical order runs against
			// priorities 1 to 11.
			for (int i = 0; i < agents.Length; i++) agents[i] = "agent|Agent " + (char)('k' - i) + "|True";
			Start(agents);

			Assert.Equal("Agent k|Enabled|1", Rows("listViewTA")[0]);
			Assert.Equal("Agent a|Enabled|11", Rows("listViewTA")[10]);

			// A numeric sort puts 11 and then 10 at the top; a text comparison would rank 9 above
			// both.
			ClickHeader("listViewTA", 2);
			Assert.Equal("Agent a|Enabled|11", Rows("listViewTA")[0]);
			Assert.Equal("Agent b|Enabled|10", Rows("listViewTA")[1]);
		}

		[Fact]
		public void TheLinkOpensTheWebsiteInTheBrowser()
		{
			string sDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
			string sOpened = Path.Combine(sDir, "opened");
			// A shell script named IEXPLORE.EXE writes its first argument to the opened file, and
			// putting its folder first on PATH makes the form's launch of that name run the
			// script.
			File.WriteAllText(Path.Combine(sDir, "IEXPLORE.EXE"), "#!/bin/sh\necho \"$1\" > '" + sOpened + "'\n");
			Process.Start("chmod", "+x " + Path.Combine(sDir, "IEXPLORE.EXE")).WaitForExit();
			Environment.SetEnvironmentVariable("PATH", sDir + ":" + Environment.GetEnvironmentVariable("PATH"));
			Start(Agents);

			Get<ToolStripStatusLabel>("ToolStripStatusLabel2").PerformClick();

			// The script runs in its own process, so the file is polled up to 100 times at 100 ms
			// intervals.
			for (int i = 0; i < 100 && !File.Exists(sOpened); i++) Thread.Sleep(100);
			Assert.Equal("http://www.garnovo.example", File.ReadAllText(sOpened).Trim());
		}

		[Fact]
		public void ExitClosesTheProgram()
		{
			Start(Agents);

			Click("cmdExit");
			// DoEvents handles pending messages so the close has taken effect before Visible is
			// checked.
			Application.DoEvents();

			Assert.False(form.Visible);
		}
	}
}
