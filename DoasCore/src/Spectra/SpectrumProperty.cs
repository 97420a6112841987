/*
 * Holds a named value of any type and raises dataChanged whenever the name or the value is
 * assigned. The nested descriptor lets a property grid show and edit that value under the "User
 * Properties" category. The descriptor reads and writes through the wrapped property, so edits
 * made in the grid raise the same event.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DoasCore.Spectra
{
	/// <summary>
	/// <see cref="SpectrumProperty"/> is the standard implementation of <see cref="ISpectrumProperty"/>.
	/// </summary>
	[Serializable]
	public class SpectrumProperty : ISpectrumProperty
	{
		[Serializable()]
		public class SpectrumPropertyDescriptor : PropertyDescriptor
		{
			private ISpectrumProperty pSpectrumProperty;
			public static string USER_CATEGORY = "User Properties";

			/// <summary>
			/// The descriptor's Name is fixed from specProp.Name at this point, while DisplayName
			/// reads the current name on each call.
			/// </summary>
			public SpectrumPropertyDescriptor(ISpectrumProperty specProp) 
					: base (specProp.Name, new Attribute[] { 
						new BrowsableAttribute(true), 
						new CategoryAttribute(USER_CATEGORY),
						new DescriptionAttribute("Additional user defined spectrum property.")}) 
			{
				pSpectrumProperty = specProp;
			}
			public override bool CanResetValue(object component) { return true; }
			/// <summary>
			/// PropertyType falls back to string when Data is null.
			/// </summary>
			public override Type ComponentType { get { return typeof(Spectrum); } }
			/// <summary>
			/// The component argument is ignored, and the value always comes from the wrapped
			/// property.
			/// </summary>
			public override object GetValue(object component) { return pSpectrumProperty.Data; }
			public override bool IsReadOnly { get { return false; } }
			/// <summary>
			/// The reported type follows the current Data, so a null value is edited as a string
			/// until a typed value is stored.
			/// </summary>
			public override Type PropertyType { 
				get {
					if (pSpectrumProperty.Data != null)
						return pSpectrumProperty.Data.GetType();
					else
						return typeof(string);
				}
			}
			public override void ResetValue(object component) { }
			/// <summary>
			/// Assigning through Data raises the property's change event for grid edits as well.
			/// </summary>
			public override void SetValue(object component, object objValue) { pSpectrumProperty.Data = objValue; }
			public override bool ShouldSerializeValue(object component) { return true; }
			public override string DisplayName { get { return pSpectrumProperty.Name; } }
		}

		/// <summary>
		/// Not serialized, so a deserialized instance starts with no subscribers.
		/// </summary>
		[field: NonSerialized] private event SpectrumPropertyDataChanged dataChanged;		// event to fire on name or data change
		public event SpectrumPropertyDataChanged SpectrumPropertyDataChangedEvent 
		{ 
			// The Synchronized attribute makes add and remove lock on the instance, so concurrent
			// subscriptions do not lose handlers.
			[MethodImpl(MethodImplOptions.Synchronized)] add { dataChanged += value; } 
			[MethodImpl(MethodImplOptions.Synchronized)] remove { dataChanged -= value; } 
		}

	// construct/destruct
		public SpectrumProperty()
		{
			szName = "";
		}
		public SpectrumProperty(string szID)
		{
			szName = szID;
		}
		public SpectrumProperty(string szID, object objValue)
		{
			szName = szID;
			objData = objValue;
		}
		/// <summary>
		/// Takes the name and the Data reference but none of the source's subscribers.
		/// </summary>
		public SpectrumProperty(SpectrumProperty spData)
		{
			szName = spData.Name;
			objData = spData.Data;
		}

		private string szName;
		private object objData;

		public string Name { 
			get { return szName; } 
			set { szName = value; FireSpectrumPropertyChangedEvent(); } 
		}

		// data is exposed as object
		public object Data { 
			get { return objData; } 
			set { objData = value; FireSpectrumPropertyChangedEvent(); }
		}
		private void FireSpectrumPropertyChangedEvent()
		{
			// Raised on every assignment, even when the new name or value equals the old one.
			if (dataChanged != null)
				dataChanged(this);
		}
		public override string ToString()
		{
			// Convert.ToString turns a null Data into an empty string.
			return Convert.ToString (Data);
		}
	} // class SpectrumProperty
}
