// Stand-in for the maker's designer host, which can't be had: only what ComposerProApp calls.
// It reports unhandled errors and has no controller or driver wizard server to stop.
using System;
using System.Threading;
using System.Windows.Forms;

namespace Quasario.Designer
{
	public class DesignerApp
	{
		protected static Form m_mainForm;

		protected static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			Console.Error.WriteLine(e.Exception);
			MessageBox.Show(m_mainForm, e.Exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		protected static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Console.Error.WriteLine(e.ExceptionObject);
		}

		protected static void StopController()
		{
		}

		protected static void StopDriverWizardServer()
		{
		}
	}
}
