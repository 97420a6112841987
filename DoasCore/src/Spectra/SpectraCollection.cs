namespace DoasCore.Spectra
{
	using System;
	using System.Collections;
	using System.Runtime.Serialization;


	/// <summary>Exception thrown if an attempt was made to add an already
	/// existing spectrum name to the collection.</summary>
	[Serializable]
	public class DuplicateSpectrumName : System.Exception
	{
		/// <summary>Constructs an argument exception with a fixed text
		/// of "Duplicate spectrum name given!" and no parameter name.
		/// </summary>
		public DuplicateSpectrumName( ) :
			base("Duplicate spectrum name given!") {}
		/// <summary>Constructs an argument exception from the specified
		/// serialization information and streaming context.</summary>
		/// <param name="info">The serialization information to read the
		/// exception object members from.</param>
		/// <param name="context">The streaming context to read the
		/// exception object members from.</param>
		protected DuplicateSpectrumName(SerializationInfo info,
			StreamingContext context) : base(info, context) {}
	}


	/// <summary>Hashtable which also provides to order its elements 
	/// and fires events when a member property has changed.</summary>
	[Serializable]
	public class SpectraCollection : SortedList, ISpectraCollection,
		ISerializable
	{
		/// <summary>Collection event handlers.</summary>
		public event SpectraEventHandler SpectraChangedEvent;
		public event SpectraEventHandler SpectraDataChangedEvent;
		public event SpectraPropertyChangedEventHandler
			SpectraPropertyChangedEvent;
		public event SpectraPropertyChangedEventHandler
			SpectraStatisticsChangedEvent;
		public event SpectraPropertyChangedEventHandler
			SpectraMarkerChangedEvent;
		public event SpectraEventHandler SpectraAddedEvent;
		public event SpectraEventHandler SpectraRemovedEvent;
		public event SpectraEventHandler SpectraPrimaryChangedEvent;
		private bool bManageSpectra = true;
		/// <summary>Specifies the primary spectrum in the collection.
		/// </summary>
		private ISpectrum specPrimay;
		/// <summary>Counter which counts the number of events which are
		/// suspended.</summary>
		private int iSuspendEvents;

		/// <summary>Creates a new instance of the SpectraCollection class.
		/// </summary>
		public SpectraCollection() : base() { }

		/// <summary>
		/// Creates a new instance of the SpectraCollection class 
		/// using default load factor with the specified initial capacity.
		/// </summary>
		/// <param name="iCapacity">The initial number of elements that the
		/// SpectraCollection can contain.</param>
		public SpectraCollection(int iCapacity) : base(iCapacity) { }

		/// <summary>
		/// Initializes a new instance of the SpectraCollection class by
		/// using the specified serialization info and streaming context.
		/// </summary>
		/// <param name="info">The SerializationInfo to populate with the
		/// SpectraCollection instance data.</param>
		/// <param name="context">Destination for the stream. </param>
		protected SpectraCollection(SerializationInfo info,
			StreamingContext context)
		{
			bManageSpectra = info.GetBoolean("ManageSpectra");
			iSuspendEvents = info.GetInt32("SuspendEvents");

			int iCounter = info.GetInt32("NumberOfElements");
			for(int iIndex = 0; iIndex < iCounter; iIndex++)
			{
				Spectrum specData = (Spectrum) info.GetValue(
					"Spectrum"+iIndex.ToString(),typeof(Spectrum));
				Add(specData.ObjectKey,specData);
			}
			specPrimay = (Spectrum) info.GetValue("PrimarySpectrum",
				typeof(Spectrum));
		}

		/// <summary>Populates a SerializationInfo with the logical contents 
		/// of the SpectraCollection list.</summary>
		/// <param name="info">The SerializationInfo to populate.</param>
		/// <param name="context">The stream for the content to be 
		/// written.</param>
		[System.Security.Permissions.SecurityPermissionAttribute(
			System.Security.Permissions.SecurityAction.LinkDemand,
			Flags=System.Security.Permissions.SecurityPermissionFlag.
			SerializationFormatter)]
		public virtual void GetObjectData(SerializationInfo info,
			StreamingContext context)
		{
			info.SetType( typeof(SpectraCollection) );
			info.AddValue("ManageSpectra",bManageSpectra);
			info.AddValue("SuspendEvents",iSuspendEvents);
			info.AddValue("PrimarySpectrum",specPrimay);

			int iElements = this.Count;
			info.AddValue("NumberOfElements",iElements);
			int iCounter = 0;
			foreach(DictionaryEntry dicEntry in this)
			{
				info.AddValue("Spectrum"+iCounter.ToString(),
					(Spectrum) dicEntry.Value);
				iCounter++;
			}
		}

		/// <summary>Adds an element with the provided key and value
		/// to the SpectraCollection.</summary>
		/// <param name="szKey">The name of the spectrum to add.</param>
		/// <param name="dsData">A DsSpectrum object.</param>
		/// <exception cref="DuplicateSpectrumName">Thrown if the given 
		/// spectrum name already exists.</exception>
		public void Add(string szKey, ISpectrum dsData)
		{
			if (ContainsKey(szKey))
			{
				throw new DuplicateSpectrumName();
			}
			dsData.ObjectKey = szKey;
			base.Add(szKey, dsData);
			AddChangedCallback(dsData);
			FireEvent(this.SpectraAddedEvent,szKey,dsData);
		}

		/// <summary>Removes the element at the specified index of the
		/// SpectraCollection.</summary>
		/// <param name="iIndex">The zero-based index of the element to 
		/// remove.</param>
		public override void RemoveAt(int iIndex)
		{
			ISpectrum specData = GetByIndex(iIndex);
			RemoveChangedCallback(specData);
			base.RemoveAt(iIndex);
			FireEvent(this.SpectraRemovedEvent,specData.ObjectKey,
				specData);
		}

		/// <summary>Removes all elements from the SpectraCollection.</summary>
		public override void Clear()
		{
			foreach(DictionaryEntry de in this )
			{
				RemoveChangedCallback((ISpectrum) de.Value);
			}
			base.Clear();
		}

		/// <summary>Removes the element with the specified key from the 
		/// SpectraCollection.</summary>
		/// <param name="key">The key of the element to remove.</param>
		public override void Remove(object key)
		{
			ISpectrum specData = this[key];
			if (specData != null)
			{
				RemoveChangedCallback(specData);
			}
			base.Remove(key);
		}

		/// <summary>Gets or sets a spectrum by name.</summary>
		///		<param name="objKey">A name, which matches the spectrum name.</param>
		///	<returns>Returns the ISpectrum.</returns>
		public ISpectrum this[object objKey]
		{
			get	
			{
				return (ISpectrum) base[objKey];
			}
			set
			{
				if (base[objKey] == null)
				{
					Add((string) objKey, value);
					return;
				}
				RemoveChangedCallback((ISpectrum) base[objKey]);
				base[objKey] = value;
				value.ObjectKey = (string) objKey;
				AddChangedCallback(value);
				FireEvent(this.SpectraChangedEvent,(string) objKey,value);
			}
		}

		/// <summary>Gets a spectrum by index.</summary>
		///		<param name="iIndex">The index of the spectrum.</param>
		///	<returns>Returns the ISpectrum.</returns>
		public ISpectrum GetByIndex(int iIndex)
		{
			return (ISpectrum) base.GetByIndex(iIndex);
		}

		/// <summary>Adds the change callback.</summary>
		/// <param name="dsData">The ISpectrum.</param>
		private void AddChangedCallback(ISpectrum dsData)
		{
			dsData.SpectrumDataChangedEvent += 
				new SpectrumChangedEventHandler(
				SpectrumDataChangedCallback);
			dsData.SpectrumMarkerChangedEvent += 
				new SpectrumPropertyChangedEventHandler(
				SpectrumMarkerChangedCallback);
			dsData.SpectrumPropertyChangedEvent += 
				new SpectrumPropertyChangedEventHandler(
				SpectrumPropertyChangedCallback);
			dsData.SpectrumStatisticsChangedEvent += 
				new SpectrumPropertyChangedEventHandler(
				SpectrumStatisticsChangedCallback);
			dsData.SpectrumDisposingEvent += 
				new SpectrumChangedEventHandler(
				SpectrumDisposingCallback);
			if (bManageSpectra)
			{
				dsData.SpectraCollection = this;
			}
		}

		/// <summary>Removes the change callback.</summary>
		/// <param name="dsData">The ISpectrum.</param>
		private void RemoveChangedCallback(ISpectrum dsData)
		{
			dsData.SpectrumDataChangedEvent -= 
				new SpectrumChangedEventHandler(
				SpectrumDataChangedCallback);
			dsData.SpectrumMarkerChangedEvent -= 
				new SpectrumPropertyChangedEventHandler(
				SpectrumMarkerChangedCallback);
			dsData.SpectrumPropertyChangedEvent -= 
				new SpectrumPropertyChangedEventHandler(
				SpectrumPropertyChangedCallback);
			dsData.SpectrumStatisticsChangedEvent -= 
				new SpectrumPropertyChangedEventHandler(
				SpectrumStatisticsChangedCallback);
			dsData.SpectrumDisposingEvent -= 
				new SpectrumChangedEventHandler(
				SpectrumDisposingCallback);
			if (bManageSpectra)
			{
				dsData.SpectraCollection = null;
			}
		}

		/// <summary>Finds the specified spectra key.</summary>
		/// <param name="specData">The spectra.</param>
		/// <returns>Returns the key if the specified spectra was found,
		/// otherwise null.</returns>
		private string FindKey(ISpectrum specData)
		{
			int iIndex = base.IndexOfValue(specData);
			if (iIndex >= 0)
			{
				return (string) base.GetKey(iIndex);
			}
			return null;
		}

		/// <summary>Fires an event, if the sehFire is different from null
		/// and if the events are not suspended.</summary>
		/// <param name="sehFire">The event to fire.</param>
		/// <param name="szKey">The object key of the spectrum. If null and
		/// provided specData is not null it is automatically determined
		/// from the specData object.</param>
		/// <param name="specData">The ISpectrum.</param>
		private void FireEvent(SpectraEventHandler sehFire, string szKey,
			ISpectrum specData)
		{
			if(iSuspendEvents > 0)
			{
				return;
			}
			if (sehFire != null)
			{
				if (szKey == null && specData != null)
				{
					szKey = FindKey(specData);
				}
				sehFire(this,szKey,specData);
			}
		}

		/// <summary>Fires an event, if the sehFire is different from null
		/// and if the events are not suspended.</summary>
		/// <param name="sehFire">The event to fire.</param>
		/// <param name="szKey">The object key of the spectrum. If null and
		/// provided specData is not null it is automatically determined
		/// from the specData object.</param>
		/// <param name="specData">The ISpectrum.</param>
		/// <param name="objKey">The property key.</param>
		private void FireEvent(SpectraPropertyChangedEventHandler sehFire,
			string szKey, ISpectrum specData,object objKey)
		{
			if(iSuspendEvents > 0)
			{
				return;
			}
			if (sehFire != null)
			{
				if (szKey == null && specData != null)
				{
					szKey = FindKey(specData);
				}
				sehFire(this,szKey,specData,objKey);
			}
		}

		// Callback routines for spectrum change events
		/// <summary>Spectrum data changed callback.</summary>
		/// <param name="dsSender">The ISpectrum.</param>
		public void SpectrumDataChangedCallback(ISpectrum dsSender)
		{
			FireEvent(this.SpectraDataChangedEvent,null,dsSender);
		}

		/// <summary>Spectrum property changed callback.</summary>
		/// <param name="dsSender">The ISpectrum.</param>
		public void SpectrumPropertyChangedCallback(ISpectrum dsSender,
			object objPropertyKey)
		{
			string szKey = FindKey(dsSender);

			// Changed name?
			if(szKey != null && dsSender.ObjectKey != szKey)
			{
				if(ContainsKey(dsSender.ObjectKey))
				{
					System.Console.WriteLine("Error: The object key '" +
						dsSender.ObjectKey +
						"' already exists! Property change discarded.");
					dsSender.ObjectKey = szKey;
					return;
				}
				lock(this)
				{
					SuspendEvents();
					Remove(szKey);
					Add(dsSender.ObjectKey,dsSender);
					ResumeEvents();
				}
			}

			FireEvent(this.SpectraPropertyChangedEvent,szKey,
				dsSender,objPropertyKey);
		}

		/// <summary>Spectrum statistics changed callback.</summary>
		/// <param name="dsSender">The ISpectrum.</param>
		public void SpectrumStatisticsChangedCallback(ISpectrum dsSender,
			object objPropertyKey)
		{
			FireEvent(this.SpectraStatisticsChangedEvent,null,dsSender,
				objPropertyKey);
		}

		/// <summary>Spectrum marker changed callback.</summary>
		/// <param name="dsSender">The ISpectrum.</param>
		public void SpectrumMarkerChangedCallback(ISpectrum dsSender,
			object objPropertyKey)
		{
			FireEvent(this.SpectraMarkerChangedEvent,null,
				dsSender,objPropertyKey);
		}
		
		/// <summary>Returns the primary spectrum in the collection.</summary>
		/// <returns>Returns the primary spectrum.</returns>
		public ISpectrum CurrentSpectrum
		{
			get { return specPrimay; }
			set
			{
				specPrimay = value;
				FireEvent(this.SpectraPrimaryChangedEvent,null,value);
			}
		}

		/// <summary>Sets the events to be suspended/hidden.</summary>
		public void SuspendEvents()
		{
			iSuspendEvents++;
		}

		/// <summary>Sets the events to be resumed after being suspended.
		/// Calling ResumeEvents() while SuspendEvents() hasn't been
		/// called is without any influence.</summary>
		public void ResumeEvents()
		{
			iSuspendEvents--;
			if (iSuspendEvents < 0) iSuspendEvents = 0;
		}

		/// <summary>Removes the spectrum from the list if it is disposing.
		/// </summary>
		/// <param name="specData">The disposing spectrum.</param>
		public void SpectrumDisposingCallback(ISpectrum specData)
		{
			Remove(specData.ObjectKey);
		}

		/// <summary>Gets or sets whether the spectra should be managed
		/// directly by the collection.</summary>
		public bool ManageSpectra
		{
			get { return bManageSpectra; }
			set { bManageSpectra = value; }
		}
	}
}
