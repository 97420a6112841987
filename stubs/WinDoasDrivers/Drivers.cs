// Plain stand-ins for the COM device drivers that the DoasCore device classes create by ProgID
// (spectrographs, spectrometers, HMT USB motor/ADC boards, CALBERIA serial components). There is
// no hardware here: they only let the project's own device code run. Each class carries the
// ProgID of the driver it stands in for and only the members the device classes call. A scan
// fills the spectrum with counts computed from its arguments (scans x exposure time x a smooth
// lamp profile, each scan capped at the saturation level); settings, motor positions, shutters,
// ADC channels and temperatures are kept and read back.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DoasCore.Spectra;

namespace WinDoasDrivers
{
	/// <summary>The spectrometer read-out shared by the spectrograph stand-ins.</summary>
	public class Spectrometer
	{
		public const double Saturation = 65535.0;
		// counts per millisecond at the top of the lamp profile
		public const double Rate = 50.0;

		public int Grating { get; set; }
		public double Wavelength { get; set; } = 400.0;

		public bool Init() { return true; }

		public bool DummyReadout() { return true; }

		/// <summary>Relative lamp intensity at channel i of n (0..1).</summary>
		public static double Profile(int i, int n)
		{
			double x = (i - n / 3.0) / (n / 3.0);
			return 0.2 + 0.6 * Math.Exp(-x * x) + 0.2 * i / n;
		}

		public bool Scan(ISpectrum spectrum, int scans, double exposure)
		{
			int n = spectrum.NChannel;
			for (int i = 0; i < n; i++)
				spectrum.Intensity[i] = scans * Math.Min(Saturation, exposure * Rate * Profile(i, n));
			spectrum.NumScans = scans;
			spectrum.ExposureTime = exposure;
			return true;
		}

		/// <summary>The peak signal of one scan relative to saturation.</summary>
		public double ScanSignalLevel(double exposure)
		{
			return Math.Min(1.0, exposure * Rate / Saturation);
		}
	}

	[ComVisible(true), ProgId("WinDoasOOI.OOISpec")]
	public class OOISpec : Spectrometer
	{
		private readonly bool[] channels = { true, false };
		public object DeviceType { get; set; } = 0;
		public bool StrobeEnable { get; set; }
		public string USBSerial { get; set; } = "";
		public bool GetEnableChannel(int channel) { return channels[channel]; }
		public bool SetEnableChannel(int channel, bool enable) { channels[channel] = enable; return true; }
	}

	[ComVisible(true), ProgId("WinDoasActon.DoasActon")]
	public class DoasActon : Spectrometer
	{
		public int ActonNumber { get; set; }
	}

	[ComVisible(true), ProgId("WinDoasTriax.DoasTriax")]
	public class DoasTriax : Spectrometer { }

	[ComVisible(true), ProgId("WinDoasCALBERIA.DoasCALBERIAFixed")]
	public class DoasCALBERIAFixed : Spectrometer { }

	[ComVisible(true), ProgId("WinDoasSSM.DoasSSM")]
	public class DoasSSM : Spectrometer
	{
		public int Gain { get; set; } = 1;
		public int NumChannels { get; set; } = 1024;
	}

	[ComVisible(true), ProgId("WinDoasSpectrograph.JobinYvonController")]
	public class JobinYvonController : Spectrometer
	{
		private readonly Dictionary<int, double> slits = new Dictionary<int, double>();
		public double NM2Steps { get; set; } = 1.0;
		public double Slit2Steps { get; set; } = 1.0;
		public double SlitOrigin { get; set; }
		public double WaveOrigin { get; set; }
		public bool InitJYSerial() { return true; }
		public double GetSlit(int slit) { double width; return slits.TryGetValue(slit, out width) ? width : 0.0; }
		public bool SetSlit(int slit, double width) { slits[slit] = width; return true; }
	}

	/// <summary>
	/// AutoScan: the exposure is chosen so that the peak reaches the saturation level given
	/// (a fraction of full scale), at most maxInt milliseconds, then the scans are summed.
	/// </summary>
	[ComVisible(true), ProgId("WinDoasCALBERIA.DoasScan")]
	public class DoasScan
	{
		private readonly Spectrometer spectrometer = new Spectrometer();
		public int MaxOverrangeChannels { get; set; }

