using System;
using System.Collections;
using DoasCore.Spectra;
using DoasCore.Math.Fit;
using DoasCore.Utils;
using DoasCore.Math;

namespace DoasCore.Math {


#region SpecMath

/// <summary>
/// Contains methods for calculations basing on spectra
/// </summary>
public class SpecMath
{
	/// <summary>
	/// Filles a spectrum with random values
	/// </summary>
	/// <param name="fVariance">the intensity variance</param>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The spectrum.</returns>
	public static ISpectrum FillRandom(ISpectrum specData, double fVariance)
	{
		specData.SuspendEvents();
		int iLow = specData.MathLow, iHigh = specData.MathHigh;
		// The values are uniform in (-fVariance/2, +fVariance/2].
		double fHlf = fVariance / 2;
		for (int i = iLow; i <= iHigh; i++)
			specData.Intensity[i] = (fHlf) - SpecMath.randomMath.NextDouble() * fVariance;
		specData.ResumeEvents();
		return specData;
	}

	/// <summary>
	/// Filles a spectrum with a Gauss curve
	/// </summary>
	/// <param name="fA">the center of the gauss curve</param>
	/// <param name="fSigma">the standard deviation</param>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum FillGauss(ISpectrum specData, double fA, double fSigma)
	{
		specData.SuspendEvents();
		int iLow = specData.MathLow, iHigh = specData.MathHigh;
		GaussFunction gauss = new GaussFunction(true);
		gauss.Center = fA;
		gauss.Sigma = fSigma;
		for (int i = iLow; i <= iHigh; i++)
			specData.Intensity[i] = gauss.GetValue(specData.Wavelength[i]);
		specData.ResumeEvents();
		return specData;
	}

	/// <summary>
	/// Filles a spectrum with a Gauss curve
	/// </summary>
	/// <param name="fA">the center of the gauss curve</param>
	/// <param name="fFWHM">the FWHM of the gauss curve</param>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum FillGaussFWHM(ISpectrum specData, double fA, double fFWHM)
	{
		specData.SuspendEvents();
		int iLow = specData.MathLow, iHigh = specData.MathHigh;
		GaussFunction gauss = new GaussFunction(true);
		gauss.Center = fA;
		gauss.FWHM = fFWHM;
		for (int i = iLow; i <= iHigh; i++)
			specData.Intensity[i] = gauss.GetValue(specData.Wavelength[i]);
		specData.ResumeEvents();
		return specData;
	}

	/// <summary>
	/// Filles a spectrum with a polynomial
	/// </summary>
	/// <param name="fPoly">Array with coefficients for the polynomial. Array size must be at least 1 element.</param>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh and the Wavelength array must be defined.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum FillPolynomial(ISpectrum specData, double[] fPoly)
	{
		specData.SuspendEvents();
		int iLow = specData.MathLow, iHigh = specData.MathHigh;
		PolynomialFunction poly = new PolynomialFunction(fPoly.Length);
		int i;
		for (i = 0; i < fPoly.Length; i++)
			poly.SetCoefficient(i, fPoly[i]);
		for (i = iLow; i <= iHigh; i++)
			specData.Intensity[i] = poly.GetValue(specData.Wavelength[i]);
		specData.ResumeEvents();
		return specData;
	}

	/// <summary>
	/// Adds a scalar value.
	/// </summary>
	/// <param name="fConst">The scalar value.</param>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum AddScalar(ISpectrum specData, double fConst)
	{
		specData.SuspendEvents();
		int iLow = specData.MathLow, iHigh = specData.MathHigh;
		for (int i = iLow; i <= iHigh; i++)
			specData.Intensity[i] += fConst;
		specData.ResumeEvents();
		return specData;
	}

	/// <summary>
	/// Subs a scalar value.
	/// </summary>
	/// <param name="fConst">The scalar value.</param>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum SubScalar(ISpectrum specData, double fConst)
	{
		return AddScalar(specData, -fConst);
	}

	/// <summary>
	/// Multiplies a scalar value.
	/// </summary>
	/// <param name="fConst">The scalar value.</param>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum MulScalar(ISpectrum specData, double fConst)
	{
		specData.SuspendEvents();
		int iLow = specData.MathLow, iHigh = specData.MathHigh;
		for (int i = iLow; i <= iHigh; i++)
			specData.Intensity[i] *= fConst;
		specData.ResumeEvents();
		return specData;
	}

	/// <summary>
	/// Divides by scalar.
	/// </summary>
	/// <param name="fConst">The scalar value.</param>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum DivScalar(ISpectrum specData, double fConst)
	{
		// Dividing by zero zeroes the math range instead of producing Infinity.
		if (fConst != 0)
			return MulScalar(specData, 1.0 / fConst);
		else
			return Zero(specData);
	}

	/// <summary>
	/// Calculates the optical density of an intensity spectrum.
	/// </summary>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum Log(ISpectrum specData)
	{
		specData.SuspendEvents();
		int iLow = specData.MathLow, iHigh = specData.MathHigh;
		for (int i = iLow; i <= iHigh; i++)
		{
			// Non-positive intensities become an OD of 0 instead of NaN or -Infinity.
			if (specData.Intensity[i] > 0.0)
				specData.Intensity[i] = System.Math.Log(specData.Intensity[i]);
			else
				specData.Intensity[i] = 0.0;
		}
		specData.IntensityScale = Scale.OpticalDensity;
		specData.ResumeEvents();
		return specData;
	}

	/// <summary>
	/// Calculates the intensity spectrum of an optical density spectrum.
	/// </summary>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum Exp(ISpectrum specData)
	{
		specData.SuspendEvents();
		int iLow = specData.MathLow, iHigh = specData.MathHigh;
		for (int i = iLow; i <= iHigh; i++)
			specData.Intensity[i] = System.Math.Exp(specData.Intensity[i]);
		specData.IntensityScale = Scale.Intensity;
		specData.ResumeEvents();
		return specData;
	}

	/// <summary>
	/// This is the factor the operand is scaled by before combining, so spectra with different scan
	/// counts or exposure times are compared per scan or per second. Example: 100 scans against 10
	/// scans gives 10.
	/// </summary>
	private static double GetOperandCorrectFactor(ISpectrum specFirst, ISpectrum specSec, SpectrumOperandMode somMode)
	{
		switch (somMode)
		{
			case SpectrumOperandMode.Normal:
				return 1.0;
			case SpectrumOperandMode.ScanWeighted:
				// A zero NumScans or ExposureTime in the second spectrum gives an infinite or NaN
				// factor.
				return ((double)specFirst.NumScans / (double)specSec.NumScans);
			case SpectrumOperandMode.TimeWeighted:
				return ((double)specFirst.NumScans * (double)specFirst.ExposureTime / ((double)specSec.NumScans * (double)specSec.ExposureTime));
			default:
				// An unknown mode yields 0, which makes Add and Sub no-ops and makes Div divide by
				// zero.
				return 0.0; // So it's obvious something went wrong...
		}
	}

	/// <summary>
	/// Sums the data of a given spectrum.
	/// </summary>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined to which the operation is applied.</param>
	/// <param name="specOperand">The spectrum the opperand sums up with.</param>
	/// <param name="somMode">The SpectrumOpperandMode to which the operation is applied.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum Add(ISpectrum specData, ISpectrum specOperand, SpectrumOperandMode somMode)
	{
		specData.SuspendEvents();
		int iLow = specData.MathLow, iHigh = specData.MathHigh;
		double fCorrectFactor = GetOperandCorrectFactor(specData, specOperand, somMode);
		for (int i = iLow; i <= iHigh; i++)
			specData.Intensity[i] += fCorrectFactor * specOperand.Intensity[i];
		specData.ResumeEvents();
		return specData;
	}

	/// <summary>
	/// Sums the data of a given spectrum.
	/// </summary>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined to which the operation is applied.</param>
	/// <param name="specOperand">The spectrum the opperand sums up with.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum Add(ISpectrum specData, ISpectrum specOperand)
	{
		return Add(specData, specOperand, SpectrumOperandMode.Normal);
	}

