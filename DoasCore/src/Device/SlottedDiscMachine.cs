/*
 * Drives a slotted disc machine through the late-bound device object of its spectrograph base
 * class. It adds gain and channel-count properties and a wavelength calibration polynomial for
 * each grating. The polynomials sit in a static array that every instance shares. The first
 * construction loads them from the "Calibration" configuration section, and the
 * CalibrationPolynomial setter writes a changed polynomial back there. Clone copies the device
 * settings onto the base clone by reading them from this instance's device object.
 */
using System;
using DoasCore.Utils;

namespace DoasCore.Device
{
	/// <summary>Implements the interfaces for devices that are manufactured by Control Development
	/// Inc. to control a slotted disc machine. Slotted disc machines are used to control hadamard
	/// mask transforms.</summary>
   public class SlottedDiscMachine : CALBERIADefaultSpectrograph
   {
      protected const int MAXGRATINGS = 1;
      /// <summary>
      /// Every instance shares this array. It is filled only once, by whichever constructor first
      /// finds it null, and it is set back to null if loading throws.
      /// </summary>
      private static MonitoredArrayDouble[] madSlottedCalibPoly = null;

      public SlottedDiscMachine ()
         : base ("WinDoasSSM.DoasSSM")
      {
         if (madSlottedCalibPoly == null)
         {
            IConfiguration ic = ConfigurationFactory.CreateConfiguration (
               typeof (DoasCore.Device.Acton).Assembly, true);
            madSlottedCalibPoly = new MonitoredArrayDouble[MAXGRATINGS];
            try
            {
               for (int i=0; i<MAXGRATINGS; i++)
               {
                  madSlottedCalibPoly[i] = new MonitoredArrayDouble ();
                  ic.Section = "Calibration";
                  // Grating 0 uses the key "SlottedDisc" and other gratings append their index, so
                  // index 1 reads "SlottedDisc1". If the key is missing, the newly created
                  // polynomial is left as constructed.
                  string [] lines = ic.GetStringArray ("SlottedDisc" + (i==0 ? "" : i.ToString ()), null);
                  if (lines != null)
                     madSlottedCalibPoly[i].FromStringArray (lines);
               }
            }
            catch (Exception)
            {
               madSlottedCalibPoly = null;
            }
         }
      }

      /// <summary>Gets or sets the gain of the SlottedDiscMachine</summary>
      [System.ComponentModel.Category("Device Settings")]
	  [System.ComponentModel.Description("Gets or sets the gain.")]
	  public int Gain
      {
         get
         {
            // Read through reflection on every access, so the value is the device object's current
            // setting, not a cached copy.
            return Convert.ToInt32 (typeActiveX.InvokeMember ("Gain",
               System.Reflection.BindingFlags.GetProperty, null, objActiveX, null));
         }
         set
         {
            typeActiveX.InvokeMember ("Gain",
               System.Reflection.BindingFlags.SetProperty, null, objActiveX, new object[] {value});
         }
      }

      /// <summary>Gets or sets number of channels (pixels) of the detector in use.</summary>
      [System.ComponentModel.Category("Device Settings")]
	  [System.ComponentModel.Description("Gets or sets the number of channels.")]
	  public int NumChannels
      {
         get
         {
            return Convert.ToInt32 (typeActiveX.InvokeMember ("NumChannels",
               System.Reflection.BindingFlags.GetProperty, null, objActiveX, null));
         }
         set
         {
            typeActiveX.InvokeMember ("NumChannels",
               System.Reflection.BindingFlags.SetProperty, null, objActiveX, new object[] {value});
         }
      }

      public override object Clone ()
      {
         SlottedDiscMachine sdm = (SlottedDiscMachine)base.Clone ();
         // Copied after base.Clone: this instance's device object is read and the copy's is set,
         // so both devices end up with the same gain and channel count.
         sdm.Gain = Gain;
         sdm.NumChannels = NumChannels;
         return sdm;
      }

      /// <summary>Edit the calibration polynomial associated with the active grating</summary>
      [System.ComponentModel.Description ("Edit the wavelength calibration polynomial.")]
      [System.ComponentModel.Category ("Calibration")]
      public override IMonitoredArrayDouble CalibrationPolynomial
      {
         get
         {
            // Any grating index outside 0..MAXGRATINGS-1 falls back to slot 0. With MAXGRATINGS =
            // 1, a grating of 2 or -1 still maps to the single polynomial.
            int ig = Grating;
            if (ig < 0 || ig >= MAXGRATINGS)
               ig = 0;

            return madSlottedCalibPoly[ig];
         }
         set
         {
            int ig = Grating;
            if (ig < 0 || ig >= MAXGRATINGS)
               ig = 0;

            // The cast requires a MonitoredArrayDouble; any other IMonitoredArrayDouble throws
            // InvalidCastException. The polynomial is then saved under the same key scheme the
            // constructor reads, so later-loaded instances pick it up.
            madSlottedCalibPoly[ig] = (MonitoredArrayDouble) value;

            IConfiguration ic = ConfigurationFactory.CreateConfiguration (
               typeof (DoasCore.Device.Acton).Assembly, true);
            ic.Section = "Calibration";
            ic.SetStringArray ("SlottedDisc" + (ig == 0 ? "" : ig.ToString ()), madSlottedCalibPoly[ig].ToStringArray ());
         }
      }
   }
}
