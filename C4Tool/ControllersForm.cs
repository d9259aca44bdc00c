/*
 * A dialog that lists controllers found on the network and lets the user pick some to connect to.
 * Two discovery services, SSDP and SDDP, raise events that the constructor subscribes to and
 * Dispose unsubscribes from; each handler moves itself onto the UI thread with BeginInvoke before
 * touching the list. RebuildList clears the rows and starts both searches, and rows then arrive
 * through those handlers. The user can also add a row by hand, remove rows and sort by column. The
 * caller reads SelectedDevices, Address and DoItNow after the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using C4Patch;

namespace C4Tool
{
	public class ControllersForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Prefix a device uuid must start with for OnNewDevice to list it. The same prefix plus
		/// one separator character is stripped to make a display name.
		/// </summary>
		static readonly string SysmanST = "c4:sysman";

		private System.Windows.Forms.Button connectButton;
		private System.Windows.Forms.Button AboutButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.ListView m_list;
		private System.Windows.Forms.Button m_refreshButton;
		private System.Windows.Forms.Button m_addButton;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Button m_removeButton;
		private System.Windows.Forms.CheckBox m_doItNowCheckBox;
		/// <summary>
		/// Index of the column last clicked for sorting. It starts at -1, so the first click on any
		/// column counts as a new column and sorts ascending.
		/// </summary>
		private int SortColumn = -1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ControllersForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The handle comes first, so that InvokeRequired is true for a callback off the UI thread.
			CreateHandle();

			SSDP.NewController+= new NewControllerEventHandler(OnNewController);
			SSDP.RemovedController+= new RemovedControllerEventHandler( OnRemovedController );
			SSDP.NewDevice+= new NewDeviceEventHandler( OnNewDevice );
			SDDP.NewSDDPDevice+= new NewSDDPDeviceEventHandler( OnNewSDDPDevice );

			RebuildList();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The handlers stay referenced by the discovery events until they are removed here,
			// which would keep this form reachable after it is closed. A new delegate removes the
			// old one because delegates compare equal when their target and method match.
			if( disposing )
			{
				SSDP.NewController-= new NewControllerEventHandler(OnNewController);
				SSDP.RemovedController-= new RemovedControllerEventHandler( OnRemovedController );
				SSDP.NewDevice-= new NewDeviceEventHandler( OnNewDevice );
				SDDP.NewSDDPDevice-= new NewSDDPDeviceEventHandler( OnNewSDDPDevice );

				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	
		/// <summary>
		/// Rows are matched by the Address column, not the name. A second announcement from an
		/// address already listed returns the existing row and keeps its name, so each address
		/// appears once.
		/// </summary>
		ListViewItem AddController(string uuid, string ipAddress)
		{
			// First see if the item already exists
			foreach(ListViewItem item in m_list.Items)
			{
				if(item.SubItems[1].Text == ipAddress)
				{
					item.SubItems[1].Text = ipAddress;
					return item;
				}
			}

			ListViewItem newItem = new ListViewItem( new string[] {uuid, ipAddress } );
			m_list.Items.Add( newItem );	

			return newItem;
		}	

		private void OnNewDevice(string uuid, string ipAddress, string searchTarget, string devName)
		{
			if( InvokeRequired )
			{
				BeginInvoke( new NewDeviceEventHandler( OnNewDevice ), new object[] {uuid, ipAddress, searchTarget, devName } );
			}
			else if(uuid.StartsWith(SysmanST))
			{
				// Without a device name, the prefix and one more character come off the uuid:
				// "c4:sysman:abc" loses 9+1 characters and becomes "abc". The uuid must be at
				// least one character longer than the prefix.
				string name;
				if (string.IsNullOrEmpty(devName))
					 name = uuid.Remove(0,SysmanST.Length+1);
				else
					name = devName;
					
				AddController(name, ipAddress);
  			}
		}	

		// This is just a named event handler to receive SDDP device announcements.
		// It adds the announced device to the list.
		private void OnNewSDDPDevice(string ipAddress, string uuid, string type, string mfg, string model, string driver, string configUrl)
		{
			if( InvokeRequired )
			{
				BeginInvoke( new NewSDDPDeviceEventHandler( OnNewSDDPDevice ), new object[] {ipAddress, uuid, type, mfg, model, driver, configUrl } );
			}
			else
				AddController( uuid, ipAddress );

		}	

		private void AddSDDPDevice(string ipAddress, string uuid, string type, string mfg, string model, string driver, string configUrl, bool select)
		{
			foreach(ListViewItem item in m_list.Items)
			{
				if(item.SubItems[1].Text != ipAddress)
				{
					ListViewItem newItem = new ListViewItem( new string[] {uuid, ipAddress } );
					m_list.Items.Add( newItem );
				}
			}		
		}

		// Named event handler to receive SSDP device announcements.
		private void OnNewController(string uuid, string ipAddress)
		{
			if( InvokeRequired )
			{
				BeginInvoke( new NewControllerEventHandler( OnNewController ), new object[] {uuid, ipAddress } );
			}
			else
				AddController(uuid, ipAddress);
		}	
	
		/// <summary>
		/// Matches on the Name column and removes only the first row equal to the uuid.
		/// </summary>
		private void OnRemovedController(string uuid)
		{
			if( InvokeRequired )
			{
				BeginInvoke( new RemovedControllerEventHandler( OnRemovedController ), new object[] {uuid } );
			}
			else
			{
				foreach(ListViewItem item in m_list.Items)
				{
					if(item.SubItems[0].Text == uuid)
					{
						item.Remove();
						break;
					}
				}
			}
		}	

		/// <summary>
		/// Each selected row becomes a Controller built from its address and name, and the list is
		/// then reversed from selection order.
		/// </summary>
		public System.Collections.ArrayList SelectedDevices
		{
			get 
			{
				ArrayList foundDevices = new ArrayList();
				foreach(ListViewItem item in m_list.SelectedItems)
				{
					foundDevices.Add(new Controller(item.SubItems[1].Text, item.Text));
				}
				foundDevices.Reverse();
				return foundDevices;
			}
		}

		// The address of the selected row.
		public string Address
		{
			get
			{
				// Needs at least one selected row; the Connect button and double-click only close
				// with OK when the selection is not empty.
				return m_list.SelectedItems[0].SubItems[1].Text;
			}
		}

		// 1 when the patch is to be deployed and run at 3:02 AM, else 0.
		public int DoItNow
		{
			get
			{
				return m_doItNowCheckBox.Checked ? 1 : 0;
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControllersForm));
			this.connectButton = new System.Windows.Forms.Button();
			this.AboutButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.m_list = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.m_refreshButton = new System.Windows.Forms.Button();
			this.m_addButton = new System.Windows.Forms.Button();
			this.m_removeButton = new System.Windows.Forms.Button();
			this.m_doItNowCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			//
			// connectButton
			//
			this.connectButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.connectButton.Enabled = false;
			this.connectButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.connectButton.Location = new System.Drawing.Point(724, 12);
			this.connectButton.Name = "connectButton";
			this.connectButton.Size = new System.Drawing.Size(120, 33);
			this.connectButton.TabIndex = 1;
			this.connectButton.Text = "Connect";
			this.connectButton.Click += new System.EventHandler(this.OnClickOK);
			//
			// AboutButton
			//
			this.AboutButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.AboutButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.AboutButton.Location = new System.Drawing.Point(724, 107);
			this.AboutButton.Name = "AboutButton";
			this.AboutButton.Size = new System.Drawing.Size(120, 33);
			this.AboutButton.TabIndex = 6;
			this.AboutButton.Text = "About";
			this.AboutButton.Click += new System.EventHandler(this.OnClickAbout);
			//
			// cancelButton
			//
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cancelButton.Location = new System.Drawing.Point(724, 58);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(120, 34);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Exit";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			//
			// m_list
			//
			this.m_list.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.m_list.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.m_list.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					  this.columnHeader1,
																					  this.columnHeader2});
			this.m_list.FullRowSelect = true;
			this.m_list.HideSelection = false;
			this.m_list.Location = new System.Drawing.Point(13, 12);
			this.m_list.Name = "m_list";
			this.m_list.Size = new System.Drawing.Size(676, 383);
			this.m_list.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.m_list.TabIndex = 0;
			this.m_list.UseCompatibleStateImageBehavior = false;
			this.m_list.View = System.Windows.Forms.View.Details;
			this.m_list.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_list_ColumnClick);
			this.m_list.SelectedIndexChanged += new System.EventHandler(this.OnSelectionChanged);
			this.m_list.DoubleClick += new System.EventHandler(this.OnDoubleClickList);
			this.m_list.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
			//
			// columnHeader1
			//
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 300;
			//
			// columnHeader2
			//
			this.columnHeader2.Text = "Address";
			this.columnHeader2.Width = 250;
			//
			// m_refreshButton
			//
			this.m_refreshButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_refreshButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_refreshButton.Location = new System.Drawing.Point(724, 362);
			this.m_refreshButton.Name = "m_refreshButton";
			this.m_refreshButton.Size = new System.Drawing.Size(120, 33);
			this.m_refreshButton.TabIndex = 4;
			this.m_refreshButton.Text = "Refresh";
			this.m_refreshButton.Click += new System.EventHandler(this.OnClickRefresh);
			//
			// m_addButton
			//
			this.m_addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_addButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_addButton.Location = new System.Drawing.Point(724, 268);
			this.m_addButton.Name = "m_addButton";
			this.m_addButton.Size = new System.Drawing.Size(120, 34);
			this.m_addButton.TabIndex = 3;
			this.m_addButton.Text = "Add";
			this.m_addButton.Click += new System.EventHandler(this.OnClickAdd);
			//
			// m_removeButton
			//
			this.m_removeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_removeButton.Enabled = false;
			this.m_removeButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_removeButton.Location = new System.Drawing.Point(724, 318);
			this.m_removeButton.Name = "m_removeButton";
			this.m_removeButton.Size = new System.Drawing.Size(120, 33);
			this.m_removeButton.TabIndex = 5;
			this.m_removeButton.Text = "Remove";
			this.m_removeButton.Click += new System.EventHandler(this.OnClickRemove);
			//
			// m_doItNowCheckBox
			//
			this.m_doItNowCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_doItNowCheckBox.Location = new System.Drawing.Point(724, 152);
			this.m_doItNowCheckBox.Name = "m_doItNowCheckBox";
			this.m_doItNowCheckBox.Size = new System.Drawing.Size(120, 100);
			this.m_doItNowCheckBox.TabIndex = 7;
			this.m_doItNowCheckBox.Text = "Deploy the patch to run at 3:02 AM";
			//
			// ControllersForm
			//
			this.AcceptButton = this.connectButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(8, 19);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(856, 408);
			this.Controls.Add(this.m_removeButton);
			this.Controls.Add(this.m_addButton);
			this.Controls.Add(this.m_refreshButton);
			this.Controls.Add(this.m_list);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.connectButton);
			this.Controls.Add(this.AboutButton);
			this.Controls.Add(this.m_doItNowCheckBox);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(197, 246);
			this.Name = "ControllersForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Choose a Quasario Device to Update";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ControllersForm_FormClosed);
			this.ResumeLayout(false);
		}
		#endregion

		private void OnClickOK(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void OnClickAbout(object sender, System.EventArgs e)
		{
			AboutForm dlg = new AboutForm();
			dlg.ShowDialog(this);
		}

		private void OnDoubleClickList(object sender, System.EventArgs e)
		{
			// Exactly one row must be selected, so a double-click with several rows selected does
			// nothing.
			if (m_list.SelectedItems.Count == 1)
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		private void RebuildList()
		{
			// Clearing the list removes the selection, so the buttons that need one are disabled
			// to match.
			m_removeButton.Enabled = false;
			connectButton.Enabled = false;

			m_list.Items.Clear();

			// Both searches only start here; the rows come back later through the event handlers.
			SDDP.SearchForControllers();
			SSDP.SearchForControllers();
		}

		private void OnClickRefresh(object sender, System.EventArgs e)
		{
			RebuildList();
		}

		private void OnClickAdd(object sender, System.EventArgs e)
		{
			AddControllerForm dlg = new AddControllerForm();

			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				if(CheckIPValid(dlg.Address))
				{
					ListViewItem lvi = AddController(dlg.UUID, dlg.Address);
					lvi.Selected = true;	
					lvi.EnsureVisible();
					m_list.Focus();
				}
				else
				{
					string sMsg = "Failed: Invalid or No IP Address entered. \n\n";
					MessageBox.Show(this, sMsg,"FAILED",MessageBoxButtons.OK,MessageBoxIcon.Information);
                }
			}
		}

		public bool CheckIPValid(string strIP)
		{ 
            string[] arrOctets = strIP.Split('.');
			if (arrOctets.Length != 4)
	            return false;

		    byte octetValue = 0;
		    foreach (string sOctet in arrOctets)
			if (!byte.TryParse(sOctet, out octetValue))
			{
                    return false;
			}
            return true;
        }

		private void Delete()
		{
			foreach(ListViewItem item in m_list.SelectedItems)
			{
				item.Remove();
			}
			
			m_list.Focus();
		}

		private void OnKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Ctrl+A selects every row, which also enables Remove and Connect through
			// OnSelectionChanged.
			if(e.KeyData == (Keys.Control | Keys.A))
			{
				foreach(ListViewItem item in m_list.Items)
					item.Selected = true;
			}
		}

		private void OnClickRemove(object sender, System.EventArgs e)
		{
			Delete();
		}


		private void OnSelectionChanged(object sender, System.EventArgs e)
		{
			m_removeButton.Enabled = m_list.SelectedItems.Count > 0;
			connectButton.Enabled = m_list.SelectedItems.Count > 0;
		}

		private void m_list_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// A new column starts ascending; clicking the same column again flips the direction.
			if (e.Column != SortColumn)
			{
				SortColumn = e.Column;
				m_list.Sorting = SortOrder.Ascending;
			}
			else
			{
				if (m_list.Sorting == SortOrder.Ascending)
					m_list.Sorting = SortOrder.Descending;
				else
					m_list.Sorting = SortOrder.Ascending;
			}

			m_list.Sort();

			m_list.ListViewItemSorter = new ListViewItemComparer(e.Column, m_list.Sorting);
		}

		private void ControllersForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			// Stops both discovery services when the dialog closes, whatever button closed it.
			SDDP.Stop();
			SSDP.Stop();
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			// Overrides the Cancel the button's DialogResult sets before Click is raised, so Exit
			// and the Escape key close the dialog with Abort.
			DialogResult = DialogResult.Abort;	
		}
		
	}
}