	/// <summary>
	/// Substracts the data of a given spectrum.
	/// </summary>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined to which the operation is applied.</param>
	/// <param name="specOperand">The spectrum the opperand substracts with.</param>
	/// <param name="somMode">The SpectrumOpperandMode to which the operation is applied.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum Sub(ISpectrum specData, ISpectrum specOperand, SpectrumOperandMode somMode)
	{
		specData.SuspendEvents();
		int iLow = specData.MathLow, iHigh = specData.MathHigh;
		double fCorrectFactor = GetOperandCorrectFactor(specData, specOperand, somMode);
		for (int i = iLow; i <= iHigh; i++)
			specData.Intensity[i] -= fCorrectFactor * specOperand.Intensity[i];
		specData.ResumeEvents();
		return specData;
	}

	/// <summary>
	/// Substracts the data of a given spectrum.
	/// </summary>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined to which the operation is applied.</param>
	/// <param name="specOperand">The spectrum the opperand substracts with.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum Sub(ISpectrum specData, ISpectrum specOperand)
	{
		return Sub(specData, specOperand, SpectrumOperandMode.Normal);
	}

	/// <summary>
	/// Multiplies the data of a given spectrum.
	/// </summary>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined to which the operation is applied.</param>
	/// <param name="specOperand">The spectrum the opperand multiplies with.</param>
	/// <param name="somMode">The SpectrumOpperandMode to which the operation is applied.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum Mul(ISpectrum specData, ISpectrum specOperand, SpectrumOperandMode somMode)
	{
		specData.SuspendEvents();
		int iLow = specData.MathLow, iHigh = specData.MathHigh;
		double fCorrectFactor = GetOperandCorrectFactor(specData, specOperand, somMode);
		for (int i = iLow; i <= iHigh; i++)
			specData.Intensity[i] *= fCorrectFactor * specOperand.Intensity[i];
		specData.ResumeEvents();
		return specData;
	}

	/// <summary>
	/// Multiplies the data of a given spectrum.
	/// </summary>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined to which the operation is applied.</param>
	/// <param name="specOperand">The spectrum the opperand multiplies with.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum Mul(ISpectrum specData, ISpectrum specOperand)
	{
		return Mul(specData, specOperand, SpectrumOperandMode.Normal);
	}

	/// <summary>
	/// Divides the data of a given spectrum.
	/// </summary>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined to which the operation is applied.</param>
	/// <param name="specOperand">The spectrum the opperand divides with.</param>
	/// <param name="somMode">The SpectrumOpperandMode to which the operation is applied.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum Div(ISpectrum specData, ISpectrum specOperand, SpectrumOperandMode somMode)
	{
		specData.SuspendEvents();
		int iLow = specData.MathLow, iHigh = specData.MathHigh;
		double fCorrectFactor = GetOperandCorrectFactor(specData, specOperand, somMode);
		for (int i = iLow; i <= iHigh; i++)
			if (specOperand.Intensity[i] != 0.0)
				specData.Intensity[i] /= fCorrectFactor * specOperand.Intensity[i];
			else
				specData.Intensity[i] = 0.0;
		specData.ResumeEvents();
		return specData;
	}

	/// <summary>
	/// Divides the data of a given spectrum.
	/// </summary>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined to which the operation is applied.</param>
	/// <param name="specOperand">The spectrum the opperand divides with.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum Div(ISpectrum specData, ISpectrum specOperand)
	{
		return Div(specData, specOperand, SpectrumOperandMode.Normal);
	}

	/// <summary>
	/// Corrects data of a given spectrum with an offset.
	/// </summary>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined to which the operation is applied.</param>
	/// <param name="specOffset">The spectrum containin the offset</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum CorrectOffset(ISpectrum specData, ISpectrum specOffset)
	{
		return Sub(specData, specOffset, SpectrumOperandMode.ScanWeighted);
	}

	/// <summary>
	/// Corrects data of a given spectrum with a dark current.
	/// </summary>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined to which the operation is applied.</param>
	/// <param name="specDarkCurrent">The spectrum containing the dark current.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum CorrectDarkCurrent(ISpectrum specData, ISpectrum specDarkCurrent)
	{
		return Sub(specData, specDarkCurrent, SpectrumOperandMode.TimeWeighted);
	}

	/// <summary>
	/// Coreects a spectrum with an undersampling function
	/// </summary>
	/// <param name="highresSpec">A high resultion spectrum that is used for undersampling.</param>
	/// <param name="slitFunction">The slit function. The Wavelength array MUST have the marker at the array midpoint! If not so, please use SpecMath.SqueezeAndShift() to adjust it.</param>
	/// <param name="specTarget">The undersampled target spectrum.</param>
	/// <param name="shift">A shift that should be applied to the target spectrum wavelength data points.</param>
	/// <param name="mode">The scale in which the results are given (either OD or Intensity)</param>
	/// <returns></returns>
	public static ISpectrum UndersamplingCorrection(ISpectrum highresSpec, ISpectrum slitFunction, ISpectrum specTarget, double shift, Scale mode)
	{
		if (!highresSpec.IsWavelengthValid || !slitFunction.IsWavelengthValid || !specTarget.IsWavelengthValid)
			throw(new ArgumentException("Not all spectra contain a valid wavelength calibration, which is required for Undersampling Correction"));

		// Extract vectors
		// .) High res spectrum
		Vector hrsIntensity = highresSpec.Intensity.ToVector().SubVector(highresSpec.MathLow, highresSpec.MathHigh - highresSpec.MathLow + 1);
		Vector hrsWavelength = highresSpec.Wavelength.ToVector().SubVector(highresSpec.MathLow, highresSpec.MathHigh - highresSpec.MathLow + 1);

		// Prepare functions
		// .) High resolution spectrum function
		CubicSplineFunction csHrsData = new CubicSplineFunction(hrsWavelength, hrsIntensity);
	
		// .) Slit function
		if (!slitFunction.EnableMathMarker)
			System.Console.WriteLine("WARNING! No math range has been defined for the convolution kernel. Did you disable the math range display?");

		Vector slitIntensity = slitFunction.Intensity.ToVector().SubVector(slitFunction.MathLow, slitFunction.MathHigh - slitFunction.MathLow + 1);
		Vector slitWavelength = slitFunction.Wavelength.ToVector().SubVector(slitFunction.MathLow, slitFunction.MathHigh - slitFunction.MathLow + 1);
		// Kernel abscissae become offsets from the marker, so the convolution is centred on the
		// marker wavelength.
		slitWavelength.Sub(slitFunction.MarkerWavelength);	// The slit function must have the marker at the center of the wl array!!!
		CubicSplineFunction csKernelData = new CubicSplineFunction(slitWavelength, slitIntensity);
			
		// .) Convoluter
		ConvoluteFunction cf = new ConvoluteFunction(csHrsData, csKernelData);

		// This function expects that the high resolution spectrum starts BEFORE the low resolution spectrum
		// and ends AFTER the low resolution spectrum. The low res spectrum always has a smaller window than
		// the high res spec.

		// Use target wavelength to build vector
		Vector tgtWavelength = specTarget.Wavelength.ToVector().SubVector(specTarget.MathLow, specTarget.MathHigh - specTarget.MathLow + 1);
		Vector tgtWavelengthShifted = new Vector();
		tgtWavelengthShifted.Copy(tgtWavelength);
		tgtWavelengthShifted.Add(shift);

		// Now build convoluted spectra and results
		DOASVector convIntensityUndersampled0 = new DOASVector();
		// Two convolutions, at the target grid and at the grid shifted by shift. Their ratio (OD)
		// or difference (intensity) is the undersampling correction.
		cf.GetValues(tgtWavelength, convIntensityUndersampled0);

		DOASVector convIntensityUndersampled1 = new DOASVector();
		cf.GetValues(tgtWavelengthShifted, convIntensityUndersampled1);

		switch(mode)
		{

			case Scale.OpticalDensity:
				// In OD mode the result is log(conv0/conv1).
				convIntensityUndersampled0.DivSimple(convIntensityUndersampled1);
				convIntensityUndersampled0.Log();
				specTarget.IntensityScale = mode;
				break;

			case Scale.Intensity:
			{
				convIntensityUndersampled0.Sub((Vector)convIntensityUndersampled1);
				specTarget.IntensityScale = mode;
				break;
			}

			default:
				throw(new ArgumentException("The mode parameter is unknown"));
		}
		// IntensityScale was already set in the switch, and setting it again here has no effect on
		// the result.
		specTarget.SuspendEvents();
		specTarget.IntensityScale = mode;
		int sI = specTarget.MathLow, sI2 = 0;
		while(sI <= specTarget.MathHigh)
		{
			// The conv vectors are indexed from zero while the target is written from MathLow.
			// Their length equals the target math range size.
			specTarget.Intensity[sI] = convIntensityUndersampled0[sI2];
			sI++;
			sI2++;
		}
		specTarget.ResumeEvents();
		return specTarget;
	}

