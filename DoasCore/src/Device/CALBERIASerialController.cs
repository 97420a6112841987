using System;
using System.Reflection;
using System.ComponentModel;

namespace DoasCore.Device {

	/// <summary>
	/// This class offers an generic interface to the CALBERIASerialController ActiveX control base class.
	/// Can be used directly for unknown communication devices, or overloaded by other classes
	/// that need access to a serial interface.
	/// </summary>
	public class CALBERIASerialController : DeviceActiveX {
		#region Member Variables

		/// <summary> Holds the controller status </summary>
		protected SerialDeviceStatus sdsCALBERIAStatus; 

		/// <summary>
		/// Stores the reference to the CALBERIAController object 
		/// during invoke calls.
		/// </summary>
		protected object objActiveXHMTController = null;

        /// <summary>
        /// Stores the type of the activex component.
        /// </summary>
        protected Type typeActiveXHMTController = null;
		/// <summary>
		/// These components are only created by InitAdditionalComponents and stay null until it is
		/// called.
		/// </summary>
		protected Type typeActiveXADCDAC = null;
		protected object objActiveXADCDAC = null;
		protected Type typeActiveXPID = null;
		protected object objActiveXPID = null;
        protected Type typeActiveXPort = null;
		protected object objActiveXPort = null;
		protected Type typeActiveXMotor = null;
		protected object objActiveXMotor = null;
			
		//
		// Communication Settings for Controller
		//

		/// <summary> The baud rate for CALBERIA serial communication</summary>
		protected int iCALBERIABaud = 57600;

		/// <summary> Identification of the serial port</summary>
		protected SerialPort spCALBERIAPort = SerialPort.COM1;

		#endregion

		#region Constructors and Destructors

		/// <summary> Construction with the default file name and section </summary>
		public CALBERIASerialController() {
			// A failure to create the controller only sets the status to Error; construction does
			// not throw here.
			InitCALBERIAController();
			CheckCALBERIAControllerState();
		}

		public CALBERIASerialController(string szProgID) : base (szProgID) {
			InitCALBERIAController();
			CheckCALBERIAControllerState();
		}

		private void InitCALBERIAController() {
			try {
				// The controller is created by a fixed ProgID, independent of the one given to the
				// base class.
				string szProgID = "WinDoasController.Controller";
				typeActiveXHMTController = ComType.FromProgID(szProgID);
				this.objActiveXHMTController = System.Activator.CreateInstance(typeActiveXHMTController);
			} catch (Exception) { 
				sdsCALBERIAStatus = SerialDeviceStatus.Error;
			}
		}

		public void InitAdditionalComponents() {
			try {
				string szProgID = null;
				szProgID = "WinDoasPID.DoasPID"; 
                typeActiveXPID = ComType.FromProgID(szProgID);
                this.objActiveXPID = System.Activator.CreateInstance(typeActiveXPID);

				szProgID = "WinDoasADCDAC.DoasADCDAC"; 
				typeActiveXADCDAC = ComType.FromProgID(szProgID);
				this.objActiveXADCDAC = System.Activator.CreateInstance(typeActiveXADCDAC);

				szProgID = "WinDoasPort.DoasPort"; 
				typeActiveXPort = ComType.FromProgID(szProgID);
				this.objActiveXPort = System.Activator.CreateInstance(typeActiveXPort);
				// Port and motor components must report a successful Init; a false result is
				// turned into an exception and then into DeviceNotPresent, leaving later
				// components uncreated.
				bool bSuc = Convert.ToBoolean(typeActiveXPort.InvokeMember("Init", BindingFlags.InvokeMethod, null, objActiveXPort, null));
				if (!bSuc)	throw new Exception("The CALBERIA component with ProgID: " + szProgID + " caused an error!");

				szProgID = "WinDoasMotor.DoasMotor"; 
				typeActiveXMotor = ComType.FromProgID(szProgID);
				this.objActiveXMotor = System.Activator.CreateInstance(typeActiveXMotor);
				bSuc = Convert.ToBoolean(typeActiveXMotor.InvokeMember("Init", BindingFlags.InvokeMethod, null, objActiveXMotor, null));
				if (!bSuc)	throw new Exception("The CALBERIA component with ProgID: " + szProgID + " caused an error!");
			} catch (Exception e) {
				throw new DeviceNotPresent(e);
			}
		}

		#endregion

		/// <summary> Check the state of the CALBERIAController </summary>
		private void CheckCALBERIAControllerState() {
			bool bSuc = false;
			try {
				DoasCore.Utils.IConfiguration confLocal = DoasCore.Utils.ConfigurationFactory.CreateConfiguration (
					typeof(CALBERIASerialController).Assembly);

				// get the communication settings for this USB board
				confLocal.Section = "Communication32";
				// Baud defaults to 57600 when the configuration has no entry.
				iCALBERIABaud = confLocal.GetInt32 ("baud", 57600);
				string szCom = confLocal.GetString ("Com", null);
				if (String.IsNullOrEmpty (szCom))
					spCALBERIAPort = SerialPort.None;
				else {
					// The COM name is upper-cased and looked up as a SerialPort field by
					// reflection, so "com3" maps to COM3; an unknown name throws and sets the
					// status to Error.
					szCom = szCom.ToUpper ();
					// None is assigned first so the port is not left at a previous value if the
					// lookup below throws.
					spCALBERIAPort = SerialPort.None;
					spCALBERIAPort = (SerialPort)SerialPort.COM1.GetType ().InvokeMember (szCom,
						BindingFlags.GetField, null,
						SerialPort.COM1, new object[0]);
				}

				// initialize the device interface
				bSuc = Convert.ToBoolean(typeActiveXHMTController.InvokeMember("Init", BindingFlags.InvokeMethod, null, objActiveXHMTController, null));

				// Any failure to initialise the controller is recorded in the status rather than
				// thrown.
				if (bSuc) 
					sdsCALBERIAStatus = SerialDeviceStatus.OK;
				else 
					sdsCALBERIAStatus = SerialDeviceStatus.Error;
			} catch (Exception) { 
				sdsCALBERIAStatus = SerialDeviceStatus.Error;
			}
		}

