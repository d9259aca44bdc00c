/*
 * Drives ControllersForm through its list view, where the second column holds a row's address.
 * SSDP announcements sent over UDP must add one row per address, a repeated alive must not add a
 * second row, and a byebye must remove the row. The address check is tried with good and bad
 * strings. A selected row must give back its address, a Controller device and the DoItNow flag.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using C4Patch;
using C4Tool;
using Xunit;

namespace Tests
{
	public class ControllersFormTests
	{
		static ListView List(ControllersForm form)
		{
			return (ListView)form.Controls["m_list"];
		}

		/// <summary>
		/// Counts rows rather than finding one, so a duplicate row shows up as 2 instead of passing
		/// unnoticed.
		/// </summary>
		static int Rows(ControllersForm form, string address)
		{
			return List(form).Items.Cast<ListViewItem>().Count(item => item.SubItems[1].Text == address);
		}

		// Sends an announcement in the stand-in controller's format from another loopback address.
		static void Ssdp(string from, string nt, string usn, string nts)
		{
			// Binding to the given loopback address lets the test find the resulting row by that
			// sender address.
			using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Parse(from), 0)))
			{
				// Each header ends in CRLF and the message ends in a blank line; only NT, NTS and
				// USN vary between calls.
				byte[] packet = Encoding.UTF8.GetBytes("NOTIFY * HTTP/1.1\r\nHOST: 239.255.255.250:1900\r\nNT: " + nt + "\r\nNTS: " + nts + "\r\nUSN: " + usn + "\r\n\r\n");
				udp.Send(packet, packet.Length, new IPEndPoint(IPAddress.Parse(SSDP.ADDRESS), SSDP.MULTICAST_PORT));
			}
		}

		[Fact]
		public void Announcements_add_once_and_byebye_removes()
		{
			using (ControllersForm form = new ControllersForm())
			{
				form.Show();
				// The stand-in controller (SSDP c4:director), its sysman device (SSDP) and its SDDP device.
				Ui.WaitFor(() => Rows(form, "127.0.0.1") == 1 && Rows(form, "127.0.0.2") == 1 && Rows(form, "127.0.0.3") == 1, 20);
				Assert.Equal("standin-controller", List(form).Items.Cast<ListViewItem>().First(item => item.SubItems[1].Text == "127.0.0.1").Text);
				Assert.Equal("standin-sddp-device", List(form).Items.Cast<ListViewItem>().First(item => item.SubItems[1].Text == "127.0.0.3").Text);

				Ssdp("127.0.0.4", "c4:director", "c4:director:test-controller", "ssdp:alive");
				Ui.WaitFor(() => Rows(form, "127.0.0.4") == 1, 10);
				// The same alive is sent twice, and the form must still show one row for the
				// address.
				Ssdp("127.0.0.5", "c4:sysman", "c4:sysman:test-device", "ssdp:alive");
				Ssdp("127.0.0.5", "c4:sysman", "c4:sysman:test-device", "ssdp:alive");
				Ui.WaitFor(() => Rows(form, "127.0.0.5") == 1, 10);
				// Pumps messages for a further second, so a late second row from the repeated
				// announcement would appear before the count is checked.
				System.DateTime later = System.DateTime.Now.AddSeconds(1);
				Ui.WaitFor(() => System.DateTime.Now > later, 5);
				Assert.Equal(1, Rows(form, "127.0.0.5"));

				// A byebye with the same USN from the same address must remove the row added by
				// the alive above.
				Ssdp("127.0.0.4", "c4:director", "c4:director:test-controller", "ssdp:byebye");
				Ui.WaitFor(() => Rows(form, "127.0.0.4") == 0, 10);
				form.Close();
			}
		}

		[Fact]
		public void Address_check_takes_four_octets_of_0_to_255()
		{
			using (ControllersForm form = new ControllersForm())
			{
				// There must be exactly four parts, each of them decimal from 0 to 255; 256, a
				// letter, three or five parts and the empty string all fail.
				Assert.True(form.CheckIPValid("10.1.1.1"));
				Assert.True(form.CheckIPValid("0.0.0.255"));
				Assert.False(form.CheckIPValid("10.1.1"));
				Assert.False(form.CheckIPValid("10.1.1.1.1"));
				Assert.False(form.CheckIPValid("10.1.1.256"));
				Assert.False(form.CheckIPValid("10.a.1.1"));
				Assert.False(form.CheckIPValid(""));
			}
		}

		[Fact]
		public void Selected_row_gives_address_devices_and_when_to_run()
		{
			using (ControllersForm form = new ControllersForm())
			{
				form.Show();
				// AddController is reached by reflection and returns the new row, which is then
				// made the only selection.
				ListViewItem item = (ListViewItem)Ui.Call(form, "AddController", "added-controller", "10.1.1.9");
				List(form).SelectedItems.Clear();
				item.Selected = true;

				Assert.Equal("10.1.1.9", form.Address);
				Controller device = (Controller)form.SelectedDevices[0];
				Assert.Equal("10.1.1.9", device.IPAddress);
				Assert.Equal("added-controller", device.UUID);
				// DoItNow reads 0 while the check box is clear and 1 once it is checked.
				Assert.Equal(0, form.DoItNow);
				((CheckBox)form.Controls["m_doItNowCheckBox"]).Checked = true;
				Assert.Equal(1, form.DoItNow);
				form.Close();
			}
		}
	}
}
