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
		// Re-images the stand-in device from the folder that holds config.db; returns the last state.
		static DeviceStatusEvent Reimage(string osVersion)
		{
			string folder = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(Environment.GetEnvironmentVariable("STUB_PAYLOAD"));
			try
			{
				using (Form host = new Form())
				{
					DeviceStatus status = new DeviceStatus(new Controller("127.0.0.1", "standin-controller"));
					status.UpdateOSVersion = osVersion;
					status.URL = "http://update2.vendor.example/release";
					status.SetParent = host;
					DeviceStatusEvent last = null;
					status.DeviceStatusStateEvent += (sender, e) => last = e;
					host.Show();
					status.Start();
					Ui.WaitFor(() => last != null && last.State != DeviceStatusState.RUNNING, 120);
					Assert.Contains("Device Type = hc800", File.ReadAllText("127.0.0.1_log.txt"));
					return last;
				}
			}
			finally
			{
				Directory.SetCurrentDirectory(folder);
			}
		}

		[Fact]
		public void Reimage_completes()
		{
			DeviceStatusEvent e = Reimage("3.3.2.1234");
			Assert.Equal(DeviceStatusState.COMPLETE, e.State);
			Assert.Contains("Device flashed successfully", File.ReadAllText(Ui.Stub("STUB_PAYLOAD", "127.0.0.1_log.txt")));
		}

		[Fact]
		public void Reimage_to_a_version_the_server_lacks_ends_in_error()
		{
			DeviceStatusEvent e = Reimage("3.4.0.1");
			Assert.Equal(DeviceStatusState.ERROR, e.State);
			Assert.Contains("Failed to download a test file", File.ReadAllText(Ui.Stub("STUB_PAYLOAD", "127.0.0.1_log.txt")));
		}

		[Fact]
		public void Version_rules_take_the_minimum_maximum_and_device_type()
		{
			DeviceStatus status = new DeviceStatus(new Controller("127.0.0.1", "standin-controller"));
			Ui.Set(status, "DNAME", "hc800");
			Assert.True(status.SupportedDeviceAndOS("2.10.0", "2.10.0"));
			Assert.True(status.SupportedDeviceAndOS("2.10.0-res", "3.0.1.5-beta"));
			Assert.False(status.SupportedDeviceAndOS("2.10.0", "2.9.9.9"));
			Ui.Set(status, "DNAME", "Unknown");
			Assert.False(status.SupportedDeviceAndOS("2.10.0", "3.0.0"));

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
				Assert.Equal(new[] { "3.6.0.100 Beta http://update2.vendor.example/release", "3.3.2.1234 Production http://update2.vendor.example/release" },
					list.Items.Cast<ListViewItem>().Select(item => string.Join(" ", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text))));
				Assert.Equal("0", form.OnCorp);
				list.Items[1].Selected = true;
				Assert.Equal("3.3.2.1234", form.OSName);
				Assert.Equal("http://update2.vendor.example/release", form.REPO);
			}

			File.Move(versions, versions + ".off");
			try
			{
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
