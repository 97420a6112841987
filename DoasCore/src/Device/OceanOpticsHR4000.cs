using System;
using System.ComponentModel;
using System.Reflection;
using DoasCore.Utils;

using DoasCore.Math;
using DoasCore.Spectra;


namespace DoasCore.Device
{
    /// <summary>
    /// Attribute based control of a WINDOAS OOI driver.
    /// </summary>
    public class OceanOpticsHR4000 : OceanOptics
    {
        /// <summary>
        /// This hides the base constant of the same name.
        /// </summary>
        protected const int MAXGRATINGS = 1;

        /// <summary>
        /// stores the calibration polynomials for the gratings
        /// </summary>
        private static MonitoredArrayDouble[] madOOADC1000CalibPoly;

        /// <summary>
        /// The base constructor runs first and loads the OceanOptics polynomials. This class keeps
        /// its own under the key "OceanOpticsHR4000".
        /// </summary>
        public OceanOpticsHR4000()
        {
            if (madOOADC1000CalibPoly == null)
            {
                madOOADC1000CalibPoly = new MonitoredArrayDouble[MAXGRATINGS];

                // explicitly load the config file from the location 
                // of where this type is -> same location as Acton.OceanOptics
                IConfiguration ci = ConfigurationFactory.CreateConfiguration(typeof(Acton).Assembly, true);

                try
                {
                    for (int i = 0; i < MAXGRATINGS; i++)
                    {
                        madOOADC1000CalibPoly[i] = new MonitoredArrayDouble();
                        ci.Section = "Calibration";

                        string[] szPolyCoeff = ci.GetStringArray("OceanOpticsHR4000" + (i == 0 ? "" : i.ToString()), null);
                        if (szPolyCoeff != null)
                            madOOADC1000CalibPoly[i].FromStringArray(szPolyCoeff);
                    }
                }
                catch (Exception)
                {
                    // disable loading of these settings
                    for (int i = 0; i < MAXGRATINGS; i++)
                        madOOADC1000CalibPoly[i] = new MonitoredArrayDouble();
                }
            }
            // The device type is set on the driver by every instance, after the calibration load.
            DeviceType = OOIDeviceType.HR4000;
        }

        [Description("Edit the wavelength calibration polynomial."),
         Category("Calibration")]
        public override IMonitoredArrayDouble CalibrationPolynomial
        {
            get { return madOOADC1000CalibPoly[0]; }
            set
            {
                madOOADC1000CalibPoly[0] = (MonitoredArrayDouble)value;

                // explicitly load the config file from the location 
                // of where this type is -> same location as Acton.OceanOptics
                IConfiguration ci = ConfigurationFactory.CreateConfiguration(typeof(Acton).Assembly, true);
                ci.Section = "Calibration";
                // Assignments are stored under "OceanOpticsHR4000", separate from the base class
                // key.
                ci.SetStringArray("OceanOpticsHR4000", madOOADC1000CalibPoly[0].ToStringArray());
            }
        }
    }
}