		/// <summary> Tries to set the serial communication parameters </summary>
		private void SetCALBERIACommProperties(string szDevice, int iBaud) {
			bool bSuc = false;
			try {
				bSuc = Convert.ToBoolean(typeActiveXHMTController.InvokeMember("SetCommProperties", BindingFlags.InvokeMethod, null, objActiveXHMTController, new object[] {szDevice, iBaud}));
				if (bSuc) 
					sdsCALBERIAStatus = SerialDeviceStatus.OK;
				else 
					sdsCALBERIAStatus = SerialDeviceStatus.Error;
			} catch (Exception) {
				sdsCALBERIAStatus = SerialDeviceStatus.Error;
			}
		}

		//
		// ASpectrograph Implementation
		//

		/// <summary> Initializes the CALBERIA device driver.
		/// CALBERIA communication must test true.
		/// </summary>
		/// <returns>
		/// True for a successfull test, otherwise false.
		/// </returns>
		public override bool Initialize() {
			// Check the communication state
			TestCALBERIA = SerialDeviceTest.TestCommunication;
			// Setting TestCALBERIA pushes the port and baud to the controller and updates the status
			// checked here.
			if (StatusCALBERIA != SerialDeviceStatus.OK) return false;

			// Now initialize the CALBERIA driver
			object objResult = typeActiveX.InvokeMember("Init", BindingFlags.InvokeMethod, null, objActiveX, null);
			// A component Init that returns nothing is treated as success.
			if (objResult == null)
				return true;
			else
				return Convert.ToBoolean(objResult);
		}

		#region Serial Communication Properties

		/// <summary>
		/// Sets or gets the serial port used.
		/// </summary>
		[Description("Sets or gets the serial port used.")]
		[Category("CALBERIA Serial Communication")]
		public SerialPort PortCALBERIA {
			get {return spCALBERIAPort;}
			set {spCALBERIAPort = value;}
		}

		/// <summary>
		/// Sets or gets the baud rate used.
		/// </summary>
		[Description("Sets or gets the baud rate used.")]
		[Category("CALBERIA Serial Communication")]
		public int BaudCALBERIA {
			get {return iCALBERIABaud;}
			set {iCALBERIABaud = value;}
		}

		/// <summary>
		/// Tests the serial parameters.
		/// </summary>
		[Description("Tests the serial parameters.")]
		[Category("CALBERIA Serial Communication")]
		public SerialDeviceTest TestCALBERIA {
			get {return SerialDeviceTest.Idle;}
			// The getter always reports Idle; only setting TestCommunication runs a test, and any
			// other value merely resets the status to Error.
			set {
				// Reset the status bus
				sdsCALBERIAStatus = SerialDeviceStatus.Error;

				// Now run the test
				if (value == SerialDeviceTest.TestCommunication) {
					// To set the communication parameter
					String strPort = spCALBERIAPort.ToString();
					// No port is sent as an empty string rather than the text "None".
					if (spCALBERIAPort == SerialPort.None) strPort = "";
					SetCALBERIACommProperties(strPort, iCALBERIABaud);
				}
			}
		}

		/// <summary>
		/// The status of the serial communication.
		/// </summary>
		[Description("The status of the serial communication.")]
		[Category("CALBERIA Serial Communication")]
		public SerialDeviceStatus StatusCALBERIA {
			get {return sdsCALBERIAStatus; }
		}
		#endregion

		#region Cloning and Copying

		/// <summary> Makes a copy of a DeviceActiveX </summary>
		/// <returns> A new DeviceActiveX with the same parameters </returns>
		public override object Clone() {
			CALBERIASerialController calberia = (CALBERIASerialController) base.Clone();
			calberia.BaudCALBERIA = BaudCALBERIA;
			calberia.PortCALBERIA = PortCALBERIA;
			calberia.sdsCALBERIAStatus = sdsCALBERIAStatus;
			return calberia;
		}

		/// <summary> Copies the settings of a given source to this DeviceActiveX.</summary>
		/// <param name="specSource"> The source for the settings to copy. </param>
		public override bool CopySettings(ISpectrograph specSource) {
			// Check that the source object is valid
			if (specSource is CALBERIASerialController) {
				CALBERIASerialController calberia = (CALBERIASerialController) specSource;

				// Copy the baggage
				base.CopySettings(calberia);
				// Status is copied along with the settings, so the target reports the source's
				// last test result without testing itself.
				sdsCALBERIAStatus = calberia.sdsCALBERIAStatus;

				// CALBERIA specific settings
				spCALBERIAPort = calberia.spCALBERIAPort;
				iCALBERIABaud = calberia.iCALBERIABaud;
				return true;
			}
			return false;
		}
		#endregion
	}
}
