/*
 * State values, and the handler signature for device status change events.
 */
namespace C4Tool
{
	public enum DeviceStatusState
	{
		NOT_RUNNING,
		RUNNING,
		ERROR,
		COMPLETE,
		CANCELED
	}

	public delegate void DeviceStatusStateEventHandler(object sender, DeviceStatusEvent e);
}
