/*
 * Modal dialog that collects a controller name and address. OK and Cancel close it with their own
 * DialogResult, Enter and Esc map to those buttons, and the caller reads the trimmed UUID and
 * Address afterward.
 */
using System;
using System.Windows.Forms;

namespace C4Tool
{
	/// <summary>
	/// Asks for the name and address of a controller that discovery did not find.
	/// </summary>
	public class AddControllerForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label nameLabel;
		private System.Windows.Forms.TextBox m_nameTextBox;
		private System.Windows.Forms.Label addressLabel;
		private System.Windows.Forms.TextBox m_addressTextBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		public AddControllerForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Returns the name box text, not an identifier read from the device.
		/// </summary>
		public string UUID
		{
			get { return m_nameTextBox.Text.Trim(); }
		}

		public string Address
		{
			get { return m_addressTextBox.Text.Trim(); }
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.nameLabel = new System.Windows.Forms.Label();
			this.m_nameTextBox = new System.Windows.Forms.TextBox();
			this.addressLabel = new System.Windows.Forms.Label();
			this.m_addressTextBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// nameLabel
			//
			this.nameLabel.Location = new System.Drawing.Point(12, 15);
			this.nameLabel.Name = "nameLabel";
			this.nameLabel.Size = new System.Drawing.Size(90, 23);
			this.nameLabel.Text = "Name:";
			//
			// m_nameTextBox
			//
			this.m_nameTextBox.Location = new System.Drawing.Point(108, 12);
			this.m_nameTextBox.Name = "m_nameTextBox";
			this.m_nameTextBox.Size = new System.Drawing.Size(260, 26);
			this.m_nameTextBox.TabIndex = 0;
			//
			// addressLabel
			//
			this.addressLabel.Location = new System.Drawing.Point(12, 51);
			this.addressLabel.Name = "addressLabel";
			this.addressLabel.Size = new System.Drawing.Size(90, 23);
			this.addressLabel.Text = "Address:";
			//
			// m_addressTextBox
			//
			this.m_addressTextBox.Location = new System.Drawing.Point(108, 48);
			this.m_addressTextBox.Name = "m_addressTextBox";
			this.m_addressTextBox.Size = new System.Drawing.Size(260, 26);
			this.m_addressTextBox.TabIndex = 1;
			//
			// okButton
			//
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(152, 90);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(100, 33);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "OK";
			//
			// cancelButton
			//
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(268, 90);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(100, 33);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "Cancel";
			//
			// AddControllerForm
			//
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(384, 136);
			this.Controls.Add(this.nameLabel);
			this.Controls.Add(this.m_nameTextBox);
			this.Controls.Add(this.addressLabel);
			this.Controls.Add(this.m_addressTextBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddControllerForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add a Quasario Device";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
