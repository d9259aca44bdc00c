/*
 * Program entry point and progress window for re-imaging devices. Main shows an OS picker and then
 * a device picker, and quits if either is not confirmed with OK. Otherwise it builds this form
 * from the chosen OS, repository and devices. The constructor makes one DeviceStatus control per
 * device, hands it to the flow panel through SetParent, and adds a list row tagged with that
 * control. OnLoad starts every control once the form loads, and each state event updates the row
 * whose tag is the sender.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace C4Tool
{
	/// <summary>
	/// The device image updater: asks for the target OS and the devices, then re-images each
	/// device in its own DeviceStatus and lists the state of each.
	/// </summary>
	public class ImageUpdaterForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.FlowLayoutPanel m_devicePanel;
		private System.Windows.Forms.ListView m_stateList;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private ArrayList m_devices = new ArrayList();

		public ImageUpdaterForm(string osName, string repo, ArrayList selectedDevices)
		{
			InitializeComponent();

			foreach (Controller device in selectedDevices)
			{
				DeviceStatus status = new DeviceStatus(device);
				// Keeps each control from shrinking below its initial size.
				status.MinimumSize = status.Size;
				status.UpdateOSVersion = osName;
				status.URL = repo;
				status.DeviceStatusStateEvent += new DeviceStatusStateEventHandler(OnDeviceStatusState);
				status.SetParent = m_devicePanel;
				m_devices.Add(status);

				ListViewItem item = new ListViewItem(new string[] { status.ToString(), DeviceStatusState.NOT_RUNNING.ToString(), "" });
				item.Tag = status;
				m_stateList.Items.Add(item);
			}
		}

		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();

			ListOSVersionForm osForm = new ListOSVersionForm();
			if (osForm.ShowDialog() != DialogResult.OK)
				return;

			ControllersForm devicesForm = new ControllersForm();
			if (devicesForm.ShowDialog() != DialogResult.OK)
				return;

			Application.Run(new ImageUpdaterForm(osForm.OSName, osForm.REPO, devicesForm.SelectedDevices));
		}

		private void OnLoad(object sender, System.EventArgs e)
		{
			foreach (DeviceStatus status in m_devices)
				status.Start();
		}

		private void OnDeviceStatusState(object sender, DeviceStatusEvent e)
		{
			foreach (ListViewItem item in m_stateList.Items)
			{
				if (item.Tag == sender)
				{
					item.SubItems[1].Text = e.State.ToString();
					// An empty message keeps the previous message in the row.
					if (e.Message.Length > 0)
						item.SubItems[2].Text = e.Message.Trim();
				}
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.m_devicePanel = new System.Windows.Forms.FlowLayoutPanel();
			this.m_stateList = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			//
			// m_devicePanel
			//
			this.m_devicePanel.AutoScroll = true;
			this.m_devicePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_devicePanel.Name = "m_devicePanel";
			this.m_devicePanel.TabIndex = 0;
			//
			// m_stateList
			//
			this.m_stateList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						  this.columnHeader1,
																						  this.columnHeader2,
																						  this.columnHeader3});
			this.m_stateList.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.m_stateList.FullRowSelect = true;
			this.m_stateList.Name = "m_stateList";
			this.m_stateList.Size = new System.Drawing.Size(700, 120);
			this.m_stateList.TabIndex = 1;
			this.m_stateList.View = System.Windows.Forms.View.Details;
			//
			// columnHeader1
			//
			this.columnHeader1.Text = "Device";
			this.columnHeader1.Width = 250;
			//
			// columnHeader2
			//
			this.columnHeader2.Text = "State";
			this.columnHeader2.Width = 120;
			//
			// columnHeader3
			//
			this.columnHeader3.Text = "Message";
			this.columnHeader3.Width = 320;
			//
			// ImageUpdaterForm
			//
			this.ClientSize = new System.Drawing.Size(700, 460);
			this.Controls.Add(this.m_devicePanel);
			this.Controls.Add(this.m_stateList);
			this.Name = "ImageUpdaterForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "CALDAREX Device Image Updater";
			this.Load += new System.EventHandler(this.OnLoad);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
