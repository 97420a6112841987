using System;
using System.ComponentModel;
using System.Reflection;

namespace DoasCore.Device {

	/// <summary>
	/// Wraps a late-bound COM component; every property goes through InvokeMember on the object
	/// created when ProgID is set, so none of them work before that.
	/// </summary>
	public class HMTUSB : Device {

		/// <summary>
		/// Stores the type of the activex component.
		/// </summary>
		protected Type typeActiveX = null;

		/// <summary>
		/// Stores the instance of the activex component.
		/// </summary>
		protected Object objActiveX = null;

		/// <summary>
		/// Holds the object factory ID string or the objects ProgID.
		/// </summary>
		protected string szProgID = null;

		/// <summary>
		/// User configuration.
		/// </summary>
		protected DoasCore.Utils.IConfiguration confUser = DoasCore.Utils.ConfigurationFactory.CreateConfiguration (typeof (Device).Assembly);

		#region Constructors and Properties

		/// <summary>
		/// Empty constructor.
		/// </summary>
		public HMTUSB() {
			// The user configuration section must be set before ProgID is assigned, because the
			// ProgID setter reads the stored serial from it.
			confUser.Section = "Device";
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public HMTUSB(string szID) {
			confUser.Section = "Device";
			// Assigning ProgID creates the COM object and may apply a stored serial, throwing
			// DeviceNotPresent on any failure.
			ProgID = szID;
		}

		/// <summary>
		/// The ProgID of the activex component.
		/// </summary>
		[Browsable(false)]
		public string ProgID {
			get {return szProgID;}
			set {
				szProgID = value;

				try {
					// Any failure here, including an unregistered ProgID, is rethrown below as
					// DeviceNotPresent.
					typeActiveX = ComType.FromProgID(szProgID);
					this.objActiveX = System.Activator.CreateInstance(typeActiveX);

					// Check the address of the USB device in the registry and try to guess its the same
					string szSerial = confUser.GetString (GetType().Name + "Serial", null);
					// The serial key is built from the runtime type name, so each subclass keeps
					// its own stored serial.
					if (!String.IsNullOrEmpty(szSerial))
						Serial = szSerial; // set it if we should

				} catch (Exception e) {
					throw new DeviceNotPresent(e);
				}
			}
		}

		/// <summary>
		/// The current status from the interface.
		/// </summary>
		[Description ("The current status of the device")]
		[Category ("USB Device")]
		public CALBERIAStatus Status {
			get {
				// The component's LastError code is cast straight to CALBERIAStatus, so the two
				// numberings must agree.
				int status = Convert.ToInt32 (typeActiveX.InvokeMember (
					"LastError",
					BindingFlags.GetProperty,
					null,
					objActiveX,
					null));

				return (CALBERIAStatus)status;
			}
		}

		/// <summary>
		/// The most recent status as a text string.
		/// </summary>
		[Description ("The current status in text form")]
		[Category ("USB Device")]
		public string StatusText {
			get {
				return Convert.ToString (typeActiveX.InvokeMember (
					"LastErrorText",
					BindingFlags.GetProperty,
					null,
					objActiveX,
					null));
			}
		}

		/// <summary>
		/// If the device is available.
		/// </summary>
		[Description ("True if the device is available")]
		[Category ("USB Device")]
		public bool IsAlive {
			get {
				return Convert.ToBoolean (typeActiveX.InvokeMember (
					"IsDevicePresent",
					BindingFlags.InvokeMethod,
					null,
					objActiveX,
					null));
			}
		}

		/// <summary>
		/// The serial number of the device.
		/// </summary>
		[Description ("The serial number of the device")]
		[Category ("USB Device")]
		public string Serial {
			get {
				return Convert.ToString (typeActiveX.InvokeMember (
					"GetSerial",
					BindingFlags.InvokeMethod,
					null,
					objActiveX,
					null));
			}
			set {
				// A rejected serial clears the stored value, so the next construction does not try
				// it again.
				bool bValue = Convert.ToBoolean (typeActiveX.InvokeMember (
					"SetSerial",
					BindingFlags.InvokeMethod,
					null,
					objActiveX,
					new Object[] {value}));

				if (bValue)
					confUser.SetString (GetType().Name + "Serial", value);
				else
					confUser.SetString (GetType().Name + "Serial", "");
			}
		}

		/// <summary>
		/// The firmware version of the unit.  Gives "" upon failure.
		/// </summary>
		[Category ("USB Device")]
		[Description ("The firmware version of the device")]
		public string Firmware {
			get {
				try {
					// Unlike the other properties, a failing call here is swallowed and gives an
					// empty string.
					return Convert.ToString (typeActiveX.InvokeMember (
						"FirmwareVersion",
						BindingFlags.GetProperty,
						null,
						objActiveX,
						null));
				} catch (Exception) {
					return "";
				}
			}
		}

		#endregion

		#region Device Overrides

		/// <summary>
		/// The condition of the device.  Tries to determine a valid assessment
		/// of the device's condition.
		/// </summary>
		[Browsable (false)]
		public override DeviceState Condition {
			get {
				// Reading Status queries the component each time; an unknown code falls to Error.
				switch (Status) {
					// everything is ok
					case CALBERIAStatus.NoError:
						return DeviceState.Ok;
					// some minor errors
					case CALBERIAStatus.DataRead:
					case CALBERIAStatus.SingleDataRead:
					case CALBERIAStatus.DataWrite:
					case CALBERIAStatus.SingleDataWrite:
					case CALBERIAStatus.NoMotorPresent:
					case CALBERIAStatus.NoMotorCommunication:
						return DeviceState.Warning;
					// this is serious
					default:
						return DeviceState.Error;
				}
			}
		}

		#endregion
	}
}
