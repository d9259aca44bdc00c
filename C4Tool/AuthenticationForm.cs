/*
 * Modal dialog that collects a root password in a box masked with '*'. OK or Enter closes it with
 * OK, Cancel or Esc with Cancel, and the caller then reads authPassword.
 */
using System;
using System.Windows.Forms;

namespace C4Tool
{
	/// <summary>
	/// Asks for the root password of a device that refused the default one.
	/// </summary>
	public class AuthenticationForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label passwordLabel;
		private System.Windows.Forms.TextBox m_passwordTextBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		public AuthenticationForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Returned exactly as typed, without trimming.
		/// </summary>
		public string authPassword
		{
			get { return m_passwordTextBox.Text; }
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.passwordLabel = new System.Windows.Forms.Label();
			this.m_passwordTextBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// passwordLabel
			//
			this.passwordLabel.Location = new System.Drawing.Point(12, 15);
			this.passwordLabel.Name = "passwordLabel";
			this.passwordLabel.Size = new System.Drawing.Size(120, 23);
			this.passwordLabel.Text = "Root password:";
			//
			// m_passwordTextBox
			//
			this.m_passwordTextBox.Location = new System.Drawing.Point(138, 12);
			this.m_passwordTextBox.Name = "m_passwordTextBox";
			this.m_passwordTextBox.PasswordChar = '*';
			this.m_passwordTextBox.Size = new System.Drawing.Size(230, 26);
			this.m_passwordTextBox.TabIndex = 0;
			//
			// okButton
			//
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(152, 54);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(100, 33);
			this.okButton.TabIndex = 1;
			this.okButton.Text = "OK";
			//
			// cancelButton
			//
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(268, 54);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(100, 33);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Cancel";
			//
			// AuthenticationForm
			//
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(384, 100);
			this.Controls.Add(this.passwordLabel);
			this.Controls.Add(this.m_passwordTextBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AuthenticationForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Log in to the Quasario Device";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
