using System;
using DoasCore.Utils;
using System.Reflection;
using System.ComponentModel;
using System.Runtime.Serialization.Formatters.Soap;

namespace DoasCore.Device
{
	/// <summary>
	/// Jobin Yvon spectrograph driven through its ActiveX controller.
	/// </summary>
	public class JobinYvon : CALBERIADefaultSpectrograph
	{
		protected const int MAXGRATINGS = 2;
		/// <summary>
		/// Shared by every JobinYvon instance and filled only by the first constructor, so all
		/// instances see the same per-grating polynomials.
		/// </summary>
		private static MonitoredArrayDouble [] madJYCalibPoly = null;

		/// <summary>Jobin Yvon's serial communication status.</summary>
		protected SerialDeviceStatus		sdsJYStatus;
		/// <summary>Jobin Yvon's serial communication baud rate.</summary>
		protected int						iJYBaud = 57600;
		/// <summary>Jobin Yvon's serial communication port.</summary>
		protected SerialPort				spJYPort = (SerialPort.COM1);
		/// <summary>Jobin Yvon's Slit.</summary>
		protected int						iSlitNo = 1;

		/// <summary>
		/// .ctor. Instantiates the .NET COM wrapper on the JobinYvonController ActiveX server.
		/// </summary>
		public JobinYvon() : base ("WinDoasSpectrograph.JobinYvonController")
		{
			// create the default calibration values
			if (madJYCalibPoly == null)
			{
				// If loading fails, the catch leaves an empty polynomial for every grating.
				madJYCalibPoly = new MonitoredArrayDouble[MAXGRATINGS];
				// Calibration is read from the configuration of the Acton assembly, not this one,
				// so both drivers share one "Calibration" section.
				IConfiguration Config = ConfigurationFactory.CreateConfiguration(typeof(Acton).Assembly, true);
				try
				{
					for (int i=0; i<MAXGRATINGS; i++)
					{
						madJYCalibPoly[i] = new MonitoredArrayDouble();
						Config.Section = "Calibration";
						// Grating 0 uses the key "JobinYvon" with no suffix and grating 1 uses
						// "JobinYvon1". The setter of CalibrationPolynomial writes under the same
						// names.
						string [] sa = Config.GetStringArray("JobinYvon"+((i==0)?"":i.ToString()), null);
						// A missing key leaves that grating with an empty polynomial instead of
						// failing.
						if (sa != null)
							madJYCalibPoly[i].FromStringArray(sa);
					}
				}
				catch(Exception)
				{
					for (int i=0; i<MAXGRATINGS; i++)
						madJYCalibPoly[i] = new MonitoredArrayDouble();
				}
			}

			// check controller availability
			CheckJYControllerState();
		}

		/// <summary>
		/// Tests the serial communication and initializes the JobinYvon spectrometer instance.
		/// </summary>
		public override bool Initialize()
		{
			// Setting TestJY runs the serial initialization as a side effect and updates StatusJY.
			TestJY = SerialDeviceTest.TestCommunication;
			if (StatusJY != SerialDeviceStatus.OK)
			{
				return false;
			}

			// The base initialization is reached only once the serial test has reported OK.
			return base.Initialize();
		}

		/// <summary>
		/// Read the Jobin Yvon initialization paramters and try to initialize
		/// the slit and grating controllers.
		/// </summary>
		private void CheckJYControllerState()
		{
			// setup failure status
			bool bInit = false;

			try
			{
				// get some values from the initialization file
				IConfiguration Config = ConfigurationFactory.CreateConfiguration(typeof(JobinYvon).Assembly);
				Config.Section = "JobinYvon";
				// Falls back to 9600 when no baud is configured, which replaces the field default
				// of 57600.
				iJYBaud = Config.GetInt32("Baud", 9600);
				string szPort = Config.GetString("Port", null);
				if ((szPort == null) || (szPort.Length == 0))
				{
					// An empty or absent port setting maps to SerialPort.None.
					spJYPort = SerialPort.None;
				}
				else
				{
					// Upper-casing lets "com2" resolve to the enum field COM2 by name.
					szPort = szPort.ToUpper();
					// If the name matches no enum field, InvokeMember throws, the catch sets
					// Error, and spJYPort stays None.
					spJYPort = SerialPort.None;
					spJYPort = (SerialPort)(SerialPort.COM1).GetType().InvokeMember
						(szPort, BindingFlags.GetField, null, 
						SerialPort.COM1, new object[]{});
				}
			
				// carry out the command
				bInit = Convert.ToBoolean(typeActiveX.InvokeMember
					("Init", BindingFlags.InvokeMethod, null, 
					objActiveX, null));
					
				// check if initialization was successful
				if (bInit)
				{
					sdsJYStatus = SerialDeviceStatus.OK;
				}
				else
				{
					sdsJYStatus = SerialDeviceStatus.Error;
				}
			}
			catch(Exception)
			{
				sdsJYStatus = SerialDeviceStatus.Error;
			}
		}

