/*
 * Wraps another ISpectrograph and forwards scans, initialization and settings to it, so callers
 * hold one fixed type while the device class is chosen at run time. The default constructor builds
 * the inner device from configuration. It first reads a device name from the Device section, then
 * reads that device's Type and optional Assembly from a local-machine section, and finally
 * Activator creates the instance. CopySettings and BaseSpectrograph replace the inner device,
 * while Clone wraps a clone of it.
 */
using System;
using System.Runtime.CompilerServices;

using System.ComponentModel;
using System.Reflection;

using DoasCore.Utils;
using DoasCore.Spectra;

namespace DoasCore.Device
{
	public class Spectrograph : ISpectrograph, ICloneable
	{
		#region Spectrograph members

		/// <summary>
		/// Every member forwards to this object; if configuration yields null, each forwarded call
		/// throws NullReferenceException.
		/// </summary>
		protected ISpectrograph		specIntern;

		protected Spectrograph(ISpectrograph specUsed)
		{
			specIntern	= specUsed;
		}

		public Spectrograph()
		{
			specIntern	= Spectrograph.CreateSpectrograph();
		}

		public bool DummyReadout()
		{
			return specIntern.DummyReadout();
		}

		public bool Scan(ISpectrum specData, int iNumScans, double fExposureTime)
		{
			return specIntern.Scan(specData, iNumScans, fExposureTime);
		}

		public bool Scan(ISpectrum specData)
		{
			return specIntern.Scan(specData);
		}

		public double ScanSignalLevel(double fExposureTime)
		{
			return specIntern.ScanSignalLevel(fExposureTime);
		}

		public bool Initialize()
		{
			return specIntern.Initialize();
		}

		public virtual bool CopySettings(ISpectrograph specSource)
		{
			if (specSource is Spectrograph)
			{
				Spectrograph specCopy = (Spectrograph)specSource;
				// Only the reference is taken, so both wrappers then share one inner device and a
				// change made through either affects both; a source of any other type leaves this
				// unchanged and returns false.
				specIntern = specCopy.specIntern;
				return true;
			}
			return false;
		}

		[Description("Edit the wavelength calibration polynomial.")]
		[Category("Calibration")]
		public IMonitoredArrayDouble  CalibrationPolynomial
		{
			get { return specIntern.CalibrationPolynomial;}
			set { specIntern.CalibrationPolynomial = value;}
		}

		[Description("Gets or sets the number of scans.")]
		[Category("Scan Settings")]
		public int NumScans
		{
			get { return specIntern.NumScans;}
			set { specIntern.NumScans = value;}
		}
		
		[Category("Scan Settings")]
		[Description("Gets or sets the exposure time.")]
		public double ExposureTime
		{
			get { return specIntern.ExposureTime;}
			set { specIntern.ExposureTime = value;}
		}

		#endregion

		#region ICloneable Members

		public object Clone()
		{	
			// Clones the inner device through its own Clone instead of sharing it, unlike
			// CopySettings.
			return new Spectrograph((ISpectrograph)specIntern.Clone());
		}

		#endregion

		#region ISpectrograph
		public ISpectrograph BaseSpectrograph
		{
			get { return specIntern;}
			set { specIntern = value;}
		}
		#endregion

		public static ISpectrograph CreateSpectrograph(Type typeSpectrograph)
		{
			return (ISpectrograph)Activator.CreateInstance(typeSpectrograph);
		}

		public static ISpectrograph CreateSpectrograph()
		{
			IConfiguration conf = ConfigurationFactory.CreateConfiguration(typeof(Spectrograph).Assembly);
			conf.Section = "Device";

			// The second argument is the device name used when the key is absent; an empty
			// configured value still returns null.
			string szTypeDevice = conf.GetString("Spectrograph", "Triax");
			if (String.IsNullOrEmpty(szTypeDevice))
			{
				return null;
			}
			return CreateSpectrograph(szTypeDevice);
		}

		public static ISpectrograph CreateSpectrograph(string	szDeviceName)
		{
			IConfiguration conf = ConfigurationFactory.CreateConfiguration(ConfigurationBase.LocalMachine, typeof(Spectrograph).Assembly);
			// Each device name has its own section; for example, a name X is read from
			// Spectrograph\X.
			conf.Section = @"Spectrograph\" + szDeviceName;

			string szTypeDevice = conf.GetString("Type", null);
			if (String.IsNullOrEmpty(szTypeDevice))
			{
				return null;
			}

			// With an Assembly path, the type is looked up in the file loaded from that path;
			// without one, Type.GetType resolves the name. An unresolved name gives a null type,
			// and Activator.CreateInstance then throws ArgumentNullException.
			string szAssemblyFile = conf.GetString("Assembly", null);
			if (!String.IsNullOrEmpty(szAssemblyFile))
			{
				// try to load the assembly first
				Assembly assemblyCreateDevice = Assembly.LoadFrom(szAssemblyFile);
				return CreateSpectrograph(assemblyCreateDevice.GetType(szTypeDevice));
			}
			return CreateSpectrograph(Type.GetType(szTypeDevice));

		}

	}
}
