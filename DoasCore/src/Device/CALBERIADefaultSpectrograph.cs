using System;
using System.Reflection;
using System.ComponentModel;
using DoasCore.Spectra;

namespace DoasCore.Device {
	/// <summary> Wrapper around a GratingSpectrograph object with a 
	/// fixed grating and a timer. </summary>
	public class CALBERIADefaultSpectrograph : CALBERIASerialController {

		#region Constructors

		/// <summary> Construction with the default file name and section </summary>
        public CALBERIADefaultSpectrograph()
        {
		}

        /// <summary>
        /// The ProgID is handed to the base classes, which create the spectrograph component from
        /// it.
        /// </summary>
        public CALBERIADefaultSpectrograph(string szProgID)
            : base(szProgID)
        {
        }

		/// <summary> Makes a copy of a DeviceActiveX </summary>
		/// <returns> A new DeviceActiveX with the same parameters </returns>
		public override object Clone() {
			CALBERIADefaultSpectrograph calberia = (CALBERIADefaultSpectrograph) base.Clone();
			return calberia;
		}
		#endregion

		

		#region Overrides of GratingSpectrograph

		/// <summary> Gets or sets the grating used </summary>
		[Description("Gets or sets the grating used.")]
		[Category("Device Settings")]
		public virtual int Grating {
			get {return Convert.ToInt32(typeActiveX.InvokeMember("Grating", BindingFlags.GetProperty, null, objActiveX, null));}
			set {typeActiveX.InvokeMember("Grating", BindingFlags.SetProperty, null, objActiveX, new object[] { value});}
		}

		/// <summary> Gets or sets the wavelength the grating is set to </summary>
		[Description("Gets or sets the wavelength used.")]
		[Category("Device Settings")]
		public virtual double Wavelength {
			get {return Convert.ToDouble(typeActiveX.InvokeMember("Wavelength", BindingFlags.GetProperty, null, objActiveX, null));}
			set {typeActiveX.InvokeMember("Wavelength", BindingFlags.SetProperty, null, objActiveX, new object[] { value});}
		}

		/// <summary> Scans a spectrum. This method doesn't do any timing checks etc,
		/// therefore the user is responsible for not initiating more scans than it can handle.</summary>
		/// <param name="specData"> The spectrum to save data to. </param>
		/// <param name="iScans"> The number of scans to average. </param>
		/// <param name="fExpTime"> The length to give the elements of clearance. </param>
		/// <returns> A success/fail flag. </returns>
		public override bool Scan(ISpectrum specData, int iScans, double fExpTime) {
			// Buffer events
			specData.SuspendEvents();
			// Events stay suspended until the wavelength data is set, so listeners see the
			// spectrum only once it is complete; both paths resume them.
			if  (base.Scan(specData, iScans, fExpTime)) {
				// Set the center wavelength (or the calibration polynomial on the spectrum, if available)
				if (CalibrationPolynomial != null && CalibrationPolynomial.Count > 0) 
					specData.CalibPolynomial = CalibrationPolynomial;
				else
					specData.CenterWavelength = Wavelength;
				specData.ResumeEvents();
				return true;
			}
			specData.ResumeEvents();
			return false;
		}

		/// <summary>
		/// Scans a spectrum. Takes the currently set exposure time and number of
		/// scans.
		/// </summary>
		/// <param name="specData">The spectrum data to save data to</param>
		/// <returns>Success/failure result</returns>
		public override bool Scan(ISpectrum specData) {
			// Buffer events
			specData.SuspendEvents();
			// A non-empty calibration polynomial takes precedence over the centre wavelength from
			// the component.
			if (base.Scan(specData)) {
				// Set the center wavelength (or the calibration polynomial on the spectrum, if available)
				if (CalibrationPolynomial != null && CalibrationPolynomial.Count > 0) 
					specData.CalibPolynomial = CalibrationPolynomial;
				else
					specData.CenterWavelength = Wavelength;
				specData.ResumeEvents();
				return true;
			}
			specData.ResumeEvents();
			return false;
		}
		#endregion
	}
}
