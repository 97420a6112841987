using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using DoasCore.Spectra;
using System.Runtime.Serialization;
using System.Text;
using DoasCore.Utils;

namespace DoasCore.Math
{
	/// <summary>
	/// Class to contain the different solar angles to describe the devices geometry on scan
	/// </summary>
	[Serializable(), Description("Represents the devices geometry at scan time"), TypeConverter(typeof(ExpandableObjectConverter))]
	public class ScanGeometry
	{
		/// <summary>
		/// Raised at the end of every successful CalculateSZA, so each property set fires it once,
		/// and each constructor fires it several times.
		/// </summary>
		public event EventHandler ScanGeometryChanged;

		private double	fLatitude;
		private double	fLongitude;
		protected TimeSpan	tzCorrection=TimeSpan.Zero;

		// SZA calculation result:
		private double	fSAZ;
		private double	fSZA;
		private double	fLAZ;
		private double	fLZA;

		/// <summary>
		/// Null until a date is set. JulianDate then reports the current time.
		/// </summary>
		private JulianDateTime	jdtTime;

		/// <summary>
		/// Leaves the angles at 0 without calculating them. Parse relies on this to fill the fields
		/// directly.
		/// </summary>
		public ScanGeometry()
		{
		}

		public ScanGeometry(JulianDateTime jdtJulianDate, double fLatitude, double fLongitude)
		{
			this.JulianDate = new JulianDateTime(jdtJulianDate);
			this.Latitude = fLatitude;
			this.Longitude = fLongitude;
			// Every setter above already recalculated. This final call only repeats the
			// calculation with the complete set of values.
			this.CalculateSZA();
		}

		public ScanGeometry(DateTime dtTime, double fLatitude, double fLongitude)
		{
			this.JulianDate = new JulianDateTime(dtTime);
			this.Latitude = fLatitude;
			this.Longitude = fLongitude;
			this.CalculateSZA();
		}


		public ScanGeometry(JulianDateTime jdtJulianDate, TimeSpan timeZoneOffset, double fLatitude, double fLongitude)
		{
			this.JulianDate = new JulianDateTime(jdtJulianDate);
			this.Latitude = fLatitude;
			this.Longitude = fLongitude;
			// The time zone offset is set last, so the final angles include it.
			this.TimeZoneOffset = timeZoneOffset;
			this.CalculateSZA();
		}

		public ScanGeometry(DateTime dtTime, TimeSpan timeZoneOffset, double fLatitude, double fLongitude)
		{
			this.JulianDate = new JulianDateTime(dtTime);
			this.Latitude = fLatitude;
			this.Longitude = fLongitude;
			this.TimeZoneOffset = timeZoneOffset;
			this.CalculateSZA();
		}

		/// <summary>
		/// Constructs an object from the Data from a SpectrumData object
		/// </summary>
		/// <param name="specSZA">The spectrum to extract the values from</param>
		public ScanGeometry(ISpectrum specSZA)
		{
			this.JulianDate = new JulianDateTime(specSZA.StartDateAndTime);
			this.Latitude = specSZA.Latitude;
			this.Longitude = specSZA.Longitude;
			this.TimeZoneOffset = specSZA.TimeZoneOffset;
			CalculateSZA();
		}

		/// <summary>
		/// Wrapper for the native solar angle routine in DoasGome.dll.
		/// </summary>
		internal class SZALib
		{
			/// <summary>
			/// Result block filled by the native call. The field order must match the native
			/// layout.
			/// </summary>
			internal struct SSZAResult
			{
				internal double SAZ;
				internal double SZA;
				internal double LAZ;
				internal double LZA;
			}

			[DllImport(@"DoasGome.dll",		EntryPoint="GetSZA")]
			internal static extern bool GetSZA(double fJulian,
				double fLatitude,
				double fLongitude,
				ref SSZAResult sSZARes);
		}

		/// <summary>
		/// Calculates the SZA at the devices current date, time and geographical position
		/// </summary>
		public bool CalculateSZA()
		{
			// Returns false and sets all four angles to -1 when the native call throws, for
			// example when the DLL cannot be loaded.
			SZALib.SSZAResult result=new SZALib.SSZAResult();
			double julianTZCorrected;
			bool bRes;

			try
			{
				julianTZCorrected = this.JulianDate.Value;
				// Converts the local time to UTC in days. Example: an offset of +2 h gives 2/24 =
				// 0.0833, which is subtracted from the Julian value.
				julianTZCorrected -= this.TimeZoneOffset.Ticks/(double)TimeSpan.TicksPerDay;

				// Longitude is passed with its sign inverted. The Boolean result of the call is
				// not checked.
				SZALib.GetSZA(julianTZCorrected,
					Latitude,
					-Longitude,
					ref result);

				this.fSAZ=result.SAZ;
				this.fSZA=result.SZA;
				this.fLAZ=result.LAZ;
				this.fLZA=result.LZA;

				if (this.ScanGeometryChanged!=null)
					this.ScanGeometryChanged(this, null);

				bRes=true;
			}
			catch (Exception)
			{
				this.fSAZ=this.fSZA=this.fLAZ=this.fLZA=-1;
				bRes=false;
			}
			
			return bRes;
		}

		/// <summary>
		/// Gets or sets the JulianDateTime date time representation of the object
		/// </summary>
		[Description("The Julian date of the scan date and time")]
		public JulianDateTime JulianDate
		{
			get
			{
				// Falls back to JulianDateTime.Now, so an instance without a date computes angles
				// for the moment of the call.
				if (this.jdtTime!=null)
					return this.jdtTime;
				else
					return JulianDateTime.Now;
			}
			set
			{
				// The new value is stored as given, with no copy made. The constructors pass their
				// own copy.
				this.jdtTime=value;
				CalculateSZA();
			}
		}