		public bool AutoScan(ISpectrum spectrum, int maxInt, double saturationLevel, int scans)
		{
			double exposure = Math.Min(maxInt, saturationLevel * Spectrometer.Saturation / Spectrometer.Rate);
			return spectrometer.Scan(spectrum, scans, exposure);
		}
	}

	[ComVisible(true), ProgId("WinDoasController.Controller")]
	public class Controller
	{
		public string Device { get; private set; }
		public int Baud { get; private set; }
		public bool Init() { return true; }
		// there is no controller without a port to reach it
		public bool SetCommProperties(string device, int baud) { Device = device; Baud = baud; return !string.IsNullOrEmpty(device); }
	}

	[ComVisible(true), ProgId("WinDoasPID.DoasPID")]
	public class DoasPID { }

	[ComVisible(true), ProgId("WinDoasADCDAC.DoasADCDAC")]
	public class DoasADCDAC { }

	[ComVisible(true), ProgId("WinDoasPort.DoasPort")]
	public class DoasPort { public bool Init() { return true; } }

	[ComVisible(true), ProgId("WinDoasMotor.DoasMotor")]
	public class DoasMotor { public bool Init() { return true; } }
}

namespace HMTUSB
{
	/// <summary>An HMT USB board with stepper motors (see the file's top comment).</summary>
	public class Board
	{
		private string serial = "0001";
		private readonly Dictionary<int, int> positions = new Dictionary<int, int>();
		private readonly Dictionary<int, int> frequencies = new Dictionary<int, int>();
		private readonly Dictionary<int, int> modes = new Dictionary<int, int>();

		public string FirmwareVersion { get { return "stand-in"; } }
		public int LastError { get; private set; }
		public string LastErrorText { get { return LastError == 0 ? "No error" : "Error " + LastError; } }
		public bool IsDevicePresent() { return true; }
		public string GetSerial() { return serial; }
		public bool SetSerial(string value) { serial = value; return true; }

		private static int Get(Dictionary<int, int> values, int motor, int initial)
		{
			int value;
			return values.TryGetValue(motor, out value) ? value : initial;
		}

		public bool SetMotorFreq(int motor, int frequency) { frequencies[motor] = frequency; return true; }
		public int GetMotorFreq(int motor) { return Get(frequencies, motor, 100); }
		public bool SetMotorMode(int motor, int mode) { modes[motor] = mode; return true; }
		public int GetMotorMode(int motor) { return Get(modes, motor, 1); }
		public int GetMotorPosition(int motor) { return Get(positions, motor, 0); }
		// motors move at once, so they are always stopped when asked
		public int GetMotorStatus(int motor) { return 0; }
		public bool MoveMotor(int motor, int steps, bool async) { positions[motor] = GetMotorPosition(motor) + steps; return true; }
		public bool MoveToPos(int motor, int position, bool async) { positions[motor] = position; return true; }
		public bool MoveHome(int motor, bool async) { positions[motor] = 0; return true; }
		public bool Stop(int motor) { return true; }
	}

	[ComVisible(true), ProgId("HMTUSB.MicroStepperControl")]
	public class MicroStepperControl : Board { }

	[ComVisible(true), ProgId("HMTUSB.MultiStepperControl")]
	public class MultiStepperControl : Board
	{
		private readonly Dictionary<int, bool> shutters = new Dictionary<int, bool>();
		public bool GetShutterState(int shutter) { bool open; return shutters.TryGetValue(shutter, out open) && open; }
		public bool SetShutterState(int shutter, bool open) { shutters[shutter] = open; return true; }
	}

	[ComVisible(true), ProgId("HMTUSB.PDZControl")]
	public class PDZControl : Board
	{
		private readonly Dictionary<int, double> adc = new Dictionary<int, double>();
		public bool UndervoltageDetection { get; set; }
		public double Temperature { get; set; } = 20.0;

		/// <summary>The raw ADC channels; the stand-in reads a fixed level per channel.</summary>
		[IndexerName("ADC")]
		public double this[int channel]
		{
			get { double value; return adc.TryGetValue(channel, out value) ? value : 1.0 + channel; }
			set { adc[channel] = value; }
		}
	}
}
