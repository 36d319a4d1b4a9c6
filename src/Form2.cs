/*
 * Keeps the list view passed to its constructor and checks the three text boxes against it when OK
 * is clicked. Only a passing check sets DialogResult to OK, which closes the dialog; Cancel and
 * Escape close it as Cancel with no check.
 */
using System;
using System.Windows.Forms;

namespace ChooseFromSetup
{
	/// <summary>
	/// The "Add new Message Classification" dialog. OK is refused, saying why, while a box is empty
	/// or the display name is already shown in the list it is given.
	/// </summary>
	public class Form2 : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		private ListView listViewMC;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		internal System.Windows.Forms.TextBox textIdentity;
		internal System.Windows.Forms.TextBox textEffectiveDisplayName;
		internal System.Windows.Forms.TextBox textSenderDescription;
		internal System.Windows.Forms.Button cmdOK;
		internal System.Windows.Forms.Button cmdCancel;

		public Form2(ListView lv)
		{
			InitializeComponent();
			listViewMC = lv;
		}

		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			string sErr = "";
			// The text is trimmed first, so a box holding only spaces counts as empty, and only
			// the first empty box is reported.
			if (textIdentity.Text.Trim().Length == 0) sErr = "Please enter a Name.";
			else if (textEffectiveDisplayName.Text.Trim().Length == 0) sErr = "Please enter a Display Name.";
			else if (textSenderDescription.Text.Trim().Length == 0) sErr = "Please enter a Sender Description.";

			// This runs even after an empty box is found, and a match replaces that message. It
			// compares the untrimmed text without regard to case, so "from: x" matches a row
			// "From: X" but " From: X" does not.
			foreach (ListViewItem lvi in listViewMC.Items)
			{
				if (string.Compare(lvi.Text, textEffectiveDisplayName.Text, true) == 0)
					sErr = "The Display Name '" + textEffectiveDisplayName.Text + "' is already listed.";
			}

			if (sErr.Length > 0)
			{
				MessageBox.Show(sErr, Program.sSetupTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			this.DialogResult = DialogResult.OK;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.textIdentity = new System.Windows.Forms.TextBox();
			this.textEffectiveDisplayName = new System.Windows.Forms.TextBox();
			this.textSenderDescription = new System.Windows.Forms.TextBox();
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(38, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Name:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 41);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(75, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "Display Name:";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 67);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 13);
			this.label3.TabIndex = 4;
			this.label3.Text = "Sender Description:";
			// 
			// textIdentity
			// 
			this.textIdentity.Location = new System.Drawing.Point(118, 12);
			this.textIdentity.Name = "textIdentity";
			this.textIdentity.Size = new System.Drawing.Size(290, 20);
			this.textIdentity.TabIndex = 1;
			// 
			// textEffectiveDisplayName
			// 
			this.textEffectiveDisplayName.Location = new System.Drawing.Point(118, 38);
			this.textEffectiveDisplayName.Name = "textEffectiveDisplayName";
			this.textEffectiveDisplayName.Size = new System.Drawing.Size(290, 20);
			this.textEffectiveDisplayName.TabIndex = 3;
			this.textEffectiveDisplayName.Text = "From: ";
			// 
			// textSenderDescription
			// 
			this.textSenderDescription.Location = new System.Drawing.Point(118, 64);
			this.textSenderDescription.Name = "textSenderDescription";
			this.textSenderDescription.Size = new System.Drawing.Size(290, 20);
			this.textSenderDescription.TabIndex = 5;
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new System.Drawing.Point(252, 96);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(75, 23);
			this.cmdOK.TabIndex = 6;
			this.cmdOK.Text = "OK";
			this.cmdOK.UseVisualStyleBackColor = true;
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(333, 96);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.TabIndex = 7;
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.UseVisualStyleBackColor = true;
			// 
			// Form2
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(420, 131);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.textSenderDescription);
			this.Controls.Add(this.textEffectiveDisplayName);
			this.Controls.Add(this.textIdentity);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form2";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Form2";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