	/// <summary>
	/// Converts a fit result to ppb (parts per billion molecules).
	/// </summary>
	/// <param name="fFitResult">The fit result given in cm-2</param>
	/// <param name="fLightPathLength">The light path length given in cm</param>
	/// <param name="fTemperature">The temperature, default value is 0°C</param>
	/// <param name="fPreasure">The preasure, default value is 1013 hPa</param>
	/// <returns>The number in ppb</returns>
	public static double FitRes2ppb(double fFitResult, double fLightPathLength, double fTemperature, double fPreasure)
	{
		// This is the gas constant per kmol. Dividing the pressure by 10 turns hPa into kPa, so
		// P/(R*T) is kmol per cubic metre times 1e-3.
		double R = 8314.102965403625;	// J/(K*kmol)
		double T = fTemperature + 273.15;
		double P = fPreasure / 10.0;
		double N = 1.0 * fLightPathLength;
		
		double fConc = P / (R * T) * N;
		// fConc is in kmol/m³·cm (times 1e-3). Multiplying by 6.022137e14 combines Avogadro's
		// number per kmol, the cm³ conversion and the 1e9 ppb factor. Example: 20°C and 1013 hPa
		// give a factor of about 2.5e10 per cm of path.
		double fPPB = fFitResult / (fConc * 6.022137e14);

		return fPPB;
	}

	/// <summary>
	/// Converts a fit result to µg/m³ (mikro gramm molecules per cubic meter).
	/// </summary>
	/// <param name="fFitResult">The fit result given in cm-2</param>
	/// <param name="fLightPathLength">The light path length given in cm</param>
	/// <param name="fMolecularWeight">The molecular weight given in u</param>
	/// <returns>The number in µg/m³</returns>
	public static double FitRes2MicroGrammPerCubicMeter(double fFitResult, double fLightPathLength, double fMolecularWeight)
	{
		// Dividing by Avogadro's number times the unit factor turns molecules per cm² over the
		// path length into µg/m³ (6.022137e23 / 1e6 µg/g / 1e6 cm³ per m³).
		return (fFitResult * fMolecularWeight / (fLightPathLength * 6.022137e11));
	}
	
	/// <summary>
	/// Sets all data values in a spectrum to zero.
	/// </summary>
	/// <param name="fLimit">Defines a limit within all data values will be set to zero. E.g. if <code>fLimit = 0.001</code> all data values in the range -0.001 ... +0.001 will be set to zero.</param>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.ISpectruminterface">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The spectrum.</returns>
	public static ISpectrum Zero(ISpectrum specData, double fLimit)
	{
		specData.SuspendEvents();
		int iLow = specData.MathLow, iHigh = specData.MathHigh;
		for (int i = iLow; i <= iHigh; i++)
			if (System.Math.Abs(specData.Intensity[i]) <= fLimit)
				specData.Intensity[i] = 0.0;
		specData.ResumeEvents();
		return specData;
	}

	/// <summary>
	/// Sets all data values in a spectrum to zero.
	/// </summary>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.ISpectruminterface">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The spectrum.</returns>
	public static ISpectrum Zero(ISpectrum specData)
	{
		// Using MaxValue as the limit zeroes every finite value in the range.
		return Zero(specData, double.MaxValue);
	}

	/// <summary>
	/// Normalizes a spectrum with respect to a total energy.
	/// </summary>
	/// <remarks>This method assumes that the spectrum contains intensity values.</remarks>
	/// <param name="fEnergy">The total energy value.</param>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.ISpectruminterface">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The spectrum.</returns>
	public static ISpectrum NormalizeEnergy(ISpectrum specData, double fEnergy)
	{
		int iMathLow = specData.MathLow;
		int iMathHigh = specData.MathHigh;
        // The last channel has no successor, so its width reuses the previous delta. The start
        // value of 1 applies only when the range is a single channel.
        int iWavelengthArrayHighIdx = specData.Wavelength.Count - 1;

		// Find the sum of the energy
		double fSum = 0;
		double fWavelengthTemp = specData.Wavelength[iMathLow];
		double fWavelengthDelta = 1;

		for (int i = iMathLow; i <= iMathHigh; i++)
		{
			double fWavelengthTempOld = fWavelengthTemp;
            if (i < iWavelengthArrayHighIdx)
				fWavelengthTemp = specData.Wavelength[i+1];
			else
                fWavelengthTemp = specData.Wavelength[iWavelengthArrayHighIdx] + fWavelengthDelta;	// extend the array , for the last element
			
            fWavelengthDelta = fWavelengthTemp - fWavelengthTempOld;

			fSum += specData.Intensity[i] * fWavelengthDelta;
		}

		// and transform intensities
		if (fSum == 0)
			return specData;    // No energy anyway..

		return MulScalar(specData, (fEnergy / fSum));
	}

	/// <summary>
	/// Normalizes a spectrum with respect to an energy of 1.
	/// </summary>
	/// <remarks>This method assumes that the spectrum contains intensity values.</remarks>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.ISpectruminterface">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The spectrum.</returns>
	public static ISpectrum NormalizeEnergy(ISpectrum specData)
	{
		return NormalizeEnergy(specData, 1.0);
	}

	/// <summary>
	/// Normalizes a Spectrum by its amplitude.
	/// </summary>
	/// <remarks>This method assumes that the spectrum contains intensity values.</remarks>
	/// <param name="fAmplitudeMax">The new maximum amplitude that will be set.</param>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.ISpectruminterface">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The spectrum.</returns>
	public static ISpectrum NormalizeAmplitude(ISpectrum specData, double fAmplitudeMax)
	{
		// Specdata.Max of zero gives Infinity or NaN.
		return MulScalar(specData, fAmplitudeMax / specData.Max);
	}

	/// <summary>
	/// Normalizes a spectrum by its bias.
	/// </summary>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.ISpectruminterface">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The spectrum.</returns>
	public static ISpectrum BiasAdjust(ISpectrum specData)
	{
		return SubScalar(specData, specData.Average);
	}

	/// <summary>
	/// Makes a spectrum smoothen.
	/// </summary>
	/// <remarks>This method assumes that the spectrum contains intensity values.</remarks>
	/// <param name="iNumIterations">Number of iterations that should be performed.</param>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.ISpectruminterface">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The spectrum.</returns>
	public static ISpectrum LowPassBinomial(ISpectrum specData, int iNumIterations)
	{
		int iLow = specData.MathLow, iHigh = specData.MathHigh;
		specData.SuspendEvents();
		for (int i = 0; i < iNumIterations; i++)
		{
			// A fresh snapshot on every pass makes each pass a pure 1-2-1 kernel. Clamping at the
			// range ends repeats the edge sample.
			double[] fTemp = specData.Intensity.ToArray();
			for (int j = iLow; j <= iHigh; j++)
			{
				int idx0 = System.Math.Max(j - 1, iLow);
				int idx2 = System.Math.Min(j + 1, iHigh);
				specData.Intensity[j] = (fTemp[idx0] + 2*fTemp[j] + fTemp[idx2]) / 4;
			}
		}
		specData.ResumeEvents();
		return specData;
	}

	/// <summary>
	/// Makes a spectrum higher pass filtered.
	/// </summary>
	/// <remarks>This method assumes that the spectrum contains intensity values.
	/// A gaussian lowpass filter takes the average of all channels. In the resulting spectrum
	/// most of the intensity is in the averaged channels. A high pass filter subs this average,
	/// thus e.g. cloudiness is diminished.</remarks>
	/// <param name="iNumIterations">Number of iterations that should be performed.</param>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.ISpectruminterface">See ISpectrum interface</see>) MathLow and MathHigh and the Intensity array must be defined.</param>
	/// <returns>The spectrum.</returns>
	public static ISpectrum HighPassBinomial(ISpectrum specData, int iNumIterations)
	{
		return HighPassBinomial(specData, iNumIterations, Scale.Intensity);
	}

