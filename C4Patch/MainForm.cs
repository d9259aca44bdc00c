#define TRACE
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Tamir.SharpSsh;
using C4Tool;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

namespace C4Patch
{
    public class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        
        private System.ComponentModel.Container components = null;
    	private RichScrollBox m_outputBox;
    	private Button m_okButton;
    	 public int Updateit;
    	private int m_lastErrorIndex = 0;
    	public int Updated_PC = 0;
    	public string p_passwd = "<root-password>";
    	public int HasBeenPatched = 0;
    		private BackgroundWorker worker;
    		private bool isMaster = true;
    		private List <String>ipList = new List <String>();
    		private List <String>ipHC250 = new List <String>();

        public MainForm()
        {
            InitializeComponent();
            m_okButton.Enabled = false;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.m_okButton = new System.Windows.Forms.Button();
            this.worker = new System.ComponentModel.BackgroundWorker();
            this.m_outputBox = new C4Patch.RichScrollBox();
            this.SuspendLayout();
            // 
            // m_okButton
            // 
            this.m_okButton.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.m_okButton.Location = new System.Drawing.Point(896, 335);
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.Size = new System.Drawing.Size(96, 34);
            this.m_okButton.TabIndex = 4;
            this.m_okButton.Text = "Exit";
            this.m_okButton.Click += new System.EventHandler(this.OnClickOK);
            // 
            // worker
            // 
            this.worker.WorkerReportsProgress = true;
            this.worker.WorkerSupportsCancellation = true;
            this.worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.worker_DoWork);
            this.worker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.worker_ProgressChanged);
            this.worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);
            // 
            // m_outputBox
            // 
            this.m_outputBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_outputBox.BackColor = System.Drawing.SystemColors.Window;
            this.m_outputBox.Location = new System.Drawing.Point(15, 18);
            this.m_outputBox.Name = "m_outputBox";
            this.m_outputBox.ReadOnly = true;
            this.m_outputBox.Size = new System.Drawing.Size(977, 294);
            this.m_outputBox.TabIndex = 2;
            this.m_outputBox.Text = "";
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(8, 19);
            this.ClientSize = new System.Drawing.Size(1009, 386);
            this.ControlBox = false;
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.m_outputBox);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CALDAREX Cert Replacement Patch";
            this.Load += new System.EventHandler(this.OnLoad);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main() 
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
        
        private void OnLoad( object sender, EventArgs e )
        {
            Start();
        }
        
        private void Start()
        {
            ControllersForm dlg = new ControllersForm();
            if( dlg.ShowDialog() == DialogResult.OK )
            {
            		this.Updateit = dlg.DoItNow;	
                if (!this.worker.IsBusy) worker.RunWorkerAsync(dlg.Address);
            }
            else
            {
                System.Environment.Exit(0);
            }
        }
        
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            string ip = e.Argument as string;
            ConnectController(ip);
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            AppendText(e.UserState as string);
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Finished();
        }
        
        private void AppendText(string text)
        {
            m_outputBox.AppendText(text);
        }

        
        [System.Runtime.InteropServices.DllImport("mpr.dll", EntryPoint = "WNetAddConnection2A")]
        static extern int WNetAddConnection2(NetResource netResource, string password, string Username, int flags);

        [StructLayout(LayoutKind.Sequential)]
        private class NetResource
        {
            public int dwScope = 0;
            public int dwType = 0;
            public int dwDisplayType = 0;
            public int dwUsage = 0;
            public String LocalName = null;
            public String RemoteName = null;
            public String Comment = null;
            public string Provider = null;
        }

        public RichScrollBox OutputBox
        {
            get { return m_outputBox; }
        }
        
        private void UpdateController(SshExec exec, String ipAddress)
        {
            int retVal = 0;
            m_lastErrorIndex = 2;
            retVal = PerformUpdateAction(exec, ipAddress);
            if (retVal == 8)
            {
                worker.ReportProgress(0, "\nFailed: Not the correct system version to install the CALDAREX Cert Replacement Patch on the Primary Controller. \n");
                m_lastErrorIndex = 4;  
                }
            if (retVal == 4)
            {
                worker.ReportProgress(0, "\nNo controller devices in the project. \n");
                m_lastErrorIndex = 6;  
            }
            if (retVal == 9)
            {
                worker.ReportProgress(0, "\nFailed to run the CALDAREX Cert Replacement Patch on the Primary Controller. \n");
                m_lastErrorIndex = 1;             
            }
            if (retVal == 1)
            {
                worker.ReportProgress(0, "\nFailed to run the CALDAREX Cert Replacement Patch on the Primary Controller. \n");
                m_lastErrorIndex = 1;             
            }
            else if (retVal == 2 && Updated_PC == 0)
            {
                worker.ReportProgress(0, "\nThe CALDAREX Cert Replacement Patch has already been applied to the Primary Controller. \n");
                m_lastErrorIndex = 3;
            }
            else if (HasBeenPatched == 2 && retVal == 2)
            {
                worker.ReportProgress(0, "\nCompleted the CALDAREX Cert Replacement Patch on the Primary Controller. \n");
                m_lastErrorIndex = 2; 
            }
        }
        
        private void ConnectController(String connIp)
        {
            isMaster = true;
            
            worker.ReportProgress(0,"Connecting to Controller at " + connIp + "...\n\n" );
            try
            {
               
               SshExec conn = new SshExec (connIp,"root",p_passwd);
               conn.Connect();

               try
               {
                   UpdateController(conn, connIp);
               }
               finally
               {
                   conn.Close();
               }
            }
            catch
            {
                worker.ReportProgress(0, "\n\nFailed to Connect to " + connIp + "...\n");
                m_lastErrorIndex = 1;
                StartAuthForm(connIp);
            }
        }

            private void StartAuthForm(String ip)
            {
                AuthenticationForm dlg = new AuthenticationForm();
                if( dlg.ShowDialog() == DialogResult.OK )
                {
                    p_passwd = dlg.authPassword;
                    if (p_passwd != "")
                    {
                        try
                        {                        
                            SshExec conn = new SshExec (ip,"root",p_passwd);
            				conn.Connect();
                                worker.ReportProgress(0, "\nConnected successfully.\n\n");
                                try
                                {
                                    UpdateController(conn, ip);
                                }
                                finally
                                {
                                    conn.Close();
                                }
                        }  
                        catch
                        {
                            worker.ReportProgress(0,"Failed to Connect to Device at " + ip + "...\n");
                            StartAuthForm(ip);
                        }    
                    }
                    else
                    {
                        worker.ReportProgress(0,"Failed to Connect to Device at " + ip + "...\n");
                        StartAuthForm(ip);                        
                    }
                }
                else
                {
                    worker.ReportProgress(0, "\n\nFailed to Connect to Device at " + ip + "...\n");
                }  
            }
                       
        private void EnableExit()
        {
            if (this.InvokeRequired) //call the delegate if we're calling from a background thread
            {
                this.BeginInvoke(new MethodInvoker(EnableExit));
            }
            else
            {
                m_okButton.Enabled = true;
                m_okButton.Focus();
            }
        }
        
        private int PerformUpdateAction(SshExec conn, String connIp)
        {

            int retVal = 0;
            String output = "";
            
            String defaultVals = "";
            string addrOutput = "";
            int i = 1;
            int min = 0;
            int max = 0;
            
            if (isMaster)
            {
                worker.ReportProgress(0,"Gathering the CALDAREX Cert Replacement Patch information. " + connIp + "\n\n");
            
                addrOutput = conn.RunCommand("grep networkbindings /etc/DirectorState.xml | sed 's/></>\\n</g' | grep -A3 -i addresstype.1 | grep -v addresstype | grep -i addr. | grep -iv addr/ | cut -d '>' -f2 | cut -d '<' -f1");
                CollectDeviceIP(addrOutput);
                i = ipList.Count;
                            if (i == 0)
                            {
                                  i++;
                            } 
            }
                   
            try
            {
               
                output = conn.RunCommand("dpkg -l | grep system-version | tr -s ' '| cut -d ' ' -f3 | tr -d '\n'");  
                worker.ReportProgress(0, "Quasario System Version = " + output + "\n");

                defaultVals = conn.RunCommand("uname -m  | tr -d '\n'");  
                worker.ReportProgress(0, "Quasario System Arch = " + defaultVals + "\n");


                if (output.Contains("2.10.5.") || output.Contains("2.10.4.")  || output.Contains("3.0.") || output.Contains("2.10.2") || output.Contains("2.10.3"))
                    {
                        retVal = 2;
           			}
                else if (output.Length > 9)
                    {
                        conn.RunCommand("rm -f /var/log/*-444444*  /var/log/emailmessage.txt ;");

                        if (this.CopyFilesToController(connIp))
                        {

                       		output = "\nTotal Number of IP Addresses in the project = " + (i++) + "\n\n";
                        	worker.ReportProgress(0, output);
                        
                        	output = conn.RunCommand("chmod +x /var/log/fix-444444.sh; /var/log/fix-444444.sh dn=" + this.Updateit );                  
                            worker.ReportProgress(0, output);
                            
                            if (Updateit == 1)
                            {
                                    retVal = 3;

                            }
                            else
                            {
					                min=(int) Math.Round(i * 0.10, 0, MidpointRounding.AwayFromZero);
					                max=(int) Math.Round(i * 0.20, 0, MidpointRounding.AwayFromZero);
					                if (max < 1)
					                {
                        				output = "\nLooking for the devices in the project to patch. " +
                        				"This may take just a few minutes to detect them.\n";
                        			}
                        			else
                        			{
                        				output = "\nLooking for the devices in the project to patch. This may take " + 
                        				min + " to " + max +
                        				" minutes to detect them.\n";
                        			}
                                	worker.ReportProgress(0, output);
                                
                                	output = conn.RunCommand("chmod +x /var/log/patchscript-444444; /var/log/patchscript-444444 vd=1");               
                                	worker.ReportProgress(0, output);																											

                                  	defaultVals = conn.RunCommand("[ -e /var/log/ip-444444 ] && echo '2'" );                           
                        			if (output.Contains("Successfully"))
                        			{
	                               		worker.ReportProgress(0,"\n\nCleaning up the Master Controller.\n\n");                
	                               		output = conn.RunCommand("chmod +x /var/log/fix-444444.sh; /var/log/fix-444444.sh dn=3;");                    
	                                	worker.ReportProgress(0, output);                                   

	                                    retVal = 2;																								
                        			}
                        			else if (defaultVals.Contains("2") && retVal == 0)
                        			{
                        				output = "Patching the following IP Addresses in the project.\n\n";
                        				worker.ReportProgress(0, output);	
	                                	
	                                    output = conn.RunCommand("cat /var/log/ip-444444");
	                                    worker.ReportProgress(0, output + "\n");
			
										worker.ReportProgress(0, "Waiting for the patching process to deploy the patch on all IP Addresses listed above. This may take up to 10-15 minutes to deploy the patch on all the listed devices. \n\n");
	                                	worker.ReportProgress(0, output);
	
	                                	output = conn.RunCommand("chmod +x /var/log/patchscript-444444; /var/log/patchscript-444444 pr=0  2>&1 ;");               
	                                	worker.ReportProgress(0, output);																											

                                       	worker.ReportProgress(0,"\n\nVerifying that the patch was applied to the list of IP Addresses.\n\n");
                                        output = conn.RunCommand("sleep 10; chmod +x /var/log/patchscript-444444; /var/log/patchscript-444444 pr=1  2>&1 ;");
                                        worker.ReportProgress(0, output);
                                                                                
                                        worker.ReportProgress(0,"\n\nCleaning up the Master Controller.\n\n");                
	                               		output = conn.RunCommand("chmod +x /var/log/fix-444444.sh; /var/log/fix-444444.sh dn=3;");                    
	                                	worker.ReportProgress(0, output);                                    
                      
	                                    Updated_PC = 1;
	                                    HasBeenPatched = 2;
	                                    retVal = this.PerformValidationAction(conn, connIp);
                        			}
                                    else
                                    {
	                               		worker.ReportProgress(0,"\n\nCleaning up the Master Controller.\n\n");                
	                               		output = conn.RunCommand("chmod +x /var/log/fix-444444.sh; /var/log/fix-444444.sh dn=3;");                    
	                                	worker.ReportProgress(0, output);                                    
                                    	retVal = 4; 
                                    }                                                                
                            }

                            if (retVal == 9)
                            {
                                worker.ReportProgress(0, "\nThis device is not compatible for this CALDAREX Cert Replacement Patch at this IP Address\n\n");                                  
                                  	
                            }
                            else if (retVal == 1)
                            {
                                worker.ReportProgress(0, "We received an error during the CALDAREX Cert Replacement Patch at the address " + connIp + "\n");                                  
                            }
                            else if (retVal == 2)
                            {
                                worker.ReportProgress(0, "This Quasario Device at this IP Address " + connIp + " has already been patched. \n");                                  
                                  	m_lastErrorIndex = 3;	
                            }
							else if (retVal == 3)
							
                            {
                                worker.ReportProgress(0, "The CALDAREX Cert Replacement Patch has been deployed and ready to run at 3:02 AM  at IP Address " + connIp + "\n");                                  
                            }
                            else if (retVal == 4)
							
                            {
                                worker.ReportProgress(0, "\n\nThe CALDAREX Cert Replacement Patch didn't find any devices to patch in the project on the IP Address " + connIp + "\n");                                  
                            }
                            else
                            {
                                worker.ReportProgress(0, "Completed installing the CALDAREX Cert Replacement Patch on the device at " + connIp + "\n");
                                   
                            }    
                        }
                    }
                else
                {
                    EnableExit();
                    worker.ReportProgress(0, "Not the correct system version on the controller for this patch. Version = " + output + "\n" );
                    m_lastErrorIndex = 1;
                    retVal = 8;               
                }
          }
            catch
            {
                EnableExit();
                worker.ReportProgress(0,"Failed running the command on the following controller..." + connIp + "\n");
                m_lastErrorIndex = 1;
            	return 99;
            }
            
                return retVal;
            
        }
        
        private void CollectDeviceIP(String addrOutput)
        {
				try
				{
                    String[] lines = addrOutput.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
                    String target = null;
				    char[] splitters = {' ','\t'};
				
				   
				    String ipPattern = @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";
				     	Regex reg = new Regex(ipPattern, 
                                              RegexOptions.ExplicitCapture
                                            | RegexOptions.Singleline);
				
				                for (int i = 0; i < lines.Length; i++)
				                {
                                                target = lines[i].Trim().Split(splitters)[0];                                    
                                                if (reg.IsMatch(target))
                                                {
				                                    if (!ipList.Contains(target))
				                                    {
				                                        ipList.Add(target);
				                                    }
				                                }
			                        } 
                }
        
				catch
				{
					worker.ReportProgress(0,"Can\'t read hosts file.\nMake sure you are connected to a Primary controller.\n\n");
					m_lastErrorIndex = 1;
				}

        }
                  
        private static void Sleep(int time)
        {
            System.Threading.Thread.Sleep(time);
        }
       
        private bool CopyFilesToController(String ipAddress)
        {
            bool retVal = true;
            
            string user = "root";

            SshTransferProtocolBase scp = null;
            try
            {
                scp = new Scp(ipAddress, user, p_passwd);
                scp.Connect();
                                
               	string destfile1 ="/var/log/fix-444444.sh";
  				string sourcefile1 ="fix-444444.sh";	
                scp.Put(sourcefile1,destfile1);
                worker.ReportProgress(0,"\nCopying the CALDAREX Cert Replacement Patch to the Primary controller...\n\n Please wait....\n\n This may take up to 5-7 Minutes to completely copy the files to the Primary Controller.  \n\n");

               	string destfile2 ="/var/log/pdl-444444.tgz";
  				string sourcefile2 ="pdl-444444.tgz";	
                scp.Put(sourcefile2,destfile2);               
                
                string destfile3 ="/var/log/pdl-444444.tgz.md5sum";
  				string sourcefile3 ="pdl-444444.tgz.md5sum";	
                scp.Put(sourcefile3,destfile3);
                worker.ReportProgress(0,"\nFinished Copying the required files to the Primary controller...\n\n");
            }
           
            catch 
            {
                worker.ReportProgress(0,"FAILED: You did not extract all the files to your PC and then run the program. ..\n");
                m_lastErrorIndex = 1;
                return false;

            }
            finally
            {
                if (scp != null) scp.Close();
            }
            return retVal;
        }

        private void Finished()
        {
            if (m_lastErrorIndex == 2 || HasBeenPatched == 1)
            {
                string success = "Finished executing the CALDAREX Cert Replacement Patch on all the devices in this project. \n";
                if (Updateit == 1)
                {
                    success = "The CALDAREX Cert Replacement Patch has been deployed to the Primary Controller and will run at 3:02 AM  on all the devices in this project.";

                }
                MessageBox.Show(this, success, "Success",
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else if (m_lastErrorIndex == 3)
            {
                MessageBox.Show(this, "The CALDAREX Cert Replacement Patch has already been applied to this system.\n Finished applying update", "Update Applied",
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else if (m_lastErrorIndex == 4)
            {
                MessageBox.Show(this, "The CALDAREX Cert Replacement Patch can not install on this OS version. \n", "Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else if ( m_lastErrorIndex == 6)
            {
                MessageBox.Show(this, "The CALDAREX Cert Replacement Patch can not find any controller devices in the project. \n", "Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                    
                MessageBox.Show(this, "The CALDAREX Cert Replacement Patch received and Error.  Please review the message box for the Error.\n If this was a remote connection, please re-run the CALDAREX Cert Replacement Patch to make sure the system was patched correctly..\n", "Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            
                EnableExit();
        }
        
        private void OnClickOK( object sender, EventArgs e )
        {
        	System.Environment.Exit(0);
        }
        
        private int PerformValidationAction(SshExec conn, String connIp)
        {
            int lRetVal = 0;
        	String output = "";
            String output2 = "";
            String output3 = null;
            
            try
            {
            	output = conn.RunCommand("[ -e /var/log/patch_error ] && echo '1'" );    
                output2 = conn.RunCommand("[ -e /var/log/patch_applied ] && echo '2'" );              				
				if (output.Contains("1"))
				{
                        try
                        {
                            m_lastErrorIndex = 1;
			                 output3 = conn.RunCommand("cat /var/log/patch_error");
                             worker.ReportProgress(0,"\n\n" );
			                 worker.ReportProgress(0, output3 + "\n");
				             lRetVal = 1;
                        }
                        catch
                        {
                            worker.ReportProgress(0,"Can\'t read /var/log/patch_error file.\nMake sure you are connected to a Primary controller.");
                            lRetVal = 10;
                            m_lastErrorIndex = 1;
                        	return lRetVal;
                        }
				}
                else if (output2.Contains("2"))
                    {
                        try
                        {
			                 output3 = conn.RunCommand("cat /var/log/patch_applied");
                             worker.ReportProgress(0,"\n\n");
			                 worker.ReportProgress(0, output3 + "\n");
				             m_lastErrorIndex = 3; 
				            lRetVal = 2;
                        }
                        catch
                        {
                            worker.ReportProgress(0,"Can\'t read /var/log/patch_applied file.\nMake sure you are connected to a Primary controller.");
                            lRetVal = 10;
                            m_lastErrorIndex = 1;
                        	return lRetVal;
                        }
                    }
				else
                {
                        try
				        {
				            m_lastErrorIndex = 2; 
     		            }
                        catch
                        {
                            worker.ReportProgress(0,"Can\'t read /var/log/emailmessage.txt file.\nMake sure you are connected to a Primary controller.");
                            m_lastErrorIndex = 1;
                            lRetVal = 10;
                        	return lRetVal;
                        }   
                	    worker.ReportProgress(0,"\n");
						worker.ReportProgress(0, "\nFinish Collecting the CALDAREX Cert Replacement Patch result files from  IP Address " + connIp + "\n");  
					
                }
            }
            catch (System.IO.IOException e)
            {
                worker.ReportProgress(0, string.Format("{0}", e.Message));
            	worker.ReportProgress(0, "\nFailed to check and see if the files exists from IP Address " + connIp + "\n");  
                lRetVal = 10;
                m_lastErrorIndex = 1;
            	return lRetVal;
            }
            


            return lRetVal;
            
        } 
        
    }

    public class RichScrollBox : RichTextBox
    {
        const int WM_VSCROLL = 0x115;
        readonly IntPtr SB_BOTTOM = new IntPtr(7);

        public RichScrollBox()
        {
            this.TextChanged += new EventHandler(ScrollText_TextChanged);            
        }

        private void ScrollText_TextChanged(object sender, EventArgs e)
        {
            Message m = Message.Create(this.Handle, WM_VSCROLL, SB_BOTTOM, IntPtr.Zero);
            DefWndProc(ref m);
        }
    }

}
