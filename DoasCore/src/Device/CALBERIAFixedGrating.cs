using System;
using System.ComponentModel;
using DoasCore.Spectra;
using DoasCore.Utils;

namespace DoasCore.Device {

	/// <summary>
	/// A fixed grating spectrometer.
	/// </summary>
	public class CALBERIAFixedGrating : CALBERIADefaultSpectrograph {
		#region Data Members

	 	/// <summary> Maximum number of gratings to fiddle with </summary>
		protected const int MAXGRATINGS = 1;

        /// <summary>
        /// Stored calibration polynomials.
        /// </summary>
        private static MonitoredArrayDouble[] madCALBERIAFixedCalibPoly;
        #endregion

        #region Constructors and Overrides

		/// <summary>
		/// Default constructor.
		/// </summary>
		public CALBERIAFixedGrating() : base ("WinDoasCALBERIA.DoasCALBERIAFixed") {
            // The calibration table is static and loaded once, by the first instance, for all
            // instances.
            if (madCALBERIAFixedCalibPoly == null)
            {
                madCALBERIAFixedCalibPoly = new MonitoredArrayDouble[MAXGRATINGS];
                DoasCore.Utils.IConfiguration confLocal = DoasCore.Utils.ConfigurationFactory.CreateConfiguration(typeof(Acton).Assembly, true);
                try
                {
                    for (int i = 0; i < MAXGRATINGS; i++)
                    {
                        madCALBERIAFixedCalibPoly[i] = new MonitoredArrayDouble();
                        confLocal.Section = "Calibration";
                        // Grating 0 uses the key "CALBERIAFixed" without a suffix; grating 1 would use
                        // "CALBERIAFixed1".
                        string[] szaTmp = confLocal.GetStringArray("CALBERIAFixed" + (i == 0 ? "" : i.ToString()), null);
                        if (szaTmp != null)
                            madCALBERIAFixedCalibPoly[i].FromStringArray(szaTmp);
                    }
                }
                catch (Exception)
                {
                    // A read failure leaves an empty polynomial in every slot of the table.
                    for (int i = 0; i < MAXGRATINGS; i++)
                        madCALBERIAFixedCalibPoly[i] = new MonitoredArrayDouble();
                }
            }

			// Initialize the CALBERIA hardware
			InitAdditionalComponents();
		}

		/// <summary> Gets or sets the grating used </summary>
		[Description("Gets or sets the grating used.")]
		[Category("Device Settings")]
		[Browsable(false)]
		public override int Grating {get {return 0;}}


		/// <summary> Makes a copy of a DeviceActiveX </summary>
		/// <returns> A new DeviceActiveX with the same parameters </returns>
		public override object Clone() {
			CALBERIAFixedGrating _new = (CALBERIAFixedGrating) base.Clone();
			return _new;
		}
        #endregion

        #region Calibration

        /// <summary>
        /// Get the calibration polynomial for the current grating if any.
        /// </summary>
        [Category("Calibration"), Description("Edit the wavelength calibration polynomial.")]
        public override IMonitoredArrayDouble CalibrationPolynomial
        {
            get
            {
                // The grating index is clamped to 0 when out of range, so with one grating every
                // access uses slot 0.
                int iIndex = Grating;
                if (iIndex < 0 || iIndex >= MAXGRATINGS)
                    iIndex = 0;

                return madCALBERIAFixedCalibPoly[iIndex];
            }
            set
            {
                int iIndex = Grating;
                if (iIndex < 0 || iIndex >= MAXGRATINGS)
                    iIndex = 0;

                // Setting the polynomial also writes it to the configuration immediately under the
                // same key used when loading.
                madCALBERIAFixedCalibPoly[iIndex] = (MonitoredArrayDouble)value;
                DoasCore.Utils.IConfiguration m_confLocal = DoasCore.Utils.ConfigurationFactory.CreateConfiguration(typeof(Acton).Assembly, true);
                m_confLocal.Section = "Calibration";
                m_confLocal.SetStringArray("CALBERIAFixed" + (iIndex == 0 ? "" : iIndex.ToString()), madCALBERIAFixedCalibPoly[iIndex].ToStringArray());
            }
        }
        #endregion
    }
}