	/// <summary>
	/// Makes a spectrum higher pass filtered.
	/// </summary>
	/// <remarks>This method assumes that the spectrum contains intensity values.
	/// A gaussian lowpass filter takes the average of all channels. In the resulting spectrum
	/// most of the intensity is in the averaged channels. A high pass filter subs this average,
	/// thus e.g. cloudiness is diminished.</remarks>
	/// <param name="iNumIterations">Number of iterations that should be performed.</param>
	/// <param name="scale">Should the transformation happen with regard to the intensity scale (division) or the optical density (substraction)</param>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.ISpectruminterface">See ISpectrum interface</see>) MathLow and MathHigh and the Intensity array must be defined.</param>
	/// <returns>The spectrum.</returns>
	public static ISpectrum HighPassBinomial(ISpectrum specData, int iNumIterations, Scale scale)
	{
		// The low-pass runs on a copy so that the original can be divided by, or have subtracted
		// from it, its own smoothed version.
		ISpectrum specLowPass = new Spectrum();
		specData.Copy(specLowPass);
		LowPassBinomial(specLowPass, iNumIterations);
		return HighPassTransform(specData, specLowPass, scale);
	}

	private static ISpectrum HighPassTransform(ISpectrum specData, ISpectrum specLowPass, Scale scale)
	{
		switch (scale)
		{
			case Scale.Intensity:
				return Div(specData, specLowPass, SpectrumOperandMode.Normal);
			case Scale.OpticalDensity:
				return Sub(specData, specLowPass, SpectrumOperandMode.Normal);
			default:
				// An unknown scale returns null and leaves the data untouched.
				return null;
		}
	}

	/// <summary>
	/// Calculates the Savitzky-Golay coefficients
	/// </summary>
	/// <remarks>This is a port of the C-code Numerical Recipes</remarks>
	/// <param name="iNl">otal number of points left</param>
	/// <param name="iNr">total number of points right</param>
	/// <param name="iPolyDegree">degree of the polynomial</param>
	/// <param name="iDerivative">Which derivative to calculate (<code>0</code> means no deringvation)</param>
	/// <returns>Vector with the Coefficients of the filter</returns>
	public static Vector SavitzkyGolayCoefficients(int iNl, int iNr, int iPolyDegree, int iDerivative)
	{
		// These are the Numerical Recipes preconditions. Null means invalid arguments, and callers
		// such as LowPassSG do not check for it.
		if (iNl < 0 || iNr < 0 || iPolyDegree > (iNl + iNr) || iDerivative > iPolyDegree)
			return null; // arguments does not fit
		
		Vector vSum = new Vector(iPolyDegree + 1);
		Matrix B = new Matrix(iPolyDegree + 1, iPolyDegree + 1);

		// Setup the  matrix
		// Set up the normal equations of the desired least-squared fit
		int j;
		int r, rx;
		double fSum, fPow;
		// This builds the symmetric normal matrix whose elements depend only on i+j, the sum of
		// powers of the offsets -iNl..iNr.
		for (rx = 0; rx <= iPolyDegree << 1; ++rx)
		{   // Summations of the normal equations
			fSum = ((rx != 0) ? 0.0 : 1.0);
			for (r = 1; r <= iNr; ++r)
				fSum += System.Math.Pow(r, rx);
			for (r = 1; r <= iNl; ++r)
				fSum += System.Math.Pow(-r, rx);

			// This is the right hand side
			j = System.Math.Min(rx, (iPolyDegree << 1) - rx);
			for (r = -j; r <= j; r += 2)
				B[(rx + r) >> 1][(rx - r) >> 1] = fSum;
		}

		// Solving linear equation
		B.LUDecomposition();	// Solve the normal equations
		vSum.Zero();
		// The unit vector selects the derivative row after back-substitution, so vSum holds that
		// row of the inverse.
		vSum[iDerivative] = 1.0;	// by LU decomposition
		B.LUBacksubstitution(vSum);

		// Getting the coefficients out
		r = iNr + iNl + 1;	// Total number of coefficients
		Vector vCoeff = new Vector(r);
		vCoeff.Zero();
		for (j = -iNl; j <= iNr; j++)
		{	// Sum the polynomial
			fSum = vSum[0];
			fPow = 1.0;
			for (r = 1; r <= iPolyDegree; r++)
			{
				fPow *= j;
				fSum += vSum[r] * fPow;
			}
			// The coefficients are stored in offset order -iNl..iNr, shifted to start at zero.
			vCoeff[j + iNl] = fSum;    // Store result
		}

		return vCoeff;
	}

	/// <summary>
	/// Applies a Savitzky-Golay Filter
	/// </summary>
	/// <remarks>This is a port of the C-code Numerical Recipes</remarks>
	/// <param name="iNl">otal number of points left</param>
	/// <param name="iNr">total number of points right</param>
	/// <param name="iPolyDegree">degree of the polynomial</param>
	/// <param name="specData">The spectrum to work with.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum LowPassSG(ISpectrum specData, int iNl, int iNr, int iPolyDegree)
	{
		Vector vCoeff = SavitzkyGolayCoefficients(iNl, iNr, iPolyDegree, 0);
		specData.SuspendEvents();
		Vector vIn = specData.Intensity.ToVector();
		// This filters all channels, not only the math range. Near the ends, out-of-range terms
		// are dropped without renormalising, so the ends are pulled toward zero.
		for (int i = 0; i < vIn.Size; i++)
		{
			double sum = 0.0;
			for(int j = -iNl; j <= iNr; j++)
			{
				int cindex = j + iNl;
				int index = i + j;
				if (index >= 0 && index < vIn.Size)
					sum += vCoeff[cindex] * vIn[index];
			}
			specData.Intensity[i] = sum;
		}
		specData.ResumeEvents();
		return specData;
	}

	/// <summary>
	/// Applies a Savitzky-Golay Filter
	/// </summary>
	/// <remarks>This is a port of the C-code Numerical Recipes</remarks>
	/// <param name="iN1">otal number of points left</param>
	/// <param name="iNr">total number of points right</param>
	/// <param name="iPolyDegree">degree of the polynomial</param>
	/// <param name="specData">The spectrum to work with. </param>
	/// <returns>The spectrum</returns>
	public static ISpectrum HighPassSG(ISpectrum specData, int iN1, int iNr, int iPolyDegree)
	{
		return HighPassSG(specData, iN1, iNr, iPolyDegree, Scale.Intensity);
	}

	/// <summary>
	/// Applies a Savitzky-Golay Filter
	/// </summary>
	/// <remarks>This is a port of the C-code Numerical Recipes</remarks>
	/// <param name="iNl">otal number of points left</param>
	/// <param name="iNr">total number of points right</param>
	/// <param name="iPolyDegree">degree of the polynomial</param>
	/// <param name="scale">Should the transformation happen with regard to the intensity scale (division) or the optical density (substraction)</param>
	/// <param name="specData">The spectrum to work with. </param>
	/// <returns>The spectrum</returns>
	public static ISpectrum HighPassSG(ISpectrum specData, int iNl, int iNr, int iPolyDegree, Scale scale)
	{
		ISpectrum specLowPass = new Spectrum();
		specData.Copy(specLowPass);
		LowPassSG(specLowPass, iNl, iNr, iPolyDegree);
		return HighPassTransform(specData, specLowPass, scale);
	}

	/// <summary>
	/// Inverts a spectrum
	/// </summary>
	/// <remarks>This method assumes that the spectrum contains intensity values.</remarks>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.ISpectruminterface">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum Invert(ISpectrum specData)
	{
		specData.SuspendEvents();
		int iLow = specData.MathLow, iHigh = specData.MathHigh;
		for (int i = iLow; i <= iHigh; i++)
			specData.Intensity[i] *= -1.0;
		specData.ResumeEvents();
		return specData;
	}

	/// <summary>
	/// Calculates the reciprocal of every data value in the spectrum
	/// </summary>
	/// <remarks>This method assumes that the spectrum contains intensity values.</remarks>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.ISpectruminterface">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum Reciprocal(ISpectrum specData)
	{
		specData.SuspendEvents();
		int iLow = specData.MathLow, iHigh = specData.MathHigh;
		for (int i = iLow; i <= iHigh; i++)
			if (specData.Intensity[i] != 0.0)
				specData.Intensity[i] = 1.0 / specData.Intensity[i];
			else
				specData.Intensity[i] = 0.0;	// Could not be divided
		specData.ResumeEvents();
		return specData;
	}

