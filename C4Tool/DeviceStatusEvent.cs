/*
 * Event data for device status: a state, message, UUID, percentage and completed and error device
 * counts, defaulting to NOT_RUNNING, empty strings and zero.
 */
namespace C4Tool
{
	using System;

	public class DeviceStatusEvent : EventArgs
	{
		public DeviceStatusState State = DeviceStatusState.NOT_RUNNING;
        public string Message = String.Empty;
        public string UUID = String.Empty;
        public int Percentage = 0;
        public int Completed_device = 0;
        public int Error_device = 0;
	}
}
