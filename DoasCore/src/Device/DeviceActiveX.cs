/*
 * Drives a spectrograph through a COM driver located by its ProgID, calling every driver member by
 * name through late-bound reflection. Setting ProgID resolves the COM type and creates the driver
 * object, and every other device call uses that pair, so ProgID must be set first. The scan count
 * and exposure time are stored locally and only reach the driver as arguments to Scan. After a
 * successful scan, a non-empty calibration polynomial is handed to the spectrum. Clone and
 * CopySettings carry the settings over to another device object.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

using DoasCore.Math;
using DoasCore.Spectra;
using DoasCore.Utils;

namespace DoasCore.Device
{
    /// <summary>
    /// Attribute based control of a WINDOAS OOI driver.
    /// </summary>
    public class DeviceActiveX : ISpectrograph, ICloneable
    {
        /// <summary>
        /// the name of the ocx
        /// </summary>
        protected string szProgID;

        /// <summary>
        /// its type
        /// </summary>
        protected Type typeActiveX;

        /// <summary>
        /// this ocx
        /// </summary>
        protected object objActiveX;

        /// <summary>
        /// calibration polynomial
        /// </summary>
        protected MonitoredArrayDouble madCalibPoly;

        /// <summary>
        /// Defaults used by Scan(ISpectrum), which passes them to the driver unchanged.
        /// </summary>
        protected int iNumScans = 1;
        protected double fExposureTime = 1000;

        /// <summary>
        /// Needed by Clone, which builds copies through Activator; the object has no driver until
        /// ProgID is set.
        /// </summary>
        public DeviceActiveX() { }

        public DeviceActiveX(string szProg)
        {
            // Creates the COM object at once, so this constructor throws DeviceNotPresent when the
            // driver cannot be resolved or created.
            ProgID = szProg;
        }

        [Browsable(false)]
        public string ProgID
        {
            get { return szProgID; }
            set
            {
                szProgID = value;
                try
                {
                    // Any failure in resolving or creating the object is rethrown as
                    // DeviceNotPresent with the original exception inside.
                    typeActiveX = ComType.FromProgID(szProgID);
                    objActiveX = Activator.CreateInstance(typeActiveX);

                }
                catch (Exception e)
                {
                    throw new DeviceNotPresent(e);
                }
            }
        }

        public virtual bool DummyReadout()
        {
            // Always returns true; a driver error surfaces as an exception from InvokeMember
            // instead.
            typeActiveX.InvokeMember("DummyReadout", BindingFlags.InvokeMethod, null, objActiveX, null);
            return true;
        }

        /// <summary>
        /// scan iScans spectra with fExpTime exposure time
        /// </summary>
        public virtual bool Scan(ISpectrum specData, int iScans, double fExpTime)
        {
            // Events are held back while the driver fills the spectrum and the polynomial is set,
            // and the finally block resumes them even if the driver call throws.
            specData.SuspendEvents();

            try
            {
                // The driver result is converted to bool; on false the polynomial is not
                // transferred and the method returns false.
                if (Convert.ToBoolean(typeActiveX.InvokeMember("Scan", BindingFlags.InvokeMethod, null, objActiveX, new object[] { specData, iScans, fExpTime })))
                {
                    // transfer the current polynomial calibration to the spectrum...
                    if( CalibrationPolynomial != null && CalibrationPolynomial.Count > 0 )
                        specData.CalibPolynomial = CalibrationPolynomial;
                    return true;
                }
            }
            finally
            {
                specData.ResumeEvents();
            }
            return false;
        }

        // scan a spectrum using member variables
        public virtual bool Scan(ISpectrum specData)
        {
            specData.SuspendEvents();
            
            try
            {
                // Same as the other overload, but the scan count and exposure time come from
                // NumScans and ExposureTime.
                if (Convert.ToBoolean(typeActiveX.InvokeMember("Scan", BindingFlags.InvokeMethod, null, objActiveX, new object[] { specData, iNumScans, fExposureTime })))
                {
                    // transfer the current polynomial calibration to the spectrum...
                    if (CalibrationPolynomial != null && CalibrationPolynomial.Count > 0)
                        specData.CalibPolynomial = CalibrationPolynomial;
                    return true;
                }
            }
            finally
            {
                specData.ResumeEvents();
            }
            return false;
        }

        // measure the signal level at the given exposure time
        public virtual double ScanSignalLevel(double fExposureTime)
        {
            // Returns the driver's reply converted to double.
            return Convert.ToDouble(typeActiveX.InvokeMember("ScanSignalLevel", BindingFlags.InvokeMethod, null, objActiveX, new object[] {fExposureTime}));
        }

        // initalize this object
        public virtual bool Initialize()
        {
            // The driver member is named Init, not Initialize.
            return Convert.ToBoolean(typeActiveX.InvokeMember("Init", BindingFlags.InvokeMethod, null, objActiveX, null));
        }

        [Category("Calibration"), Description("Edit the wavelength calibration polynomial.")]
        public virtual IMonitoredArrayDouble CalibrationPolynomial
        {
            get { return madCalibPoly; }
            // A value that is not a MonitoredArrayDouble throws InvalidCastException; null is
            // stored as is.
            set { madCalibPoly = (MonitoredArrayDouble)value; }
        }

        [Category("Scan Settings"), Description("Gets or sets the number of scans.")]
        public virtual int NumScans
        {
            get { return iNumScans; }
            set { iNumScans = value; }
        }

        [Category("Scan Settings"), Description("Gets or sets the exposure time.")]
        public virtual double ExposureTime
        {
            get { return fExposureTime; }
            set { fExposureTime = value; }
        }

        public virtual object Clone()
        {
            // Creates the runtime type, so derived classes whose constructors set their own ProgID
            // already have a driver object here.
            DeviceActiveX duNew = (DeviceActiveX)Activator.CreateInstance(GetType());

            // Reassigning only on a mismatch avoids creating a second driver object for derived
            // types; a plain DeviceActiveX copy starts with a null ProgID and gets one here.
            if( duNew.ProgID != ProgID )
                duNew.ProgID = ProgID;

            // Goes through the virtual property, so derived overrides decide where the polynomial
            // is kept.
            duNew.CalibrationPolynomial = CalibrationPolynomial;
            duNew.ExposureTime = ExposureTime;
            duNew.NumScans = NumScans;

            return duNew;
        }

        /// <summary>
        /// copy the scan settings and the calibration polynomial
        /// </summary>
        public virtual bool CopySettings(ISpectrograph specSource)
        {
            // Any other ISpectrograph is rejected with false and leaves this object unchanged.
            if (specSource is DeviceActiveX)
            {
                DeviceActiveX specSrc = (DeviceActiveX)specSource;
                iNumScans = specSrc.iNumScans;
                fExposureTime = specSrc.fExposureTime;

                // Unlike Clone, this builds a new array from the source's field, bypassing any
                // overridden CalibrationPolynomial property.
                if (specSrc.madCalibPoly != null)
                    madCalibPoly = new MonitoredArrayDouble((ICollection)specSrc.madCalibPoly);
                else
                    madCalibPoly = null;

                return true;
            }
            else
                return false;
        }
    }
}