	/// <summary>
	/// Reverses the spectrum, so the right end is the left one and the left end is the right one
	/// </summary>
	/// <remarks>This method assumes that the spectrum contains intensity values.</remarks>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh and the Intensity array must be defined.</param>
	/// <returns>The spectrum</returns>
	public static ISpectrum Reverse(ISpectrum specData)
	{
		specData.SuspendEvents();
		int iLow = specData.MathLow, iHigh = specData.MathHigh;
		double[] temp = new double[specData.Intensity.Count];
        specData.Intensity.CopyTo(temp, 0);
		// Mirroring within the math range reads from a snapshot, because an in-place swap loop
		// would overwrite the values it still needs.
		for (int i = iLow; i <= iHigh; i++)
			specData.Intensity[i] = temp[iHigh+iLow - i];
		specData.ResumeEvents();
		return specData;
	}

	/// <summary>
	/// Shifts and squeezes a spectrum in its wavelength axis.
	/// </summary>
	/// <param name="fShift">The shift of the spectrum.</param>
	/// <param name="fSqueeze">The Squeeze of the spectrum.</param>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The changed spectrum</returns>
	public static ISpectrum ShiftAndSqueeze(ISpectrum specData, double fShift, double fSqueeze)
	{
		int iLow = specData.MathLow, iHigh = specData.MathHigh;
		// Use oiginal data for interpolation
		Vector vIntens = specData.Intensity.ToVector();
		Vector vWave = specData.Wavelength.ToVector();
		CubicSplineFunction cb = new CubicSplineFunction(vWave, vIntens);

		specData.SuspendEvents();
		
		// The squeeze pivots around the first math channel's wavelength, so that point moves only
		// by fShift.
		double fWavemid = vWave[iLow];
		// iterate through the wavelengths
		for (int i = iLow; i <= iHigh; i++)
		{
			double fLambda = (vWave[i]-fWavemid) * fSqueeze + fShift + fWavemid;
			
			// interpolating data
			specData.Intensity[i] = cb.GetValue(fLambda);
		}
		specData.ResumeEvents();
		return specData;
	}

	/// <summary>
	/// Shifts a spectrum in its wavelength axis.
	/// </summary>
	/// <param name="fShift">The shift of the spectrum.</param>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The changed spectrum</returns>
	public static ISpectrum Shift(ISpectrum specData, double fShift)
	{
		return ShiftAndSqueeze(specData, fShift, 1.0);	// No squeezing
	}

	/// <summary>
	/// Shifts a spectrum in its wavelength axis.
	/// </summary>
	/// <param name="fSqueeze">The Squeeze of the spectrum.</param>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The changed spectrum</returns>
	public static ISpectrum Squeeze(ISpectrum specData, double fSqueeze)
	{
		return ShiftAndSqueeze(specData, 0.0, fSqueeze);	// No shift
	}


	/// <summary>
	/// Shifts a spectrum in its wavelength axis.
	/// </summary>
	/// <param name="iChannels">The amout of channels to rotate the spectrum. Negative values shift the spectrum to the left, positive to the right.</param>
	/// <param name="specData">The spectrum to work with. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The changed spectrum</returns>
	public static ISpectrum Rotate(ISpectrum specData, int iChannels)
	{
		// This is a snapshot of all channels taken before writing, since the copy loop overwrites
		// in place.
		MonitoredArrayDouble specTemp = new MonitoredArrayDouble((ICollection)specData.Intensity);
		specData.SuspendEvents();
		int iMathSize = specData.MathHigh - specData.MathLow + 1;
		// The count is reduced modulo the range size, and negative results are wrapped below, so
		// any integer rotation works. An empty range divides by zero.
		iChannels %= iMathSize;

		for (int i = 0; i < iMathSize; i++)
		{
			int iNew = (i + iChannels) % iMathSize;
			if (iNew < 0)
				iNew += iMathSize;

			specData.Intensity[iNew + specData.MathLow] = specTemp[i + specData.MathLow];
		}
		specData.ResumeEvents();
		return specData;
	}

#region FFT methods

	/// <summary>
	/// Discrete Fourier Transform
	/// </summary>
	/// <remarks>Code taken from Numerical Recipes 27421</remarks>
	private static void DFourier(double[] data, long nn, bool bInverse)
	{
		long n, mmax, m, j, istep, i;
		double wtemp, wr, wpr, wpi, wi, theta;
		double tempr, tempi;

		double wsign = 1.0;
		if (bInverse)
			wsign = -1.0;

		// n counts doubles, that is twice the complex points. The loop below is the bit-reversal
		// reordering of complex pairs.
		n = nn << 1;
		j = 0;
		for (i = 0; i < n-1; i += 2)
		{
			if (j > i)
			{
				tempr = data[j];
				data[j] = data[i];
				data[i] = tempr;
 
				tempr  = data[j+1];
				data[j+1] = data[i+1];
				data[i+1] = tempr;
			}
      
			m = n >> 1;
			while ((m >= 2) && (j > m-1))
			{
				j -= m;
				m >>= 1;
			}
			j += m;
		}

		// Danielson-Lanzcos routine, see p 507 in Num Recepi 2nd edition
		mmax = 2;
		while (n > mmax)
		{
			istep = mmax << 1;
			// wsign flips the twiddle direction for the inverse transform, and the twiddle factors
			// are advanced by a recurrence instead of calling Sin and Cos each step.
			theta = wsign * (2 * System.Math.PI / mmax);
			wtemp = System.Math.Sin(0.5 * theta);
			wpr = -2.0 * wtemp *wtemp;
			wpi = System.Math.Sin(theta);
			wr = 1.0;
			wi = 0.0;
			for (m = 1; m < mmax; m += 2)
			{
				for (i = m - 1; i < n; i += istep)
				{
					j = i + mmax;
					tempr = wr * data[j] - wi * data[j + 1];
					tempi = wr * data[j + 1] + wi * data[j];
					
					data[j] = data[i] - tempr;
					data[j + 1] = data[i + 1] - tempi;
					data[i] += tempr;
					data[i + 1] += tempi;
				}

				wtemp = wr;
				wr = wtemp * wpr - wi * wpi + wr;
				wi = wi * wpr + wtemp * wpi + wi;
			}
			mmax = istep;
		}

		// Only the real parts (even indices) are divided by nn. The imaginary parts stay unscaled,
		// which matters only if a caller reads them.
		if (bInverse)
			for (i = 0; i < n-1; i += 2)	// Normalize the data if it is ifft
				data[i] /= nn;
	}

	/// <summary>
	/// Performs a Fast Fourier Transform with a spectrum.
	/// </summary>
	/// <remarks>Read the Spectrum.WavelengthEquidistant() method remarks</remarks>
	/// <param name="specSpec">The input spectrum. At least limits (<see cref="DoasCore.Spectra.ISpectrum">See ISpectrum interface</see>) MathLow and MathHigh must be defined.</param>
	/// <returns>The spectum with real , imaginary and complex values in the rows</returns>
	public static ISpectrum FFT(ISpectrum specSpec)
	{
		int iMathlow = specSpec.MathLow;
		int iMathHigh = specSpec.MathHigh;
		int iNHalf = iMathHigh - iMathlow + 1;  // We have rect values for the whole range

		if (iNHalf < 4)
			return null;

		// Clearing the lowest bit forces an even sample count, so an odd math range drops its last
		// channel. Example: 13 channels become 12.
		iNHalf &= 0x7FFFFFFE;
		// calc log base 2 of nhalf
		double fTwoN = System.Math.Log(iNHalf, 2);
		// This rounds the power of two up so the padded length iN is never below iNHalf. Example:
		// iNHalf 12 gives log2 of about 3.58, so iN is 16.
		if (System.Math.Floor(fTwoN) != fTwoN)
			fTwoN = System.Math.Floor(fTwoN + 1);
		
		int iN = (int)System.Math.Pow(2, fTwoN);
		// The array holds interleaved real and imaginary pairs, so it needs twice the point count.
		double[] fDataTemp = new double[iN * 2];	// 2* something according to num recepi
		double fLow = specSpec.Intensity[iMathlow];
		double fHigh = specSpec.Intensity[iMathlow + iNHalf - 1];

		// averages of first and last x data points for amount of N
		int iAverageNum = (iN-iNHalf) >> 1;
		int iJDest = 0;

		// Fill the extra values
		for(; iJDest < iAverageNum; iJDest++)
		{
			fDataTemp[iJDest * 2] = fLow;
			fDataTemp[iJDest * 2 + 1] = 0.0;
			fDataTemp[(iN - (iJDest+1)) * 2] = fHigh;
			fDataTemp[(iN - (iJDest+1)) * 2 + 1] = 0.0;
		}

		// Copy data
		for (iJDest = 0; iJDest < iNHalf; iJDest++)
		{
            fDataTemp[(iJDest + iAverageNum) * 2] = specSpec.Intensity[iJDest + iMathlow];
            fDataTemp[(iJDest + iAverageNum) * 2 + 1] = 0.0;
		}

		// Actual the FFT
		DFourier(fDataTemp, iN, false);

		// Now put data into spectrum
		ISpectrum specRes = specSpec.CreateCopy();
		
		specRes.Name = "FFT - " + specRes.Name;
		specRes.NChannel = iN;	 // complete nums
		specRes.NumRows = 3;
		specRes.SelectedRowIndex = 0;

		specRes.SuspendEvents();
		IMonitoredArrayDouble macReRow = (IMonitoredArrayDouble)specRes.Rows[0];
		IMonitoredArrayDouble macIRow = (IMonitoredArrayDouble)specRes.Rows[1];
		IMonitoredArrayDouble macNRow = (IMonitoredArrayDouble)specRes.Rows[2];

		for (iJDest = 0; iJDest < iN; iJDest++)
		{
			// Interchange the left and the right half of the array
			int nj = (iJDest + iN / 2) % iN;
			
			// Write to the target spectra
			macReRow[nj] = fDataTemp[iJDest * 2];
			macIRow[nj] = fDataTemp[iJDest * 2 + 1];
			macNRow[nj] = System.Math.Sqrt(fDataTemp[iJDest * 2] * fDataTemp[iJDest * 2] + fDataTemp[iJDest * 2 + 1] * fDataTemp[iJDest * 2 + 1]);
			specRes.Wavelength[iJDest] = (iJDest - (iN / 2));
		}

		specRes.ChartXAxisLabel = "Frequency [w]";
		specRes.ResumeEvents();
		return specRes;
	}

