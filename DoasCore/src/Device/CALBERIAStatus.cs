/*
 * Result codes for device controller operations: zero means success, and each nonzero value names
 * one kind of failure.
 */
namespace DoasCore.Device
{
	/// <summary>
	/// Result codes of device controller operations.
	/// </summary>
	public enum CALBERIAStatus
	{
		NoError              = 0,
		NoDevice             = 1,
		IHexFileFormat       = 2,
		IHexFileCorrupt      = 3,
		FileNotFound         = 4,
		DataRead             = 5,
		SingleDataRead       = 6,
		DataWrite            = 7,
		SingleDataWrite      = 8,
		NoDeviceDescriptor   = 9,
		NoDeviceResponse     = 10,
		NoMotorPresent       = 11,
		NoMotorCommunication = 12
	}
}
