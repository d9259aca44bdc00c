namespace C4Tool
{
	using System;

	/// <summary>
	/// A controller or device chosen in ControllersForm.
	/// </summary>
	public class Controller
	{
		private String m_ipAddress;
		private String m_uuid;

		public Controller(String ipAddress, String name)
		{
			this.m_ipAddress = ipAddress;
			this.m_uuid = name;
		}

		public String IPAddress
		{
			get
			{
				return this.m_ipAddress;
			}
		}

		public String UUID
		{
			get
			{
				return this.m_uuid;
			}
		}
	}
}
