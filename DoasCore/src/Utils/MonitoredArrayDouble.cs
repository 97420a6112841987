/*
 * A list of doubles that calls FireChangedEvent after its own indexer set, Add, Insert and Remove.
 * It also converts to and from a string array using en-US number text. The calibration tables use
 * this form to store and restore their values.
 */
using System;
using System.Collections;
using System.Globalization;

namespace DoasCore.Utils
{
	/// <summary>
	/// The <see cref="MonitoredArrayDouble"/> class derives from an underlying <see cref="MonitoredArray"/>.
	/// It implements all methods and functionality to support the <see cref="IMonitoredArrayDouble"/> interface.
	/// </summary>
	[Serializable]
	public class MonitoredArrayDouble : MonitoredArray, IMonitoredArrayDouble
	{
	// construction

		public MonitoredArrayDouble() : base()
		{}
		public MonitoredArrayDouble (ICollection col) : base (col)
		{}
		public MonitoredArrayDouble (DoasCore.Math.Fit.Vector vectorData) : base (vectorData)
		{}
		public MonitoredArrayDouble (Array arrayData) : base (arrayData)
		{}
		/// <summary>
		/// Fills the list with iSize zeros through AddRange, not through this class's Add.
		/// </summary>
		public MonitoredArrayDouble (int iSize) : base()
		{
			double[] arrayTmp = new double[iSize];
			arrayTmp.Initialize();
			AddRange (arrayTmp);
		}
	
	// implementation of the IMonitoredArray interface
		public new double this[int iIndex] { 
			// Throws InvalidCastException if the slot holds anything other than a boxed double.
			get { return (double)base[iIndex]; }
			set { base[iIndex] = value; 
				FireChangedEvent(iIndex); } 
		}

		public int Add (double objValue)
		{
			int iIdx = base.Add (objValue);
			FireChangedEvent();
			return iIdx;
		}
		public void Insert (int iIndex, double objValue) 
		{
			base.Insert (iIndex, objValue);
			FireChangedEvent(iIndex);
		}
		public new void Remove (double objValue) 
		{
			base.Remove (objValue);
			FireChangedEvent();
		}
		
		public double[] ToArray()
		{
			// Fails if any element is not a double, because every item must convert to the target
			// type.
			return (double[])base.ToArray (typeof(double));
		}
		
		public string[] ToStringArray()
		{
			// en-US formatting always writes '.' as the decimal point, so 1234.5 becomes "1234.5"
			// whatever the machine's culture is, and FromStringArray reads it back.
			string[] stringData = new string[Count];
			CultureInfo cInfo = new CultureInfo("en-US");
			cInfo.NumberFormat.NumberGroupSeparator = "";
			for (int i = 0; i < Count; ++i)
				stringData[i] = this[i].ToString(cInfo);
			return stringData;
		}
		
		public void FromStringArray (string[] arrayItems)
		{
			Clear();
			CultureInfo cInfo = new CultureInfo("en-US");
			cInfo.NumberFormat.NumberGroupSeparator = "";
			for (int i = 0; i < arrayItems.Length; ++i) 
				Add (Convert.ToDouble (arrayItems[i], cInfo));
		}
	}
}
