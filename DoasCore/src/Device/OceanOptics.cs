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
    public class OceanOptics : DeviceActiveX
    {
        /// <summary>
        /// One grating, so only index 0 is used.
        /// </summary>
        protected const int MAXGRATINGS = 1;

        /// <summary>
        /// stores the calibration polynomials for the gratings
        /// </summary>
        private static MonitoredArrayDouble[] madOOCalibPoly;

        /// <summary>
        /// The polynomials are static: the first instance loads them, and all instances share them
        /// afterwards.
        /// </summary>
        public OceanOptics()
            : base("WinDoasOOI.OOISpec")
        {
            if (madOOCalibPoly == null)
            {
                madOOCalibPoly = new MonitoredArrayDouble[MAXGRATINGS];

                // explicitly load the config file from the location 
                // of where this type is -> same location as Acton.OceanOptics
                IConfiguration ci = ConfigurationFactory.CreateConfiguration(typeof(Acton).Assembly, true);

                // If reading fails, the array is set back to null, so the next instance tries
                // loading again.
                try
                {
                    for (int i = 0; i < MAXGRATINGS; i++)
                    {
                        madOOCalibPoly[i] = new MonitoredArrayDouble();
                        ci.Section = "Calibration";

                        // Grating 0 uses the key "OceanOptics" and grating i uses "OceanOptics"
                        // plus i. A missing key leaves an empty polynomial.
                        string[] szPolyCoeff=ci.GetStringArray("OceanOptics" + (i == 0 ? "" : i.ToString()), null);
                        if( szPolyCoeff != null )
                             madOOCalibPoly[i].FromStringArray(szPolyCoeff);
                    }
                }
                catch (Exception )
                {
                    // disable loading of these settings
                    for (int i = 0; i < MAXGRATINGS; i++)
                        madOOCalibPoly[i] = new MonitoredArrayDouble();
                }
            }
        }

        #region ICloneable Members

        public override object Clone()
        {
            OceanOptics ooiNew = (OceanOptics) base.Clone();

            // These settings live in the driver object, so they are read from this driver and
            // written into the clone's driver.
            ooiNew.USBSerial = USBSerial;
            ooiNew.StrobeEnable = StrobeEnable;
            ooiNew.DeviceType = DeviceType;
            
            // take care of the settings that are not base class

            return ooiNew;
        }

        /// <summary>
        /// Gets or sets serial number.
        /// </summary>
        [Description("Gets or sets serial number."),
         Category("Device Settings")]
        public string USBSerial
        {
            get { return Convert.ToString(typeActiveX.InvokeMember("USBSerial", BindingFlags.GetProperty, null, objActiveX, null)); }
            // The converted result is discarded; the call exists only to set the property.
            set { Convert.ToBoolean(typeActiveX.InvokeMember("USBSerial", BindingFlags.SetProperty, null, objActiveX, new object[] {value})); }
        }

        /// <summary>
        /// enables or disables the strobe lamp
        /// </summary>
        [Category("Device Settings"), Description("Enables or disables the strobe lamp.")]
        public bool StrobeEnable
        {
            get { return Convert.ToBoolean(typeActiveX.InvokeMember("StrobeEnable", BindingFlags.GetProperty, null, objActiveX, null)); }
            set { typeActiveX.InvokeMember("StrobeEnable", BindingFlags.SetProperty, null, objActiveX, new object[] {value}); }
        }

        /// <summary>
        /// Gets or sets the device type.
        /// </summary>
        [Browsable(false),
        Description("Gets or sets the device type."),
        Category("Device Settings")]
        public OOIDeviceType DeviceType
        {
            get { return (OOIDeviceType)Convert.ToInt32(typeActiveX.InvokeMember("DeviceType", BindingFlags.GetProperty, null, objActiveX, null)); }
            set { Convert.ToBoolean(typeActiveX.InvokeMember("DeviceType", BindingFlags.SetProperty, null, objActiveX, new object[] { value })); }
        }

        [Description("Edit the wavelength calibration polynomial."),
         Category("Calibration")]
        public override IMonitoredArrayDouble CalibrationPolynomial
        {
            // Only grating 0 is exposed.
            get { return madOOCalibPoly[0]; }
            set
            {
                madOOCalibPoly[0] = (MonitoredArrayDouble)value;
                
                // explicitly load the config file from the location 
                // of where this type is -> same location as Acton.OceanOptics
                IConfiguration ci = ConfigurationFactory.CreateConfiguration(typeof(Acton).Assembly, true);
                ci.Section = "Calibration";
                // Every assignment is written to the Calibration section under the key
                // "OceanOptics" straight away.
                ci.SetStringArray("OceanOptics", madOOCalibPoly[0].ToStringArray());
            }
        }
        #endregion
    }
}
