/*
 * Drives the main form's message-classification list through its buttons and Form2, checking both
 * the rows shown and the state lines written back. Each test seeds the state with Start and acts
 * through Click, passing handlers for any dialog that opens. It then compares the rows of
 * listViewMC, each a display name and ID joined by a bar, and the saved lines with what it
 * expects.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ChooseFromSetup.Tests
{
	public class MessageClassificationTests : FormTest
	{
		/// <summary>
		/// Builds a handler that fills Form2's three boxes and presses OK; the Add test shows that
		/// the typed name is not saved, because the ID takes its place.
		/// </summary>
		static Action<Form> Fill(string sName, string sDisplayName, string sSenderDescription)
		{
			return f =>
			{
				Get<TextBox>(f, "textIdentity").Text = sName;
				Get<TextBox>(f, "textEffectiveDisplayName").Text = sDisplayName;
				Get<TextBox>(f, "textSenderDescription").Text = sSenderDescription;
				Get<Button>(f, "cmdOK").PerformClick();
			};
		}

		[Fact]
		public void RefreshShowsAChangeMadeByHand()
		{
			// The first Classifications entry gives no row, so the list starts empty; the full set
			// written behind the form's back appears only once refresh reads it again.
			Start(Classifications[0]);
			Assert.Empty(Rows("listViewMC"));

			File.WriteAllLines(sState, Classifications);
			Click("cmdRefreshMC");

			// Rows are ordered by display name, so boss comes before sales.
			Assert.Equal(new[] { "From: boss@example.com|00000000-0000-0000-0000-000000000003", "From: sales@example.com|00000000-0000-0000-0000-000000000002" }, Rows("listViewMC"));
		}

		[Fact]
		public void AddCreatesTheClassificationNamedAfterItsIDAndSelectsIt()
		{
			Start(Classifications);

			Click("cmdAddMC", Fill("Support", "From: support@example.com", "Support desk"));

			ListViewItem added = Get<ListView>("listViewMC").SelectedItems.Cast<ListViewItem>().Single();
			Assert.Equal("From: support@example.com", added.Text);
			// The ID is generated by the form, so it is read back from the second column rather
			// than predicted.
			string sID = added.SubItems[1].Text;
			// A saved line holds classification, name, display name, sender description, ID and a
			// False flag, with the ID in both the name and ID fields.
			Assert.Contains("classification|" + sID + "|From: support@example.com|Support desk|" + sID + "|False", State());
			Assert.True(Get<Button>("cmdDeleteMC").Enabled);
		}

		[Fact]
		public void AddKeepsQuotesDollarsAndFilterCharacters()
		{
			Start(Classifications[1]);

			// Quotes, a dollar sign, a backtick, a curly quote and an asterisk must survive
			// unchanged; since the name is replaced by the ID, only the display name and
			// description carry them into the line.
			Click("cmdAddMC", Fill("a\"b$c`d\u201Ce", "From: sales@example.co*", "$x \"y\""));

			string sAdded = State()[1];
			// Field 4 of the bar-separated line is the ID.
			string sID = sAdded.Split('|')[4];
			Assert.Equal("classification|" + sID + "|From: sales@example.co*|$x \"y\"|" + sID + "|False", sAdded);
		}

		[Fact]
		public void Form2RefusesEmptyBoxesAndListedDisplayNames()
		{
			Start(Classifications);
			string sMessage = null;
			// A refused OK raises a message box while Form2 stays open, so refused reads and
			// dismisses the box, then cancel closes Form2 so that Click can return.
			Action<Form> refused = f => { sMessage = Message(f); f.DialogResult = DialogResult.OK; };
			Action<Form> cancel = f => Application.OpenForms.Cast<Form>().Single(o => o is Form2).DialogResult = DialogResult.Cancel;

			Click("cmdAddMC", Fill("Support", "From: support@example.com", ""), f => { refused(f); cancel(f); });
			Assert.Equal("Please enter a Sender Description.", sMessage);

			// The duplicate check ignores case: BOSS matches the listed boss entry.
			Click("cmdAddMC", Fill("Support", "From: BOSS@example.com", "Support desk"), f => { refused(f); cancel(f); });
			Assert.Equal("The Display Name 'From: BOSS@example.com' is already listed.", sMessage);

			Click("cmdAddMC", f => Get<Button>(f, "cmdCancel").PerformClick());
			// Neither a refusal nor Cancel writes anything.
			Assert.Equal(Classifications, State());
		}

		[Fact]
		public void DeleteRemovesTheSelectedClassificationAfterYesOnly()
		{
			Start(Classifications);
			Get<ListView>("listViewMC").Items[0].Selected = true;

			// Answering No keeps the selection and leaves the button enabled.
			Click("cmdDeleteMC", No);
			Assert.True(Get<ListView>("listViewMC").Items[0].Selected);
			Assert.True(Get<Button>("cmdDeleteMC").Enabled);

			Click("cmdDeleteMC", Yes);
			Assert.Equal(new[] { "From: sales@example.com|00000000-0000-0000-0000-000000000002" }, Rows("listViewMC"));
			// Row 0 is boss, the third entry, so only the first two lines remain.
			Assert.Equal(new[] { Classifications[0], Classifications[1] }, State());
		}

		[Fact]
		public void DeleteAllRemovesEveryListedClassification()
		{
			// Adds an entry flagged True; after Delete All, only the first entry, which never had
			// a row, remains.
			Start(Classifications.Concat(new[] { "classification|Help|From: help@example.com|Help|00000000-0000-0000-0000-000000000004|True" }).ToArray());

			Click("cmdDeleteAllMC", Yes);

			Assert.Empty(Rows("listViewMC"));
			Assert.Equal(new[] { Classifications[0] }, State());
			Assert.False(Get<Button>("cmdDeleteAllMC").Enabled);
		}

		[Fact]
		public void HeaderClicksSortAndReverseWithTheArrow()
		{
			Start(Classifications);

			// Sorting by the ID column puts 002 (sales) above 003 (boss) and marks the column with
			// an up arrow; a second click reverses the order, shows the down arrow, and leaves the
			// other columns without an image.
			ClickHeader("listViewMC", 1);
			Assert.Equal("From: sales@example.com|00000000-0000-0000-0000-000000000002", Rows("listViewMC")[0]);
			Assert.Equal("uparrow", Get<ListView>("listViewMC").Columns[1].ImageKey);

			ClickHeader("listViewMC", 1);
			Assert.Equal("From: boss@example.com|00000000-0000-0000-0000-000000000003", Rows("listViewMC")[0]);
			Assert.Equal("downarrow", Get<ListView>("listViewMC").Columns[1].ImageKey);
			Assert.Equal("", Get<ListView>("listViewMC").Columns[0].ImageKey);
		}

		[Fact]
		public void ExistsAndConvertGuidToDnReachTheDirectory()
		{
			Start(Classifications);
			string sDN = "CN=Boss,CN=Default,CN=Message Classifications,CN=Transport Settings,CN=First Organization,CN=Microsoft Exchange,CN=Services,CN=Configuration,DC=exchange,DC=local";

			// These static lookups answer from the seeded directory data: the third entry's GUID
			// maps to the Boss DN, and a changed CN is not found.
			Assert.True(Form1.Exists(sDN));
			Assert.False(Form1.Exists(sDN.Replace("Boss", "Nobody")));
			Assert.Equal(sDN, Form1.ConvertGuidToDn("00000000-0000-0000-0000-000000000003"));
		}
	}
}
