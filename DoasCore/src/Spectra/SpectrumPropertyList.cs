using System;
using System.Collections;
using System.Runtime.Serialization;

namespace DoasCore.Spectra
{
    /// <summary>
    /// Represents a sorted list of spectrum properties that can be accessed by either key or index. <br/>
    /// <b>Properties of this class are implemented for COM serialization and therefore inGUI builder.
    /// Do not modify this class if you are not sure enough of that you are doing.</b>
    /// </summary>
    [Serializable]
    public class SpectrumPropertyList : SortedList, ISpectrumPropertyList, ISerializable
    {
        /// <summary>
        /// The spectrum property list changed event.
        /// </summary>
	    public event SpectrumPropertyListChanged     SpectrumPropertyListChangedEvent;

        /// <summary>
        /// Constructor. Creates a spectrum prpoperty list with its automatically default capacity.
        /// </summary>
        public SpectrumPropertyList() : base()
        {
        }

        /// <summary>
        /// Constructor. Creates a spectrum prpoperty list with its default capacity. The size
        /// of the list is automatically increased as required.
        /// </summary>
        public SpectrumPropertyList(int iCapacity) : base(iCapacity)
        {
        }

		/// <summary>
		/// Constructor. Deserialization constructor.
		/// </summary>
		/// <param name="info">Serialization informations.</param>
		/// <param name="context">Streaming context.</param>
        protected SpectrumPropertyList (SerializationInfo info, StreamingContext context)
        {
			// The key must match GetObjectData. Null slots come from the padding to Capacity and
			// are skipped.
			object[] arrValues = (object[]) info.GetValue("SortedList+values", typeof(System.Array));
			// Streams written without the keys restore each property under its name.
			object[] arrKeys = null;
			try
			{
				arrKeys = (object[]) info.GetValue("SortedList+keys", typeof(System.Array));
			}
			catch(SerializationException)
			{
			}
            this.SpectrumPropertyListChangedEvent = (SpectrumPropertyListChanged) 
                info.GetValue("SpectrumPropertyListChangedEvent", typeof(SpectrumPropertyListChanged));
			if(arrValues != null)
			{
				int iIndex = 0;
				foreach(SpectrumProperty prop in arrValues)
				{
					if(prop != null)
						this.Add(arrKeys != null ? arrKeys[iIndex].ToString() : prop.Name, prop.Data);
					iIndex++;
				}
			}
		}


        /// <summary>
        /// Populates a SerializationInfo with the data needed to serialize the SpectrumPropertyList.
        /// </summary>
        /// <param name="info">The SerializationInfo to populate with data.</param>
        /// <param name="context">The destination for this serialization.</param>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags=System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The array has Capacity slots, not Count, so the slots after Count stay null; the
            // deserialization constructor relies on skipping them.
            object[]    arrValues = new object[this.Capacity];
            object[]    arrKeys = new object[this.Capacity];

			for(int iIndex=0; iIndex < this.Count; iIndex++) {
                arrValues[iIndex] = this.GetByIndex(iIndex);
                arrKeys[iIndex] = this.GetKey(iIndex);
            }

			info.AddValue("SortedList+values", arrValues);
			info.AddValue("SortedList+keys", arrKeys);
            // The event's subscribers are serialized too, so they must be serializable.
            info.AddValue("SpectrumPropertyListChangedEvent", this.SpectrumPropertyListChangedEvent);
		}

        /// <summary>
        /// Adds an element with the specified key and value into the SpectrumPropertyList. 
        /// </summary> 
        /// <param name="szKey">The key of the element to add.</param>
        /// <param name="objData">The value of the element to add. The value can be null.</param>
        public void Add(string szKey, object objData)
        {
            // SortedList.Add throws on a duplicate key before the callback is hooked or the event
            // fires.
            base.Add(szKey, new SpectrumProperty(szKey, objData));
            this.AddChangedCallback(szKey);
            this.FirePropertyChanged(szKey);
        }

