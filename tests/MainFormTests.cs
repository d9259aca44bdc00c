using System;
using System.IO;
using C4Patch;
using Xunit;

namespace Tests
{
	// The patch window's worker run against the stand-in controller, from the folder that holds
	// the patch payload.
	public class MainFormTests : IDisposable
	{
		readonly string m_versionFile = Ui.Stub("STUB_CONTROLLER_ROOT", "etc/system-version");
		readonly string m_version;
		readonly string m_folder = Directory.GetCurrentDirectory();

		public MainFormTests()
		{
			m_version = File.ReadAllText(m_versionFile);
			// Deleted before each test; within one test, a first run patches and a second run
			// reports the devices as already patched.
			File.Delete(Ui.Stub("STUB_CONTROLLER_ROOT", "etc/cert-444444"));
			Directory.SetCurrentDirectory(Environment.GetEnvironmentVariable("STUB_PAYLOAD"));
		}

		public void Dispose()
		{
			File.WriteAllText(m_versionFile, m_version);
			Directory.SetCurrentDirectory(m_folder);
		}

		// Runs the worker's job for the stand-in controller; returns the output and the outcome.
		static Tuple<string, int> Patch(int updateIt)
		{
			using (MainForm form = new MainForm())
			{
				form.p_passwd = Environment.GetEnvironmentVariable("STUB_ROOT_PASSWORD");
				// Updateit 0 patches at once; 1 deploys the patch to run at 3:02 AM.
				form.Updateit = updateIt;
				// Called by reflection; the output and the outcome are read straight after it
				// returns.
				Ui.Call(form, "ConnectController", "127.0.0.1");
				return Tuple.Create(form.OutputBox.Text, (int)Ui.Get(form, "m_lastErrorIndex"));
			}
		}

		[Fact]
		public void Patch_now_patches_the_devices_then_finds_them_patched()
		{
			Tuple<string, int> run = Patch(0);
			Assert.Contains("Patched 127.0.0.2", run.Item1);
			Assert.Contains("Verified 127.0.0.3", run.Item1);
			// m_lastErrorIndex is 2 after patching or deploying, 3 when already patched, 4 for a
			// refused system version and 1 for missing payload files.
			Assert.Equal(2, run.Item2);

			run = Patch(0);
			Assert.Contains("has already been patched", run.Item1);
			Assert.Equal(3, run.Item2);
		}

		[Fact]
		public void Deploy_for_3_02_AM_leaves_the_devices_for_the_night()
		{
			Tuple<string, int> run = Patch(1);
			Assert.Contains("deployed and ready to run at 3:02 AM", run.Item1);
			Assert.DoesNotContain("Patched 127.0.0.2", run.Item1);
			Assert.Equal(2, run.Item2);
			Assert.True(File.Exists(Ui.Stub("STUB_CONTROLLER_ROOT", "etc/crontab-444444")));
		}

		[Fact]
		public void Short_system_version_is_refused()
		{
			// Overwrites the controller's version file; Dispose restores the saved text.
			File.WriteAllText(m_versionFile, "2.9.0.1\n");
			Tuple<string, int> run = Patch(0);
			Assert.Contains("Not the correct system version on the controller for this patch. Version = 2.9.0.1", run.Item1);
			Assert.Equal(4, run.Item2);
		}

		[Fact]
		public void Missing_payload_is_reported()
		{
			// The temp folder lacks the payload files, so the run reports the files as not
			// extracted.
			Directory.SetCurrentDirectory(Path.GetTempPath());
			Tuple<string, int> run = Patch(0);
			Assert.Contains("FAILED: You did not extract all the files", run.Item1);
			Assert.Equal(1, run.Item2);
		}
	}
}
