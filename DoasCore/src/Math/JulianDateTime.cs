/*
 * Stores a date as a fractional day count (a double) alongside the DateTime it came from. The
 * count is built by plain arithmetic from the year, month, day and time of day, not by DateTime
 * methods. The DateTime and date-part constructors fill both fields, while the double-only
 * constructor leaves the DateTime at MinValue.
 */
using System;
using System.ComponentModel;

namespace DoasCore.Math
{
	/// <summary>
	/// Represents a Julian date together with its Gregorian date.
	/// </summary>
	[Serializable()]
	[Description("A Julian date definition")]
	[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class JulianDateTime
	{
		private double fJulianDate;
		/// <summary>
		/// Stays at MinValue unless a DateTime or date-part constructor sets it, so DateTime reads
		/// MinValue for a value built from a plain double.
		/// </summary>
		private DateTime dtJulianDate = DateTime.MinValue;

		public JulianDateTime()
		{}
		public JulianDateTime (JulianDateTime jdtCopy)
		{
			fJulianDate = jdtCopy.fJulianDate;
			dtJulianDate = jdtCopy.dtJulianDate;
		}

		public JulianDateTime (double fJulian)
		{
			fJulianDate = fJulian;
		}
		public JulianDateTime (DateTime dateTime)
		{
			// Only whole seconds reach the day count; any milliseconds in dateTime are dropped.
			fJulianDate = ConvertToJulian (dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, 
				dateTime.Minute, dateTime.Second);
			dtJulianDate = dateTime;
		}
		public JulianDateTime (int iYear, int iMonth, int iDay, int iHour, int iMin, int iSec)
		{
			fJulianDate = ConvertToJulian (iYear, iMonth, iDay, iHour, iMin, iSec);
			// A month outside 1..12 makes ConvertToJulian return 0, but this DateTime constructor
			// then throws ArgumentOutOfRangeException anyway.
			dtJulianDate = new DateTime (iYear, iMonth, iDay, iHour, iMin, iSec);
		}

		// Calculate Julian date
		private double ConvertToJulian (int iYear, int iMonth, int iDay, int iHour, int iMin, int iSec)
		{
			// An out-of-range month yields 0.0 instead of throwing, because the iDays lookup below
			// would otherwise index outside the table.
			if (iMonth < 1 || iMonth > 12)
				return 0.0;
		
			double fJulian = 0;
			double  fTime = 0;
            
			fJulian = (double)2440588.75;			// based on 1.1.1970
			iYear -= 1900;
			fTime = fJulian + (iYear-70)*365;

			// add the leap years
			fTime += (iYear-1+2-70)/4;

			// add the months
			int[] iDays = {0, 31, 59, 90, 120, 151, 181, 212, 243, 273, 304, 334};
			// Example for 1972-03-01 00:00:00 (iYear 72): 2440588.75 + 730, leap term (72-69)/4 =
			// 0, +59 for March, +1 because 72%4 is 0 and the month is after February, +0 days,
			// giving 2441378.75. With the same steps, 1.1.1970 gives exactly 2440588.75.
			fTime += iDays[iMonth - 1];
			if (iYear%4 == 0 && iMonth > 2) 
				fTime += 1;

			// add days, hours, minutes and seconds
			fTime += iDay-1;

			// The double divisor keeps the fraction, so 12:00:00 adds 43200/86400 = 0.5 rather
			// than an integer 0.
			double fHrTime = (iHour*3600+iMin*60+iSec)/(double)(24*3600);
			fTime += fHrTime;
			return fTime;
		}

	// Properties
		[Description("The Julain date")]
		public double Value { get { return fJulianDate; } }
		[Description("The Gregorian date")]
		public DateTime DateTime { get { return dtJulianDate; } }

		public override string ToString()
		{
			// Rounds to three decimals in the current culture, so 2440588.75 prints as
			// "2440588.750".
			return fJulianDate.ToString("f3");
		}

	// static
		public static JulianDateTime Now { get { return new JulianDateTime (DateTime.Now); } }
	} // JulianDateTime
}
