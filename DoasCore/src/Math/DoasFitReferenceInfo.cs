using System;
using DoasCore.Spectra;

namespace DoasCore.Math
{
	/// <summary>
	/// The settings and results of one reference of a DoasFit: for its coefficient, shift and
	/// squeeze the start value, the mode (free, fixed, hard/soft limits, linked) with its values,
	/// and the fitted value with its error. Kept in fit scenario files.
	/// </summary>
	[Serializable]
	public class DoasFitReferenceInfo
	{
		public enum Coefficients
		{
			Coefficient,
			Shift,
			Squeeze
		}

		public enum CoefficientMode
		{
			Normal,
			Fixed,
			LimitHard,
			LimitSoft,
			Linked
		}

		private ISpectrum specReference;
		private string szObjectKey = "";
		private string szFileName = "";
		private double[] afDefault = new double[] { 1.0, 0.0, 1.0 };
		private double[] afFixed = new double[3];
		private double[] afLowLimit = new double[3];
		private double[] afHighLimit = new double[3];
		private string[] aszLink = new string[] { "", "", "" };
		private CoefficientMode[] acmMode = new CoefficientMode[3];
		private double[] afValue = new double[3];
		private double[] afError = new double[3];

		public DoasFitReferenceInfo()
		{
		}

		public DoasFitReferenceInfo(ISpectrum specRef)
		{
			ReferenceSpectrum = specRef;
		}

		/// <summary>
		/// The reference spectrum; setting it takes its object key and file name.
		/// </summary>
		public ISpectrum ReferenceSpectrum
		{
			get { return specReference; }
			set
			{
				specReference = value;
				if (value != null)
				{
					szObjectKey = value.ObjectKey;
					szFileName = value.FileName;
				}
			}
		}

		public string ObjectKey
		{
			get { return szObjectKey; }
			set { szObjectKey = value; }
		}

		public string FileName
		{
			get { return szFileName; }
			set { szFileName = value; }
		}

		public double GetCoefficientDefault(Coefficients cID) { return afDefault[(int)cID]; }
		public void SetCoefficientDefault(Coefficients cID, double fValue) { afDefault[(int)cID] = fValue; }

		public double GetCoefficientFixed(Coefficients cID) { return afFixed[(int)cID]; }
		public void SetCoefficientFixed(Coefficients cID, double fValue) { afFixed[(int)cID] = fValue; }

		public double GetCoefficientLowLimit(Coefficients cID) { return afLowLimit[(int)cID]; }
		public void SetCoefficientLowLimit(Coefficients cID, double fValue) { afLowLimit[(int)cID] = fValue; }

		public double GetCoefficientHighLimit(Coefficients cID) { return afHighLimit[(int)cID]; }
		public void SetCoefficientHighLimit(Coefficients cID, double fValue) { afHighLimit[(int)cID] = fValue; }

		/// <summary>The object key of the reference whose parameter this one follows.</summary>
		public string GetCoefficientLink(Coefficients cID) { return aszLink[(int)cID]; }
		public void SetCoefficientLink(Coefficients cID, string szLink) { aszLink[(int)cID] = szLink; }

		public CoefficientMode GetCoefficientMode(Coefficients cID) { return acmMode[(int)cID]; }
		public void SetCoefficientMode(Coefficients cID, CoefficientMode cmMode) { acmMode[(int)cID] = cmMode; }

		public void SetCoefficientValue(Coefficients cID, double fValue) { afValue[(int)cID] = fValue; }
		public void SetCoefficientError(Coefficients cID, double fValue) { afError[(int)cID] = fValue; }

		public double FitCoefficient { get { return afValue[(int)Coefficients.Coefficient]; } }
		public double FitCoefficientError { get { return afError[(int)Coefficients.Coefficient]; } }
		public double Shift { get { return afValue[(int)Coefficients.Shift]; } }
		public double ShiftError { get { return afError[(int)Coefficients.Shift]; } }
		public double Squeeze { get { return afValue[(int)Coefficients.Squeeze]; } }
		public double SqueezeError { get { return afError[(int)Coefficients.Squeeze]; } }
	}
}
