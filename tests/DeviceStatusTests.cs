/*
 * Runs DeviceStatus re-imaging against a controller at a loopback address and checks the last
 * reported state and the device's log file. It also covers the password prompt that follows a
 * refused key, the version rules called directly, and the OS list that ListOSVersionForm loads
 * from the update server's files. Reimage switches the working folder for each run, because the
 * config.db key and the log file are found there, and always restores it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using C4Tool;
using Xunit;

namespace Tests
{
	public class DeviceStatusTests
	{
		// Re-images the device at the address from a folder that holds a config.db key (the
		// stand-in's by default); returns the last state and the device's log. The UI may be
		// touched only from its own thread, as on Windows under a debugger.
		static Tuple<DeviceStatusEvent, string> Reimage(string address, string osVersion, string keyFolder = null)
		{
			// Saved so that the finally block can put it back for the tests that follow.
			string folder = Directory.GetCurrentDirectory();
			// Without keyFolder, the payload folder named by STUB_PAYLOAD supplies config.db.
			Directory.SetCurrentDirectory(keyFolder ?? Environment.GetEnvironmentVariable("STUB_PAYLOAD"));
			// With this set, any touch of a control from a worker thread throws, so a run that
			// updates the form off its own thread fails the test.
			Control.CheckForIllegalCrossThreadCalls = true;
			try
			{
				using (Form host = new Form())
				{
					DeviceStatus status = new DeviceStatus(new Controller(address, "standin-controller"));
					status.UpdateOSVersion = osVersion;
					status.URL = "https://update2.vendor.example/release";
					status.SetParent = host;
					DeviceStatusEvent last = null;
					// Only the latest event is kept; the wait below ends on the first state other
					// than RUNNING, or fails after 120 seconds.
					status.DeviceStatusStateEvent += (sender, e) => last = e;
					host.Show();
					status.Start();
					Ui.WaitFor(() => last != null && last.State != DeviceStatusState.RUNNING, 120);
					return Tuple.Create(last, File.ReadAllText(address + "_log.txt"));
				}
			}
			finally
			{
				Control.CheckForIllegalCrossThreadCalls = false;
				Directory.SetCurrentDirectory(folder);
			}
		}

		[Fact]
		public void Reimage_completes()
		{
			Tuple<DeviceStatusEvent, string> run = Reimage("127.0.0.1", "3.3.2.1234");
			Assert.Equal(DeviceStatusState.COMPLETE, run.Item1.State);
			Assert.Contains("Device Type = hc800", run.Item2);
			Assert.Contains("Device flashed successfully", run.Item2);
		}

		[Fact]
		public void Reimage_to_a_version_the_server_lacks_ends_in_error()
		{
			Tuple<DeviceStatusEvent, string> run = Reimage("127.0.0.1", "3.4.0.1");
			Assert.Equal(DeviceStatusState.ERROR, run.Item1.State);
			Assert.Contains("Device Type = hc800", run.Item2);
			Assert.Contains("Failed to download a test file", run.Item2);
		}

		[Fact]
		public void Refused_key_asks_for_the_password()
		{
			string keyFolder = Path.Combine(Path.GetTempPath(), "other-key");
			Directory.CreateDirectory(keyFolder);
			File.Delete(Path.Combine(keyFolder, "config.db"));
			// Writes a new RSA key in PEM form that the device does not accept, so the key login
			// is refused and the run asks for the password instead.
			System.Diagnostics.Process.Start("ssh-keygen", "-q -t rsa -b 2048 -m PEM -N \"<KEY_PASSPHRASE>\" -f " + Path.Combine(keyFolder, "config.db")).WaitForExit();
			bool asked = false;
			// A WinForms timer ticks on the UI thread while WaitFor pumps messages, so it can fill
			// in the modal AuthenticationForm and close it with OK; the asked flag stops a second
			// answer.
			using (Timer answer = new Timer())
			{
				answer.Tick += (sender, e) =>
				{
					AuthenticationForm dialog = Application.OpenForms.OfType<AuthenticationForm>().FirstOrDefault();
					if (dialog != null && !asked)
					{
						asked = true;
						dialog.Controls["m_passwordTextBox"].Text = Environment.GetEnvironmentVariable("STUB_ROOT_PASSWORD");
						dialog.DialogResult = DialogResult.OK;
					}
				};
				answer.Start();
				Tuple<DeviceStatusEvent, string> run = Reimage("127.0.0.1", "3.3.2.1234", keyFolder);
				Assert.True(asked);
				Assert.Equal(DeviceStatusState.COMPLETE, run.Item1.State);
			}
		}

		[Fact]
		public void Reimage_of_a_device_that_does_not_answer_stops_in_error()
		{
			Tuple<DeviceStatusEvent, string> run = Reimage("127.0.0.9", "3.3.2.1234");
			Assert.Equal(DeviceStatusState.ERROR, run.Item1.State);
			Assert.Contains("Error: Failed to connect to the standin-controller Device.", run.Item2);
			Assert.DoesNotContain("System Version", run.Item2);
		}

		[Fact]
		public void Version_rules_take_the_minimum_maximum_and_device_type()
		{
			DeviceStatus status = new DeviceStatus(new Controller("127.0.0.1", "standin-controller"));
			// DNAME holds the device type: hc800 passes the check, while Unknown fails even with a
			// version in range.
			Ui.Set(status, "DNAME", "hc800");
			Assert.True(status.SupportedDeviceAndOS("2.10.0", "2.10.0"));
			Assert.True(status.SupportedDeviceAndOS("2.10.0-res", "3.0.1.5-beta"));
			Assert.False(status.SupportedDeviceAndOS("2.10.0", "2.9.9.9"));
			Ui.Set(status, "DNAME", "Unknown");
			Assert.False(status.SupportedDeviceAndOS("2.10.0", "3.0.0"));

			// With the second version lower, that lower one is returned and DownGrade stays 0.
			// Equal versions return 3.5.0 and set DownGrade to 1. A higher beta is capped at the
			// first version, 3.5.0.
			Assert.Equal("3.4.9", status.MaxOSVersion("3.5.0", "3.4.9"));
			Assert.Equal(0, Ui.Get(status, "DownGrade"));
			Assert.Equal("3.5.0", status.MaxOSVersion("3.5.0", "3.5.0"));
			Assert.Equal(1, Ui.Get(status, "DownGrade"));
			Assert.Equal("3.5.0", status.MaxOSVersion("3.5.0", "3.6.0.100-beta"));
		}

		[Fact]
		public void OS_list_comes_from_the_update_server()
		{
			string versions = Ui.Stub("STUB_WWW", "testing/versions.txt");
			string beta = Path.Combine(Directory.GetCurrentDirectory(), "beta2.txt");
			using (ListOSVersionForm form = new ListOSVersionForm())
			{
				form.Show();
				ListView list = (ListView)form.Controls["m_list1"];
				// Each row joins the version, the channel and the repository into one string.
				Assert.Equal(new[] { "3.6.0.100 Beta https://update2.vendor.example/release", "3.3.2.1234 Production https://update2.vendor.example/release" },
					list.Items.Cast<ListViewItem>().Select(item => string.Join(" ", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text))));
				// OnCorp reads 0 while versions.txt is served and no beta2.txt exists in the
				// working folder.
				Assert.Equal("0", form.OnCorp);
				list.Items[1].Selected = true;
				Assert.Equal("3.3.2.1234", form.OSName);
				Assert.Equal("https://update2.vendor.example/release", form.REPO);
			}

			string osList = Ui.Stub("STUB_WWW", "patches/C4_Device_Image_Updater_V2/oslist.txt");
			// With oslist.txt hidden, the form still opens, but with an empty list.
			File.Move(osList, osList + ".off");
			try
			{
				using (ListOSVersionForm form = new ListOSVersionForm())
					Assert.Empty(((ListView)form.Controls["m_list1"]).Items);
			}
			finally
			{
				File.Move(osList + ".off", osList);
			}

			File.Move(versions, versions + ".off");
			try
			{
				// Without versions.txt OnCorp reads 1, and it reads 5 once an empty beta2.txt
				// exists in the working folder.
				using (ListOSVersionForm form = new ListOSVersionForm())
					Assert.Equal("1", form.OnCorp);
				File.WriteAllText(beta, "");
				using (ListOSVersionForm form = new ListOSVersionForm())
					Assert.Equal("5", form.OnCorp);
			}
			finally
			{
				File.Move(versions + ".off", versions);
				File.Delete(beta);
			}
		}
	}
}
