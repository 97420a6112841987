using System;
using System.Collections;
using DoasCore.Math.Fit;

namespace DoasCore.Utils
{
	/// <summary>
	/// Describers when the data has been changed.
	/// </summary>
	/// <param name="maSender">Sender.</param>
	/// <param name="iIndex">Index.</param>
	public delegate void MonitoredArrayDataChanged(IMonitoredArray maSender, int iIndex);

	/// <summary>
	/// Standard interface for a monitored array that is easy to serialize.
	/// </summary>
	public interface IMonitoredArray : IList
	{
		/// <summary>
		/// This event will be called before the data will be changed.
		/// </summary>
		event MonitoredArrayDataChanged	MonitoredArrayDataChangingEvent;

		/// <summary>
		/// This eveht will be called after the data has been changed.
		/// </summary>
		event MonitoredArrayDataChanged	MonitoredArrayDataChangedEvent;

		/// <summary>
		/// Gets or sets data at a position.
		/// </summary>
		new object this[int iIndex] {get; set;}

		/// <summary>
		/// Add data to the list.
		/// </summary>
		/// <param name="objValue">Data.</param>
		/// <returns>Success.</returns>
		new int Add(object objValue);

		/// <summary>
		/// Insert data before a specified index and shift the data
		/// behind upwards.
		/// </summary>
		/// <param name="iIndex">Index. Must exist.</param>
		/// <param name="objValue">Value to be inserted.</param>
		new void Insert(int iIndex, object objValue);

		/// <summary>
		/// Removes an element from the list.
		/// </summary>
		/// <param name="objValue">The element to be removed.</param>
		new void Remove(object objValue);

		/// <summary>
		/// Removes an element at a given position from the list.
		/// </summary>
		/// <param name="index">The index of the element to be removed.</param>
		new void RemoveAt(int index);

		/// <summary>
		/// Adds an array to the list.
		/// </summary>
		/// <param name="arrayData">The array.</param>
		void FromArray(Array arrayData);

		/// <summary>
		/// Converts the list to a vector object.
		/// </summary>
		Vector ToVector();

		/// <summary>
		/// Converts from a vector.
		/// </summary>
		void FromVector(Vector vectorData);

		/// <summary>
		/// This methods switches the object event handling off.
		/// </summary>
		void SuspendEvents();

		/// <summary>
		/// This method switches the object event handling back on.
		/// </summary>
		void ResumeEvents();
	};

	/// <summary>
	/// Interface for a monitored array that is easy to serialize.
	/// </summary>
	public interface IMonitoredArrayDouble: IMonitoredArray
	{
		/// <summary>
		/// Gets or sets data at a position.
		/// </summary>
		new double this[int iIndex] {get; set;}

		/// <summary>
		/// Add data to the list.
		/// </summary>
		/// <param name="objValue">Data.</param>
		/// <returns>Success.</returns>
		new int Add(double objValue);

		/// <summary>
		/// Insert data before a specified index and shift the data
		/// behind upwards.
		/// </summary>
		/// <param name="iIndex">Index. Must exist.</param>
		/// <param name="objValue">Value to be inserted.</param>
		new void Insert(int iIndex, double objValue);

		/// <summary>
		/// Removes an element from the list.
		/// </summary>
		/// <param name="objValue">The element to be removed.</param>
		new void Remove(double objValue);

		/// <summary>
		/// Converts the list to an array.
		/// </summary>
		double[] ToArray();
	};
}
