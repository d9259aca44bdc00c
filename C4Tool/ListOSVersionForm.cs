/*
 * Dialog that lists OS versions with their location and repository and returns the chosen row. The
 * constructor fills the list from a downloaded text whose records are split on "**" and whose
 * fields are split on commas. A second download and a local beta2.txt file set OnCorp, which
 * decides whether the Add button shows and is passed to AddBuildForm. Install or a double click
 * closes the dialog with OK only when exactly one row is selected; OSName, OS_ENV and REPO then
 * read that row's three columns. Clicking a column header re-sorts the rows by that column's text.
 */
namespace C4Tool
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Drawing;
    using System.IO;

	/// <summary>
	/// Dialog for selecting a target OS version to install.
	/// </summary>
	public class ListOSVersionForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Column last sorted by a header click. It is -1 until the first click, so any first click
        /// starts a new descending sort.
        /// </summary>
        private int SortColumn = -1;
        public int Do_Now = 0;
        private System.Windows.Forms.Button installButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.ListView m_list1;
        private System.Windows.Forms.Button addButton;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        /// <summary>
        /// Stays "0" unless the second download in RebuildList throws, which sets "1". A beta2.txt
        /// file found afterward overrides either value with "5".
        /// </summary>
        public string OnCorp = "0";
        public string password;
        private System.Windows.Forms.Label label4;
        public string IPADDR;
	
		/// <summary>
		/// RebuildList performs both web downloads here, so construction waits on the network
		/// before the form can be shown.
		/// </summary>
		public ListOSVersionForm()
		{
			InitializeComponent();
            RebuildList();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        /// <summary>
        /// A row with a non-null name is inserted at the top, and a null name goes to the end. The
        /// row's Tag holds the name.
        /// </summary>
        private ListViewItem AddOSVersion(string osName, string env, string repo)
        {
            ListViewItem item = new ListViewItem(new string[] { osName, env, repo });
            item.Tag = osName;
            if (osName != null)
            {
                m_list1.Items.Insert(0, item);
            }
            else
            {
                m_list1.Items.Add(item);
            }
            return item;
        }
        /// <summary>
        /// Reads the second column of the selected row. SelectedItems[0] throws when nothing is
        /// selected, so read it only after the dialog returned OK.
        /// </summary>
        public string OS_ENV
        {
            get
            {
                ListViewItem item = m_list1.SelectedItems[0];
                return item.SubItems[1].Text;

            }
        }
        /// <summary>
        /// First column of the selected row, with the same precondition.
        /// </summary>
        public string OSName
        {
            get
            {

                ListViewItem item = m_list1.SelectedItems[0];
                return item.SubItems[0].Text;

            }
        }
        /// <summary>
        /// Third column of the selected row, with the same precondition.
        /// </summary>
        public string REPO
        {
            get
            {
                ListViewItem item = m_list1.SelectedItems[0];
                return item.SubItems[2].Text;

            }
        }
	#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ListOSVersionForm));
            this.installButton = new System.Windows.Forms.Button();
            this.addButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.m_list1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // installButton
            // 
            this.installButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.installButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.installButton.Location = new System.Drawing.Point(255, 237);
            this.installButton.Name = "installButton";
            this.installButton.Size = new System.Drawing.Size(120, 36);
            this.installButton.TabIndex = 1;
            this.installButton.Text = "Install";
            this.installButton.Click += new System.EventHandler(this.OnClickOK);
            // 
            // addButton
            // 
            this.addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.addButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.addButton.Location = new System.Drawing.Point(21, 237);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(197, 36);
            this.addButton.TabIndex = 3;
            this.addButton.Text = "Add an OS Version";
            this.addButton.Visible = false;
            this.addButton.Click += new System.EventHandler(this.OnClickAdd);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cancelButton.Location = new System.Drawing.Point(392, 237);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(120, 36);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // m_list1
            // 
            this.m_list1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_list1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.m_list1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.m_list1.FullRowSelect = true;
            this.m_list1.HideSelection = false;
            this.m_list1.Location = new System.Drawing.Point(19, 35);
            this.m_list1.MultiSelect = false;
            this.m_list1.Name = "m_list1";
            this.m_list1.Size = new System.Drawing.Size(493, 178);
            this.m_list1.Sorting = System.Windows.Forms.SortOrder.Descending;
            this.m_list1.TabIndex = 0;
            this.m_list1.UseCompatibleStateImageBehavior = false;
            this.m_list1.View = System.Windows.Forms.View.Details;
            this.m_list1.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_list1_ColumnClick);
            this.m_list1.SelectedIndexChanged += new System.EventHandler(this.OnSelectionChanged);
            this.m_list1.DoubleClick += new System.EventHandler(this.OnDoubleClickList);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "OS Version";
            this.columnHeader1.Width = 160;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Location";
            this.columnHeader2.Width = 160;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Repository";
            this.columnHeader3.Width = 160;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(14, 9);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(131, 20);
            this.label4.TabIndex = 8;
            this.label4.Text = "Select Target OS";
            // 
            // ListOSVersionForm
            // 
            this.AcceptButton = this.installButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(8, 19);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(538, 309);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.m_list1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.installButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(560, 365);
            this.Name = "ListOSVersionForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select a Target OS to Install";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
	#endregion

        /// <summary>
        /// Returns false only when one row matches all three values with ordinal, case-sensitive
        /// equality. A row matching one or two columns does not count as a duplicate.
        /// </summary>
        private Boolean NotInList(String OSVersion, String Location, String Repo)
        {
            foreach (ListViewItem item in m_list1.Items)
            {
                if (item.SubItems[0].Text.Equals(OSVersion) && item.SubItems[1].Text.Equals(Location) && item.SubItems[2].Text.Equals(Repo))
                {
                    return false;
                }
            }
            return true;
        }

		/// <summary>
		/// Opens AddBuildForm with OnCorp. On OK, it adds the trimmed entry unless an identical row
		/// exists, then selects the new row and scrolls to it.
		/// </summary>
		private void OnClickAdd(object sender, System.EventArgs e)
		{	
			
			AddBuildForm dialog = new AddBuildForm( OnCorp );
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{

                //check to see if it's already in the list
                if (NotInList(dialog.OSName.Trim(), dialog.OS_ENV.Trim(), dialog.Repo.Trim()))
                {
                    OSVersionLocation newloc = new OSVersionLocation();
                    newloc.OSName = dialog.OSName.Trim();    // this is the OS version
                    newloc.OS_ENV = dialog.OS_ENV.Trim();     // this is the Environment where it is located

				    ListViewItem item = AddOSVersion(dialog.OSName.Trim(), dialog.OS_ENV.Trim(), dialog.Repo.Trim());
				    m_list1.Focus();

				    item.Selected = true;
				    item.EnsureVisible();
                }
                else
                {
                    MessageBox.Show("This OS Build Version is already in the list.");
                }
			}
            this.DialogResult = System.Windows.Forms.DialogResult.None; // keep this form open.
		}

		/// <summary>
		/// installButton has no DialogResult of its own, so only this handler sets OK. A wrong
		/// selection therefore leaves the form open. MultiSelect is off, so the count is 0 or 1.
		/// </summary>
		private void OnClickOK(object sender, System.EventArgs e)
		{

			// check to see if the OS Version is selected
			if (m_list1.SelectedItems.Count != 1) 
				MessageBox.Show(this, "Select a Release OS Version from the list.");
			else
			{
				DialogResult = System.Windows.Forms.DialogResult.OK;
				this.Close();		// close the form.
			}
		}
		/// <summary>
		/// Same check as OnClickOK, so a double click acts as Install.
		/// </summary>
		private void OnDoubleClickList(object sender, System.EventArgs e)
		{

			// check to see if the OS Version is selected
			if (m_list1.SelectedItems.Count != 1) 
				MessageBox.Show(this, "Select a Release OS Version from the list.");
			else
			{
				DialogResult = System.Windows.Forms.DialogResult.OK;
				this.Close();		// close the form.
			}
		}

        /// <summary>
        /// Example: the text "A,Site,R1**B,Site,R2" splits into two records. Each record then
        /// yields a name, location and repository, producing rows A and B.
        /// </summary>
        private void RebuildList()
        {
            String[] del = { "**" };
            String[] del2 = { "," };
            String[] arrValues;
            String[] arrValues2;
            System.Net.WebClient wClient = new System.Net.WebClient();
            String cvalue = "";
            try
            {
                cvalue = wClient.DownloadString("https://update.example/patches/C4_Device_Image_Updater_V2/oslist.txt");
            }
            catch (System.Net.WebException)
            {
                // no list from the update server: the list stays empty
            }

           // Only whether this download throws matters; its text is not kept.
           try
              {
                  String tvalue = wClient.DownloadString("http://update2.example/testing/versions.txt");
                   
                   // if we get here we are testing on Corporate
                   if (tvalue.Length > 2)
                       OnCorp = "0";
              }
              catch
              {
                  //bad URL
                  OnCorp = "1";
              }
            wClient.Dispose();
              
               // beta2.txt is looked up in the current working directory.
               if (OnCorp != "5")
               {
                   // if the file beta2.txt exists let us know we are in beta testing mode
                  if (File.Exists(Directory.GetCurrentDirectory() + "\\beta2.txt"))
                      OnCorp = "5";
               }
            // RemoveEmptyEntries drops empty records, such as one after a trailing "**". An empty
            // download yields no rows.
            arrValues = cvalue.Split(del, StringSplitOptions.RemoveEmptyEntries);

            foreach (String a in arrValues)
            {
                arrValues2 = a.Split(del2, StringSplitOptions.RemoveEmptyEntries);
               // A record whose first field holds two newlines in a row is skipped. Every other
               // record is read from its first three comma fields.
               if (!arrValues2[0].Contains("\n\n"))
                AddOSVersion(arrValues2[0], arrValues2[1], arrValues2[2]);
            }
            
            // Add shows for "0" or "5"; for "1" it stays hidden, as set in the designer.
            if (OnCorp.Contains("0"))
            {
                this.addButton.Visible = true;
            }
            else if (OnCorp.Contains("5"))
            {
                this.addButton.Visible = true;
            }
        }
		
		private void OnSelectionChanged(object sender, System.EventArgs e)
		{

            if (m_list1.SelectedItems.Count == 1)
			{
			}
		}

        /// <summary>
        /// Clicking the sorted column again flips its order, and any other column starts
        /// descending. Example: column 1 gives descending, column 1 again gives ascending, then
        /// column 0 gives descending.
        /// </summary>
        private void m_list1_ColumnClick(object sender,System.Windows.Forms.ColumnClickEventArgs e)
        {
            // Determine if clicked column is already the column that is being sorted.
            if (e.Column == SortColumn)
            {
                // Reverse the current sort direction for this column.
                if (m_list1.Sorting == System.Windows.Forms.SortOrder.Ascending)
                    m_list1.Sorting = System.Windows.Forms.SortOrder.Descending;
                else
                    m_list1.Sorting = System.Windows.Forms.SortOrder.Ascending;
            }
            else
            {
                // Set the column number that is to be sorted; default to descending.
                SortColumn = e.Column;
                m_list1.Sorting = System.Windows.Forms.SortOrder.Descending;
            }

            m_list1.Sort();
            // Set the ListViewItemSorter property to a new ListViewItemComparer object.
            m_list1.ListViewItemSorter =
                new ListViewItemComparer(e.Column, m_list1.Sorting);

        }

        /// <summary>
        /// Closes with Abort, which is not OK, so Main ends without opening the device picker.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
           
                this.DialogResult = System.Windows.Forms.DialogResult.Abort;
           
        }
	}
}
