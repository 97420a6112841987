using System;
using System.ComponentModel;
using DoasCore.Utils;

namespace DoasCore.Device
{
	/// <summary>
	/// Ocean Optics USB2000 spectrometer.
	/// </summary>
	public class OceanOpticsUSB2000 : OceanOptics
	{
		protected const int MAXGRATINGS = 1;
		/// <summary>
		/// Static and loaded once for all instances. A failed load leaves an empty polynomial.
		/// </summary>
		private static MonitoredArrayDouble [] madOOADC1000CalibPoly = null;

		/// <summary>
		/// .ctor. Loads the calibration polynomial and sets up the device type.
		/// </summary>
		public OceanOpticsUSB2000()
		{
			// create the default calibration values
			if (madOOADC1000CalibPoly == null)
			{
				madOOADC1000CalibPoly = new MonitoredArrayDouble[MAXGRATINGS];
				// Reads from the Acton assembly's configuration, the same "Calibration" section
				// the other drivers use.
				IConfiguration Config = ConfigurationFactory.CreateConfiguration(typeof(Acton).Assembly, true);
				try
				{
					for (int i=0; i<MAXGRATINGS; i++)
					{
						madOOADC1000CalibPoly[i] = new MonitoredArrayDouble();
						Config.Section = "Calibration";
						string [] sa = Config.GetStringArray("OceanOpticsUSB2000"+((i==0)?"":i.ToString()), null);
						if (sa != null)
							madOOADC1000CalibPoly[i].FromStringArray(sa);
					}
				}
				catch(Exception)
				{
					for (int i=0; i<MAXGRATINGS; i++)
						madOOADC1000CalibPoly[i] = new MonitoredArrayDouble();
				}
			}

			// setup device type
			this.DeviceType = OOIDeviceType.USB2000;
		}
		/// <summary>
		/// Accesses the wavelength calibration polynomial.
		/// </summary>
		[
		Category("Calibration"),
		Description("Edit the wavelength calibration polynomial.")
		]
		public override IMonitoredArrayDouble CalibrationPolynomial
		{
			get
			{
				int grating = 0;
				// There is only one grating, so the selected grating is ignored and index 0 is
				// always used.
				return madOOADC1000CalibPoly[grating];
			}
			set
			{
				int grating = 0;
				madOOADC1000CalibPoly[grating] = (MonitoredArrayDouble) value;
						
				IConfiguration Config = ConfigurationFactory.CreateConfiguration(typeof(Acton).Assembly, true);
				Config.Section = "Calibration";
				// The key has no suffix, matching what the constructor reads for index 0.
				Config.SetStringArray("OceanOpticsUSB2000", madOOADC1000CalibPoly[grating].ToStringArray());
			}
		}
	}
}