		/// <summary>
		/// Gets or sets the latitude position
		/// </summary>
		[Description("The latitude position of the device")]
		public double Latitude
		{
			get
			{
				return this.fLatitude;
			}

			set
			{
				this.fLatitude=value;
				CalculateSZA();
			}
		}

		/// <summary>
		/// Gets or sets the longitude position
		/// </summary>
		[Description("The longitude position of the device")]
		public double Longitude
		{
			get
			{
				return this.fLongitude;
			}
			set
			{
				this.fLongitude=value;
				CalculateSZA();
			}
		}

		/// <summary>
		/// Gets the calculated SAZ at the device position
		/// </summary>
		[Description("The SAZ at the device location")]
		public double SAZ
		{
			get
			{
				return this.fSAZ;
			}
		}

		/// <summary>
		/// Gets the calculated SZA at the device position
		/// </summary>
		[Description("The SZA at the device location")]
		public double SZA
		{
			get
			{
				return this.fSZA;
			}
		}

		/// <summary>
		/// Gets the calculated LAZ at the device position
		/// </summary>
		[Description("The LAZ at the device location")]
		public double LAZ
		{
			get
			{
				return this.fLAZ;
			}
		}

		/// <summary>
		/// Gets the calculated LZA at the device position
		/// </summary>
		[Description("The LZA at the device location")]
		public double LZA
		{
			get
			{
				return this.fLZA;
			}
		}

		/// <summary>
		/// Constructs a ScanGeometry object using the SolarAngles and geographical data 
		/// from a SpectrumData object
		/// </summary>
		/// <param name="specSAZ">A SpectrumData object witch holds the neccessary information</param>
		/// <returns>ScanGeometry object holding the data of the SpectrumData object</returns>
		public static ScanGeometry FromSpectrum(ISpectrum specSAZ)
		{
			return new ScanGeometry(specSAZ);
		}

		/// <summary>
		/// Uses en-US with no group separator and 24-hour time, so Parse can split the text on
		/// spaces back into fixed token positions.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sbTmp=new StringBuilder();
			System.Globalization.CultureInfo ciInfo=new System.Globalization.CultureInfo("en-US");
			
			ciInfo.NumberFormat.NumberGroupSeparator="";
			ciInfo.DateTimeFormat.LongTimePattern="HH:mm:ss";
			ciInfo.DateTimeFormat.ShortTimePattern="HH:mm";
			sbTmp.Append("SAZ: ");
			sbTmp.Append(this.SAZ.ToString(ciInfo));
			sbTmp.Append(" SZA: ");
			sbTmp.Append(this.SZA.ToString(ciInfo));
			sbTmp.Append(" LAZ: ");
			sbTmp.Append(this.LAZ.ToString(ciInfo));
			sbTmp.Append(" LAZ: ");
			sbTmp.Append(this.LZA.ToString(ciInfo));
			sbTmp.Append(" Date: ");
			sbTmp.Append(this.JulianDate.DateTime.ToString(ciInfo));
			sbTmp.Append(" Lat.: ");
			sbTmp.Append(this.Latitude.ToString(ciInfo));
			sbTmp.Append(" Lon.: ");
			sbTmp.Append(this.Longitude.ToString(ciInfo));
			sbTmp.Append(" TimeZoneOffset: ");
			sbTmp.Append(this.TimeZoneOffset.ToString());
			
			return sbTmp.ToString();
		}

		/// <summary>
		/// Reads text in the layout written by ToString, using the same en-US settings.
		/// </summary>
		public static ScanGeometry Parse(string szInfo)
		{
			System.Globalization.CultureInfo ciInfo=new System.Globalization.CultureInfo("en-US");
			
			ciInfo.NumberFormat.NumberGroupSeparator="";
			ciInfo.DateTimeFormat.LongTimePattern="HH:mm:ss";
			ciInfo.DateTimeFormat.ShortTimePattern="HH:mm";
			return ScanGeometry.Parse(szInfo, ciInfo);
		}

		/// <summary>
		/// Reads values by fixed token index: label and value pairs, with the date spread over
		/// tokens 9 and 10. Fields are assigned directly, so the stored angles are kept and not
		/// recalculated.
		/// </summary>
		public static ScanGeometry Parse(string szInfo, System.Globalization.CultureInfo ciInfo)
		{
			ScanGeometry sgTmp=new ScanGeometry();
			string [] arrayParts=szInfo.Split(' ');

			sgTmp.fSAZ = Double.Parse(arrayParts[1], ciInfo);
			sgTmp.fSZA = Double.Parse(arrayParts[3], ciInfo);
			sgTmp.fLAZ = Double.Parse(arrayParts[5], ciInfo);
			sgTmp.fLZA = Double.Parse(arrayParts[7], ciInfo);

			string szDate = arrayParts[9] + " " + arrayParts[10];
			DateTime dt = Convert.ToDateTime(szDate, ciInfo);
			sgTmp.jdtTime = new JulianDateTime(dt);

			sgTmp.fLatitude  = Double.Parse(arrayParts[12], ciInfo);
			sgTmp.fLongitude = Double.Parse(arrayParts[14], ciInfo);

			//The TimeZoneOffset has been added after version 1.1.0 so its not always 
			//part of a ScanGeometry string
			if (arrayParts.Length>=17)
				sgTmp.tzCorrection = TimeSpan.Parse(arrayParts[16]);

			return sgTmp;
		}

		public TimeSpan TimeZoneOffset
		{
			get
			{
				return this.tzCorrection;
			}
			set
			{
				this.tzCorrection = value;
				this.CalculateSZA();
			}
		}
	}
}
