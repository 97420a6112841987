/*
 * Wraps an ArrayList so that changes made through the indexer, Add, Insert, Remove, RemoveAt,
 * Clear, FromArray and FromVector raise a changing event before and a changed event after, each
 * carrying an index or -1. Both events are muted while the iSuspendEvents counter is above zero.
 * FromArray and FromVector raise that counter around their Clear and AddRange so that a full
 * reload shows one event pair. Members not overridden here, such as AddRange, change the list
 * without raising either event.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using DoasCore.Math.Fit;

namespace DoasCore.Utils
{
	[Serializable] public class MonitoredArray : ArrayList, IMonitoredArray
	{

		/// <summary>
		/// Raised after a change with the affected index, or -1 when no single index still applies,
		/// as after removals, clears and reloads.
		/// </summary>
		public event MonitoredArrayDataChanged MonitoredArrayDataChangedEvent;
		/// <summary>
		/// Raised before a change; the indexer setter, RemoveAt and Remove pass the index about to
		/// change, and every other caller passes -1.
		/// </summary>
		public event MonitoredArrayDataChanged MonitoredArrayDataChangingEvent;

		/// <summary>
		/// Nesting depth of SuspendEvents calls; the Fire methods raise nothing while this is above
		/// zero.
		/// </summary>
		protected int iSuspendEvents;
		
   /////////////////////////////////////////////////////////////////////////
   // Properties
		/////////////////////////////////////////////////////////////////////////

		public override object this[int iIndex]
		{
			get { return(base[iIndex]); }
			set
			{
				this.FireChangingEvent( iIndex );
				base[iIndex] = value;
				this.FireChangedEvent( iIndex );
			}
		}
     

		/////////////////////////////////////////////////////////////////////////
		// Constructors
		/////////////////////////////////////////////////////////////////////////
		public MonitoredArray()
			: base()
		{
		}

		public MonitoredArray(ICollection col)
			: base(col)
		{
		}

		public MonitoredArray(Vector vectorData)
		{
			// Runs before any handler can subscribe, so this reload raises no events.
			this.FromVector(vectorData);
		}

		public MonitoredArray(Array arrayData)
		{
			this.FromArray(arrayData);
		}

		/////////////////////////////////////////////////////////////////////////
		// Methods
		/////////////////////////////////////////////////////////////////////////
		public override int Add(object objValue)
		{
			// The new slot's index is unknown until base.Add returns, so only the changed event
			// gets it.
			this.FireChangingEvent();
			int iAdded = base.Add(objValue);
			this.FireChangedEvent(iAdded);
			return(iAdded);
		}


   /////////////////////////////////////////////////////////////////////////

		public override void Insert(int iIndex, object objValue)
		{
			this.FireChangingEvent();
			base.Insert(iIndex, objValue);
			this.FireChangedEvent(iIndex);
		}

   /////////////////////////////////////////////////////////////////////////

		public override void Remove(object objValue)
		{
			// IndexOf yields the first equal element or -1; when none is found base.Remove leaves
			// the list as it is, but both events still fire.
			this.FireChangingEvent(this.IndexOf(objValue));
			base.Remove(objValue);
			this.FireChangedEvent();
		}

   /////////////////////////////////////////////////////////////////////////

		public override void RemoveAt( int index)
		{
			this.FireChangingEvent(index);
			base.RemoveAt(index);
			this.FireChangedEvent();
		}

   /////////////////////////////////////////////////////////////////////////

		public override void Clear()
		{
			this.FireChangingEvent();
			// Both events fire even when the list is already empty; only the base call is skipped.
			if (this.Count > 0)
				base.Clear();
			this.FireChangedEvent();
		}

   /////////////////////////////////////////////////////////////////////////

		public virtual void FromArray(Array arrayData)
		{
			this.FireChangingEvent();
			// Suspending keeps the inner Clear from raising its own pair, so subscribers see a
			// single pair for the whole reload.
			this.SuspendEvents();
			this.Clear();
			this.AddRange(arrayData);
			this.ResumeEvents();
			this.FireChangedEvent();                        
		}

   /////////////////////////////////////////////////////////////////////////
		protected void FireChangedEvent()
		{
             
			if(iSuspendEvents<=0 && MonitoredArrayDataChangedEvent != null) 
				MonitoredArrayDataChangedEvent(this, -1);
		}

   /////////////////////////////////////////////////////////////////////////

		protected void FireChangedEvent(int iIndex)
		{
			if (iSuspendEvents <= 0 && this.MonitoredArrayDataChangedEvent != null)
				this.MonitoredArrayDataChangedEvent(this, iIndex);
		}

   /////////////////////////////////////////////////////////////////////////

		protected void FireChangingEvent()
		{
			if (iSuspendEvents <= 0 && this.MonitoredArrayDataChangingEvent != null)
				this.MonitoredArrayDataChangingEvent(this, -1);
		}

   /////////////////////////////////////////////////////////////////////////

		protected void FireChangingEvent(int iIndex)
		{
			if (iSuspendEvents <= 0 && this.MonitoredArrayDataChangingEvent != null)
				this.MonitoredArrayDataChangingEvent(this, iIndex);
		}

   /////////////////////////////////////////////////////////////////////////

		public Vector ToVector()
		{
			// Every element must be a boxed double; storing an int, as Add(1) does, makes ToArray
			// throw an InvalidCastException.
			return ((Vector)(new Vector((double[])this.ToArray(typeof(double)))));
		}

   /////////////////////////////////////////////////////////////////////////

		public void FromVector(Vector vectorData)
		{
			this.FireChangingEvent();
			this.SuspendEvents();
			this.Clear();
			Vector vData = new Vector();
			vData.Copy(vectorData);
			this.AddRange(vData.Data);
			this.ResumeEvents();
			this.FireChangedEvent();
		}

  /////////////////////////////////////////////////////////////////////////
  public void SuspendEvents()
  {
    this.iSuspendEvents ++;
  }
  /////////////////////////////////////////////////////////////////////////
  public void ResumeEvents()
  {
    this.iSuspendEvents --;
    // The clamp stops an unmatched ResumeEvents from driving the count below zero; calls nest, so
    // after two SuspendEvents one ResumeEvents still leaves events muted.
    if (this.iSuspendEvents < 0)
      this.iSuspendEvents=0;
  }
} // class MonitoredArray        
} // namespace DoasCore.Utils
