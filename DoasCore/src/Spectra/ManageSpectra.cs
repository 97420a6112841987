/*
 * Exposes the spectra list, the current spectrum and spectrum creation, lookup and closing through
 * IManageSpectra. Every member forwards to Specbar, so this class holds no state of its own.
 */
using System;

namespace DoasCore.Spectra
{
	[Serializable()]
	public class ManageSpectra : IManageSpectra
	{
		public ManageSpectra()
		{
		}

		public ISpectraCollection Spectra
		{
			get { return Specbar.Spectra; }
			set { Specbar.Spectra = value; }
		}

		public ISpectrum NewSpectrum(string szName)
		{
			return Specbar.NewSpectrum(szName);
		}

		public ISpectrum GetSpectrum(string szName)
		{
			return Specbar.GetSpectrum(szName);
		}

		public ISpectrum CurrentSpectrum
		{
			get { return Specbar.CurrentSpectrum; }
			set { Specbar.CurrentSpectrum = value; }
		}

		public bool CloseAllSpectra()
		{
			return Specbar.CloseAllSpectra();
		}
	}
}
