/*
 * Starts the designer application. It installs handlers for unhandled exceptions and loads logging
 * configuration, then finds the install's registry key from the executable's product version and
 * appends its AppPath to this process's PATH. Finally it runs the main form and shuts down
 * background services once it closes.
 */
using C4Patch;
using Quasario.Designer;
using log4net.Config;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Quasario.ComposerPro
{
	public class ComposerProApp : DesignerApp
	{
		[STAThread]
		private static void Main()
		{
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			Application.ThreadException += Application_ThreadException;
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			XmlConfigurator.Configure();
			FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Application.ExecutablePath);
			// The parts are joined without separators, so product version 2.5.3 gives "253" and a
			// key ending in Composer253.
			string versionSuffix = string.Format("{0}{1}{2}", versionInfo.ProductMajorPart, versionInfo.ProductMinorPart, versionInfo.ProductBuildPart);
			// The Wow6432Node key is tried first, then the plain SOFTWARE path.
			RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Quasario\\Composer" + versionSuffix);
			if (registryKey == null)
			{
				registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Quasario\\Composer" + versionSuffix);
			}
			if (registryKey != null)
			{
				string appPath = (string)registryKey.GetValue("AppPath");
				if (appPath != null)
				{
					string path = Environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.Process);
					path = path + ";" + appPath;
					Environment.SetEnvironmentVariable("PATH", path, EnvironmentVariableTarget.Process);
				}
				registryKey.Close();
			}
			m_mainForm = new MainForm();
			Application.Run(m_mainForm);
			// These shutdown calls run only after the main form closes and Application.Run
			// returns.
			SSDP.Stop();
			StopController();
			StopDriverWizardServer();
		}
	}
}
