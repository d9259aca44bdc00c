using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;

namespace Quasario.ComposerPro.Properties
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());

		public static Settings Default => defaultInstance;

		[ApplicationScopedSetting]
		[SpecialSetting(SpecialSetting.WebServiceUrl)]
		[DefaultSettingValue("http://services-dev.vendor.example/Security/v1_0/Licensing.asmx")]
		[DebuggerNonUserCode]
		public string ComposerPro_LicensingService_Licensing => (string)this["ComposerPro_LicensingService_Licensing"];
	}
}
