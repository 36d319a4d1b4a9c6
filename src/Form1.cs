/*
 * Manages one transport agent, named by Program.sAppName, and the message classifications whose
 * display names start with "From: ", by running Exchange management cmdlets in in-process
 * PowerShell runspaces and by reading classification IDs from the directory.
 * PopulateTransportAgents and PopulateMC each open a runspace with the management snap-in, run one
 * Get- cmdlet and rebuild their list from the returned objects. Each cmdlet-based change goes
 * through ExecPowerShellScript, which runs the command text and then reloads the matching list,
 * restarting the transport service first for agent changes. Button captions double as state: the
 * agent buttons' texts set during a reload pick the cmdlet verb the next click sends, and the
 * agent Refresh button reads "Clear" while ShowErr's error text covers the agent list. Adding a
 * classification takes three steps: it is created, its new ID is looked up in the global catalog,
 * and it is then renamed to that ID so its row can be found by key.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.ServiceProcess;
using System.Windows.Forms;
using System.IO;
using System.DirectoryServices;

namespace ChooseFromSetup
{
	/// <summary>
	/// Captions carry state across calls: cmdInstallTA holds "Install" or "Uninstall" and
	/// cmdEnableTA holds "Enable" or "Disable", both set by PopulateTransportAgents and read back
	/// as cmdlet verbs, and cmdRefreshTA reads "Clear" while an error is shown. Classification rows
	/// keep the full Identity in Tag and the last Identity segment in Name, which the Delete paths
	/// and the selection helpers depend on.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Each sorter keeps its list's sort column and order between header clicks;
		/// HandleColumnClick changes them and then re-sorts.
		/// </summary>
		private ListViewColumnSorter lvwColumnSorterTA;
		private ListViewColumnSorter lvwColumnSorterMC;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.GroupBox groupBoxTA;
		private System.Windows.Forms.PictureBox pictureBox1;
		internal System.Windows.Forms.Button cmdPrioritizeTA;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.NumericUpDown numericUpDownPriorityTA;
		internal System.Windows.Forms.Button cmdEnableTA;
		internal System.Windows.Forms.Button cmdInstallTA;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.TextBox textBoxErr;
		private System.Windows.Forms.ListView listViewTA;
		private System.Windows.Forms.ColumnHeader columnHeaderIdentity;
		private System.Windows.Forms.ColumnHeader columnHeaderEnabled;
		private System.Windows.Forms.ColumnHeader columnHeaderPriority;
		internal System.Windows.Forms.Button cmdRefreshTA;
		internal System.Windows.Forms.StatusStrip StatusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelStatus;
		private System.Windows.Forms.ToolStripStatusLabel ToolStripStatusLabel3;
		internal System.Windows.Forms.ToolStripStatusLabel ToolStripStatusLabel1;
		internal System.Windows.Forms.ToolStripStatusLabel ToolStripStatusLabel2;
		internal System.Windows.Forms.ImageList ImageList2;
		private System.Windows.Forms.GroupBox groupBox4;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		internal Button cmdRefreshMC;
		internal Button cmdDeleteMC;
		internal Button cmdAddMC;
		internal Button cmdExit;
        private ListView listViewMC;
        private Button button1;
        private Button button2;
        internal Button cmdDeleteAllMC;

		public Form1()
		{

			InitializeComponent();
            // The setup title from Program is shown with a fixed " (DEMO)" suffix.
            this.Text = Program.sSetupTitle;
            this.Text += " (DEMO)";

			// The agent list is sorted on column 2, the Priority column, so agents appear in
			// priority order after each reload.
			lvwColumnSorterTA = new ListViewColumnSorter();
			lvwColumnSorterTA.SortColumn = 2;
			listViewTA.ListViewItemSorter = lvwColumnSorterTA;

			// The classification list is sorted on column 0, the display name.
			lvwColumnSorterMC = new ListViewColumnSorter();
			lvwColumnSorterMC.SortColumn = 0;
			listViewMC.ListViewItemSorter = lvwColumnSorterMC;


			// The status strip shows the assembly's product version, padded with spaces on both
			// sides.
			ToolStripStatusLabel3.Text = " Version " + Application.ProductVersion + "  ";
		}

		bool blnRealClick = true;

		private void Form1_Load(object sender, System.EventArgs e)
		{
			// The group title names the agent this window manages, the same name
			// PopulateTransportAgents matches rows against.
			groupBoxTA.Text = "Transport Agent '" + Program.sAppName + "'";


			PopulateTransportAgents();
			// The header arrows are set after the first load to mark the initial sort column in
			// each list.
			listViewTA.Columns[2].ImageKey = "uparrow";

			PopulateMC();
			listViewMC.Columns[0].ImageKey = "uparrow";

            using (ToolTip tslt = new ToolTip())
            {
                tslt.AutoPopDelay = 3000;
                tslt.InitialDelay = 1000;
                tslt.ReshowDelay = 1000;
                tslt.ShowAlways = true;
            }


		}

		/// <summary>
		/// Rebuilds the agent list from Get-TransportAgent and then sets the agent buttons, the
		/// priority box and the status label from the row whose Identity equals Program.sAppName.
		/// Errors are collected in sErr rather than thrown, so the button setup runs even when the
		/// list could not be read, and then treats the agent as not installed.
		/// </summary>
		private void PopulateTransportAgents()
		{
			StartAction();

			listViewTA.Items.Clear();
            int iApp = -1;
            ListViewItem lviApp = null;

            string sErr = "";
            // Highest priority seen, starting at 1; it becomes the priority box's Maximum, so the
            // box always allows at least the value 1.
            int iMax = 1;

            RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
            PSSnapInException snapInException = null;
            PSSnapInInfo info = null;
            try
            {
                // The first snap-in name is tried with any exception ignored; if it yields no
                // info, the second snap-in name is added in its place.
                info = runspaceConfiguration.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.Admin", out snapInException);
            }
            catch { }
            if (info == null) info = runspaceConfiguration.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.E2010", out snapInException);


            Runspace runspace = null;
            try
            {
                runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
            }
            catch (Exception ex) { sErr = ex.ToString(); }

            if (runspace != null)
            {
                try
                {
                    runspace.Open();
                }
                catch (Exception ex) { sErr = ex.ToString(); }


                if (string.IsNullOrEmpty(sErr))
                {
                    Pipeline pipeline = null;
                    try
                    {
                        pipeline = runspace.CreatePipeline();
                    }
                    catch (Exception ex) { sErr = ex.ToString(); }

                    Command command = null;
                    if (pipeline != null)
                    {
                        try
                        { 
                            command = new Command("Get-TransportAgent"); 
                        }
                        catch (Exception ex) { sErr = ex.ToString(); }

                        if (command != null)
                        {
                            pipeline.Commands.Add(command);
                            int iCount = 0;
                            Collection<PSObject> results = null;
                            try { results = pipeline.Invoke(); }
                            catch (Exception ex) { sErr = ex.ToString(); }
                            if (results != null)
                            {
                                try { iCount = results.Count; }
                                catch { }

                                if (iCount <= 0)
                                {
                                    ListViewItem lvi = new ListViewItem("<none>");
                                    listViewTA.Items.Add(lvi);
                                    lvi = null;
                                }
                                else
                                {
                                    foreach (PSObject result in results)
                                    {
                                        String sID = result.Properties["Identity"].Value.ToString(); 
                                        ListViewItem lvi = new ListViewItem(sID);

                                        lvi.ImageKey = "ta";

                                        String sStatus = "Enabled";
                                        // The Enabled property is cast straight to bool and
                                        // becomes the "Enabled" or "Disabled" text in column 1,
                                        // which the button setup below compares against.
                                        bool bStatus = (bool)result.Properties["Enabled"].Value;
                                        if (!bStatus) sStatus = "Disabled";
                                        lvi.SubItems.Add(sStatus);

                                        string sPriority = "";
                                        int iPriority = 0;
                                        // A missing or non-int Priority leaves iPriority at 0, and
                                        // a priority that is not positive leaves the Priority cell
                                        // empty.
                                        try
                                        {
                                            iPriority = (int)result.Properties["Priority"].Value;
                                        }
                                        catch { }

                                        if (iPriority > 0)
                                        {
                                            // With agents at priorities 1, 4 and 2, iMax ends at
                                            // 4.
                                            if (iPriority > iMax) iMax = iPriority;
                                            sPriority = iPriority.ToString();
                                        }

                                        lvi.SubItems.Add(sPriority);


                                        listViewTA.Items.Add(lvi);

                                        // The name match ignores case; the matching row is drawn
                                        // bold on turquoise, and HandleColumnClick finds it again
                                        // later by that colour.
                                        if (string.Compare(sID, Program.sAppName, true) == 0)
                                        {
                                            lvi.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, 
                                                System.Drawing.FontStyle.Bold);
                                            lvi.BackColor = Color.Turquoise;

                                            // If several rows match, the last one added is kept.
                                            lviApp = lvi;
                                        }

                                        lvi = null;
                                    }
                                }
                                results = null;
                            }
                        }

	                    // The pipeline is disposed whether or not the command ran; the runspace is
	                    // disposed after it, once the open branch ends.
	                    try
	                    {
		                    pipeline.Dispose();
	                    }
	                    catch {}
	                    pipeline = null;

                    }
                }
                runspace.Dispose();
            }
            // A stored error swaps the agent list for the error box, but the button setup below
            // still runs.
            if (!string.IsNullOrEmpty(sErr)) ShowErr(sErr);

            // The row's index is read once all rows are in, as the sorter moves rows added before
            // others.
            if (lviApp != null) iApp = lviApp.Index;

            // No row for this agent: the Install caption is shown and every control that acts on
            // an installed agent is turned off.
            if (iApp < 0)
            {
                cmdInstallTA.Text = "Install";
                cmdEnableTA.Text = "Enable";

                cmdEnableTA.Enabled = false;

                cmdPrioritizeTA.Enabled = false;
                numericUpDownPriorityTA.Enabled = false;

                toolStripStatusLabelStatus.Text = "Stopped";
                this.toolStripStatusLabelStatus.BackColor = System.Drawing.Color.Red;
            }
            else
            {
                // Selecting the row here also raises listViewTA_ItemSelectionChanged.
                listViewTA.Items[iApp].Selected = true;
                listViewTA.Items[iApp].Focused = true; 
                listViewTA.Items[iApp].EnsureVisible();
                listViewTA.Focus();

                cmdInstallTA.Text = "Uninstall";

                cmdEnableTA.Enabled = true;

                // Minimum and Maximum are set before Value so the row's priority fits the range;
                // with priorities 1 to 3 and this agent at 2, the box spans 1..3 and shows 2.
                numericUpDownPriorityTA.Enabled = true;
                numericUpDownPriorityTA.Minimum = 1;
                numericUpDownPriorityTA.Maximum = iMax;
                numericUpDownPriorityTA.Value = int.Parse(listViewTA.Items[iApp].SubItems[2].Text);
                // Setting Value raises ValueChanged, which turns Prioritize on, so it is turned
                // off again here and only a user change enables it.
                cmdPrioritizeTA.Enabled = false;


                // Enable/Disable caption and the status label follow the row's Status text;
                // turquoise marks Running, red marks Stopped.
                if (listViewTA.Items[iApp].SubItems[1].Text == "Enabled")
                {
                    cmdEnableTA.Text = "Disable";
                    toolStripStatusLabelStatus.Text = "Running";
                    this.toolStripStatusLabelStatus.BackColor = System.Drawing.Color.Turquoise;
                }
                else
                {
                    cmdEnableTA.Text = "Enable";
                    toolStripStatusLabelStatus.Text = "Stopped";
                    this.toolStripStatusLabelStatus.BackColor = System.Drawing.Color.Red;
                }
            }

            EndAction();
		}


        /// <summary>
        /// Rebuilds the classification list from Get-MessageClassification, keeping only display
        /// names that start with "From: ", and resets Delete and Delete All. Errors are collected
        /// in sErr and shown through ShowErr, which uses the agent area.
        /// </summary>
        private void PopulateMC()
        {
            StartAction();

            listViewMC.Items.Clear();
            int iApp = -1;

            string sErr = "";

            RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
            PSSnapInException snapInException = null;
            PSSnapInInfo info = null;
            try
            {
                info = runspaceConfiguration.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.Admin", out snapInException);
            }
            catch { }
            if (info == null) info = runspaceConfiguration.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.E2010", out snapInException);


            Runspace runspace = null;
            try
            {
                runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
            }
            catch (Exception ex) { sErr = ex.ToString(); }

            if (runspace != null)
            {
                try
                {
                    runspace.Open();
                }
                catch (Exception ex) { sErr = ex.ToString(); }


                if (string.IsNullOrEmpty(sErr))
                {
                    Pipeline pipeline = null;
                    try
                    {
                        pipeline = runspace.CreatePipeline();
                    }
                    catch (Exception ex) { sErr = ex.ToString(); }

                    Command command = null;
                    if (pipeline != null)
                    {
                        try
                        {
                            command = new Command("Get-MessageClassification");
                        }
                        catch (Exception ex) { sErr = ex.ToString(); }

                        if (command != null)
                        {
                            pipeline.Commands.Add(command);
                            int iCount = 0;
                            Collection<PSObject> results = null;
                            try { results = pipeline.Invoke(); }
                            catch (Exception ex) { sErr = ex.ToString(); }
                            if (results != null)
                            {
                                try { iCount = results.Count; }
                                catch { }

                                if (iCount <= 0)
                                {
                                    ListViewItem lvi = new ListViewItem("<none>");
                                    listViewMC.Items.Add(lvi);
                                    lvi = null;
                                }
                                else
                                {
                                    foreach (PSObject result in results)
                                    {
                                        String sDisplayName = result.Properties["DisplayName"].Value.ToString();
                                        if (sDisplayName.StartsWith("From: ", StringComparison.OrdinalIgnoreCase))
                                        {
                                            ListViewItem lvi = new ListViewItem(sDisplayName);

                                            string sID = result.Properties["Identity"].Value.ToString();
                                            // Tag keeps the full Identity, which the Remove
                                            // commands use.
                                            lvi.Tag = sID;

                                            // Name keeps only the text after the last backslash,
                                            // so an Identity "X\Y" gives the key "Y";
                                            // btnDeleteEnable finds rows by this key.
                                            iApp = sID.LastIndexOf("\\");
                                            if (iApp > -1) try { sID = sID.Substring(iApp + 1); }
                                            catch { }
                                            
                                            lvi.Name = sID;

                                            string sClassificationID = result.Properties["ClassificationID"].Value.ToString();
                                            lvi.SubItems.Add(sClassificationID);

                                            listViewMC.Items.Add(lvi);

                                            iApp = lvi.Index;

                                            lvi = null;
                                        }


                                    }
                                }
  
                                results = null;
                            }
                        }

                        try
                        {
                            pipeline.Dispose();
                        }
                        catch { }
                        pipeline = null;

                    }
                }
                runspace.Dispose();
            }


            if (!string.IsNullOrEmpty(sErr)) ShowErr(sErr);

            cmdDeleteMC.Enabled = false;
            // Delete is off until a row is selected. Delete All follows whether the list has any
            // classification rows, and not only the "<none>" row, which has no Tag.
            cmdDeleteAllMC.Enabled = (listViewMC.Items.Count > 0 && listViewMC.Items[0].Tag != null);

            EndAction();
        }



		/// <summary>
		/// Ends the whole application, not just this form.
		/// </summary>
		private void btnExit_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		private void ToolStripStatusLabel2_Click(object sender, System.EventArgs e)
		{
			// Starts the browser executable named in the call with the link label's Tag as its
			// argument.
			Process.Start("IEXPLORE.EXE", ToolStripStatusLabel2.Tag.ToString());
		}


		/// <summary>
		/// Shows the wait cursor over the form; EndAction restores the default cursor. Calls are
		/// not counted, so the first EndAction after nested StartAction calls already restores it.
		/// </summary>
		private void StartAction()
		{
			this.Cursor = Cursors.WaitCursor;
		}

		private void EndAction()
		{
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// While the button reads "Clear", the click first hides the error box and then reloads the
		/// agents.
		/// </summary>
		private void cmdRefreshTA_Click(object sender, System.EventArgs e)
		{
            if (cmdRefreshTA.Text == "Clear") ClearErr();
			PopulateTransportAgents();
		}

		/// <summary>
		/// Undoes ShowErr: re-enables the agent group, empties and hides the error box, shows the
		/// agent list again and restores the button caption and group title.
		/// </summary>
		private void ClearErr()
		{
			groupBoxTA.Enabled = true;
			textBoxErr.Text = "";
			cmdRefreshTA.Text = "Refresh";
			groupBox3.Text = "All Transport agents";
			textBoxErr.Visible = false;
			listViewTA.Visible = true;
		}

		/// <summary>
		/// Installs or uninstalls the agent depending on the current cmdInstallTA caption, after a
		/// Yes/No confirmation. On success ExecPowerShellScript restarts the transport service and
		/// reloads the agent list, which sets the caption for the next click.
		/// </summary>
		private void cmdInstallTA_Click(object sender, System.EventArgs e)
		{
			DialogResult dlgResult = MessageBox.Show("Are you sure you want to perform this action?\n" + cmdInstallTA.Text + "ing Transport agent '" + Program.sAppName + "'.\nService 'MSExchangeTransport' will be restarted for the change to take effect.", Program.sSetupTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);  
			if (dlgResult != DialogResult.Yes) return;

            string sErr = "";
            // "Install" gives "Install-TransportAgent" and "Uninstall" gives
            // "Uninstall-TransportAgent"; the "Un" prefix picks the branch.
            string sCommand = cmdInstallTA.Text + "-TransportAgent";
            if (sCommand.StartsWith("Un"))
            {
                sCommand = sCommand + " -Identity \"" + Program.sAppName + "\"";
            }
            else
            {
                // The agent assembly is looked for in the current working directory under the
                // agent name plus ".dll"; if the file is missing, no command runs and the message
                // goes to the error box.
                string sAssemblyPath = Directory.GetCurrentDirectory() + "\\" + Program.sAppName + ".dll";
                if (File.Exists(sAssemblyPath))
                {
                    // With sAppName "Abc" the factory type is
                    // "AbcRoutingAgent.AbcRoutingAgentFactory" and the assembly path ends in
                    // "\Abc.dll".
                    sCommand = sCommand +
                     		" -Name \"" + Program.sAppName + "\"" +
                     		" -TransportAgentFactory \"" + Program.sAppName + "RoutingAgent." + Program.sAppName + "RoutingAgentFactory\"" +
                            " -AssemblyPath \"" + sAssemblyPath + "\"";
                }
                else
                {
                    sErr = "There is no '" + sAssemblyPath + "' file.\r\n\r\nThe Transport Agent cannot be installed.";
                }
            }


            if (string.IsNullOrEmpty(sErr))
            {
                // -Confirm:$false keeps the cmdlet from prompting, since the runspace has no host
                // to answer a prompt.
                sCommand = sCommand + " -Confirm:$false";
                ExecPowerShellScript(sCommand, listViewTA);
            }
            else
            {
                ShowErr(sErr);
            }

		}

		/// <summary>
		/// Enables or disables the agent by the current cmdEnableTA caption, then restarts the
		/// transport service and reloads through ExecPowerShellScript.
		/// </summary>
		private void cmdEnableTA_Click(object sender, System.EventArgs e)
		{
			// The Replace turns "Enable" into "Enabling" and "Disable" into "Disabling" for the
			// prompt text.
			DialogResult dlgResult = MessageBox.Show("Are you sure you want to perform this action?\n" + cmdEnableTA.Text.Replace("ble", "bling") + " Transport agent '" + Program.sAppName + "'.\nService 'MSExchangeTransport' will be restarted for the change to take effect.", Program.sSetupTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);  
			if (dlgResult != DialogResult.Yes) return;

            string sCommand = cmdEnableTA.Text + "-TransportAgent -Identity \"" + Program.sAppName + "\" -Confirm:$false";
            ExecPowerShellScript(sCommand, listViewTA);
		}



		/// <summary>
		/// Restarts the transport service with a 30-second budget shared by the stop and start
		/// waits; a failure text is shown in the error box.
		/// </summary>
		private void cmdRestart_Click(object sender, System.EventArgs e)
		{
			DialogResult dlgResult = MessageBox.Show("Are you sure you want to perform this action?\nRestarting MSExchangeTransport service." , Program.sSetupTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);  
			if (dlgResult != DialogResult.Yes) return;
            StartAction();
            string sErr = RestartService("MSExchangeTransport", 30000);
            if (!string.IsNullOrEmpty(sErr)) ShowErr(sErr);
			EndAction();
		}

		/// <summary>
		/// Sends the priority box value to Set-TransportAgent; the confirmation and the later
		/// restart and reload follow the same path as the other agent actions.
		/// </summary>
		private void cmdPrioritizeTA_Click(object sender, System.EventArgs e)
		{
			DialogResult dlgResult = MessageBox.Show("Are you sure you want to perform this action?\nChanging priopity of Transport agent '" + Program.sAppName + "'.\nService 'MSExchangeTransport' will be restarted for the change to take effect.", Program.sSetupTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);  
			if (dlgResult != DialogResult.Yes) return;
            // The box has no decimal places here, so a value of 3 is sent as "-Priority 3".
            string sCommand = "Set-TransportAgent -Identity \"" + Program.sAppName + "\" -Priority " + numericUpDownPriorityTA.Value.ToString().Trim();
            ExecPowerShellScript(sCommand, listViewTA);
		}





        /// <summary>
        /// Runs sCommand as script text in a fresh runspace. On success it clears the error view
        /// and then acts on LV: for the agent list it restarts MSExchangeTransport, reloads the
        /// agents and shows a failed restart; for any other list it reloads the classifications;
        /// for a null LV it does nothing more. On failure the exception text is shown in the error
        /// box. It gives whether the script ran.
        /// </summary>
        private bool ExecPowerShellScript(string sCommand, System.Windows.Forms.ListView LV)
        {
            // Runs the command text in a new runspace, so no state carries over from earlier
            // commands.
            StartAction(); 


            string sErr = "";
            string sName = "";
            // LV may be null, as cmdAddMC_Click passes; reading Name then throws and sName stays
            // "".
            try
            {
                sName = LV.Name;
            }
            catch { }
    

            // Only agent actions show the yellow "Please wait..." status; the form is repainted
            // before the blocking work so the status is visible.
            if (sName == "listViewTA")
            {
                this.toolStripStatusLabelStatus.BackColor = System.Drawing.Color.Yellow;
                this.toolStripStatusLabelStatus.Text = "Please wait...";
            }

            this.Refresh();



            bool bStatus = false;



            RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
            PSSnapInException snapInException = null;
            PSSnapInInfo info = null;
            // Unlike the Populate methods, both snap-in attempts catch their exceptions. A first
            // failure can leave text in sErr even when the second name loads; that text is shown
            // only if the script then fails.
            try
            {
                info = runspaceConfiguration.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.Admin", out snapInException);
            }
            catch (Exception ex) { sErr = ex.ToString(); }
            

            if (info == null)
            {
                try
                {
                    info = runspaceConfiguration.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.E2010", out snapInException);
                }
                catch (Exception ex) { sErr = ex.ToString(); }
            }


            // Without a loaded snap-in nothing runs, bStatus stays false and sErr, possibly empty,
            // is shown.
            if (info != null)
            {

                Runspace runspace = null;

                Pipeline pipeline = null;
                // Create, Open and CreatePipeline share one try, so a failure at any step leaves
                // pipeline null and skips the run.
                try
                {
                    runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
                    runspace.Open();
                    pipeline = runspace.CreatePipeline();
                }
                catch (Exception ex) { sErr = ex.ToString(); }
 
                if (pipeline != null)
                {
                    // AddScript parses the text as a script, so the quoting and backtick escapes
                    // built by the callers take effect here.
                    pipeline.Commands.AddScript(sCommand);
                    bStatus = true;

                    // Success means Invoke did not throw; the returned objects are not examined.
                    try
                    {
                        pipeline.Invoke();
                    }
                    catch (Exception ex) 
                    {
                        bStatus = false;
                        sErr = ex.ToString(); 
                    }

                    pipeline.Dispose();
                }
                    
                if (runspace != null) runspace.Dispose();

                info = null;
            }

            snapInException = null;
            runspaceConfiguration = null;

            // On success the error view is cleared first, then LV picks the follow-up: the agent
            // list gets a service restart and reload, any other list is reloaded, null does
            // neither.
            if (bStatus) 
            { 
                ClearErr();
                if (LV != null)
                {
                    if (LV.Name == "listViewTA")
                    {
                        sErr = RestartService("MSExchangeTransport", 30000);
                        PopulateTransportAgents();
                        // The restart error is shown after the reload so it replaces any error
                        // text the reload set.
                        if (!string.IsNullOrEmpty(sErr)) ShowErr(sErr);
                    }
                    else
                    {
                        PopulateMC();
                    }
                }
            }
            else 
            { 
                ShowErr(sErr); 
            }

 
            EndAction();         
            // cmdAddMC_Click uses this result to decide whether to go on with the ID lookup and
            // rename.
            return bStatus;
        }


		/// <summary>
		/// Puts sErr in the error box over the agent list area, disables the agent group and
		/// relabels Refresh as "Clear" so its next click runs ClearErr. Errors from the
		/// classification list are shown here too.
		/// </summary>
		private void ShowErr(string sErr)
		{
			groupBoxTA.Enabled = false;
			cmdRefreshTA.Text = "Clear";
			groupBox3.Text = "Error:";
			textBoxErr.Visible = true;
			listViewTA.Visible = false;
			textBoxErr.Text = sErr;
		}



        /// <summary>
        /// Fires on any change to Value, including the one PopulateTransportAgents makes, which is
        /// why that method turns Prioritize off afterwards.
        /// </summary>
        private void numericUpDownPriorityTA_ValueChanged(Object sender, EventArgs e)
        {
            cmdPrioritizeTA.Enabled = true;
        }


        /// <summary>
        /// Stops the named service unless it is stopped already, waits for Stopped, then starts it
        /// and waits for Running, with both waits sharing one overall budget of
        /// timeoutMilliseconds. It gives the text of any exception from stopping, starting or
        /// waiting, so callers can show it, or "" once the restart finished.
        /// </summary>
        static string RestartService(string serviceName, int timeoutMilliseconds)
        {
            // The controller is made for the given service name on the local machine; a missing
            // service surfaces as an exception when Status is read, caught below.
            ServiceController service = new ServiceController(serviceName);
            try
            {
                int millisec1 = Environment.TickCount;
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                // Stop is skipped for a service already stopped, but the wait for Stopped still
                // runs and returns at once.
                if (service.Status != ServiceControllerStatus.Stopped) service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

                // count the rest of the timeout
                int millisec2 = Environment.TickCount;
                // With a 30000 ms budget and a stop that took 12000 ms by TickCount, the start
                // wait gets 18000 ms.
                timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds - (millisec2 - millisec1));

                service.Start();
                // WaitForStatus throws when time runs out, so a slow start is reported through the
                // returned text like any other failure.
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
            return "";
        }





        /// <summary>
        /// Both lists share HandleColumnClick; each passes its own sorter so their sort states stay
        /// separate.
        /// </summary>
        private void listViewTA_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            HandleColumnClick(e.Column, lvwColumnSorterTA, listViewTA);
        }

        /// <summary>
        /// Toggles the order when the sorted column is clicked again, else sorts the new column
        /// ascending, then re-sorts and resets the header arrows. For the agent list it also
        /// scrolls back to the turquoise row of this agent.
        /// </summary>
        private void HandleColumnClick(int ColIdx, ListViewColumnSorter lvwColumnSorter, System.Windows.Forms.ListView lv)
        {
            // Determine if clicked column is already the column that is being sorted.
            if (ColIdx == lvwColumnSorter.SortColumn)
            {
                // Reverse the current sort direction for this column.
                if (lvwColumnSorter.Order == SortOrder.Ascending)
                {
                    lvwColumnSorter.Order = SortOrder.Descending;
                }
                else
                {
                    lvwColumnSorter.Order = SortOrder.Ascending;
                }
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                lvwColumnSorter.SortColumn = ColIdx;
                lvwColumnSorter.Order = SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            lv.Sort();


            // The agent row is found by its turquoise background, the colour
            // PopulateTransportAgents gives it.
            if (lv.Name == "listViewTA")
            {
                foreach (System.Windows.Forms.ListViewItem lvi in lv.Items)
                {
                    if (lvi.BackColor == Color.Turquoise)
                    {
                        lvi.EnsureVisible();
                        break;
                    }
                }
            }

            // DisplayIndex matches the column index while columns keep their order; the sorted
            // header gets an up or down arrow, the others lose their image and are left-aligned.
            foreach (System.Windows.Forms.ColumnHeader lwh in lv.Columns)
            {
                if (ColIdx == lwh.DisplayIndex)
                {
                    if (lvwColumnSorter.Order == SortOrder.Ascending)
                    {
                        lwh.ImageKey = "uparrow";
                    }
                    else
                    {
                        lwh.ImageKey = "downarrow";
                    }
                }
                else
                {
                    lwh.ImageKey = "";
                    lwh.TextAlign = HorizontalAlignment.Left;
                }
            }
        }

        /// <summary>
        /// A row that becomes selected in the agent list is deselected again at once, and Delete
        /// for classifications is turned off.
        /// </summary>
        private void listViewTA_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (e.IsSelected) e.Item.Selected = false;

            cmdDeleteMC.Enabled = false;
        }





        private void cmdRefreshMC_Click(object sender, EventArgs e)
        {
            PopulateMC();
        }

        /// <summary>
        /// Escapes text for use inside a double-quoted PowerShell string by putting a backtick
        /// before backticks, $, the straight double quote and the three typographic double quotes.
        /// For example a"b$c becomes a`"b`$c; null or empty gives "".
        /// </summary>
        private static string EscapePs(string sValue)
        {
            if (string.IsNullOrEmpty(sValue)) return "";
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (char ch in sValue)
            {
                if (ch == '`' || ch == '"' || ch == '$' || ch == '\u201C' || ch == '\u201D' || ch == '\u201E') sb.Append('`');
                sb.Append(ch);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Escapes text for an LDAP search filter value as backslash plus two hex digits; null or
        /// empty gives "".
        /// </summary>
        private static string EscapeLdap(string sValue)
        {
            if (string.IsNullOrEmpty(sValue)) return "";
            // The backslash is replaced first so the backslashes added by later replacements are
            // not escaped again; "a*(b)" becomes "a\2a\28b\29".
            return sValue.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
        }

        /// <summary>
        /// Collects a name, display name and sender description in Form2, creates the
        /// classification, then renames it to its new ClassificationID and selects its row. Cancel
        /// only returns focus to the list.
        /// </summary>
        private void cmdAddMC_Click(object sender, EventArgs e)
        {
            using (Form2 popupForm = new Form2(this.listViewMC))
            {
                popupForm.Text = Program.sAppName + " setup - Add new Message Classification";
               DialogResult result = popupForm.ShowDialog();
               if (result == DialogResult.OK)
               {
                   string sCommand = "New-MessageClassification"; 
                   // Each user value is escaped before it is placed between double quotes in the
                   // script text.
                   sCommand = sCommand + " -Name \"" + EscapePs(popupForm.textIdentity.Text) + "\"";
                   sCommand = sCommand + " -DisplayName \"" + EscapePs(popupForm.textEffectiveDisplayName.Text) + "\"";
                   sCommand = sCommand + " -SenderDescription \"" + EscapePs(popupForm.textSenderDescription.Text) + "\"";
                   
                   sCommand = sCommand + " -Confirm:$false";
                   // A null list is passed so nothing is reloaded yet. The list is refreshed after
                   // the rename below, which is only done when the classification was created.
                   if (!ExecPowerShellScript(sCommand, null)) return;

                   // The lookup goes by the unescaped display name, the value just created; an
                   // empty result skips the rename, leaving the classification under its typed
                   // name.
                   string sClassificationID = GetJustCreatedClassificationID(popupForm.textEffectiveDisplayName.Text);


                   if (!string.IsNullOrEmpty(sClassificationID))
                   {
                       sCommand = "Set-MessageClassification";
                       sCommand = sCommand + " -Identity \"" + EscapePs(popupForm.textIdentity.Text) + "\"";
                       // The new Name is the ID string, so after the reload the row's Name, taken
                       // from the Identity's last segment, equals sClassificationID.
                       sCommand = sCommand + " -Name \"" + sClassificationID + "\"";
                       sCommand = sCommand + " -RetainClassificationEnabled:$false";
                       sCommand = sCommand + " -Confirm:$false";
                       
                       // This run passes the classification list, so it is reloaded once the
                       // rename succeeds.
                       ExecPowerShellScript(sCommand, listViewMC);

                       // Selects the renamed row by its key and updates Delete from that
                       // selection.
                       btnDeleteEnable(sClassificationID);
                   }
               }
               else
               {
                   listViewMC.Focus();
               }
            }

        }

        /// <summary>
        /// Selects, focuses and scrolls to the row whose Name is sID, then turns Delete on only if
        /// some row is selected. An empty or unknown key selects nothing.
        /// </summary>
        private void btnDeleteEnable(string sID)
        {
            int iApp = listViewMC.Items.IndexOfKey(sID);

            // IndexOfKey gives -1 when no row has the key; the upper bound check keeps the index
            // inside the list.
            if (iApp > -1 && iApp < listViewMC.Items.Count)
            {
                listViewMC.Items[iApp].Selected = true;
                listViewMC.Items[iApp].Focused = true;
                listViewMC.Items[iApp].EnsureVisible();
                listViewMC.Focus();
            }

            cmdDeleteMC.Enabled = (listViewMC.SelectedItems.Count > 0);
        }

        /// <summary>
        /// Same selection step as btnDeleteEnable, but it updates Delete All from whether the list
        /// has any classification rows.
        /// </summary>
        private void btnDeleteAllEnable(string sID)
        {
            int iApp = listViewMC.Items.IndexOfKey(sID);

            if (iApp > -1 && iApp < listViewMC.Items.Count)
            {
                listViewMC.Items[iApp].Selected = true;
                listViewMC.Items[iApp].Focused = true;
                listViewMC.Items[iApp].EnsureVisible();
                listViewMC.Focus();
            }

            cmdDeleteAllMC.Enabled = (listViewMC.Items.Count > 0 && listViewMC.Items[0].Tag != null);
        }


        /// <summary>
        /// Finds the classification whose displayName equals sName in the global catalog and
        /// returns its ID as a GUID string, or "" when any step fails. The GC host comes from the
        /// rootDSE dnshostname, and the ID is read from the object through the LDAP provider.
        /// </summary>
        private string GetJustCreatedClassificationID(string sName)
        {
            string sResult = "";
            DirectoryEntry myRootDSE = null;
            DirectoryEntry entryGC = null;
            DirectoryEntry entryResult = null;
            DirectorySearcher searcherGC = null;

            try
            {
                // Each directory step is wrapped and leaves its object null on failure, and every
                // later step checks for null, so any failure ends with "".
                myRootDSE = new DirectoryEntry("GC://rootdse");
            }
            catch { }
 
            if (myRootDSE != null)
            {
                string sDnshostname = "";
                try
                {
                    // The rootDSE dnshostname names the global catalog server that the search then
                    // binds to.
                    sDnshostname = myRootDSE.Invoke("GET", new object[] { "dnshostname" }).ToString();
                }
                catch { }



                if (!string.IsNullOrEmpty(sDnshostname))
                {
                    string gcPath = "GC://" + sDnshostname;
                    try
                    {
                        entryGC = new DirectoryEntry(gcPath);
                    }
                    catch { }
                }

                if (entryGC != null)
                {
                    try
                    {
                        searcherGC = new DirectorySearcher(entryGC);
                    }
                    catch { }

                    if (searcherGC != null)
                    {

                        // The display name is escaped so that characters such as * or parentheses
                        // in a user's name match literally.
                        searcherGC.Filter = "(&(objectClass=msExchMessageClassification)(displayName=" + EscapeLdap(sName) + "))";
                        SearchResult result = null;
                        // FindOne returns the first match, so with duplicate display names an
                        // arbitrary one of them is used.
                        try { result = searcherGC.FindOne(); }
                        catch { }

                        if (result != null)
                        {
                            // The same object path is opened with the LDAP provider instead of the
                            // global catalog one before the ID is read.
                            string rPath = result.Path.Replace("GC:", "LDAP:");
                            entryResult = null;
                            try
                            {
                                entryResult = new DirectoryEntry(rPath);
                            }
                            catch { }
          
                            if (entryResult != null)
                            {
                                byte[] r = null;
                                try
                                {
                                    r = (byte[])entryResult.Properties["msExchMessageClassificationID"].Value;
                                }
                                catch { }
                                 
                                // Guid(byte[]) needs exactly 16 bytes; other lengths or a missing
                                // value leave the result "".
                                if (r != null && r.Length == 16)
                                {
                                    try
                                    {
                                        Guid gui = new Guid(r);
                                        sResult = gui.ToString().Trim();
                                    }
                                    catch { }
                                }
                            }
                            result = null; 
                        }
                    }
                }
            }

            // Each object is disposed in its own try, since any of them can still be null and the
            // call would then throw.
            try { entryResult.Dispose(); } catch { }
            try { searcherGC.Dispose(); } catch { }
            try { entryGC.Dispose(); } catch { }
            try { myRootDSE.Dispose(); } catch { }

            return sResult;
        }



        /// <summary>
        /// Removes the selected classification by its full Identity after a Yes. On No it reselects
        /// the same row by key; in both cases Delete All is updated last.
        /// </summary>
        private void cmdDeleteMC_Click(object sender, EventArgs e)
        {
            string sID = "";
            if (listViewMC.SelectedItems.Count > 0)
            {
                DialogResult dlgResult = MessageBox.Show("Are you sure you want to perform this action?\n" + 
                    "Removing Message Classification '" + listViewMC.SelectedItems[0].Text + "'", 
                    Program.sSetupTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                if (dlgResult == DialogResult.Yes)
                {
                    StartAction();
                    // The Tag holds the full Identity, escaped because it sits inside double
                    // quotes in the script text.
                    string sCommand = "Remove-MessageClassification -Identity \"";
                    sCommand += EscapePs(Convert.ToString(listViewMC.SelectedItems[0].Tag)) + "\"";
	                sCommand += " -Confirm:$false";

                    ExecPowerShellScript(sCommand, listViewMC);

                    EndAction();
                }
                else
                {
                    try
                    {
                        // The row key is read in a try so a lost selection leaves sID empty.
                        sID = listViewMC.SelectedItems[0].Name;
                    }
                    catch { }

                    btnDeleteEnable(sID);
                }
           }

            // After a removal sID is still "", so this call selects nothing and only updates
            // Delete All from the reloaded list.
            btnDeleteAllEnable(sID);

        }

        private void listViewMC_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Delete follows the selection of a classification row: deselecting it turns it off
            // again.
            cmdDeleteMC.Enabled = e.IsSelected && e.Item.Tag != null;
        }

        private void cmdExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void listViewMC_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            HandleColumnClick(e.Column, lvwColumnSorterMC, listViewMC);
        }



        /// <summary>
        /// Binds to the directory object with the given GUID through the LDAP GUID path form and
        /// returns its distinguishedName. Failures are not caught here and reach the caller.
        /// </summary>
        public static string ConvertGuidToDn(string GUID)
        {
            DirectoryEntry guidDe = new DirectoryEntry("LDAP://<GUID=" + GUID + ">");
            return guidDe.Properties["distinguishedName"].Value.ToString();
        }

        public static bool Exists(string objectPath)
        {
            bool found = false;

            if (DirectoryEntry.Exists("LDAP://" + objectPath))
            {
                found = true;
            }

            return found;
        }


        /// <summary>
        /// Formats bytes as one "0x" prefix followed by two upper-case hex digits per byte; {0x3C,
        /// 0x0A} gives "0x3C0A" in a char array of 2 + 2 per byte.
        /// </summary>
        private static string HexStr(byte[] p)
        {
            char[] r = new char[p.Length * 2 + 2];
            r[0] = '0';
            r[1] = 'x';
            byte b; int i = 0, j = 2;
            while (i < p.Length)
            {
                b = ((byte)(p[i] >> 4));
                // A nibble above 9 gets 0x37, turning 10..15 into 'A'..'F'; 0..9 get 0x30 for
                // '0'..'9'.
                r[j] = (char)(b > 9 ? b + 0x37 : b + 0x30);
                b = ((byte)(p[i] & 0xF));
                r[++j] = (char)(b > 9 ? b + 0x37 : b + 0x30);
                i++; j++;
            }
            return new string(r);
        }

        /// <summary>
        /// Gives "0xHH " per byte with a trailing space, so {0x3C, 0x0A} gives "0x3C 0x0A "; a null
        /// array gives "".
        /// </summary>
        private static string GetOctetString(byte[] bytes)
        {

            System.Text.StringBuilder hexString = new System.Text.StringBuilder();

            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    hexString.AppendFormat("0x{0} ", bytes[i].ToString("X2"));
                }
            }

            return hexString.ToString();

        }


        /// <summary>
        /// Searches the global catalog for all classifications whose displayName starts with
        /// "From:" and reads each one's ID through LDAP, turning it into GetOctetString text.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            DirectoryEntry myRootDSE = null;
            DirectoryEntry entryGC = null;
            DirectorySearcher SearcherGC = null;

            SearchResultCollection resultCol = null;

            DirectoryEntry entryResult = null;

            try
            {
                myRootDSE = new DirectoryEntry("GC://rootdse");
            }
            catch { }

            if (myRootDSE != null)
            {
                string sDnshostname = "";
                try
                {
                    sDnshostname = myRootDSE.Invoke("GET", new object[] { "dnshostname" }).ToString();
                }
                catch { }



                if (!string.IsNullOrEmpty(sDnshostname))
                {
                    string gcPath = "GC://" + sDnshostname;
                    try
                    {
                        entryGC = new DirectoryEntry(gcPath);
                    }
                    catch { }
                }

                if (entryGC != null)
                {
                    try
                    {
                        SearcherGC = new DirectorySearcher(entryGC);
                    }
                    catch { }

                    if (SearcherGC != null)
                    {

                        // The trailing * makes this a prefix match on the display name.
                        SearcherGC.Filter = "(&(objectClass=msExchMessageClassification)(displayName=From:*))";
                        try { resultCol = SearcherGC.FindAll(); }
                        catch { }

                        if (resultCol != null)
                        {
                            foreach (SearchResult result in resultCol)
                            {
                                string rPath = result.Path.Replace("GC:", "LDAP:");

                                entryResult = null;
                                try
                                {

                                    entryResult = new DirectoryEntry(rPath);
                                }
                                catch { }

                                if (entryResult != null)
                                {
                                    byte[] r = null;
                                    try
                                    {
                                        r = (byte[])entryResult.Properties["msExchMessageClassificationID"].Value;
                                    }
                                    catch { }

                                    if (r != null)
                                    {
                                        string sBytes = GetOctetString(r);
                                    }

                                }
                            }
                            resultCol = null;
                        }
                    }
                }
            }
            try
            {
                entryResult.Dispose();
            }
            catch { }

            try
            {
                SearcherGC.Dispose();
            }
            catch { }

            try
            {
                entryGC.Dispose();
            }
            catch { }

            try
            {
                myRootDSE.Dispose();
            }
            catch { }
        }

        /// <summary>
        /// Runs each display-name lookup once with a fixed name.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            GetFromAddress1("ZZZZ4565f0cf-7f3d-4c5c-9707-c5ee6bb75ec0");
            GetFromAddress2("4565f0cf-7f3d-4c5c-9707-c5ee6bb75ec0");
        }



        /// <summary>
        /// Binds directly to the classification object named CN=sN under a fixed container path in
        /// the configuration naming context on the rootDSE host, and returns its displayName. Null
        /// or empty input, or any failure, gives "".
        /// </summary>
        private string GetFromAddress1(string sN)
        {
            string sAddress = "";

            if (!string.IsNullOrEmpty(sN))
            {
                DirectoryEntry myRootDSE = null;
                DirectoryEntry entryResult = null;


                try
                {
                    myRootDSE = new DirectoryEntry("LDAP://rootdse");
                }
                catch { }

                if (myRootDSE != null)
                {
                    string sDnshostname = "";
                    string sConfigurationNamingContext = "";
                    try
                    {
                        sDnshostname = myRootDSE.Invoke("GET", new object[] { "dnshostname" }).ToString();
                        sConfigurationNamingContext = myRootDSE.Invoke("GET", new object[] { "configurationNamingContext" }).ToString();
                    }
                    catch { }

                    if (!string.IsNullOrEmpty(sDnshostname) && !string.IsNullOrEmpty(sConfigurationNamingContext))
                    {
                        // The path joins the host, the CN, the fixed container chain and the
                        // configuration naming context; both rootDSE values must be present before
                        // it is built.
                        string rPath = "LDAP://" + sDnshostname + "/CN=" + sN; 
                        rPath += ",CN=Default,CN=Message Classifications,CN=Transport Settings,CN=First Organization,CN=Microsoft Exchange,CN=Services,";
                        rPath += sConfigurationNamingContext;

                        try
                        {
                            entryResult = new DirectoryEntry(rPath);
                        }
                        catch { }

                        if (entryResult != null)
                        {
                            try
                            {
                                sAddress = entryResult.Properties["displayName"].Value.ToString();
                            }
                            catch { }
                        }
                    }

                    try { entryResult.Dispose(); }
                    catch { }

                    try { myRootDSE.Dispose(); }
                    catch { }
                }
            }

            return sAddress;
        }


        /// <summary>
        /// Scans every "From:" classification in the global catalog and returns the displayName of
        /// the first one whose ID, as a GUID string, equals sN ignoring case; no match or any
        /// failure gives "".
        /// </summary>
        private string GetFromAddress2(string sN)
        {
            string sAddress = "";

            if (!string.IsNullOrEmpty(sN))
            {
        
                DirectoryEntry myRootDSE = null;
                DirectoryEntry entryGC = null;
                DirectorySearcher SearcherGC = null;

                SearchResultCollection resultCol = null;

                DirectoryEntry entryResult = null;

                try
                {
                    myRootDSE = new DirectoryEntry("GC://rootdse");
                }
                catch { }

                if (myRootDSE != null)
                {
                    string sDnshostname = "";
                    try
                    {
                        sDnshostname = myRootDSE.Invoke("GET", new object[] { "dnshostname" }).ToString();
                    }
                    catch { }



                    if (!string.IsNullOrEmpty(sDnshostname))
                    {
                        string gcPath = "GC://" + sDnshostname;
                        try
                        {
                            entryGC = new DirectoryEntry(gcPath);
                        }
                        catch { }
                    }

                    if (entryGC != null)
                    {
                        try
                        {
                            SearcherGC = new DirectorySearcher(entryGC);
                        }
                        catch { }

                        if (SearcherGC != null)
                        {

                            SearcherGC.Filter = "(&(objectClass=msExchMessageClassification)(displayName=From:*))";
                            try { resultCol = SearcherGC.FindAll(); }
                            catch { }

                            if (resultCol != null)
                            {
                                foreach (SearchResult result in resultCol)
                                {
                                    string rPath = result.Path.Replace("GC:", "LDAP:");

                                    entryResult = null;
                                    try
                                    {

                                        entryResult = new DirectoryEntry(rPath);
                                    }
                                    catch { }

                                    if (entryResult != null)
                                    {
                                        byte[] r = null;
                                        try
                                        {
                                            r = (byte[])entryResult.Properties["msExchMessageClassificationID"].Value;
                                        }
                                        catch { }

                                        // Only 16-byte IDs can become a Guid; other values are
                                        // skipped.
                                        if (r != null && r.Length == 16)
                                        {
                                                
                                            string sIdent = "";
                                            try
                                            {
                                                Guid gui = new Guid(r);
                                                sIdent = gui.ToString().Trim();
                                            }
                                            catch { }

                                            // Guid.ToString gives the hyphenated 36-character
                                            // form, so sN must be in that form to match; the
                                            // compare ignores case.
                                            if (string.Compare(sIdent, sN, true) == 0)
                                            {
                                                try
                                                {
                                                    sAddress = entryResult.Properties["displayName"].Value.ToString();
                                                    // The scan stops at the first match, even if reading
                                                    // its displayName failed.
                                                    break;

                                                }
                                                catch { break; }
                                           }
                                        }  
                                    }
                                }
                                resultCol = null;
                            }
                        }
                    }
                }

                try
                {
                    entryResult.Dispose();
                }
                catch { }

                try
                {
                    SearcherGC.Dispose();
                }
                catch { }

                try
                {
                    entryGC.Dispose();
                }
                catch { }

                try
                {
                    myRootDSE.Dispose();
                }
                catch { }
            }

            return sAddress;

        }

        /// <summary>
        /// Removes every row in the classification list after one Yes, running one command per row
        /// through ExecPowerShellScript, then updates Delete All.
        /// </summary>
        private void cmdDeleteAllMC_Click(object sender, EventArgs e)
        {
            string sID = "";
            DialogResult dlgResult = MessageBox.Show("Are you sure you want to perform this action?\n" +
                    "Removing All Message Classifications.",
                    Program.sSetupTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

            if (dlgResult == DialogResult.Yes)
            {
                StartAction();
                // One Remove-MessageClassification is run per row, each using the row's full
                // Identity from Tag. The rows are copied first, as each run reloads the list.
                foreach (ListViewItem lvi in new System.Collections.ArrayList(listViewMC.Items))
                {
                    string sCommand = "Remove-MessageClassification -Identity \"";
                    sCommand += EscapePs(Convert.ToString(lvi.Tag)) + "\"";
                    sCommand += " -Confirm:$false";

                    ExecPowerShellScript(sCommand, listViewMC);
                }
                EndAction();
            }
            else
            {
                // On No the selected row's key is read so btnDeleteAllEnable selects that row
                // again; with no selection, indexing throws and sID stays "".
                try
                {
                    sID = listViewMC.SelectedItems[0].Name;
                }
                catch { }
            }

            btnDeleteAllEnable(sID);
        }

        /// <summary>
        /// Disposes the designer's component container, which holds the image list, before the base
        /// form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and wires all controls. The code depends on the image keys "uparrow", "downarrow"
        /// and "ta", on listViewTA's columns Identity, Status and Priority in that order, and on
        /// textBoxErr being hidden over the same area as listViewTA. Delete, Delete All, Enable and
        /// Prioritize start disabled, and the priority box starts at 1..99 until a reload narrows
        /// it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.groupBoxTA = new System.Windows.Forms.GroupBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.cmdPrioritizeTA = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.numericUpDownPriorityTA = new System.Windows.Forms.NumericUpDown();
            this.cmdEnableTA = new System.Windows.Forms.Button();
            this.cmdInstallTA = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.textBoxErr = new System.Windows.Forms.TextBox();
            this.listViewTA = new System.Windows.Forms.ListView();
            this.columnHeaderIdentity = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderEnabled = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderPriority = new System.Windows.Forms.ColumnHeader();
            this.ImageList2 = new System.Windows.Forms.ImageList(this.components);
            this.cmdRefreshTA = new System.Windows.Forms.Button();
            this.StatusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.ToolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.ToolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.ToolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.cmdDeleteMC = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.cmdAddMC = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.listViewMC = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.cmdRefreshMC = new System.Windows.Forms.Button();
            this.cmdExit = new System.Windows.Forms.Button();
            this.cmdDeleteAllMC = new System.Windows.Forms.Button();
            this.groupBoxTA.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPriorityTA)).BeginInit();
            this.groupBox3.SuspendLayout();
            this.StatusStrip1.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxTA
            // 
            this.groupBoxTA.Controls.Add(this.pictureBox1);
            this.groupBoxTA.Controls.Add(this.cmdPrioritizeTA);
            this.groupBoxTA.Controls.Add(this.label5);
            this.groupBoxTA.Controls.Add(this.numericUpDownPriorityTA);
            this.groupBoxTA.Controls.Add(this.cmdEnableTA);
            this.groupBoxTA.Controls.Add(this.cmdInstallTA);
            this.groupBoxTA.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBoxTA.Location = new System.Drawing.Point(7, 3);
            this.groupBoxTA.Name = "groupBoxTA";
            this.groupBoxTA.Size = new System.Drawing.Size(420, 51);
            this.groupBoxTA.TabIndex = 108;
            this.groupBoxTA.TabStop = false;
            this.groupBoxTA.Text = "Transport Agent";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(11, 20);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(18, 22);
            this.pictureBox1.TabIndex = 115;
            this.pictureBox1.TabStop = false;
            // 
            // cmdPrioritizeTA
            // 
            this.cmdPrioritizeTA.Enabled = false;
            this.cmdPrioritizeTA.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdPrioritizeTA.Location = new System.Drawing.Point(331, 19);
            this.cmdPrioritizeTA.Name = "cmdPrioritizeTA";
            this.cmdPrioritizeTA.Size = new System.Drawing.Size(75, 23);
            this.cmdPrioritizeTA.TabIndex = 130;
            this.cmdPrioritizeTA.Text = "Prioritize";
            this.cmdPrioritizeTA.UseVisualStyleBackColor = true;
            this.cmdPrioritizeTA.Click += new System.EventHandler(this.cmdPrioritizeTA_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(242, 23);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(41, 13);
            this.label5.TabIndex = 113;
            this.label5.Text = "Priority:";
            // 
            // numericUpDownPriorityTA
            // 
            this.numericUpDownPriorityTA.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericUpDownPriorityTA.Location = new System.Drawing.Point(284, 20);
            this.numericUpDownPriorityTA.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numericUpDownPriorityTA.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownPriorityTA.Name = "numericUpDownPriorityTA";
            this.numericUpDownPriorityTA.Size = new System.Drawing.Size(39, 20);
            this.numericUpDownPriorityTA.TabIndex = 120;
            this.numericUpDownPriorityTA.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownPriorityTA.ValueChanged += new System.EventHandler(this.numericUpDownPriorityTA_ValueChanged);
            // 
            // cmdEnableTA
            // 
            this.cmdEnableTA.Enabled = false;
            this.cmdEnableTA.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdEnableTA.Location = new System.Drawing.Point(146, 19);
            this.cmdEnableTA.Name = "cmdEnableTA";
            this.cmdEnableTA.Size = new System.Drawing.Size(75, 23);
            this.cmdEnableTA.TabIndex = 110;
            this.cmdEnableTA.Text = "Enable";
            this.cmdEnableTA.UseVisualStyleBackColor = true;
            this.cmdEnableTA.Click += new System.EventHandler(this.cmdEnableTA_Click);
            // 
            // cmdInstallTA
            // 
            this.cmdInstallTA.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdInstallTA.Location = new System.Drawing.Point(44, 19);
            this.cmdInstallTA.Name = "cmdInstallTA";
            this.cmdInstallTA.Size = new System.Drawing.Size(75, 23);
            this.cmdInstallTA.TabIndex = 100;
            this.cmdInstallTA.Text = "Install";
            this.cmdInstallTA.UseVisualStyleBackColor = true;
            this.cmdInstallTA.Click += new System.EventHandler(this.cmdInstallTA_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.textBoxErr);
            this.groupBox3.Controls.Add(this.listViewTA);
            this.groupBox3.Controls.Add(this.cmdRefreshTA);
            this.groupBox3.Location = new System.Drawing.Point(6, 60);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(420, 140);
            this.groupBox3.TabIndex = 112;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "All Transport Agents";
            // 
            // textBoxErr
            // 
            this.textBoxErr.Location = new System.Drawing.Point(6, 20);
            this.textBoxErr.Multiline = true;
            this.textBoxErr.Name = "textBoxErr";
            this.textBoxErr.ReadOnly = true;
            this.textBoxErr.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxErr.Size = new System.Drawing.Size(402, 85);
            this.textBoxErr.TabIndex = 110;
            this.textBoxErr.TabStop = false;
            this.textBoxErr.Visible = false;
            // 
            // listViewTA
            // 
            this.listViewTA.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.listViewTA.BackColor = System.Drawing.SystemColors.Control;
            this.listViewTA.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderIdentity,
            this.columnHeaderEnabled,
            this.columnHeaderPriority});
            this.listViewTA.FullRowSelect = true;
            this.listViewTA.Location = new System.Drawing.Point(5, 19);
            this.listViewTA.MultiSelect = false;
            this.listViewTA.Name = "listViewTA";
            this.listViewTA.Size = new System.Drawing.Size(403, 86);
            this.listViewTA.SmallImageList = this.ImageList2;
            this.listViewTA.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listViewTA.TabIndex = 109;
            this.listViewTA.TabStop = false;
            this.listViewTA.UseCompatibleStateImageBehavior = false;
            this.listViewTA.View = System.Windows.Forms.View.Details;
            this.listViewTA.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listViewTA_ColumnClick);
            this.listViewTA.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewTA_ItemSelectionChanged);
            // 
            // columnHeaderIdentity
            // 
            this.columnHeaderIdentity.Text = "Identity";
            this.columnHeaderIdentity.Width = 220;
            // 
            // columnHeaderEnabled
            // 
            this.columnHeaderEnabled.Text = "Status";
            this.columnHeaderEnabled.Width = 81;
            // 
            // columnHeaderPriority
            // 
            this.columnHeaderPriority.Text = "Priority";
            this.columnHeaderPriority.Width = 81;
            // 
            // ImageList2
            // 
            this.ImageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageList2.ImageStream")));
            this.ImageList2.TransparentColor = System.Drawing.Color.White;
            this.ImageList2.Images.SetKeyName(0, "user");
            this.ImageList2.Images.SetKeyName(1, "userdisabled");
            this.ImageList2.Images.SetKeyName(2, "group");
            this.ImageList2.Images.SetKeyName(3, "pf");
            this.ImageList2.Images.SetKeyName(4, "contact");
            this.ImageList2.Images.SetKeyName(5, "uparrow");
            this.ImageList2.Images.SetKeyName(6, "downarrow");
            this.ImageList2.Images.SetKeyName(7, "emaildomain");
            this.ImageList2.Images.SetKeyName(8, "ta");
            // 
            // cmdRefreshTA
            // 
            this.cmdRefreshTA.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdRefreshTA.Location = new System.Drawing.Point(332, 111);
            this.cmdRefreshTA.Name = "cmdRefreshTA";
            this.cmdRefreshTA.Size = new System.Drawing.Size(75, 23);
            this.cmdRefreshTA.TabIndex = 140;
            this.cmdRefreshTA.Text = "Refresh";
            this.cmdRefreshTA.UseVisualStyleBackColor = true;
            this.cmdRefreshTA.Click += new System.EventHandler(this.cmdRefreshTA_Click);
            // 
            // StatusStrip1
            // 
            this.StatusStrip1.AllowMerge = false;
            this.StatusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelStatus,
            this.ToolStripStatusLabel3,
            this.ToolStripStatusLabel1,
            this.ToolStripStatusLabel2});
            this.StatusStrip1.Location = new System.Drawing.Point(0, 431);
            this.StatusStrip1.Name = "StatusStrip1";
            this.StatusStrip1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.StatusStrip1.Size = new System.Drawing.Size(438, 22);
            this.StatusStrip1.SizingGrip = false;
            this.StatusStrip1.TabIndex = 114;
            this.StatusStrip1.Text = "StatusStrip1";
            // 
            // toolStripStatusLabelStatus
            // 
            this.toolStripStatusLabelStatus.AutoSize = false;
            this.toolStripStatusLabelStatus.BackColor = System.Drawing.Color.Red;
            this.toolStripStatusLabelStatus.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.toolStripStatusLabelStatus.Name = "toolStripStatusLabelStatus";
            this.toolStripStatusLabelStatus.Size = new System.Drawing.Size(82, 17);
            this.toolStripStatusLabelStatus.Text = " Stopped";
            // 
            // ToolStripStatusLabel3
            // 
            this.ToolStripStatusLabel3.AutoSize = false;
            this.ToolStripStatusLabel3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.ToolStripStatusLabel3.Margin = new System.Windows.Forms.Padding(0);
            this.ToolStripStatusLabel3.Name = "ToolStripStatusLabel3";
            this.ToolStripStatusLabel3.Size = new System.Drawing.Size(108, 22);
            this.ToolStripStatusLabel3.Text = "Version:";
            // 
            // ToolStripStatusLabel1
            // 
            this.ToolStripStatusLabel1.Name = "ToolStripStatusLabel1";
            this.ToolStripStatusLabel1.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.ToolStripStatusLabel1.Size = new System.Drawing.Size(103, 17);
            this.ToolStripStatusLabel1.Spring = true;
            this.ToolStripStatusLabel1.Text = "     GarnoVo 2011";
            this.ToolStripStatusLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ToolStripStatusLabel2
            // 
            this.ToolStripStatusLabel2.AutoSize = false;
            this.ToolStripStatusLabel2.IsLink = true;
            this.ToolStripStatusLabel2.Name = "ToolStripStatusLabel2";
            this.ToolStripStatusLabel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.ToolStripStatusLabel2.Size = new System.Drawing.Size(130, 17);
            this.ToolStripStatusLabel2.Tag = "http://www.garnovo.example";
            this.ToolStripStatusLabel2.Text = "www.garnovo.example";
            this.ToolStripStatusLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.ToolStripStatusLabel2.Click += new System.EventHandler(this.ToolStripStatusLabel2_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.cmdDeleteAllMC);
            this.groupBox4.Controls.Add(this.cmdDeleteMC);
            this.groupBox4.Controls.Add(this.button2);
            this.groupBox4.Controls.Add(this.cmdAddMC);
            this.groupBox4.Controls.Add(this.button1);
            this.groupBox4.Controls.Add(this.listViewMC);
            this.groupBox4.Controls.Add(this.cmdRefreshMC);
            this.groupBox4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox4.Location = new System.Drawing.Point(7, 206);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(420, 172);
            this.groupBox4.TabIndex = 115;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Message Classifications ";
            // 
            // cmdDeleteMC
            // 
            this.cmdDeleteMC.Enabled = false;
            this.cmdDeleteMC.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdDeleteMC.Location = new System.Drawing.Point(86, 139);
            this.cmdDeleteMC.Name = "cmdDeleteMC";
            this.cmdDeleteMC.Size = new System.Drawing.Size(75, 23);
            this.cmdDeleteMC.TabIndex = 160;
            this.cmdDeleteMC.Text = "Delete";
            this.cmdDeleteMC.UseVisualStyleBackColor = true;
            this.cmdDeleteMC.Click += new System.EventHandler(this.cmdDeleteMC_Click);
            // 
            // button2
            // 
            this.button2.Enabled = false;
            this.button2.Location = new System.Drawing.Point(134, 158);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 118;
            this.button2.Text = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Visible = false;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // cmdAddMC
            // 
            this.cmdAddMC.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdAddMC.Location = new System.Drawing.Point(5, 139);
            this.cmdAddMC.Name = "cmdAddMC";
            this.cmdAddMC.Size = new System.Drawing.Size(75, 23);
            this.cmdAddMC.TabIndex = 150;
            this.cmdAddMC.Text = "Add";
            this.cmdAddMC.UseVisualStyleBackColor = true;
            this.cmdAddMC.Click += new System.EventHandler(this.cmdAddMC_Click);
            // 
            // button1
            // 
            this.button1.Enabled = false;
            this.button1.Location = new System.Drawing.Point(68, 158);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 117;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // listViewMC
            // 
            this.listViewMC.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.listViewMC.BackColor = System.Drawing.SystemColors.Control;
            this.listViewMC.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.listViewMC.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listViewMC.FullRowSelect = true;
            this.listViewMC.Location = new System.Drawing.Point(5, 19);
            this.listViewMC.MultiSelect = false;
            this.listViewMC.Name = "listViewMC";
            this.listViewMC.Size = new System.Drawing.Size(403, 114);
            this.listViewMC.SmallImageList = this.ImageList2;
            this.listViewMC.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listViewMC.TabIndex = 109;
            this.listViewMC.TabStop = false;
            this.listViewMC.UseCompatibleStateImageBehavior = false;
            this.listViewMC.View = System.Windows.Forms.View.Details;
            this.listViewMC.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listViewMC_ColumnClick);
            this.listViewMC.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewMC_ItemSelectionChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Display Name";
            this.columnHeader1.Width = 250;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "ClassificationID";
            this.columnHeader2.Width = 135;
            // 
            // cmdRefreshMC
            // 
            this.cmdRefreshMC.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdRefreshMC.Location = new System.Drawing.Point(331, 139);
            this.cmdRefreshMC.Name = "cmdRefreshMC";
            this.cmdRefreshMC.Size = new System.Drawing.Size(75, 23);
            this.cmdRefreshMC.TabIndex = 108;
            this.cmdRefreshMC.Text = "Refresh";
            this.cmdRefreshMC.UseVisualStyleBackColor = true;
            this.cmdRefreshMC.Click += new System.EventHandler(this.cmdRefreshMC_Click);
            // 
            // cmdExit
            // 
            this.cmdExit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdExit.Location = new System.Drawing.Point(338, 394);
            this.cmdExit.Name = "cmdExit";
            this.cmdExit.Size = new System.Drawing.Size(75, 23);
            this.cmdExit.TabIndex = 116;
            this.cmdExit.Text = "Exit";
            this.cmdExit.UseVisualStyleBackColor = true;
            this.cmdExit.Click += new System.EventHandler(this.cmdExit_Click);
            // 
            // cmdDeleteAllMC
            // 
            this.cmdDeleteAllMC.Enabled = false;
            this.cmdDeleteAllMC.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdDeleteAllMC.Location = new System.Drawing.Point(167, 139);
            this.cmdDeleteAllMC.Name = "cmdDeleteAllMC";
            this.cmdDeleteAllMC.Size = new System.Drawing.Size(75, 23);
            this.cmdDeleteAllMC.TabIndex = 119;
            this.cmdDeleteAllMC.Text = "Delete All";
            this.cmdDeleteAllMC.UseVisualStyleBackColor = true;
            this.cmdDeleteAllMC.Click += new System.EventHandler(this.cmdDeleteAllMC_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(438, 453);
            this.Controls.Add(this.cmdExit);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.StatusStrip1);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBoxTA);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.groupBoxTA.ResumeLayout(false);
            this.groupBoxTA.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPriorityTA)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.StatusStrip1.ResumeLayout(false);
            this.StatusStrip1.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
	}
}
