using System.Collections;

namespace DoasCore.Spectra
{
	/// <summary>
	/// This method is called when an item of the list changes.
	/// </summary>
	/// <param name="spSender">The list object.</param>
	/// <param name="oKey">The key which changed.</param>
	public delegate void SpectrumPropertyListChanged(ISpectrumPropertyList spSender, object oKey);

	/// <summary>
	/// Enumerable list of dynamic spectrum properties.
	/// </summary>
	public interface ISpectrumPropertyList : IDictionary
	{
		/// <summary>
		/// This event is called when the list is changed.
		/// </summary>
		event SpectrumPropertyListChanged SpectrumPropertyListChangedEvent;
		
		/// <summary>
		/// Add a new property to the list.
		/// </summary>
		/// (Overloaded.)
		/// <param name="szKey">The name f the property.</param>
		/// <param name="objData">The data to be stored.</param>
		void Add(string szKey, object objData);

		/// <summary>
		/// Get or sets the data by name of the property.
		/// </summary>
		object this[ object objKey] {get; set;}

		/// <summary>
		/// Removes an entry from the list.
		/// </summary>
		/// <param name="objKey">The key for the entry.</param>
		void Remove(object objKey);

		/// <summary>
		/// Removes all entries.
		/// </summary>
		void Clear();

		/// <summary>
		/// Gets a property by its name.
		/// </summary>
		/// <param name="objKey">The key for the element.</param>
		/// <returns>The property.</returns>
		ISpectrumProperty GetSpectrumPropertyObject(object objKey);

		/// <summary>
		/// Sets the data by name of the property.
		/// </summary>
		/// <param name="objKey">The key for the element.</param>
		/// <param name="objValue">The data.</param>
		void SetSpectrumPropertyObject(object objKey, object objValue);

		/// <summary>
		/// Determines wether a value exists in the list.
		/// </summary>
		/// <param name="objData">The value.</param>
		/// <returns>Success.</returns>
		bool ContainsValue(object objData);

		/// <summary>
		/// Gets the data object by its index.
		/// </summary>
		ISpectrumProperty GetByIndex(int iIndex);


		/// <summary>
		/// Gets the index of an object by its value.
		/// </summary>
		/// <param name="objData">The value index should be returned.</param>
		/// <returns>The index.</returns>
		int IndexOfValue(object objData);

		/// <summary>
		/// Sets the data of an element at the specified index.
		/// </summary>
		/// <param name="iIndex">Index of the element.</param>
		/// <param name="objData">The object to be stored in the list.</param>
		void SetByIndex(int iIndex, object objData);
	}
}
