/*
 * Wraps a two-channel ADC1000 spectrometer whose channel switches are driven by reflection through
 * the inherited typeActiveX/objActiveX pair, with channel 0 as master and 1 as slave. A wavelength
 * calibration polynomial is read once from the "Calibration" configuration section into a static
 * array that every instance shares. Writing that property replaces the shared entry and saves it
 * back to configuration.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Reflection;
using DoasCore.Utils;

namespace DoasCore.Device
{
	public class OceanOpticsADC1000 : OceanOptics
	{
		protected const int MAXGRATINGS = 1;
		private static MonitoredArrayDouble[] madOOADC1000CalibPoly;

		public OceanOpticsADC1000()
		{
            // Only the first constructed instance reads configuration; later instances reuse the
            // static array as it stands.
            if (madOOADC1000CalibPoly==null)
            {
                madOOADC1000CalibPoly = new MonitoredArrayDouble[MAXGRATINGS];
                IConfiguration c = ConfigurationFactory.CreateConfiguration(typeof(Acton).Assembly,true);
                try 
                {
                    // Set the calibration parameters to their default values
                    for(int i=0; i<MAXGRATINGS; i++)
                    {
                        madOOADC1000CalibPoly[i] = new MonitoredArrayDouble();
                        c.Section = "Calibration";
                        // Slot 0 uses the bare key and any further slot appends its index. With
                        // MAXGRATINGS at 1, only the bare key is read. A missing entry returns
                        // null and leaves an empty polynomial.
                        string[] values = c.GetStringArray("OceanOpticsADC1000" + (i == 0 ? "" : i.ToString()), null);
                        if (values != null) madOOADC1000CalibPoly[i].FromStringArray(values);
                    }
                } 
                catch(Exception) 
                {  
                    // Any failure while reading leaves an empty polynomial in every slot, so no
                    // half-loaded calibration remains.
                    for (int i = 0; i < MAXGRATINGS; i++)
                        madOOADC1000CalibPoly[i] = new MonitoredArrayDouble();
                }
            }
            DeviceType = OOIDeviceType.ADC1000USB;
            // The enable call goes straight to objActiveX, so the base constructor must already
            // have set up the reflection pair.
            EnableSlaveChannel = true;
		}

        [Category("Spectrograph Channels"), Description("Enable or disable the master channel.")]
        public bool EnableMasterChannel
        {
            get
            {
                return Convert.ToBoolean(
                typeActiveX.InvokeMember("GetEnableChannel", BindingFlags.InvokeMethod, null, objActiveX, new object[] { 0 })
                );
            }
            set
            {
                typeActiveX.InvokeMember("SetEnableChannel", BindingFlags.InvokeMethod, null, objActiveX, new object[] { 0, value });
            }
        }

        [Category("Spectrograph Channels"), Description("Enable or disable the slave channel.")]
        public bool EnableSlaveChannel
        {
            get
            {
                return Convert.ToBoolean(
                    typeActiveX.InvokeMember("GetEnableChannel", BindingFlags.InvokeMethod, null, objActiveX, new object[] { 1 })
                    );
            }
            set
            {
                typeActiveX.InvokeMember("SetEnableChannel", BindingFlags.InvokeMethod, null, objActiveX, new object[] { 1, value });
            }
        }



        public override object Clone()
        {
            OceanOpticsADC1000 clone = (OceanOpticsADC1000)base.Clone();
            // Channel states are copied by reading this device's ActiveX object and writing the
            // clone's. The calibration polynomial is static, so it is shared rather than copied.
            clone.EnableMasterChannel = this.EnableMasterChannel;
            clone.EnableSlaveChannel = this.EnableSlaveChannel;
            return clone;
        }



		[Category("Calibration"), Description("Edit the wavelength calibration polynomial.")]
		public override IMonitoredArrayDouble CalibrationPolynomial 
		{
			get { return madOOADC1000CalibPoly[0]; }
            set 
            { 
                // The cast throws if value is an IMonitoredArrayDouble that is not a
                // MonitoredArrayDouble. The new polynomial takes effect for every instance and is
                // saved only under the bare key.
                madOOADC1000CalibPoly[0] = (MonitoredArrayDouble)value;
                IConfiguration c = ConfigurationFactory.CreateConfiguration(typeof(Acton).Assembly,true);
                c.Section = "Calibration";
                c.SetStringArray("OceanOpticsADC1000", madOOADC1000CalibPoly[0].ToStringArray());
            }
		}     
    }
}
