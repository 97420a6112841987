using System.IO;

using DoasCore.Spectra;
using DoasCore.Utils;

namespace DoasCore.IO
{
	/// <summary>
	/// 	<p>A spectrum file storing wavelength calibration data into an ASCII table file.</p>
	/// </summary>
	/// <remarks>
	///		<p>
	///			This file actually stores another spectrum which contains the 
	///			data for wavelength calibration (the calibration graph) coded 
	///			in the wavelength array instead of the intensity array.
	///			To reduce code size, this is done by converting all WLCF intensity
	///			arrays to wavelength arrays and store ASC files, while converting
	///			all ASC wavelength arrays to intensity arrays if the "is_wavelength_valid"
	///			value is false. All other ASC and WLCF functionality is identical.
	///		</p>
	/// </remarks>
	public class WavelengthCalibrationFile : ASCIIFile
	{
		public WavelengthCalibrationFile() : base()
		{
		}

		/// <summary>
		/// Writes a copy of the spectrum with the wavelength array stored as the intensity and
		/// IsWavelengthValid set to false. The original spectrum is not changed.
		/// </summary>
		public override void Serialize(Stream serializationStream, object graph)
		{

			if (!(graph is ISpectrum))
			{
				throw (new InvalidObjectException());
			}

			ISpectrum specOrg = (ISpectrum)graph;
			ISpectrum specBad = specOrg.CreateCopy();
			specBad.SelectedRowIndex = 0;
			specBad.Intensity = new MonitoredArrayDouble(
				specBad.Wavelength);
			specBad.IsWavelengthValid = false;

			base.Serialize(serializationStream,specBad);
		}       

		/// <summary>
		/// Reverses Serialize: the stored intensity becomes the wavelength array and the intensity
		/// is zeroed. Events are suspended so listeners see the result only after ResumeEvents.
		/// </summary>
		public override object Deserialize(Stream serializationStream)
		{

			ISpectrum specBad = (ISpectrum)base.Deserialize(serializationStream);

			specBad.SuspendEvents();
			specBad.SelectedRowIndex = 0;
			specBad.Wavelength = new MonitoredArrayDouble(specBad.Intensity);
			for (int i=0; i<specBad.Intensity.Count; i++)
			{
				specBad.Intensity[i] = 0;
			}
			specBad.ResumeEvents();
			
			return specBad;
		}
	}
}