        /// <summary>
        /// Gets the <see cref="SpectrumProperty.Data"/> of a <see cref="DoasCore.Spectra.SpectrumProperty"/> stored
        /// at the specified <i>key</i>. If <i>value</i> contains a <see cref="DoasCore.Spectra.SpectrumProperty"/>,
        /// then this property will be stored, all properties of <i>value</i> regarding <see cref="SpectrumProperty.Name"/>
        /// and <see cref="SpectrumProperty.Data"/> will be ignored. If a <see cref="DoasCore.Spectra.SpectrumProperty"/>
        /// associated with the given key already exists, the current <i>key</i> is used to specify the property name
        /// and the specified value will only replace <see cref="SpectrumProperty.Data"/> of this property. If there is
        /// no property associated with the specified <i>key</i> a new <see cref="DoasCore.Spectra.SpectrumProperty"/>
        /// will be created with <i>key</i> set to its name and value set to its data.
        /// </summary>
        public override object this[object objKey]
        {
           get 
           {
               // Reads go through the base indexer, so a missing key yields null, the same as a
               // stored null value.
               object objSpectrumProperty = base[objKey];

               return (objSpectrumProperty==null) ? null : ((SpectrumProperty)objSpectrumProperty).Data;
           }
           set
           {
               // A SpectrumProperty value is stored as a copy, so later changes to the caller's
               // object are not tracked.
               if(value is SpectrumProperty)
               {
                   base[objKey] = new DoasCore.Spectra.SpectrumProperty((SpectrumProperty)value);
                   this.AddChangedCallback(objKey);
               }
               else if(this.ContainsKey(objKey))
                   this.GetSpectrumPropertyObject(objKey).Data = value;
               else
               {
                   base[objKey] = new DoasCore.Spectra.SpectrumProperty(objKey.ToString(), value);
                   this.AddChangedCallback(objKey);

               }

               // Fires in all three cases; an existing property may also report the change through
               // its own data-changed event.
               this.FirePropertyChanged(objKey);
           }
        }

        /// <summary>
        /// Removes an entry with the specified key from the SpectrumPropertyList. 
        /// </summary>
        /// <param name="key">The key of the entry to remove.</param>
        public override void Remove(object key)
        {
            // The callback is unhooked before removal, because afterwards the key no longer finds
            // the property. No change event is raised on removal.
            if(this.ContainsKey(key))
                this.RemoveChangedCallback(key);
            base.Remove (key);
        }

        /// <summary>
        /// Removes all elements from the SpectrumPropertyList. 
        /// </summary>
        public override void Clear()
        {
            // Each callback is unhooked before the base clear drops the entries. No change event
            // fires.
            foreach(DictionaryEntry de in this)
            {
                this.RemoveChangedCallback(de.Key);
            }
            base.Clear ();
        }

        /// <summary>
        /// Gets the <i>SpectrumPropertyObject</i> stored at the specified <i>key</i>,
        /// No <see cref="SpectrumPropertyDefinition.GetData"/> routine of the
        /// according <see cref="DoasCore.Spectra.SpectrumPropertyDefinition"/> will
        /// be called.
        /// </summary>
        public ISpectrumProperty GetSpectrumPropertyObject (object objKey)
        {
            return (ISpectrumProperty) base[objKey];
        }

        /// <summary>
        /// Sets the <see cref="SpectrumProperty.Data"/> of a <see cref="DoasCore.Spectra.SpectrumProperty"/> stored
        /// at the specified <i>key</i>, No <see cref="SpectrumPropertyDefinition.SetData"/> routine of the
        /// according <see cref="DoasCore.Spectra.SpectrumPropertyDefinition"/> will
        /// be called.
        /// </summary>
        public void SetSpectrumPropertyObject (object objKey, object objValue)
        {
            // Stores objValue as it is, without wrapping it and without hooking the data-changed
            // callback.
            base[objKey] = objValue;
            this.FirePropertyChanged(objKey);
        }

        #region IDictionary Implementation

        /// <summary>
        /// Determines whether the SpectrumPropertyList contains a specific value. 
        /// </summary> 
        /// <param name="objData">The data (<see cref="SpectrumProperty.Data"/>, not the whole item) to locate in the SpectrumPropertyList.</param>
        /// <returns>true if the SpectrumPropertyList contains the specified value; otherwise, false.</returns>
        public override bool ContainsValue(object objData)
        {
            foreach(DictionaryEntry de in this)
            {
                DoasCore.Spectra.SpectrumProperty spec = de.Value as DoasCore.Spectra.SpectrumProperty;
                // Compares Data with Equals.
                if(spec != null && object.Equals(spec.Data, objData))
                    return true;
            }

            return false;
        }

