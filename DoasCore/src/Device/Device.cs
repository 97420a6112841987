using System;
using System.ComponentModel;

namespace DoasCore.Device {
	/// <summary>
	/// This class represents a spectrometer device intended for processing spectra
	/// in the DOAS system.  Note that it is designed to be overridden by different
	/// types of spectrometers and therefore doesn't provide anything concrete
	/// when it comes to scanning etc..  Its intended mainly to assist in the setting
	/// up of a base spectrometer class and as such little should need to be overridden.
	/// </summary>
	public class Device {

		/// <summary>
		/// Constructor.
		/// </summary>
		public Device () {
		}

		/// <summary>
		/// Tries to investigate the specified type an instantiate a device of it.
		/// Returns a reference to such an object or null on failure.  Throws an
		/// exception when the specified type isn't a subclass of Device.
		/// </summary>
		/// <param name="typeDevice">The device type to create.</param>
		/// <returns>The created device.</returns>
		public static Device Create (System.Type typeDevice)	{
			// get the creation type and instantiate it
			return (Device)System.Activator.CreateInstance (typeDevice);
		}

		/// <summary>
		/// Tries to investigate the specified type an instantiate a device of it.
		/// Returns a reference to such an object or null on failure.  Throws an
		/// exception when the specified type isn't a subclass of Device.
		/// </summary>
		/// <returns>The created device.</returns>
		public static Device Create () {
			// get the configuration for this type
			Utils.IConfiguration confLocal = Utils.ConfigurationFactory.CreateConfiguration (
				typeof (Device).Assembly);

			// get the type of device we should instantiate
			confLocal.Section = "Device";
			// The name read here is a key into a second section; the device type itself is read
			// from "Device\<name>" by the overload below.
			string szDeviceType = confLocal.GetString ("Device", null);
			// An unset or empty name means no device is configured, so the caller receives null
			// rather than an exception.
			if (String.IsNullOrEmpty(szDeviceType))
				return null;

			// create the device
			return Create (szDeviceType);
		}

		/// <summary>
		/// Tries to investigate the specified type an instantiate a device of it.
		/// Returns a reference to such an object or null on failure.  Throws an
		/// exception when the specified type isn't a subclass of Device.
		/// </summary>
		/// <param name="szDeviceName">The device type to create.</param>
		/// <returns>The created device.</returns>
		public static Device Create (string szDeviceName) {
			// get the configuration for this type
			Utils.IConfiguration confLocal = Utils.ConfigurationFactory.CreateConfiguration (
				Utils.ConfigurationBase.LocalMachine, typeof (Device).Assembly);

			// create the global config with the specified name and get the device type
			confLocal.Section = "Device\\" + szDeviceName;
			// The type string must be resolvable by Type.GetType, so types outside the calling or
			// core assemblies need an assembly-qualified name.
			string szType = confLocal.GetString ("Type", null);
			// A named device section without a Type entry yields null, the same as an unconfigured
			// device.
			if (String.IsNullOrEmpty(szType))
				return null;

			// create the device
			return Create (System.Type.GetType (szType));
		}

		/// <summary>
		/// The condition of the device.  Defaults to Error.
		/// This should be overriden in the subclass implementation.
		/// </summary>
		[Browsable (false)]
		public virtual DeviceState Condition {
			// The base reports Error so a subclass that does not override this is never taken to
			// be working.
			get { return DeviceState.Error; }
		}
	}
}