	/// <summary>
	/// Performs a Inverse Fourier Transform with a spectrum.
	/// </summary>
	/// <remarks>Some remarks are in <see cref="DoasCore.Math.SpecMath.FFT">FFT</see><br>The imaginary part of the transformed spectrum must exist</br></remarks>
	/// <param name="specSpec">
	/// The input spectrum. This spectrum must have more than one row
	/// (don't forget to call <see cref="DoasCore.Math.SpecMath.FFT">FFT</see> and refit to occur)</param>
	/// <returns>The inverse transformed spectrum</returns>
	public static ISpectrum InverseFFT(ISpectrum specSpec)
	{
		if (specSpec.NumRows != 2 && specSpec.NumRows != 3)
			return null;

		// Now put data into spectrum
		int iN = specSpec.NChannel;  // complete nums

		// Calc log base 2 of n
		double fTwoN = System.Math.Log(iN, 2);
		if (System.Math.Floor(fTwoN) != fTwoN)
			return null;		// The given size is invalid. It must a potation of 2 as it was transformed by FFT
		
		double[] fDataTemp = new double[iN * 2];
		IMonitoredArrayDouble macReRow = (IMonitoredArrayDouble)specSpec.Rows[0];
		IMonitoredArrayDouble macIRow = (IMonitoredArrayDouble)specSpec.Rows[1];

		int iJDest = 0;
		for (; iJDest < iN; iJDest++)
		{
			// The same half rotation as in FFT is undone here, so the input must come from FFT's
			// layout. NChannel must be a power of two or null is returned.
			int nj = (iJDest + iN / 2) % iN;
			fDataTemp[iJDest * 2] = macReRow[nj];
			fDataTemp[iJDest * 2 + 1] = macIRow[nj];
		}

		// Do the Transformation
		DFourier(fDataTemp, iN, true);

		ISpectrum specRes = new Spectrum();
		specSpec.Copy(specRes, SpectrumCopyMode.PropertiesData);
		specRes.Name = "Inverse FFT - " + specSpec.Name;
		specRes.NChannel = iN;
		// Only the real part is copied back, since the imaginary part of a back-transformed real
		// signal is treated as negligible.
		specRes.NumRows = 1;   // Backtransform. We need complex vals, so we only have one row.
		specRes.SelectedRowIndex = 0;

		// Copy Values back..
		for (iJDest = 0; iJDest < iN; iJDest++)
			specRes.Intensity[iJDest] = fDataTemp[iJDest * 2];

		return specRes;
	}

