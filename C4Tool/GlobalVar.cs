namespace C4Tool
{
	public static class GlobalVar
	{
		// Separators for DeviceStatus.FindValue: "name value", "name=value", "name:value", a line.
		public static readonly char[] eChars = { ' ', '=', ':', '\n' };
	}
}