		/// <summary>
		/// Sets and Initializes the JobinYvon serial port.
		/// </summary>
		/// <param name="szDevice">Serial port string.</param>
		/// <param name="iBaud">Serial port baud rate.</param>
		private void SetJYCommProperties(string szDevice, int iBaud)
		{
			// The port and baud are saved to the configuration before the controller initializes,
			// which lets the controller's serial setup read them from there.
			IConfiguration Config = ConfigurationFactory.CreateConfiguration(typeof(JobinYvon).Assembly);
			Config.Section = "JobinYvon";
			Config.SetInt32("Baud", iBaud);
			Config.SetString("Port", szDevice);

			// carry out the command
			bool bInit = false;
			try
			{
				bInit = Convert.ToBoolean(typeActiveX.InvokeMember
					("InitJYSerial", BindingFlags.InvokeMethod, null, 
					objActiveX, null));
					
				// check if initialization was successful
				if (bInit)
				{
					sdsJYStatus = SerialDeviceStatus.OK;
				}
				else
				{
					sdsJYStatus = SerialDeviceStatus.Error;
				}
			}
			catch(Exception)
			{
				sdsJYStatus = SerialDeviceStatus.Error;
			}
		}

		/// <summary>
		/// Gets or sets the serial port number connected to the device.
		/// </summary>
		[
		Category("Jobin Yvon Serial Communication"),
		Description("Sets or gets the serial port used.")
		]
		public SerialPort PortJY
		{
			get
			{
				return spJYPort;
			}
			set
			{
				spJYPort = value;
			}
		}

		/// <summary>
		/// Gets or sets the serial port baud rate.
		/// </summary>
		[
		Category("Jobin Yvon Serial Communication"),
		Description("Sets or gets the baud rate used.")
		]
		public int BaudJY
		{
			get
			{
				return iJYBaud;
			}
			set
			{
				iJYBaud = value;
			}
		}

		/// <summary>
		/// Tests the serial port setup.
		/// </summary>
		[
		Category("Jobin Yvon Serial Communication"),
		Description("Tests the serial parameters.")
		]
		public SerialDeviceTest TestJY
		{
			get
			{
				// Always reads Idle, so the property grid shows a fresh choice each time and a
				// test runs only when it is picked.
				return SerialDeviceTest.Idle;
			}
			set
			{
				// Status is reset to Error first, so any value other than TestCommunication leaves
				// the device marked failed.
				sdsJYStatus = SerialDeviceStatus.Error;
				if (value == SerialDeviceTest.TestCommunication)
				{
					string sdPort = spJYPort.ToString();
					// SerialPort.None is stored as an empty string, the same form
					// CheckJYControllerState treats as "no port".
					if (spJYPort == SerialPort.None)
						sdPort = "";
					SetJYCommProperties (sdPort, iJYBaud);
				}
			}
		}

		/// <summary>
		/// Gets the state of the serial connection with the device.
		/// </summary>
		[
		Category("Jobin Yvon Serial Communication"),
		Description("The status of the serial communication.")
		]
		public SerialDeviceStatus StatusJY
		{
			get
			{
				return sdsJYStatus;
			}
		}

		/// <summary>
		/// Gets or sets the slit to be used.
		/// </summary>
		[
		Category("Device Settings"),
		Description("Gets or sets the slit to be used."),
		]
		public virtual int Slit
		{
			get
			{
				return iSlitNo;
			}
			set
			{
				iSlitNo = value;
			}
		}

		/// <summary>
		/// Gets or sets the position of the selected slit.
		/// </summary>
		[
		Category("Device Settings"),
		Description("Gets or sets the position of the selected slit.")
		]
		public virtual double SlitPos
		{
			get
			{
				// The reading is for the slit chosen through Slit; changing Slit changes which
				// slit this reads and writes.
				return Convert.ToDouble (typeActiveX.InvokeMember
					("GetSlit", BindingFlags.InvokeMethod, null, 
					objActiveX, new object [] { iSlitNo } ));
			}
			set
			{
				typeActiveX.InvokeMember ("SetSlit", BindingFlags.InvokeMethod, 
					null, objActiveX, new object [] { iSlitNo, value } );
			}
		}