        #endregion

        #region ICollection Implementation

        /// <summary>
        /// Gets the key and value of the SpectrumProperty at the specified index of a SpectrumPropertyList. 
        /// </summary>
        /// <param name="iIndex">The zero-based index of the SpectrumProperty to get in the SpectrumPropertyList.</param>
        /// <returns>A SpectrumProperty copy at the specified index of the SpectrumPropertyList.</returns>
        public new ISpectrumProperty GetByIndex(int iIndex)
        {
            return (ISpectrumProperty) base.GetByIndex(iIndex);
        }


        /// <summary>
        /// Searches for the specified object and returns the zero-based index of the 
        /// first occurrence within the SpectrumPropertyList.
        /// </summary>
        /// <param name="objData">The object to locate in the SpectrumPropertyList. 
        /// The value can be a null reference (Nothing in Visual Basic) for reference 
        /// types. But this value also may be stored within the SpectrumPropertyList.</param>
        /// <returns>The zero-based index of the first occurrence of <i>objData</i> in this SpectrumPropertyList.</returns>
        public override int IndexOfValue(object objData)
        {
            int index = 0;

            foreach(DictionaryEntry de in this)
            {
                DoasCore.Spectra.SpectrumProperty spec = de.Value as DoasCore.Spectra.SpectrumProperty;
                if(spec != null && object.Equals(spec.Data, objData))
                    return index;

                index++;
            }

            return -1;
        }
        #endregion

        #region IList Implementation

        /// <summary>
        /// Replaces the value of a SpectrumProperty at a specified index in a SpectrumPropertyList. 
        /// </summary>
        /// <param name="iIndex">The zero-based index at which to save <i>value</i>.</param>
        /// <param name="objData">The replacement value or object for the 
        /// <see cref="SpectrumProperty.Data"/> property.</param>
        public override void SetByIndex(int iIndex, object objData)
        {
            this.GetByIndex(iIndex).Data = objData;
            this.FirePropertyChanged(this.GetKey(iIndex));
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Adds the changed callback function
        /// </summary> 
        /// <param name="objKey">The key of the spectrum property the function shall be
        /// registered for.</param>
        private void AddChangedCallback(object objKey)
        {
            this.GetSpectrumPropertyObject(objKey).SpectrumPropertyDataChangedEvent += new SpectrumPropertyDataChanged(this.SpectrumPropertyDataChangedCallback);
        }

        /// <summary>
        /// Removes the changed callback function
        /// </summary> 
        /// <param name="objKey">The key of the spectrum property the function shall be
        /// registered to.</param>
        private void RemoveChangedCallback(object objKey)
        {
            this.GetSpectrumPropertyObject(objKey).SpectrumPropertyDataChangedEvent -= new SpectrumPropertyDataChanged(this.SpectrumPropertyDataChangedCallback);
        }

        /// <summary>
        /// Raises the <see cref="DoasCore.Spectra.SpectrumPropertyList.SpectrumPropertyListChangedEvent"/> event.
        /// </summary> 
        /// <param name="objKey">The key of the spectrum property the <see cref="DoasCore.Spectra.SpectrumPropertyList.SpectrumPropertyListChangedEvent"/> event is to be reported for.</param>
        private void FirePropertyChanged(object objKey)
        {
            if(this.SpectrumPropertyListChangedEvent != null)
                this.SpectrumPropertyListChangedEvent(this, objKey);
        }

        /// <summary>
        /// The callback for the <see cref="DoasCore.Spectra.SpectrumProperty.SpectrumPropertyDataChangedEvent"/> event.
        /// </summary>
        public void SpectrumPropertyDataChangedCallback(ISpectrumProperty spSender)
        {
            // The sender is looked up in the base list by value to find its key for the list
            // event.
            this.FirePropertyChanged(this.GetKey(base.IndexOfValue(spSender)));
        }

        #endregion                
    }
}
