using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ChooseFromSetup;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ChooseFromSetup.Tests
{
	// Starts Form1 as Program does, on a state file of the test's own, and clicks through it,
	// answering the dialogs that open.
	public abstract class FormTest : IDisposable
	{
		protected static readonly string[] Agents = { "agent|Transport Rule Agent|True", "agent|ChooseFrom|True", "agent|Malware Agent|False" };
		protected static readonly string[] Classifications =
		{
			"classification|Confidential|Confidential|In confidence|00000000-0000-0000-0000-000000000001|True",
			"classification|Sales|From: sales@example.com|Sales|00000000-0000-0000-0000-000000000002|True",
			"classification|Boss|From: boss@example.com|The boss|00000000-0000-0000-0000-000000000003|True",
		};
		protected static readonly Action<Form> Yes = f => f.DialogResult = DialogResult.Yes, No = f => f.DialogResult = DialogResult.No;

		protected readonly string sState = Path.GetTempFileName();
		protected Form1 form;

		protected FormTest()
		{
			Environment.SetEnvironmentVariable("EXCHANGE_STANDIN_STATE", sState);
		}

		protected void Start(params string[] lines)
		{
			File.WriteAllLines(sState, lines);
			form = new Form1();
			form.Show();
			Application.DoEvents();
		}

		protected T Get<T>(string name)
		{
			return Get<T>(form, name);
		}

		protected static T Get<T>(Form owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		// Each row as its cells joined by "|".
		protected string[] Rows(string list)
		{
			return Get<ListView>(list).Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
		}

		protected string[] State()
		{
			return File.ReadAllLines(sState);
		}

		// Clicks the button, and answers each dialog that opens, in turn, with the next answer.
		protected void Click(string button, params Action<Form>[] answers)
		{
			Queue<Action<Form>> pending = new Queue<Action<Form>>(answers);
			HashSet<Form> seen = new HashSet<Form>();
			string sUnexpected = null;
			int iTicks = 0;
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				List<Form> dialogs = Application.OpenForms.Cast<Form>().Where(f => !(f is Form1) && f.Visible).ToList();
				Form dialog = dialogs.FirstOrDefault(f => seen.Add(f));
				// The answer runs after this tick, as a dialog that it opens would hold back the next.
				Action<Form> answer = (dialog != null && pending.Count > 0) ? pending.Dequeue() : null;
				if (answer != null) dialog.BeginInvoke((Action)(() => answer(dialog)));
				else if (dialog != null || ++iTicks > 100)
				{
					// A dialog that no answer was meant for, or one left open: close them all.
					sUnexpected = string.Join(", ", dialogs.Select(f => f.Text));
					dialogs.ForEach(f => f.DialogResult = DialogResult.Cancel);
				}
			};
			timer.Start();
			Get<Button>(button).PerformClick();
			timer.Dispose();
			Assert.Empty(pending);
			Assert.Null(sUnexpected);
		}

		protected void ClickHeader(string list, int column)
		{
			typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Get<ListView>(list), new object[] { new ColumnClickEventArgs(column) });
		}

		protected static string Message(Form messageBox)
		{
			return (string)messageBox.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(messageBox);
		}

		public void Dispose()
		{
			form.Dispose();
			File.Delete(sState);
		}
	}
}