		/// <summary>
		/// Gets or sets the linear factor for wavelength to steps calculations.
		/// </summary>
		[
		Category("Device Settings Details"),
		Description("Gets or sets the linear factor for wavelength to steps calculations.")
		]
		public virtual double Wave2Steps
		{
			get
			{
				return Convert.ToDouble (typeActiveX.InvokeMember
					("NM2Steps", BindingFlags.GetProperty, null, objActiveX, null ));
			}
			set
			{
				typeActiveX.InvokeMember ("NM2Steps", BindingFlags.SetProperty, 
					null, objActiveX, new object [] { value });
			}
		}
		
		/// <summary>
		/// Gets or sets the wavelength at zero position on the stepper.
		/// </summary>
		[
		Category("Device Settings Details"),
		Description("Gets or sets the wavelength at position 0 of the stepper motor.")
		]
		public virtual double WaveOrigin
		{
			get
			{
				return Convert.ToDouble (typeActiveX.InvokeMember
					("WaveOrigin", BindingFlags.GetProperty, null, objActiveX, null ));
			}
			set
			{
				typeActiveX.InvokeMember ("WaveOrigin", BindingFlags.SetProperty, 
					null, objActiveX, new object [] { value });
			}
		}

		/// <summary>
		/// Gets or sets the linear factor for slit position to steps calculations.
		/// </summary>
		[
		Category("Device Settings Details"),
		Description("Gets or sets the linear factor for slit position to steps calculations.")
		]
		public virtual double Slit2Steps
		{
			get
			{
				return Convert.ToDouble (typeActiveX.InvokeMember
					("Slit2Steps", BindingFlags.GetProperty, null, objActiveX, null ));
			}
			set
			{
				typeActiveX.InvokeMember ("Slit2Steps", BindingFlags.SetProperty, 
					null, objActiveX, new object [] { value });
			}
		}

		/// <summary>
		/// Gets or sets the slit position at zero position on the stepper.
		/// </summary>
		[
		Category("Device Settings Details"),
		Description("Gets or sets the slit position at position 0 of the stepper motor.")
		]
		public virtual double SlitOrigin
		{
			get
			{
				return Convert.ToDouble (typeActiveX.InvokeMember
					("SlitOrigin", BindingFlags.GetProperty, null, objActiveX, null ));
			}
			set
			{
				typeActiveX.InvokeMember ("SlitOrigin", BindingFlags.SetProperty, 
					null, objActiveX, new object [] { value });
			}
		}

		/// <summary>
		/// Creates a copy of the ISpectrograph object.
		/// </summary>
		/// <returns>A clone of the ISpectrograph object.</returns>
		public override object Clone()
		{
			// The status is copied directly because setting TestJY on the clone would start a new
			// communication test.
			JobinYvon result = (JobinYvon) base.Clone();
			result.BaudJY = this.BaudJY;
			result.PortJY = this.PortJY;
			result.sdsJYStatus = this.sdsJYStatus;
			return result;
		}

		/// <summary>
		/// Copies the passed parameters' values to this object instance.
		/// </summary>
		/// <param name="specSource">The object to be cloned.</param>
		/// <returns>true if the ISpectrograph object has been successfully cloned, false otherwise.</returns>
		public override bool CopySettings (ISpectrograph specSource)
		{
			if (specSource is JobinYvon)
			{
				JobinYvon jy = (JobinYvon) specSource;
				// The base settings are copied only after the type check, so a non-JobinYvon
				// source leaves this object unchanged.
				base.CopySettings (specSource);
				sdsJYStatus = jy.sdsJYStatus;
				spJYPort = jy.spJYPort;
				iJYBaud = jy.iJYBaud;
				return true;
			}
			return false;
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
				int grating = this.Grating;
				// A grating outside 0..MAXGRATINGS-1 falls back to grating 0 instead of indexing
				// out of range. With MAXGRATINGS = 2, grating 3 uses the polynomial of grating 0.
				if ((grating < 0) || (grating >= MAXGRATINGS))
					grating = 0;
				return madJYCalibPoly[grating];
			}
			set
			{
				int grating = this.Grating;
				if ((grating < 0) || (grating >= MAXGRATINGS))
					grating = 0;
				// Throws InvalidCastException if the value is an IMonitoredArrayDouble that is not
				// a MonitoredArrayDouble.
				madJYCalibPoly[grating] = (MonitoredArrayDouble) value;
						
				IConfiguration Config = ConfigurationFactory.CreateConfiguration(typeof(Acton).Assembly, true);
				Config.Section = "Calibration";
				// Writes under the same key naming as the constructor reads, so the value is
				// loaded again at the next startup.
				Config.SetStringArray("JobinYvon"+((grating==0)?"":grating.ToString()), madJYCalibPoly[grating].ToStringArray());
			}
		}
	}
}
