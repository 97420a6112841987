/*
 * Ocean Optics HR2000 spectrograph whose calibration polynomial lives in one static array shared
 * by all instances. The first constructor loads it from the "Calibration" configuration section,
 * and setting the property writes it back.
 */
using System;

using DoasCore.Utils;

namespace DoasCore.Device
{
	public class OceanOpticsHR2000 : OceanOptics
	{

		protected const int MAXGRATINGS = 1;
		private static MonitoredArrayDouble[] madOOADC1000CalibPoly;

		public OceanOpticsHR2000() : base()
		{
			if (madOOADC1000CalibPoly == null)
			{
				madOOADC1000CalibPoly = new MonitoredArrayDouble[MAXGRATINGS];
				IConfiguration cfg = ConfigurationFactory.CreateConfiguration(typeof(Acton).Assembly, true);
				
				try
				{
					for (int iGrating=0; iGrating<MAXGRATINGS; iGrating++)
					{
						madOOADC1000CalibPoly[iGrating] = new MonitoredArrayDouble();
						cfg.Section = "Calibration";
						// Grating 0 uses the plain key OceanOpticsHR2000, with no suffix; a
						// missing key leaves the polynomial as newly constructed.
						string [] sa = cfg.GetStringArray("OceanOpticsHR2000" + (iGrating==0 ? "" : iGrating.ToString()), null);
						if (sa!=null)
						{
							madOOADC1000CalibPoly[iGrating].FromStringArray(sa);
						}
					}
				}
				catch (Exception)
				{
					// On any failure the shared cache is dropped, so the next constructor retries
					// the load.
					madOOADC1000CalibPoly = null;
				}
			}
			
			this.DeviceType = OOIDeviceType.HR2000;
		}

		[System.ComponentModel.Description("Edit the wavelength calibration polynomial."), 
		System.ComponentModel.Category("Calibration")]
		public override IMonitoredArrayDouble CalibrationPolynomial
		{
			get
			{
				return OceanOpticsHR2000.madOOADC1000CalibPoly[0];
			}
			set
			{
				OceanOpticsHR2000.madOOADC1000CalibPoly[0] = (MonitoredArrayDouble)value;
				IConfiguration cfg = ConfigurationFactory.CreateConfiguration(typeof(Acton).Assembly, true);
				cfg.Section = "Calibration";
				// Only grating 0 is persisted, under the same key the constructor reads.
				cfg.SetStringArray("OceanOpticsHR2000", OceanOpticsHR2000.madOOADC1000CalibPoly[0].ToStringArray());
			}
		}


	}
}
