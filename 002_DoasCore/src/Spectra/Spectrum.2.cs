using DoasCore.Math;
using DoasCore.Utils;

namespace DoasCore.Spectra
{
	public delegate void SpectrumChangedEventHandler(DoasCore.Spectra.ISpectrum dsSender);
	public enum SetMarkerMode {
		MaxIntensity,
		MinIntensity
	}
	public delegate void SpectraPropertyChangedEventHandler(ISpectraCollection scSender, string szSpectrumKey,
	                                                        ISpectrum specData, object objPropertyKey);
	public delegate void SpectraEventHandler(ISpectraCollection dsSender, string szKey, ISpectrum dsSpec);
	/// <summary>
	/// This is shared by the property, statistics and marker change events of ISpectrum, so one
	/// handler can serve all three.
	/// </summary>
	public delegate void SpectrumPropertyChangedEventHandler(ISpectrum specData, object objPropertyKey);
}
