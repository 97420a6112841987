using System.ComponentModel;
using System.Windows.Forms;

using DoasCore.Spectra;

namespace DoasUI.Tools
{
	/// <summary>
	/// Statistics of a spectrum for display in a property grid.
	/// </summary>
	public class SpectrumStatistics
	{
		/// <summary>
		/// Default data to start with...
		/// </summary>
		protected ISpectrum		specData = null;
		/// <summary>
		/// General format with five significant digits, for example 0.0123456 shows as 0.012346.
		/// </summary>
		protected readonly string	szFormat = "g5";	// format of the statistics string


		/// <summary>
		/// Default constructor
		/// </summary>
		public SpectrumStatistics()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public SpectrumStatistics(ISpectrum specIn)
		{
			// Every statistics property reads the spectrum directly, so they all require a
			// non-null spectrum before the grid queries them.
			Spectrum = specIn;
		}


		#region Public Properties

		/// <summary>
		/// Displayed spectrum
		/// </summary>
		[Browsable(false)]
		public ISpectrum Spectrum
		{
			get
			{
				return specData;
			}

			set
			{
				specData = value;
			}
		}

		#endregion

		#region Stuff to be exported as sub-parameters to the property grid control

		#region Media class	for Statistics
		//////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Minimum value in the selected range of channels
		/// </summary>
		[Category("Statistics"), Description("The minimum sample value within the selected range.")]
		public string Min
		{
			// Values are returned as formatted strings so the property grid shows them read only
			// and with the same precision.
			get { return specData.Min.ToString(szFormat); }
		}
		/// <summary>
		/// Maximum value in the selected range of channels
		/// </summary>
		[Category("Statistics"), Description("The maximum sample value within the selected range.")]
		public string Max
		{
			get { return specData.Max.ToString(szFormat); }
		}
		/// <summary>
		/// Calculated variance of the values in the selected range
		/// </summary>
		[Category("Statistics"), Description("The variance of the samples within the selected range.")]
		public string Variance
		{
			get { return specData.Variance.ToString(szFormat); }
		}
		/// <summary>
		/// Calculated deviation of the values in the selected range
		/// </summary>
		[Category("Statistics"), Description("The deviation of the samples within the selected range.")]
		public string Deviation
		{
			get { return specData.Deviation.ToString(szFormat); }
		}
		/// <summary>
		/// Calculated average of the values in the selected range
		/// </summary>
		[Category("Statistics"), Description("The average of the samples within the selected range.")]
		public string Average
		{
			get { return specData.Average.ToString(szFormat); }
		}
		#endregion
		#region Media class for Optical Density
		//////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// The value of the optical density at the selected area of channels
		/// </summary>
		[Category("Optical Density"), Description("The Optical Density at the selected samples.")]
		public string OpticalDensity
		{
			get { return specData.OpticalDensity.ToString(szFormat); }
		}
		/// <summary>
		/// The value of change in the selected area of channels
		/// </summary>
		[Category("Optical Density"), Description("The Delta within the selected samples.")]
		public string Delta
		{
			get { return specData.Delta.ToString(szFormat); }
		}
		/// <summary>
		/// The value of relative change in the selected area of channels
		/// </summary>
		[Category("Optical Density"), Description("The relative Delta within the selected samples.")]
		public string DeltaRel
		{
			get { return specData.DeltaRel.ToString(szFormat); }
		}
		#endregion
		#region Media class for Marker
		//////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// The value of the marker position
		/// </summary>
		[Category("Marker"), Description("The sample value at the marker position.")]
		public string Value
		{
			get { return specData.MarkerValue.ToString(szFormat); }
		}
		/// <summary>
		/// The channel position of the marker
		/// </summary>
		[Category("Marker"), Description("The channel of the marker position.")]
		public string Channel
		{
			// The marker channel is formatted with the same five significant digits as the other
			// values.
			get { return specData.Marker.ToString(szFormat); }
		}
		/// <summary>
		/// The wavelength of the marker at the sample position
		/// </summary>
		[Category("Marker"), Description("The wavelength at the marker position.")]
		public string Wavelength
		{
			get { return specData.MarkerWavelength.ToString(szFormat); }
		}
		#endregion
		#endregion
	}
}
