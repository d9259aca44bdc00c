namespace C4Tool
{
    partial class DeviceStatus
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private System.Windows.Forms.TextBox m_devicenameTextBox;
        private System.Windows.Forms.ProgressBar d_progressBar;
        private System.Windows.Forms.RichTextBox m_richTextBox;
        private System.Windows.Forms.Button m_cancelButton;
        private System.ComponentModel.BackgroundWorker m_bgWrkr;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;


        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceStatus));
            this.m_devicenameTextBox = new System.Windows.Forms.TextBox();
            this.d_progressBar = new System.Windows.Forms.ProgressBar();
            this.m_richTextBox = new System.Windows.Forms.RichTextBox();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.m_bgWrkr = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // m_devicenameTextBox
            // 
            this.m_devicenameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_devicenameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_devicenameTextBox.Location = new System.Drawing.Point(16, 17);
            this.m_devicenameTextBox.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.m_devicenameTextBox.Name = "m_devicenameTextBox";
            this.m_devicenameTextBox.ReadOnly = true;
            this.m_devicenameTextBox.Size = new System.Drawing.Size(628, 19);
            this.m_devicenameTextBox.TabIndex = 0;
            // 
            // d_progressBar
            // 
            this.d_progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.d_progressBar.Location = new System.Drawing.Point(16, 17);
            this.d_progressBar.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.d_progressBar.Name = "d_progressBar";
            this.d_progressBar.Size = new System.Drawing.Size(483, 31);
            this.d_progressBar.Step = 1;
            this.d_progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.d_progressBar.TabIndex = 1;
            // 
            // m_richTextBox
            // 
            this.m_richTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_richTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.m_richTextBox.Location = new System.Drawing.Point(16, 58);
            this.m_richTextBox.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.m_richTextBox.Name = "m_richTextBox";
            this.m_richTextBox.ReadOnly = true;
            this.m_richTextBox.Size = new System.Drawing.Size(483, 170);
            this.m_richTextBox.TabIndex = 2;
            this.m_richTextBox.Text = "";
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cancelButton.Image = ((System.Drawing.Image)(resources.GetObject("m_cancelButton.Image")));
            this.m_cancelButton.Location = new System.Drawing.Point(439, 238);
            this.m_cancelButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Size = new System.Drawing.Size(60, 35);
            this.m_cancelButton.TabIndex = 3;
            this.m_cancelButton.UseVisualStyleBackColor = true;
            this.m_cancelButton.Click += new System.EventHandler(this.m_cancelButton_Click);
            // 
            // m_bgWrkr
            // 
            this.m_bgWrkr.WorkerReportsProgress = true;
            this.m_bgWrkr.WorkerSupportsCancellation = true;
            this.m_bgWrkr.DoWork += new System.ComponentModel.DoWorkEventHandler(this.m_bgWrkr_DoWork);
            this.m_bgWrkr.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.m_bgWrkr_ProgressChanged);
            this.m_bgWrkr.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.m_bgWrkr_RunWorkerCompleted);
            // 
            // DeviceStatus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_richTextBox);
            this.Controls.Add(this.d_progressBar);
            this.Controls.Add(this.m_devicenameTextBox);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "DeviceStatus";
            this.Size = new System.Drawing.Size(668, 278);
            this.Load += new System.EventHandler(this.DeviceStatus_Load);
            this.Enter += new System.EventHandler(this.DeviceStatus_Enter);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion







    }
}
