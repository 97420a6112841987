using System;

namespace DoasCore.Spectra {
    /// <summary>
    /// Implements a scalar range with an upper and lower limit.
    /// </summary>
    [Serializable]
    public class Range : IRange {
        /// <summary>
        /// Nothing enforces LimitLow &lt;= LimitHigh.
        /// </summary>
        private int iLimitLow;
        private int iLimitHigh;
        
        /// <summary>
        /// Change event for the range -- fired when the limits change.
        /// </summary>
        public event EventHandler RangeChangedEvent;
        private int iSuspendEvents;

        /// <summary>
        /// Default constructor, sets the limits to zero.
        /// </summary>
        public Range() {
            // Each setter fires its own event, so a constructor raises two changes, and setting
            // both limits later reports an intermediate state unless wrapped in
            // SuspendEvents/ResumeEvents.
            LimitLow = 0;
            LimitHigh = 0;
        }
        /// <summary>
        /// Explictly initializes the limits.
        /// </summary>
        /// <param name="iLimitLow">The lower limit</param>
        /// <param name="iLimitHigh">The higher limit.</param>
        public Range(int iLimitLow, int iLimitHigh) {
            LimitLow  = iLimitLow;
            LimitHigh = iLimitHigh;
        }
        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="r">A range that has limits.</param>
        public Range(Range r) {
            LimitLow  = r.LimitLow;
            LimitHigh = r.LimitHigh;
        }
        /// <summary>
        /// The low limit.
        /// </summary>
        /// <value>The first index with a value in the range.</value>
        public int LimitLow {
            get { return iLimitLow; }
            set { iLimitLow = value; FireChangedEvent(); }
        }
        /// <summary>
        /// The high limit.
        /// </summary>
        /// <value>The last index with a value in the range.</value>
        public int LimitHigh {
            get { return iLimitHigh;}
            set { iLimitHigh = value;  FireChangedEvent(); }
        }
        /// <summary>
        /// Suspends the firing of events on the range object.
        /// </summary>
        public void SuspendEvents() {
            // Suspensions nest: two SuspendEvents calls need two ResumeEvents calls before changes
            // are reported again.
            iSuspendEvents++; 
        }
        /// <summary>
        /// Resumes the firing of events on the range object.
        /// </summary>
        public void ResumeEvents() {
            // Clamped at zero so an unmatched ResumeEvents cannot leave a negative count that
            // later SuspendEvents calls would fail to offset.
            iSuspendEvents--;
            if (iSuspendEvents<0) {
                iSuspendEvents=0;
            }
        }
        /// <summary>
        /// Raises RangeChangedEvent with null EventArgs, so handlers must not read the args. Only
        /// fires while no suspension is outstanding.
        /// </summary>
        private void FireChangedEvent() {
            if (iSuspendEvents<=0) {
                if (RangeChangedEvent!=null) {
                    RangeChangedEvent(this,null);
                }
            }
        }
    }
}
