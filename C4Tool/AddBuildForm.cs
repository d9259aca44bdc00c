using System;
using System.Windows.Forms;

namespace C4Tool
{
	/// <summary>
	/// Asks for an OS version that the update server does not list: its version, location and
	/// repository. ListOSVersionForm shows it only on the testing network or in beta mode.
	/// </summary>
	public class AddBuildForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label versionLabel;
		private System.Windows.Forms.TextBox m_versionTextBox;
		private System.Windows.Forms.Label envLabel;
		private System.Windows.Forms.TextBox m_envTextBox;
		private System.Windows.Forms.Label repoLabel;
		private System.Windows.Forms.TextBox m_repoTextBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		public AddBuildForm(string onCorp)
		{
			InitializeComponent();
		}

		public string OSName
		{
			get { return m_versionTextBox.Text; }
		}

		public string OS_ENV
		{
			get { return m_envTextBox.Text; }
		}

		public string Repo
		{
			get { return m_repoTextBox.Text; }
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.versionLabel = new System.Windows.Forms.Label();
			this.m_versionTextBox = new System.Windows.Forms.TextBox();
			this.envLabel = new System.Windows.Forms.Label();
			this.m_envTextBox = new System.Windows.Forms.TextBox();
			this.repoLabel = new System.Windows.Forms.Label();
			this.m_repoTextBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// versionLabel
			//
			this.versionLabel.Location = new System.Drawing.Point(12, 15);
			this.versionLabel.Name = "versionLabel";
			this.versionLabel.Size = new System.Drawing.Size(100, 23);
			this.versionLabel.Text = "OS Version:";
			//
			// m_versionTextBox
			//
			this.m_versionTextBox.Location = new System.Drawing.Point(118, 12);
			this.m_versionTextBox.Name = "m_versionTextBox";
			this.m_versionTextBox.Size = new System.Drawing.Size(350, 26);
			this.m_versionTextBox.TabIndex = 0;
			//
			// envLabel
			//
			this.envLabel.Location = new System.Drawing.Point(12, 51);
			this.envLabel.Name = "envLabel";
			this.envLabel.Size = new System.Drawing.Size(100, 23);
			this.envLabel.Text = "Location:";
			//
			// m_envTextBox
			//
			this.m_envTextBox.Location = new System.Drawing.Point(118, 48);
			this.m_envTextBox.Name = "m_envTextBox";
			this.m_envTextBox.Size = new System.Drawing.Size(350, 26);
			this.m_envTextBox.TabIndex = 1;
			//
			// repoLabel
			//
			this.repoLabel.Location = new System.Drawing.Point(12, 87);
			this.repoLabel.Name = "repoLabel";
			this.repoLabel.Size = new System.Drawing.Size(100, 23);
			this.repoLabel.Text = "Repository:";
			//
			// m_repoTextBox
			//
			this.m_repoTextBox.Location = new System.Drawing.Point(118, 84);
			this.m_repoTextBox.Name = "m_repoTextBox";
			this.m_repoTextBox.Size = new System.Drawing.Size(350, 26);
			this.m_repoTextBox.TabIndex = 2;
			//
			// okButton
			//
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(252, 126);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(100, 33);
			this.okButton.TabIndex = 3;
			this.okButton.Text = "OK";
			//
			// cancelButton
			//
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(368, 126);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(100, 33);
			this.cancelButton.TabIndex = 4;
			this.cancelButton.Text = "Cancel";
			//
			// AddBuildForm
			//
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(484, 172);
			this.Controls.Add(this.versionLabel);
			this.Controls.Add(this.m_versionTextBox);
			this.Controls.Add(this.envLabel);
			this.Controls.Add(this.m_envTextBox);
			this.Controls.Add(this.repoLabel);
			this.Controls.Add(this.m_repoTextBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddBuildForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add an OS Version";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