	/// <summary>
	/// Marks the strongest absorption in a spectrum.
	/// </summary>
	/// <remarks>This method assumes that in <see cref="DoasCore.Spectra.ISpectrum.NumRows">NumRows</see> the OpticalDensityLeft, 
	/// OptimalDensityCenter and OpticalDensity right marker are defined for each channel row.</remarks>
	/// <param name="specSpec">The spectrum to look for the absorption.</param>
	/// <returns>True if successclearly identified, else false.</returns>
	public static bool FindStringestAbsorption(ISpectrum specSpec)
	{
		int iLow = specSpec.MathLow;
		int iHigh = specSpec.MathHigh;
		DOASVector vDensityFine = new DOASVector(specSpec.Intensity.ToVector().SubVector(iLow, iHigh - iLow + 1));
		
		int iLeft, iCenter, iRight;
		vDensityFine.FindStrongestAbsorption(out iLeft, out iCenter, out iRight);
		// Success requires distinct left, centre and right indices. The indices are relative to
		// MathLow, so MathLow is added for the markers.
		if (iLeft != iCenter && iCenter != iRight)
		{
			specSpec.SuspendEvents();
			specSpec.OpticalDensityLeft = iLeft + iLow;
			specSpec.OpticalDensityCenter = iCenter + iLow;
			specSpec.OpticalDensityRight = iRight + iLow;
			specSpec.ResumeEvents();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Marks the strongest absorption with the marker and the math range in a spectrum
	/// </summary>
	/// <remarks>This method assumes that the given spectrum contains FFT data and marks the highest intensity distance in it</remarks>
	/// <param name="spec">The spectrum to calculate in</param>
	/// <returns>The spectrum containing the information</returns>
	public static ISpectrum MarkStrongestPeak(ISpectrum spec)
	{
		// First determine the channel with the maximum intensity
		spec.AutoSetMarker(SetMarkerMode.MaxIntensity);
		int iMarkerCh = (int)spec.Marker;
		double fMinValue = spec.MarkerValue;

		// Now find the left limit of the nearest base
		int iMathLowExp = iMarkerCh - 1;
		for (int i = iMarkerCh-1; i >= 0; i--)
		{
			if (spec.Intensity[i] >= fMinValue)
				break;

			// Walking outward, the minimum is tracked while values keep decreasing. Three channels
			// without a new minimum end the search for the base.
			if (spec.Intensity[System.Math.Max(i-1, 0)] < spec.Intensity[i])
			{
				fMinValue = spec.Intensity[i];
				iMathLowExp = i;
			}
			else
				// Is this really a Base???
				if (iMathLowExp - i >= 3)
					break;
		}
		iMathLowExp = System.Math.Max(iMathLowExp, 0);	// Take in account the left limit of the array

		// Now find the right limit of the nearest base
		fMinValue = spec.MarkerValue;
		int iMathHighExp = iMarkerCh+1;
		for (int i = iMarkerCh+1; i < spec.NChannel ; i++)
		{
			if (spec.Intensity[i] >= fMinValue)
				break;

			if (spec.Intensity[System.Math.Min(i+1, spec.NChannel-1)] < spec.Intensity[i])
			{
				fMinValue = spec.Intensity[i];
				iMathHighExp = i;
			}
			else
				// Is this really a Base???
				if (i - iMathHighExp >= 3)
					break;
		}
		iMathHighExp = System.Math.Min(iMathHighExp, spec.NChannel-1);	// Take in account the right limit of the array
		
		// Now write the informations to the spectrum
		spec.MathLow = iMathLowExp;
		spec.MathHigh = iMathHighExp;
		spec.EnableMathMarker = true;
		return spec;
	}

	/// <summary>
	/// Calculates a <a href="file:\RandomDocs\Index.html#GaussPyramide">Gaussian Pyramide</a> from a given spectrum
	/// </summary>
	/// <remarks>Uses <a href="file:\RandomDocs\Index.html#PyramidSize">8 data points</a> as minimum.</remarks>
	/// <param name="specSpec">The spectrum to read the intensities from</param>
	/// <returns>A spectrum containing the Gauss Pyramide as rows</returns>
	public static ISpectrum GaussPyramid(ISpectrum specSpec)
	{
		return GaussPyramid(specSpec, 8);
	}

	/// <summary>
	/// Calculates a <a href="file:\RandomDocs\Index.html#GaussPyramide">Gaussian Pyramide</a> from a given spectrum
	/// </summary>
	/// <remarks>Uses <a href="file:\RandomDocs\Index.html#PyramidSize">8 data points</a> as minimum.</remarks>
	/// <param name="specSpec">The spectrum to read the intensities from</param>
	/// <param name="iMinSize">Stop the transformation when the calculated fft size would fall below this value</param>
	/// <returns>A spectrum containing the Gauss Pyramide as rows</returns>
	public static ISpectrum GaussPyramid(ISpectrum specSpec, int iMinSize)
	{
		ISpectrum specRes = new Spectrum();
		specRes.SuspendEvents();
		specSpec.Copy(specRes, SpectrumCopyMode.PropertiesData);
		specRes.Name = "Gauss Pyramide - " + specSpec.Name;
		specRes.NChannel = specSpec.NChannel;

		// Count the rows
		int iNumRows = specRes.NChannel & 0x7FFFFFFE; // The parameter can be negative!!! (Bug no. 27592)
		int n = 0;
		while (iNumRows >= iMinSize)
		{
			iNumRows >>= 1;
			n++;
		}
		specRes.NumRows = n;
		specRes.SelectedRowIndex = 0;
		
		// Array size of input array must be divideable by 2
		int iNumVals = specRes.NChannel & 0x7FFFFFFE;

		// Transform
		specRes.SelectedRowIndex = 0;
		IMonitoredArrayDouble inRow = specRes.Intensity;	// Copys data from source spec
		inRow.FromVector(specSpec.Intensity.ToVector());

		specRes.SelectedRowIndex = 1;
		MonitoredArrayDouble outRow = new MonitoredArrayDouble(inRow.Count/2);
		// The row object is assigned rather than copied, so later writes to outRow fill that row
		// directly.
		specRes.Intensity = outRow;		// No copy at this stage
		double[] temp = new double[iNumVals];

		int iHalfNum;
		while((iHalfNum = iNumVals >> 1) >= iMinSize)
		{
			specRes.Intensity = outRow;		// No copy at this stage
			// The 1-4-6-4-1/16 kernel is evaluated at every second sample, with asymmetric weights
			// at both edges.
			temp[0] = (11.0*inRow[0] + 4.0*inRow[1] + inRow[2])/16.0;
			int j = 2;
			int k = 1;
			while (j < iNumVals - 2)
			{
				temp[k] = ( inRow[j-2] + 4.0*inRow[j-1] + 6.0*inRow[j] + 4.0*inRow[j+1] + inRow[j+2] ) / 16.0;
				j += 2;
				k += 1;
			}
			temp[k] = (11.0*inRow[j] + 4.0*inRow[j-1] + inRow[j-2]) / 16.0;
			
			// The decimated values are smoothed once more with 1-2-1, using 3:1 weights at the
			// ends.
			outRow[0] = temp[0] * 0.75 + temp[1] * 0.25;
			for (j=1; j < iHalfNum-1; j++)
				outRow[j] = temp[j-1] * 0.25 + temp[j] * 0.5 + temp[j+1] * 0.25;
			outRow[j] = temp[j] * 0.75 + temp[j-1] * 0.25;
			
			iNumVals = iHalfNum;
			inRow = outRow;
			specRes.SelectedRowIndex++;
			outRow = new MonitoredArrayDouble(iHalfNum >> 1);
		}
		specRes.SelectedRowIndex = 0;
		// Wavelengths no longer match the downsampled rows, so the calibration is marked invalid.
		specRes.IsWavelengthValid = false;
		specRes.ResetAllMarkers();
		specRes.ResumeEvents();
		return specRes;
	}

	/// <summary>
	/// Calculates a <a href="file:\RandomDocs\Index.html#LaplacePyramide">Laplacian Pyramide</a> from a given spectrum
	/// </summary>
	/// <remarks>Based on <see cref="DoasCore.Math.SpecMath.GaussPyramid">GaussPyramid(...)</see>.
	/// Uses <a href="file:\RandomDocs\Index.html#PyramidSize">8 data points</a> as minimum.</remarks>
	/// <param name="specSpec">The spectrum to read the intensities from</param>
	/// <returns>A spectrum containing the Laplacian Pyramide as rows</returns>
	public static ISpectrum LaplacePyramid(ISpectrum specSpec)
	{
		return LaplacePyramid(specSpec, 8);
	}

	/// <summary>
	/// Calculates a <a href="file:\RandomDocs\Index.html#LaplacePyramide">Laplacian Pyramide</a> from a given spectrum
	/// </summary>
	/// <remarks>Based on <see cref="DoasCore.Math.SpecMath.GaussPyramid">GaussPyramid(...)</see>.
	/// Uses <a href="file:\RandomDocs\Index.html#PyramidSize">8 data points</a> as minimum.</remarks>
	/// <param name="specSpec">The spectrum to read the intensities from</param>
	/// <param name="iMinSize">Stop the transformation when the calculated fft size would fall below this value</param>
	/// <returns>A spectrum containing the Laplacian Pyramide as rows</returns>
	public static ISpectrum LaplacePyramid(ISpectrum specSpec, int iMinSize)
	{
		ISpectrum specRes = GaussPyramid(specSpec, iMinSize);
		specRes.SuspendEvents();
		specRes.Name = "Laplace Pyramid - " + specSpec.Name;
		// the gauss pyramid set intensity to the last row
		specRes.SelectedRowIndex = 0;
		IMonitoredArrayDouble fiOut = specRes.Intensity;
		specRes.SelectedRowIndex = 1;
		IMonitoredArrayDouble fiIn = specRes.Intensity;
        int iI = 0;
		for (iI = 1; iI < specRes.NumRows; iI++)
		{
			// subtract the odd elements
			for(int iJ = 0; iJ < fiOut.Count; iJ += 2)
				fiOut[iJ] = fiOut[iJ] - fiIn[iJ/2];

			// Now predict the even elements using the odd ones
			int iK = fiIn.Count - 1;
			for(int iJ = 1; iJ < fiOut.Count; iJ += 2)
			{
				int iIndex = (int)(iJ/2);	// Normalise the index
				double fRes = (-fiIn[iIndex < 1 ? 0 : iIndex-1]) + (9.0*fiIn[iIndex])
					+ (9.0*fiIn[iIndex < iK ? iIndex+1 : iK]) - (fiIn[iIndex < iK-1 ? iIndex+2 : iK]);
				fiOut[iJ] = fiOut[iJ] - fRes / 16.0;
			}
			fiOut = fiIn;
			specRes.SelectedRowIndex++;
			fiIn = specRes.Intensity;
		}
		specRes.SelectedRowIndex = 0;
		specRes.ResumeEvents();
		return specRes;
	}

#endregion

	/// <summary>
	/// Crosscorrelates a spectrum with another (only using the processing range
	/// </summary>
	/// <param name="specFirst">The first spectram which has a range defined</param>
	/// <param name="specSec">The seccond specram which has a range defined</param>
	/// <returns>The crosscorrelated spectrum</returns>
	public static ISpectrum CrossCorrelate(ISpectrum specFirst, ISpectrum specSec)
	{
		ISpectrum specRes = new Spectrum();
		specFirst.Copy(specRes);
		specRes.Name = "Cross Correlate - " + specFirst.Name;

		// Recieve informations of spectrum being correlated (we use this one)
		int iBeginA = specFirst.MathLow;
		int iSizeA = specFirst.MathHigh - iBeginA + 1;
		if (iSizeA <= 0)
			throw(new ArgumentException("The math range of the first parameter does not define a valid range!"));
		
		// Get inormations of kernel spectrum (this one!)
		int iBeginB = specSec.MathLow;
		int iSizeB = specSec.MathHigh - iBeginB + 1;
		if (iSizeB <= 0)
			throw(new ArgumentException("The math range of the second parameter does not define a valid range!"));

		// Get vectors
		IMonitoredArrayDouble a = specFirst.Intensity;
		IMonitoredArrayDouble b = specSec.Intensity;

		// go through the data 
		for (int i = 0; i < iSizeA; i++)
		{
			double fSum = 0;
			// jmin and jmax clip the kernel window so i+j stays inside the first range. The sum is
			// then divided by the number of overlapping points, so edges are averaged over fewer
			// samples.
			int jmin = System.Math.Max(-iSizeB/2, -i);   // Startig index for x[i+j], ensure indices are within bounds
			int jmax = System.Math.Min(iSizeB/2, iSizeA-i);  // Last index for x[i+j]
			int xptr = i+jmin;      // Set pointer to starting index

			// This shifts j from a centred offset to an index into the kernel, with kernel index
			// iSizeB/2 aligned to channel i.
			jmin += iSizeB/2;   //   for y[jmax] in the inner loop
			jmax += iSizeB/2;

			for (int j = jmin; j < jmax; j++)
			{
				fSum += a[xptr+iBeginA] * b[j+iBeginB];
				xptr++;
			}
			// Results go to the math range of the copy, from MathLow onward.
			specRes.Intensity[i + iBeginA] = fSum / (jmax - jmin);
		}
		return specRes;
	}

	/// <summary>
	/// Convolutes a spectrum with another
	/// </summary>
	/// <param name="specSource">The first spectram which has a range defined</param>
	/// <param name="specKernel">The seccond specram which has a range defined</param>
	/// <param name="specTarget">The spectrum that is returned</param>
	/// <returns>The crosscorrelated spectrum</returns>
	public static ISpectrum Convolute(ISpectrum specSource, ISpectrum specKernel, ISpectrum specTarget)
	{
		// Test ranges and preconditions
		if (specSource.MathHigh - specSource.MathLow <= 0)
			throw(new ArgumentException("The math range of the source spectrum does not define a valid range!"));

		if (specKernel.MathHigh - specKernel.MathLow <= 0)
			throw(new ArgumentException("The math range of the kernel spectrum does not define a valid range!"));

		bool bUseWavelength = false;
		if (specSource.IsWavelengthValid && specKernel.IsWavelengthValid && specTarget.IsWavelengthValid)
			bUseWavelength = true;  // Easier :-)

		// Extract vectors
		Vector inIntensity = specSource.Intensity.ToVector().SubVector(specSource.MathLow, specSource.MathHigh - specSource.MathLow + 1);
		Vector inWavelength = specSource.Wavelength.ToVector().SubVector(specSource.MathLow, specSource.MathHigh - specSource.MathLow + 1);
		if (!bUseWavelength)
			inWavelength.Wedge(0.0, 1.0);
		CubicSplineFunction csSource = new CubicSplineFunction(inWavelength, inIntensity);
	
		Vector kernIntensity = specKernel.Intensity.ToVector().SubVector(specKernel.MathLow, specKernel.MathHigh - specKernel.MathLow + 1);
		Vector kernWavelength = specKernel.Wavelength.ToVector().SubVector(specKernel.MathLow, specKernel.MathHigh - specKernel.MathLow + 1);
		if (!bUseWavelength)
			kernWavelength.Wedge(specKernel.MathLow, 1.0);
		if (bUseWavelength)
			kernWavelength.Sub(specKernel.MarkerWavelength);						// The kernel spec must have the maker at the center of the wl array!!!
		else
			kernWavelength.Sub(specKernel.Marker);
		CubicSplineFunction csKernel = new CubicSplineFunction(kernWavelength, kernIntensity);
			
		// Use target wavelength to build vector
		Vector inTarget = specTarget.Wavelength.ToVector().SubVector(specTarget.MathLow, specTarget.MathHigh - specTarget.MathLow + 1);
		if (!bUseWavelength)
		{
			// Without a wavelength calibration the target axis is rescaled in source index units
			// so that it spans the same index range as the source. Example: 100 source points and
			// 50 target points give a stretch of 2.
			double fStretch = (double)inWavelength.Size/(double)inTarget.Size;
			for (int i = 0; i < inTarget.Size; i++)
				inTarget[i] = i * fStretch;
		}

		// Now build convoluted spectrum and results
		Vector vRes = new Vector();
		ConvoluteFunction cf = new ConvoluteFunction(csSource, csKernel);
		cf.GetValues(inTarget, vRes);
		
		specTarget.SuspendEvents();
		int iDestIndex = specTarget.MathLow;
		int iSourceIndex = 0;
		while(iDestIndex <= specTarget.MathHigh)
		{
			specTarget.Intensity[iDestIndex] = vRes[iSourceIndex];
			iDestIndex++;
			iSourceIndex++;
		}
		specTarget.ResumeEvents();
		return specTarget;
	}

	/// <summary>
	/// Convolutes a spectrum with another
	/// </summary>
	/// <param name="specSource">The first spectram which has a range defined</param>
	/// <param name="specKernel">The seccond specram which has a range defined</param>
	/// <returns>The crosscorrelated spectrum</returns>
	public static ISpectrum Convolute(ISpectrum specSource, ISpectrum specKernel)
	{
		return Convolute(specSource, specKernel, specSource);
	}

	/// <summary>
	/// Convolutes a spectrum with another
	/// </summary>
	/// <param name="specSource">The first spectram which has a range defined</param>
	/// <param name="specKernel">The seccond specram which has a range defined</param>
	/// <param name="specTarget">The spectrum that is returned</param>
	/// <param name="mode">Controls the preprocessing of the convolution kernel</param>
	/// <returns>The crosscorrelated spectrum</returns>
	public static ISpectrum Convolute(ISpectrum specSource, ISpectrum specKernel, ISpectrum specTarget, KernelPrepMode mode)
	{
        ISpectrum kernelPrepared = specKernel;

		// When AutoSearchPeak is set, MarkStrongestPeak changes the math range and markers of the
		// caller's kernel in place. Normalize works on a copy.
		if ((mode & KernelPrepMode.AutoSearchPeak) == KernelPrepMode.AutoSearchPeak)
			kernelPrepared = MarkStrongestPeak(kernelPrepared);

		if ((mode & KernelPrepMode.Normalize) == KernelPrepMode.Normalize)
		{
			ISpectrum normalized = new Spectrum();
			kernelPrepared.Copy(normalized);
			NormalizeEnergy(normalized);
			kernelPrepared = normalized;
		}

		// The given source is convolved with the prepared kernel.
		return Convolute(specSource, kernelPrepared, specTarget);
	}

	/// <summary>
	/// Convolutes a spectrum with another using the data in the current spectrum and stores the data in that spectrum.
	/// </summary>
	/// <param name="specKernel">The second spectram (kernel) which has a range defined</param>
	/// <param name="mode">Controls the preprocessing of the convolution kernel</param>
	/// <returns>The crosscorrelated spectrum</returns>
	public static ISpectrum Convolute(ISpectrum specSource, ISpectrum specKernel, KernelPrepMode mode)
	{
		return Convolute(specSource, specKernel, specSource, mode);
	}

	/// <summary>
	/// Calculates a histogram of a data sets Intensity value
	/// </summary>
	/// <param name="specData">The spectrum to work with. At least Intensity values have to be valid.</param>
	/// <param name="iNumBins">The number of bins in the resulting histogram, minimum 2.</param>
	/// <returns>The spectrum with the included histogram.</returns>
	public static ISpectrum Histogramm(ISpectrum specData, int iNumBins)
	{
		// iNumBins has to be 2 or more
		if (iNumBins < 2)
			iNumBins = 100;

		// Find min, max values
		double fMin = specData.Min;
		double fMax = specData.Max - fMin;
		if (fMax == 0)
		{
			// constant offset rseulting in a 1/iNumBins (1%) binning error is acceptable
			fMin -= 0.5;
			fMax = 1.0;
		}

		ISpectrum specRes = new Spectrum();
		specRes.NChannel = iNumBins;
		specRes.Name = "Histogramm " + specData.Name;

		specRes.SuspendEvents();
		for (int i = specData.MathLow; i <= specData.MathHigh; i++)
		{
			// Taking Abs keeps iLine non-negative. Values at the maximum land in index iNumBins
			// and are clamped into the last bin.
			int iLine = (int)(System.Math.Abs(specData.Intensity[i] - fMin) * iNumBins / fMax);

			if (iLine < 0)
				specRes.Intensity[0]++;
			else
				if (iLine >= iNumBins)
					specRes.Intensity[iNumBins-1]++;
				else
					specRes.Intensity[iLine]++;
		}

		for (int i = 0; i < iNumBins; i++)
			specRes.Wavelength[i] = fMin + i * fMax / iNumBins;

		specRes.ChartXAxisLabel = "Bin";
		specRes.ResumeEvents();
		return specRes;
	}

	#region Data
	protected static Random randomMath = new Random();
	#endregion

}

#endregion

} // namespace DoasCore.Math
