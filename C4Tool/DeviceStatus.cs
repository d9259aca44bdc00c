/*
 * Re-images one networked controller over SSH on a BackgroundWorker and shows the run in a
 * progress bar and a text log. Start launches the worker. DoWork runs ConnectController,
 * GetdeviceInfo, TestNetworksetting and PerformUpdateAction in that order, and a failed step skips
 * the rest. TimeToSleep runs between steps and moves the bar one step. The steps share private
 * string fields (DNAME, dpdir, HTTP_URL, UPD_OS_VERSION, MAX_OS, DownGrade): earlier steps set
 * them and later steps read them, so the order cannot change. ProgressChanged steps the bar,
 * appends text and raises a RUNNING event, and RunWorkerCompleted sets the final state, writes a
 * log file and raises the last event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Rebex.Net;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;

namespace C4Tool
{
    public partial class DeviceStatus : UserControl
    {
        /// <summary>
        /// Raised on the UI thread: with RUNNING from ProgressChanged, and once per run with ERROR,
        /// COMPLETE or CANCELED from RunWorkerCompleted.
        /// </summary>
        public event DeviceStatusStateEventHandler DeviceStatusStateEvent;

        protected virtual void OnDeviceStatusStateEvent(DeviceStatusEvent e)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (DeviceStatusStateEvent != null)
                DeviceStatusStateEvent(this, e);
        }

        /// <summary>
        /// ConnectController replaces this with a fresh session on every run. GetdeviceInfo,
        /// TestNetworksetting and PerformUpdateAction each bind a new Ssh object to it, and DoWork
        /// disconnects and disposes it at the end.
        /// </summary>
        private SshSession m_session = new SshSession();    //used when connect the device

        /// <summary>
        /// True from the first line of DoWork, on the worker thread, until the last line of
        /// RunWorkerCompleted.
        /// </summary>
        public bool IsRunning
        {
            get { return m_isRunning; }
        }

        /// <summary>
        /// Written on the worker thread at start and on the UI thread at finish; there is no lock.
        /// </summary>
        private bool m_isRunning = false;

        /// <summary>
        /// ToString, DoWork and both worker callbacks read UUID and IPAddress from this, so it must
        /// be set before ToString or Start is called.
        /// </summary>
        public Controller Device
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }
        /// <summary>
        /// Target OS version string. Only the part before the first '-' is parsed as a
        /// System.Version, so "3.1.0-200" compares as 3.1.0. GetdeviceInfo may replace it with the
        /// device's minimum version.
        /// </summary>
        public string UpdateOSVersion
        {
            get;
            internal set;

        }

        /// <summary>
        /// Base repository address for image files. When it is empty, TestNetworksetting uses its
        /// built-in release address instead.
        /// </summary>
        public string URL
        {
            get;
            internal set;

        }

        /// <summary>
        /// Backing field for Device; it stays null unless a constructor or the setter supplies a
        /// controller.
        /// </summary>
        private Controller m_Controller = null;

        public Control SetParent
        {
            get { return this.Parent; }
            // Each assignment subscribes Parent_Resize on the new parent.
            set
            {
                this.Parent = value;
                this.Parent.Resize += new EventHandler(Parent_Resize);
            }
        }

        /// <summary>
        /// Set to 1 by MaxOSVersion when the target is at or above the device maximum. The
        /// hc250/bcm/iox branch of PerformUpdateAction reads it and switches to MAX_OS.
        /// </summary>
        private int DownGrade = 0;

        /// <summary>
        /// Facts about the device, gathered by GetdeviceInfo over SSH. DNAME is the lowercase type
        /// key that the support list, the version lookups and the update branch choice all match
        /// against, and dpdir is the working directory on the device.
        /// </summary>
        private string ARCH = "";
        private string DNAME = "";
        private string isWired = "";
        private string isDHCP = "";
        private string Running_OS = "";
        private string HostName = "";
        private string UPD_IP = "";
        /// <summary>
        /// Snapshot of UpdateOSVersion taken in TestNetworksetting; PerformUpdateAction may
        /// overwrite it with MAX_OS.
        /// </summary>
        private string UPD_OS_VERSION = "";
        private string HTTP_URL = "";
        /// <summary>
        /// Kept as the text "true"/"false" because they are pasted straight into shell variable
        /// assignments. PerformUpdateAction sets both before building its commands.
        /// </summary>
        private string SAVE_NETWORK = "false";
        private string FACTORY_RESTORE = "false";
        private string dpdir = "";
        private string MAX_OS = "";

        /// <summary>
        /// Designer constructor; Device stays unset and must be assigned before the control is
        /// used.
        /// </summary>
        public DeviceStatus()
        {
            InitializeComponent();

        }
        public DeviceStatus(Controller c)
        {
            // A null controller leaves m_Controller at its default.
            if (c != null)
                m_Controller = c;

            InitializeComponent();
            // The header line is ToString's output of UUID and IP address.
            m_devicenameTextBox.Text = this.ToString();
            d_progressBar.ResetText();
            // The designer leaves Maximum at its default of 100 and sets Step to 1, so the bar
            // starts one step in.
            d_progressBar.Value = 1;


        }

        #region "Methods"
        /// <summary>
        /// Formats as the UUID followed by the IP address in parentheses. This is used for the
        /// header text box.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} ({1})", m_Controller.UUID, m_Controller.IPAddress);
        }
        private void DeviceStatus_Load(object sender, EventArgs e)
        {


        }
        private void Parent_Resize(object sender, EventArgs e)
        {

        }

        public void Start()
        {
            // BeginInvoke queues Start on the UI thread and returns at once. RunWorkerAsync is
            // always issued from the UI thread, so ProgressChanged and RunWorkerCompleted are
            // raised there.
            if (this.InvokeRequired) //call the delegate if we're calling from a background thread
            {
                this.BeginInvoke(new MethodInvoker(Start));
            }
            else
            {
                this.Refresh();
                // BackgroundWorker throws InvalidOperationException if it is already busy, so call
                // Start only while IsRunning is false.
                m_bgWrkr.RunWorkerAsync();
            }
        }
        #endregion

        #region "EventListeners"

        private void m_cancelButton_Click(object sender, EventArgs e)
        {
            // Cancel blocks the UI until the worker reaches its end.
            Cancel();
        }
        /// <summary>
        /// Runs on a thread-pool thread. Any UI change here goes through Invoke or ReportProgress.
        /// </summary>
        private void m_bgWrkr_DoWork(object sender, DoWorkEventArgs e)
        {
            m_isRunning = true;
            // 0 while every step has succeeded. Once set to 1, later steps are skipped, but the
            // session cleanup at the end still runs.
            int go_to_End = 0;

            // The default success text. Each failure replaces it with a message containing
            // "Error", and RunWorkerCompleted tests for that word to choose the final state.
            e.Result = String.Format("ReImage of {0} is Complete.\n\n", m_Controller.UUID);
            // Reports 1 percent, which moves the bar one step, then pauses one second.
            TimeToSleep();
            if (!ConnectController())
            {
                // PerformStep clamps Value to Maximum. With Maximum 1, the 100 steps reported next
                // leave the bar full, showing the failure.
                this.Invoke(new MethodInvoker(delegate { d_progressBar.Maximum = 1; })); //temporarily show that failed=1
                m_bgWrkr.ReportProgress(100, "\nError: Failed to connect to the device.\n");
                e.Result = String.Format("Error: Failed to connect to the {0} Device.\n\n", m_Controller.UUID);
                go_to_End = 1;
            }
            else
            {
                // Restores the 100-step scale that the later ReportProgress amounts assume.
                this.Invoke(new MethodInvoker(delegate { d_progressBar.Maximum = 100; }));
            }

            TimeToSleep();

            // GetdeviceInfo returns 0 on success or a positive code (3, 30, 32, 35, 36 or 40). Any
            // positive code counts as failure.
            if ((go_to_End == 0) && (GetdeviceInfo() > 0))
            {
                m_bgWrkr.ReportProgress(100, "\nError: Failed to get information.\n");
                e.Result = String.Format("Error: Failed get Device information to Complete the ReImage of {0} Device.\n\n", m_Controller.UUID);
                go_to_End = 1;
            }

            TimeToSleep();
            // Cancellation is only checked between steps. A long SSH command that is already
            // running is not interrupted by CancelAsync.
            if ((go_to_End == 0) && !m_bgWrkr.CancellationPending && (TestNetworksetting() > 0))
            {
                m_bgWrkr.ReportProgress(100, "\nError: Failed the network test on the device..\n");
                e.Result = String.Format("Error: Failed the network test on the {0} Device.\n\n", m_Controller.UUID);
                go_to_End = 1;
            }

            TimeToSleep();
            // PerformUpdateAction returns 0, 3 or 99.
            if ((go_to_End == 0) && !m_bgWrkr.CancellationPending && (PerformUpdateAction() > 0))
            {
                m_bgWrkr.ReportProgress(100, "\n\nError: Failed to update the image on the device..\n\n");
                e.Result = String.Format("Error: Failed the network test on the {0} Device.\n\n", m_Controller.UUID);
                go_to_End = 1;
            }

            TimeToSleep();

            // The session is closed on every path through DoWork, so the next run relies on
            // ConnectController creating a new one.
            if (m_session.IsConnected)
            {
                m_session.Disconnect();
            }
            m_session.Dispose();
            // Marks the run cancelled whenever a cancel was requested, even if every step has
            // already finished.
            e.Cancel = m_bgWrkr.CancellationPending;


        }

        /// <summary>
        /// Runs on the UI thread. Because Step is 1, the reported percentage is the number of
        /// PerformStep calls. For example, ReportProgress(2, text) moves the bar two steps, and
        /// ReportProgress(0, text) only appends the text.
        /// </summary>
        private void m_bgWrkr_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            DeviceStatusEvent devStatus = new DeviceStatusEvent();
            devStatus.State = DeviceStatusState.RUNNING;
            devStatus.UUID = m_Controller.UUID;

            // Percentage stays at its default unless the bar actually moved.
            if (e.ProgressPercentage >= 1)
            {
                for (int i = 0; i < e.ProgressPercentage; i++)
                {
                    d_progressBar.PerformStep();

                }
                devStatus.Percentage = e.ProgressPercentage;

            }

            // Empty or non-string UserState is skipped, so TimeToSleep's empty string moves the
            // bar and adds no text.
            if ((!string.IsNullOrEmpty(e.UserState as string)))
            {

                AppendText(e.UserState as string);

            }
            // Repaints this control and all child controls.
            this.Invalidate(true);
            OnDeviceStatusStateEvent(devStatus);

        }
        private void AppendText(string userState)
        {
            // After appending, the caret moves to the end and the box scrolls so the newest line
            // is visible.
            m_richTextBox.AppendText(userState);
            m_richTextBox.SelectionStart = m_richTextBox.Text.Length;
            m_richTextBox.ScrollToCaret();
        }
        /// <summary>
        /// Runs on the UI thread after DoWork returns or throws. An exception from DoWork arrives
        /// as e.Error instead of propagating.
        /// </summary>
        private void m_bgWrkr_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            // Holds the bar value before it is reset. The event reports 100 minus this, so a bar
            // left at 37 reports 63.
            int percentageComplete = 0;

            DeviceStatusEvent devStatusEvent = new DeviceStatusEvent();
            // a cancelled or failed run's Result throws
            string result = e.Cancelled ? null : e.Error != null ? "Error: " + e.Error.Message + "\n\n" : e.Result as string;

            // A cancelled run has a null result, so nothing is appended here.
            if (!string.IsNullOrEmpty(result))
            {
                AppendText(result);
            }

            //Show Error status if any error
            if ((!string.IsNullOrEmpty(result)) && (result.ToLower().Contains("error")))
            {
                // Any result containing "error" in any case goes here, including exception
                // messages wrapped above.
                devStatusEvent.State = DeviceStatusState.ERROR;
                devStatusEvent.UUID = m_Controller.UUID;
                percentageComplete = d_progressBar.Value;
                d_progressBar.Value = 0;
                devStatusEvent.Message = "Error:  Failed the re-Image process.\n\n";
                // The event object is new, so this counter is 1 in this event.
                devStatusEvent.Error_device += 1;
            }
            else
            {
                // Also taken when the result is null (a cancelled run); the cancellation block
                // below then overwrites state and message.
                devStatusEvent.UUID = m_Controller.UUID;
                devStatusEvent.Message = "Successfully Completed re-Image\n\n";
                devStatusEvent.State = DeviceStatusState.COMPLETE;
                percentageComplete = d_progressBar.Value;
                d_progressBar.Value = 100;
                devStatusEvent.Completed_device += 1;
            }
            if (e.Cancelled)
            {
                // Cancellation is checked last, so its state and message take priority over the
                // ERROR or COMPLETE values set above.
                AppendText("Someone pressed the 'Exit or Cancel' button...");
                devStatusEvent.Message = "Someone pressed the 'Exit or Cancel' button...";
                devStatusEvent.State = DeviceStatusState.CANCELED;
                percentageComplete = d_progressBar.Value;
                d_progressBar.Value = 0;

            }

            // Written to the process's current directory as the IP address followed by "_log.txt".
            // File.WriteAllText replaces an earlier log for the same address.
            System.IO.File.WriteAllText(m_Controller.IPAddress + "_log.txt", m_richTextBox.Text);

            devStatusEvent.Percentage = 100 - percentageComplete;

            OnDeviceStatusStateEvent(devStatusEvent);
            // Hidden so Cancel cannot be requested after the run has ended.
            m_cancelButton.Visible = false;
            this.Invalidate(true);
            // Cleared last, so IsRunning stays true until the final event has been raised.
            m_isRunning = false;
        }
        #endregion

        public bool ConnectController()                 //standard function to log into a device outlines the authentication needed.
        {
            // Tries up to three ways to log in as root: a password, then a private key stored in
            // config.db in the current directory, then a password typed into AuthenticationForm.
            // The form is shown only when the key attempt fails with an incorrect-credentials
            // message. The result is true only if the session ends authenticated. This runs on the
            // worker thread.
            try
            {
                // A fresh session per call, so each run starts unconnected.
                m_session = new SshSession();
                m_session.Connect(m_Controller.IPAddress);
                m_session.Authenticate("root", "<ROOT_PASSWORD>");
                return m_session.State == Rebex.Net.SshState.Authenticated;

            }
            catch (Rebex.Net.SshException)
            {
                try
                {
                    // Built with a backslash separator, so the key is looked up under the Windows
                    // working directory, not the executable's folder.
                    string keyPath = System.IO.Directory.GetCurrentDirectory() + "\\config.db";

                    Rebex.Net.SshPrivateKey key = new Rebex.Net.SshPrivateKey(keyPath, "<KEY_PASSPHRASE>");

                    m_session.Authenticate("root", key);
                    return m_session.State == Rebex.Net.SshState.Authenticated;

                }
                catch (Rebex.Net.SshException ex2)
                {
                    if (ex2.Message.Contains("password or user name is incorrect"))
                    {
                        AuthenticationForm authForm = new AuthenticationForm();

                        // ShowDialog must run on the UI thread, so it is invoked there; the worker
                        // thread blocks until the dialog closes.
                        if ((DialogResult)this.Invoke(new Func<DialogResult>(delegate { return authForm.ShowDialog(this); })) == DialogResult.OK)
                        {
                            {
                                // An SshException from this last attempt is not caught here. It
                                // ends DoWork and reaches RunWorkerCompleted as e.Error.
                                m_session.Authenticate("root", authForm.authPassword);
                                return m_session.State == Rebex.Net.SshState.Authenticated;
                            }
                        }
                        else
                            return false;

                    }
                    else
                        return false;

                }


            }
        }

        #region "Private Methods"
        private string ConvertUname(string UNAME)
        {
            // Maps a kernel name string to a type key by case-insensitive substring test. Inside
            // the bcm group the longer names are tested first, because "bcmdssc" contains "bcmds"
            // and "bcm7p" contains "bcm7". For example, "x-BCM7P" gives "bcm7p". A glassedge match
            // leaves the result as "".
            string DNAME = "";
            if (UNAME.ToLower().Contains("ninjago"))                                // HC-250  AKA NINJAGO
            {
                DNAME = "ninjago";
            }
            else if (UNAME.ToLower().Contains("ca1"))// CA-1 Device
            {
                DNAME = "ca1";
            }
            else if (UNAME.ToLower().Contains("iox"))// IOX Device
            {
                DNAME = "iox";
            }
            else if (UNAME.ToLower().Contains("hc800"))// HC-800 AKA YOJA
            {
                DNAME = "hc800";
            }
            else if (UNAME.ToLower().Contains("hc250"))                     //HC-250/hc250
            {
                DNAME = "hc250";
            }
            else if (UNAME.ToLower().Contains("glassedge"))                 //GlassEdge Device
            {
            }
            else if (UNAME.ToLower().Contains("bcm"))                   //Large Telephone Panel  -  BCMDSSC , BCMDS , BCM7P , BCM7
            {
                //BCMDSSC
                if (UNAME.ToLower().Contains("bcmdssc"))
                    DNAME = "bcmdssc";
                else if (UNAME.ToLower().Contains("bcmds"))
                    DNAME = "bcmds";
                else if (UNAME.ToLower().Contains("bcm7p"))
                    DNAME = "bcm7p";
                else if (UNAME.ToLower().Contains("bcm7"))
                    DNAME = "bcm7";
                else
                    DNAME = "Unknown";

            }
            else
                DNAME = "Unknown";

            return DNAME;



        }
        private int GetdeviceInfo()
        {
            // Bound to the shared session, so ConnectController must have succeeded before this
            // runs.
            Ssh ssh = new Ssh();
            ssh.Bind(m_session);


            int go_to_End = 0;
            UPD_IP = m_Controller.IPAddress;
            string out_all = "";
            // Remote scratch directory for the support list. It is switched to /mnt/secure/asec
            // for GlassEdge devices.
            string tempPath = "/var/log";


            // Whether /mnt/secure exists decides how the type name is cut out of uname -v. The
            // output is only tested for containing "1".
            DNAME = ssh.RunCommand("[ -e /mnt/secure/ ] && echo 1 || echo 0 | tr -d '\n'");
            if (DNAME.Contains("1"))
            {
                // Takes the second '-'-separated field of uname -v and keeps it up to its first
                // '.'.
                DNAME = ssh.RunCommand("uname -v | cut -d '-' -f2 | cut -d '.' -f1 | tr -d '\n'");
            }
            else
            {
                // The sed pattern captures the text after a '-' and before a '.digit' suffix;
                // lines that do not match print nothing.
                DNAME = ssh.RunCommand("uname -v | sed -rn 's/.*-(.+)\\.[0-9].*/\\1/p' | tr -d '\n'");
            }

            if (DNAME.ToLower().Contains("glassedge"))
            {
                // sysman output is parsed with FindValue using separators from GlobalVar.eChars,
                // taking field 1 of the line that holds each key.
                out_all = ssh.RunCommand("sysman version | tr -s ' '");
                Running_OS = FindValue(out_all, GlobalVar.eChars[0], "system-version", 1);

                out_all = ssh.RunCommand("sysman net real");
                HostName = FindValue(out_all, GlobalVar.eChars[1], "hostname", 1);
                isDHCP = FindValue(out_all, GlobalVar.eChars[1], "dhcp", 1);

                out_all = ssh.RunCommand("uname -m ");
                // The "single" mode makes FindValue return the first line unchanged.
                ARCH = FindValue(out_all, GlobalVar.eChars[3], "single", 0);
                DNAME = FindValue(DNAME, GlobalVar.eChars[3], "single", 0);
                dpdir = "/mnt/secure/asec/tmp/flash_factory_image";
            }
            else
            {
                // Takes the third column of the system-version package line in the dpkg listing as
                // the running OS.
                Running_OS = ssh.RunCommand("dpkg -l | grep system-version | tr -s ' ' | cut -d ' ' -f3 | tr -d '\n'");
                HostName = ssh.RunCommand("hostname | tr -d '\n'");
                ARCH = ssh.RunCommand("uname -m  | tr -d '\n'");
                dpdir = "/tmp/flash_factory_image";
            }


            m_bgWrkr.ReportProgress(0, "CALDAREX Device Image Updater Version = 2.0.2.8\n\n");
            m_bgWrkr.ReportProgress(0, "System Version = " + Running_OS + "\n");
            m_bgWrkr.ReportProgress(0, "System Arch = " + ARCH + "\n");
            m_bgWrkr.ReportProgress(0, "System HostName = " + HostName + "\n");


            // The kernel name alone does not tell these boards apart, so board type and revision
            // from /proc/hostinfo refine DNAME. For example, type "2" with revision 6 gives "ea3",
            // and revision 7 gives "ea3v2". Int32.Parse throws on a non-numeric revision, and the
            // exception ends DoWork.
            if (DNAME.ToLower().Contains("ninjago"))                                // HC-250  AKA NINJAGO
            {
                string BoardType = ssh.RunCommand("cat /proc/hostinfo | grep -i \"board type\" | tr -s ' ' | cut -d ' ' -f3 | tr -d '\n'");
                string BoardRev = ssh.RunCommand("cat /proc/hostinfo | grep -i \"board rev\" | tr -s ' ' | cut -d ' ' -f3 | tr -d '\n'");

                // Tested in order "1" to "5" by substring, so the first digit matched wins.
                if (BoardType.Contains("1"))   // EA1 Device
                {
                    if (Int32.Parse(BoardRev) < 8)
                        DNAME = "ea1";
                    else
                        DNAME = "ea1v2";
                }
                else if (BoardType.Contains("2"))// EA3 Device
                {
                    if (Int32.Parse(BoardRev) < 7)
                        DNAME = "ea3";
                    else
                        DNAME = "ea3v2";
                }
                else if (BoardType.Contains("3"))// EA5 Device
                {
                    if (Int32.Parse(BoardRev) < 5)
                        DNAME = "ea5";
                    else
                        DNAME = "ea5v2";
                }
                else if (BoardType.Contains("4"))// Triad-One Device
                {
                    DNAME = "triad-one";
                }
                else if (BoardType.Contains("5")) //EA1P Device
                {
                    if (Int32.Parse(BoardRev) < 4)
                        DNAME = "ea1pv2";
                    else
                        DNAME = "ea1pv2";
                }
                else
                    go_to_End = 3;



            }


            m_bgWrkr.ReportProgress(0, "Device Type = " + DNAME + "\n\n");

            // GlassEdge devices need an internal SD card and can write only under
            // /mnt/secure/asec.
            if (DNAME.ToLower().Contains("glassedge"))
            {
                string devicecheck = ssh.RunCommand("[ -e /mnt/internal_sd/LOST.DIR/ ] && echo 1 | tr -d '\n';");
                tempPath = "/mnt/secure/asec"; //glassedge only have a small write location. 
                if (!devicecheck.Contains("1"))
                {
                    m_bgWrkr.ReportProgress(0, "ERROR:  No Internal SDCard mounted in the GlassEdge Device device at IP Address " + UPD_IP + "\n");

                    // Returns 30 before any network details are reported.
                    return 30;
                }

                string temp = "";
                // Connection type comes from netcfg: eth wins over wlan, otherwise Not_Found.
                temp = ssh.RunCommand("netcfg ");

                if (temp.ToLower().Contains("eth"))
                {
                    isWired = "Wired";
                }
                else if (temp.ToLower().Contains("wlan"))
                {
                    isWired = "Wireless";
                }
                else
                {
                    isWired = "Not_Found";
                }

            }
            else
            {
                // Wired if ifconfig lists eth0, Wireless if wlan0 reports a link, otherwise
                // Not_Found; isDHCP is read the same way from /etc/network/interfaces.
                isWired = ssh.RunCommand("if ifconfig 2> /dev/null | grep -q eth0; then echo Wired | tr -d '\n'; elif iwconfig wlan0 2> /dev/null | grep -q Link; then echo Wireless | tr -d '\n'; else echo Not_Found | tr -d '\n'; fi");
                isDHCP = ssh.RunCommand(" if cat /etc/network/interfaces 2> /dev/null | grep -q dhcp; then echo dhcp | tr -d '\n'; elif cat /etc/network/interfaces 2> /dev/null | grep -q static; then echo static | tr -d '\n'; else echo Not_Found | tr -d '\n'; fi");

                if (DNAME.ToLower().Contains("hc250"))
                {
                    // The output is the number of mounts under /mnt/sd; the check below looks for
                    // a "0" in it.
                    string devicecheck = ssh.RunCommand("mount | grep -i /mnt/sd | wc -l | tr -d '\n';");
                    if (devicecheck.Contains("0"))
                    {
                        m_bgWrkr.ReportProgress(0, "ERROR:  No SDCard mounted in the HC-250 device at IP Address " + UPD_IP + "\n");
                        return 30;
                    }


                }

                // These lines report 2 percent, so each one also moves the bar.
                m_bgWrkr.ReportProgress(2, "Network Connection = " + isWired + "\n");
                m_bgWrkr.ReportProgress(2, "Network Status = " + isDHCP + "\n");

            }


            string temp_path;
            string returnStr;
            string returnStr2;


            m_bgWrkr.ReportProgress(2, "Checking if this " + DNAME + " Device is supported.\n");

            // Clears old logs and the old list, downloads sdlist.txt into tempPath, and echoes
            // wget's exit status. Only the exact text "0" is accepted.
            temp_path = ssh.RunCommand("rm -f " + tempPath + "/debug/*.log* ; rm -f " + tempPath + "/sdlist.txt; cd " + tempPath + "/ ; wget -q http://update.vendor.example/patches/C4_Device_Image_Updater_V2/sdlist.txt ; echo $? | tr -d '\n';");

            if (temp_path != "0")
            {
                m_bgWrkr.ReportProgress(0, "\nError:  Failed to find the device in the supported OS List from Quasario.. \n\n");
                return (32);

            }

            // Each line of the list is expected to read name,min,max; FindMinVersion and
            // FindMaxVersion pick fields 1 and 2.
            returnStr = ssh.RunCommand("cat " + tempPath + "/sdlist.txt");

            if ((returnStr == "") || (returnStr == null))
            {
                m_bgWrkr.ReportProgress(0, "\nError:  Failed to get the minimum OS version for this device from Quasario.. \n\n");
                return (35);
            }
            else if (!(returnStr.Contains(DNAME)))
            {
                // Only checks that DNAME appears somewhere in the list text before the per-line
                // lookups.
                m_bgWrkr.ReportProgress(0, "\nError:  Failed to find the minimum or maximum OS version for this " + DNAME + " device from Quasario.. \n\n");
                return (36);
            }

            temp_path = FindMinVersion(returnStr, DNAME);
            returnStr2 = FindMaxVersion(returnStr, DNAME);

            m_bgWrkr.ReportProgress(2, "Getting the " + DNAME + " minimum OS version " + temp_path + " .\n");
            m_bgWrkr.ReportProgress(2, "Getting the " + DNAME + " maximum OS version " + returnStr2 + " .\n");

            // Either lookup returns "" when no line's first field contains DNAME.
            if ((temp_path == "") || (returnStr2 == ""))
            {
                return 40;
            }

            // Also false when DNAME is not a known type. For example, with min "2.10.0" and target
            // "2.9.5-100", Version compares 2.9.5 below 2.10.0, so the target becomes "2.10.0".
            if (!SupportedDeviceAndOS(temp_path, UpdateOSVersion))
            {
                m_bgWrkr.ReportProgress(0, "\nINFO:  This device version of OS CAN NOT install on this device so it is defaulting to the min os version= " + temp_path + ". \n\n");
                UpdateOSVersion = temp_path;
            }

            // MAX_OS is either the target unchanged or the list maximum; MaxOSVersion also sets
            // DownGrade in the second case.
            MAX_OS = MaxOSVersion(returnStr2, UpdateOSVersion);

            m_bgWrkr.ReportProgress(0, "Connected IP Address = " + UPD_IP + "\n");

            return go_to_End;

        }
        /// <summary>
        /// Matches the bar's Maximum of 100 used on a successful connect.
        /// </summary>
        internal int GetTotalForProgressBar()
        {
            return 100;
        }
        private string FindMinVersion(string StrList, string D_Name)
        {
            // Returns field 1 of the first line whose first comma field contains D_Name, ignoring
            // case. For example, "ea3,2.9.0,3.1.0" with "ea3" gives "2.9.0". Because this is a
            // substring test, list order decides between names like "ea3" and "ea3v2". A matched
            // line with fewer than two fields throws IndexOutOfRangeException.
            char[] charSeparatorsLine = new char[] { '\n' };
            char[] charSeparator = new char[] { ',' };
            string[] stringLIST = StrList.Split(charSeparatorsLine);
            for (int i = 0; i < stringLIST.Length; i++)
            {
                if (stringLIST[i].Split(charSeparator)[0].ToLower().Contains(D_Name.ToLower()))
                {
                    return stringLIST[i].Split(charSeparator)[1];


                }

            }
            return "";
        }
        private string FindMaxVersion(string StrList, string D_Name)
        {
            // Same line search as FindMinVersion, but returns field 2, so "ea3,2.9.0,3.1.0" gives
            // "3.1.0". A matched line needs at least three fields.
            char[] charSeparatorsLine = new char[] { '\n' };
            char[] charSeparator = new char[] { ',' };
            int countLINES;
            countLINES = StrList.Split(charSeparatorsLine).Length;
            string[] stringLIST = StrList.Split(charSeparatorsLine);
            for (int i = 0; i < stringLIST.Length; i++)
            {
                if (stringLIST[i].Split(charSeparator)[0].ToLower().Contains(D_Name.ToLower()))
                {
                    return stringLIST[i].Split(charSeparator)[2];


                }

            }
            return "";
        }
        private void TimeToSleep()
        {

            // An empty message with 1 percent moves the bar exactly one step and adds no text.
            this.m_bgWrkr.ReportProgress(1, string.Empty);

            // Blocks the calling thread for one second, so this must only run on the worker
            // thread.
            System.Threading.Thread.Sleep(1000);

            if (m_bgWrkr.CancellationPending)
            {

            }
        }
        internal string MaxOSVersion(string c_maxOS, string c_GoToOS)
        {
            // Compares only the numeric part before the first '-'. A target at or above the
            // maximum, equal included, sets DownGrade and returns the maximum string. For example,
            // max "3.1.0-200" and target "3.1.0-50" both parse to 3.1.0, so "3.1.0-200" is
            // returned. A part that is not a dotted number makes the Version constructor throw.
            string temp_ver = c_GoToOS;
            char[] charSeparator2 = new char[] { '-' };
            Version maxVersion = new Version(c_maxOS.Split(charSeparator2)[0]);
            Version goVersion = new Version(c_GoToOS.Split(charSeparator2)[0]);

            if (goVersion >= maxVersion)
            {
                DownGrade = 1;
                // Each warning line reports 1 percent, so these lines also advance the bar four
                // steps.
                m_bgWrkr.ReportProgress(1, "\n\nWARNING:  Downgrading the OS Version to the Highest Supported OS for this Device = " + c_maxOS + "\n");
                m_bgWrkr.ReportProgress(1, "WARNING:  Downgrading the OS Version to the Highest Supported OS for this Device = " + c_maxOS + "\n");
                m_bgWrkr.ReportProgress(1, "WARNING:  Downgrading the OS Version to the Highest Supported OS for this Device = " + c_maxOS + "\n");
                m_bgWrkr.ReportProgress(1, "WARNING:  Downgrading the OS Version to the Highest Supported OS for this Device = " + c_maxOS + "\n");
                temp_ver = c_maxOS;
            }
            return temp_ver;
        }
        internal bool SupportedDeviceAndOS(string c_minOS, string c_GoToOS)
        {
            // Support needs two things: DNAME, in lowercase, must be one of the listed type keys,
            // and the target's numeric part must be at or above the minimum. Both versions are
            // parsed before the type check, so a malformed version throws even for an unknown
            // type.
            bool supported = true;
            char[] charSeparator2 = new char[] { '-' };
            Version minVersion = new Version(c_minOS.Split(charSeparator2)[0]);
            Version goVersion = new Version(c_GoToOS.Split(charSeparator2)[0]);
            switch (DNAME.ToLower())
            {
                case "ea1":
                case "ea3":
                case "ea5":
                case "ea1v2":
                case "ea1pv2":
                case "ea3v2":
                case "ea5v2":
                case "ca1":
                case "triad-one":
                case "iox":
                case "hc250":
                case "hc800":
                case "glassedge":
                case "glassedge 7":
                case "glassedge 7p":
                case "glassedge 10":
                case "glassedge 10p":
                case "glassedge7":
                case "glassedge7p":
                case "glassedge10":
                case "glassedge10p":
                case "bcm7p":
                case "bcm7":
                case "bcmds":
                case "bcmdssc":
                    break;
                default:
                    // Unknown types report an error line and return false whatever the versions
                    // are.
                    m_bgWrkr.ReportProgress(0, "\n\nError:  Non Support OS or Device.\n\n");
                    supported = false;
                    break;

            }

            if (supported) // if Device is not support stop the process RST 
            {
                supported = false;
                if (goVersion >= minVersion)
                    supported = true;
            }


            return supported;

        }
        internal void Cancel()
        {
            // Keeps requesting cancellation while pumping UI messages, so the worker's Invoke
            // calls and queued progress updates can still run. The loop lasts until DoWork
            // returns, which can take as long as the current SSH command.
            while (m_bgWrkr.IsBusy)
            {
                m_bgWrkr.CancelAsync();
                System.Windows.Forms.Application.DoEvents();
            }
            if (m_session.IsConnected)
                m_session.Disconnect();
        }

        private static string QuoteShellArgument(string value)
        {
            // Wraps the value in single quotes and turns each embedded quote into '\'' (close,
            // escaped quote, reopen); null becomes ''. For example, it's becomes 'it'\''s'.
            return "'" + (value ?? "").Replace("'", "'\\''") + "'";
        }

        private int TestNetworksetting()
        {
            // Returns 0 on success, 4 if the update server does not answer ping, 3 if the OS list
            // or the manifest fails to download, or 44 if the flash script is missing. It also
            // copies UpdateOSVersion and URL into the fields that PerformUpdateAction uses.
            int errcheck = 0;


            Ssh ssh = new Ssh();
            ssh.Bind(m_session);


            UPD_IP = m_Controller.IPAddress;
            UPD_OS_VERSION = UpdateOSVersion;
            HTTP_URL = URL;
            string tempPath = "/var/log";
            string returnStr = "";


            if (HTTP_URL.Length == 0)
                HTTP_URL = "https://update2.vendor.example/release";

            this.m_bgWrkr.ReportProgress(1, "\nSetting up the download directories for the CALDAREX Device Image Updater V2 Program to download several required files for this device at IP address " + UPD_IP + " to complete the image process.\n\n");

            if (DNAME.ToLower().Contains("glassedge"))
            {
                tempPath = "/mnt/secure/asec/tmp";
                // On GlassEdge the old scratch tree is deleted first.
                ssh.RunCommand("[ -e " + tempPath + " ] && rm -rf " + tempPath + ";");

            }

            //0 valid the internet connection on the remote device
            this.m_bgWrkr.ReportProgress(1, "Connecting to the Device at " + UPD_IP + " to test the network settings.\n\n");
            // The command prints ping's exit status, and only exactly "1" stops here.
            returnStr = ssh.RunCommand("ping -q -c 4 update.vendor.example > /dev/null 2>/dev/null; echo $? | tr -d '\n'");
            if (returnStr == "1")
            {
                this.m_bgWrkr.ReportProgress(1, "Error: We are unable to connect to the Quasario Update Server (http://update.vendor.example) from this device. The CALDAREX Device Image Updater V2 Program software needs to download several required files for this device at IP address " + UPD_IP + " to complete the image process.\n");
                return 4;
            }


            //1 Set up File System.
            this.m_bgWrkr.ReportProgress(1, "Trying to download the supported OS version files for the Device at " + UPD_IP + " to test the network settings.\n\n");
            // Creates the scratch directory and downloads oslist.txt. Any exit status other than
            // "0" fails.
            returnStr = ssh.RunCommand("mkdir -p " + tempPath + "; cd " + tempPath + "; rm -f " + tempPath + "/oslist.txt ; wget -q http://update.vendor.example/patches/C4_Device_Image_Updater_V2/oslist.txt ; echo $? | tr -d '\n'");
            if (returnStr != "0")
            {
                this.m_bgWrkr.ReportProgress(100, "Error: Failed to download the List of OS files.\n\n");
                return 3;
            }

            //2 clean up the device
            this.m_bgWrkr.ReportProgress(1, "\n\nStarting the imaging process on the " + HostName + " at IP Address " + UPD_IP + "\n\n");
            this.m_bgWrkr.ReportProgress(2, "Cleaning up old files\n\n");

            if (!DNAME.ToLower().Contains("glassedge"))
            {
                // Non-GlassEdge devices get an emptied dpdir.
                ssh.RunCommand("rm -rf " + dpdir + "; mkdir -p " + dpdir);
            }
            //3 create a directory for the new image updater file on the device
            this.m_bgWrkr.ReportProgress(2, "This is the selected IP Address " + UPD_IP + "\n");
            this.m_bgWrkr.ReportProgress(2, "Downloading a OS Manifest file to IP Address " + UPD_IP + "\n\n");
            // The manifest address is base/version/version.xml, so version "3.1.0" fetches
            // HTTP_URL + "/3.1.0/3.1.0.xml" into dpdir. Both values are shell-quoted because they
            // come from properties.
            ssh.RunCommand("rm -f " + dpdir + " ; mkdir -p " + dpdir + " ; wget -q -O " + QuoteShellArgument(dpdir + "/" + UPD_OS_VERSION + ".xml") + " " + QuoteShellArgument(HTTP_URL + "/" + UPD_OS_VERSION + "/" + UPD_OS_VERSION + ".xml") + " ;");
            // The shell prints 1 if the manifest file exists and 0 if not; wget's own exit status
            // is not checked.
            returnStr = ssh.RunCommand("if [ -e " + QuoteShellArgument(dpdir + "/" + UPD_OS_VERSION + ".xml") + " ] ; then echo 1; else echo 0; fi;");
            if (returnStr.Contains("0"))
            {
                this.m_bgWrkr.ReportProgress(100, "Error: Failed to download a test file at IP Address " + UPD_IP + "\n\n");
                errcheck = 3;
            }
            else
            {

                // The flash script comes from a fixed address, not from HTTP_URL; only its
                // presence is checked afterwards.
                ssh.RunCommand("cd " + dpdir + "/ ; wget -q https://update.vendor.example/patches/C4_Device_Image_Updater_V2/flash_factory_image.sh ;");
                returnStr = ssh.RunCommand("if [ -e " + dpdir + "/flash_factory_image.sh ] ; then echo 1; else echo 0; fi;");
                if (returnStr.Contains("0"))
                {
                    this.m_bgWrkr.ReportProgress(100, "Error: Failed to download the image reflashing files.\n\n");
                    errcheck = 44;
                }
                else
                    this.m_bgWrkr.ReportProgress(5, "\n\nThe imaging software has been downloaded to the device...\n\n");

            }
            return errcheck;
        }

        //performs the update action
        private int PerformUpdateAction()
        {
            // 0 when the script output has a success phrase, 3 when it does not. The catch returns
            // 99 for device types it does not exempt.
            int errcheck = 0;


            Ssh ssh = new Ssh();
            ssh.Bind(m_session);
            UPD_IP = m_Controller.IPAddress;
            string returnStr = "";


            try
            {
                //execute the update script on the device
                returnStr = "\nExecuting the imaging program.\n";
                this.m_bgWrkr.ReportProgress(1, returnStr);

                returnStr = "\nDepending on the speed of the network, this process could take 15-45 minutes.  Please DO NOT reset the device at this time.\n";
                this.m_bgWrkr.ReportProgress(1, returnStr);


                // Fixed values: network and hostname are not preserved and the recovery image is
                // flashed. So FACTORY_RESTORE is always "true" in the branch test below.
                SAVE_NETWORK = "false";


                FACTORY_RESTORE = "true";




                returnStr = ssh.RunCommand("chmod 755 " + dpdir + "/flash_factory_image.sh;");

                // Applies to every later RunCommand on this object. A flash that runs longer
                // raises an exception, which the catch below handles.
                ssh.Timeout = 180000; // 180 seconds = 3 minutes
                this.m_bgWrkr.ReportProgress(1, "\nRe-Imaging the Device to " + UPD_OS_VERSION + " OS Version.\n\n");

                //Quasario new extra setting for GlassEdge Devices.

                if (DNAME.ToLower().Contains("glassedge"))
                {
                    // On GlassEdge the settings database file is deleted before flashing.
                    returnStr = ssh.RunCommand("rm -f /data/data/com.quasario.android.c4settings/databases/c4SettingsProviderDatabase.db");
                    // Logs the command text before it runs; the logged copy shows the values
                    // unquoted.
                    this.m_bgWrkr.ReportProgress(1, "\n\ncd " + dpdir + "/ ; home_dir=" + dpdir + "" +
                        " repo='" + HTTP_URL + "' version='" + UPD_OS_VERSION + "'" +
                        " cleanse='true' save_hostname='" + SAVE_NETWORK + "' save_network='" + SAVE_NETWORK + "' flash_recovery='" + FACTORY_RESTORE + "' " +
                         "/system/bin/sh " + dpdir + "/flash_factory_image.sh;\n\n");

                    // The settings are passed to the script as shell variable assignments in front
                    // of the /system/bin/sh call; its output becomes returnStr and is checked
                    // below.
                    returnStr = ssh.RunCommand("cd " + dpdir + "/ ; home_dir=" + dpdir + "" +
                        " repo=" + QuoteShellArgument(HTTP_URL) + " version=" + QuoteShellArgument(UPD_OS_VERSION) +
                        " cleanse='true' save_hostname='" + SAVE_NETWORK + "' save_network='" + SAVE_NETWORK + "' flash_recovery='" + FACTORY_RESTORE + "' " +
         "/system/bin/sh " + dpdir + "/flash_factory_image.sh;");
                    this.m_bgWrkr.ReportProgress(1, returnStr);



                }
                else
                {



                    // if Triad & EAs and Factory Reset the Device
                    if ((DNAME.ToLower().Contains("triad-one") || DNAME.ToLower().Contains("ea1") || DNAME.ToLower().Contains("ea3") || DNAME.ToLower().Contains("ea5") || DNAME.ToLower().Contains("ca-1")) && FACTORY_RESTORE == "true")
                    {

                        // Substring matches, so "ea1" also covers ea1v2 and ea1pv2. /tmp is
                        // remounted at 128 MB, and the script runs with home_dir fixed to
                        // /tmp/flash_factory_image and feedback disabled.
                        returnStr = ssh.RunCommand("mount /tmp -oremount,size=128m ; cd " + dpdir + "/ ;  " +
                            "home_dir=/tmp/flash_factory_image repo=" + QuoteShellArgument(HTTP_URL) + " version=" + QuoteShellArgument(UPD_OS_VERSION) + " cleanse='true' disable_feedback='true' update_recovery_images_only='false' " +
                            dpdir + "/flash_factory_image.sh ;");
                        this.m_bgWrkr.ReportProgress(1, returnStr);

                    }
                    //if HC250 or All Other Devices.
                    else if (DNAME.ToLower().Contains("hc250") || (DNAME.ToLower().Contains("bcm")) || (DNAME.ToLower().Contains("iox")))
                    {
                        // When MaxOSVersion flagged a downgrade, the version becomes MAX_OS and
                        // the repository switches to the default release address before the
                        // command is built.
                        if (DownGrade == 1)
                        {
                            this.m_bgWrkr.ReportProgress(1, "\nWARNING: Unable to Image the " + DNAME + " to the OS version = " + UPD_OS_VERSION + "\n" +
                                "WARHING:The OS Version getting imaged on this HC-250 device will be imaged to " + MAX_OS + " which is the highest OS Version the HC-250 supports.\n\n\n");
                            UPD_OS_VERSION = MAX_OS;
                            HTTP_URL = "https://update2.vendor.example/release";


                        }
                        returnStr = ssh.RunCommand("mount /tmp -oremount,size=128m ; cd " + dpdir + "/ ;  " +
                           "home_dir=/tmp/flash_factory_image repo=" + QuoteShellArgument(HTTP_URL) + " version=" + QuoteShellArgument(UPD_OS_VERSION) + " cleanse='true' save_hostname='" + SAVE_NETWORK + "' save_network='" + SAVE_NETWORK + "' " +
                            "flash_recovery='" + FACTORY_RESTORE + "' " + dpdir + "/flash_factory_image.sh ;");
                        this.m_bgWrkr.ReportProgress(1, returnStr);
                    }
                    else
                    {
                        // Every type not matched above, for example hc800, uses the same command
                        // as the hc250 branch without the downgrade switch.
                        returnStr = ssh.RunCommand("mount /tmp -oremount,size=128m ; cd " + dpdir + "/ ;  " +
                            "home_dir=/tmp/flash_factory_image repo=" + QuoteShellArgument(HTTP_URL) + " version=" + QuoteShellArgument(UPD_OS_VERSION) + " cleanse='true' save_hostname='" + SAVE_NETWORK + "' save_network='" + SAVE_NETWORK +
                            "' flash_recovery='" + FACTORY_RESTORE + "' " + dpdir + "/flash_factory_image.sh ;");
                        this.m_bgWrkr.ReportProgress(1, returnStr);
                    }

                }




                //check if the device has successfully been updated
                if (returnStr.ToLower().Contains("device flashed successfully") || returnStr.ToLower().Contains("rebooting now to complete the process") || returnStr.ToLower().Contains("process finished updating the manufacturing"))
                {
                    // Success is judged by any of three phrases in the script output, ignoring
                    // case.
                    this.m_bgWrkr.ReportProgress(1, "Completed the installation for the CALDAREX Device Image Updater V2 Program on the device " + DNAME + " at " + UPD_IP + " to the new CALDAREX OS Version " + UPD_OS_VERSION + " \n");

                }
                else
                {
                    this.m_bgWrkr.ReportProgress(1, "We received an error during the CALDAREX Device Image Updater V2 Program at the address " + UPD_IP + "\n");
                    errcheck = 3;
                }

            }
            catch (Exception ex)
            {

                // For types whose name contains "tr", "ea" or "glassedge", an exception is logged
                // as a completed install and the method returns the current errcheck. All other
                // types return 99.
                if (
                    (DNAME.ToLower().Contains("tr") || DNAME.ToLower().Contains("ea")) //Triad-one sys prob
                    || DNAME.ToLower().Contains("glassedge")) //pass
                {
                    this.m_bgWrkr.ReportProgress(1, "Completed the installation for the CALDAREX Device Image Updater V2 Program on the device " + DNAME + " at " + UPD_IP + " to the new CALDAREX OS Version " + UPD_OS_VERSION + " \n");
                    // The timeout advice is added only when the exception text mentions a read
                    // timeout.
                    if (ex.ToString().Contains("reading timed out"))
                    {
                        this.m_bgWrkr.ReportProgress(1, "The CALDAREX Device Image Updater V2 Program received a time out from the " + DNAME + " device. If the Device doesn't come back online within 10-15 minutes. A hard power cycle is required.\n\n Please validate the re-image of the device and check the OS version.\n\n");
                    }

                }
                else
                {
                    this.m_bgWrkr.ReportProgress(1, "Error: Failed running the command on the following device..." + UPD_IP + "\n");
                    return 99;
                }

            }


            return errcheck;
        }
        #endregion

        private string FindValue(string input, char findme, string findstring, int element)
        {
            // Reads input line by line. If findstring contains "stripoff" or "single", the first
            // line is returned unchanged. Otherwise the first line whose lowercased text contains
            // findstring is split on findme and field element is returned. For example, findme ':'
            // and element 1 turn "Hostname: box" into " box". Only the line is lowercased, so
            // findstring must already be lowercase. Empty input or no match returns "".
            StringReader strReader = new StringReader(input);
            string line = "";
            string out_string = "";
            bool keepgoing = true;

            while (keepgoing)
            {

                line = strReader.ReadLine();
                if (line != null)  //found the /n line. So cut off the string up to the end.
                {

                    // A line containing "void" sets the result to findstring itself and the loop
                    // goes on, so a later matching line can still replace it.
                    if (line.Contains("void")) //When the command returns a null.
                    {
                        out_string = findstring;

                    }
                    else if (findstring.Contains("stripoff"))   //when passing a cut string on the out put cut it furter.
                    {

                        out_string = line;
                        break;

                    }
                    else if (findstring.Contains("single"))  //Set to just pass back the String
                    {

                        out_string = line;
                        break;

                    }
                    else if (line.ToLower().Contains(findstring))
                    {

                        // Throws IndexOutOfRangeException if the matched line has fewer than
                        // element+1 fields.
                        out_string = line.Split(findme)[element];
                        break;

                    }


                }
                else
                    break;



            }
            return out_string;

        }

        private void DeviceStatus_Enter(object sender, EventArgs e)
        {
            // Repaints the control and its children when it gains focus.
            this.Refresh();
        }
    }
}
