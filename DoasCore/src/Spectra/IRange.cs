/*
 * Integer lower and upper limits, both settable, with a change event.
 */
using System;

namespace DoasCore.Spectra
{
    public interface IRange
    {
        event System.EventHandler RangeChangedEvent;

        int LimitLow
        {
            get;
            set;
        }

        int LimitHigh
        {
            get;
            set;
        }

    }
}
