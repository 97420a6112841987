/*
 * Ocean Optics models; the HR2000 class selects HR2000 from here.
 */
namespace DoasCore.Device
{
	public enum OOIDeviceType
	{
		USB2000		= 0,
		ADC1000USB	= 1,
		QE65000		= 2,
		HR4000		= 3,
		USB4000     = 4,
		USB2000PLUS = 5,
		HR2000      = 6
	}
}
