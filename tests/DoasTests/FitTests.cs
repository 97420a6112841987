using System;
using System.IO;
using DoasCore.Math;
using DoasCore.Math.Fit;
using DoasCore.Spectra;
using DoasCore.Utils;
using Xunit;

namespace DoasTests
{
	public class FitTests : Licensed
	{
		private static Spectrum Calibrated(int n)
		{
			Spectrum spec = new Spectrum(false);
			spec.NChannel = n;
			spec.CalibPolynomial = new MonitoredArrayDouble(new double[] { 400.0, 0.1 });
			return spec;
		}

		[Fact]
		public void J21_PolynomialAndGaussFitRecoverTheirParameters()
		{
			Spectrum spec = Calibrated(200);
			SpecMath.FillPolynomial(spec, new double[] { 2.0, -0.5, 0.001 });
			ISpectrum poly = DoasFit.PolynomialFit(spec, 2);
			Assert.Equal(2.0, (double)poly.Properties["PolyFitCoeff0"], 4);
			Assert.Equal(-0.5, (double)poly.Properties["PolyFitCoeff1"], 6);
			Assert.Equal(0.001, (double)poly.Properties["PolyFitCoeff2"], 8);

			Spectrum peak = Calibrated(200);
			for (int i = 0; i < 200; i++)
			{
				double x = peak.Wavelength[i] - 410.0;
				peak.Intensity[i] = 5.0 * Math.Exp(-0.5 * x * x / (1.5 * 1.5));
			}
			ISpectrum gauss = DoasFit.GaussFit(peak);
			Assert.Equal(410.0, (double)gauss.Properties["GaussFitCenter"], 3);
			Assert.Equal(1.5, (double)gauss.Properties["GaussFitSigma"], 3);
			Assert.Equal(5.0, (double)gauss.Properties["GaussFitScale"], 3);
		}

		[Fact]
		public void J22_LeastSquaresAndLevenbergMarquardt()
		{
			Vector x = new Vector(50), y = new Vector(50);
			for (int i = 0; i < 50; i++)
			{
				x[i] = i;
				y[i] = 3.0 + 0.25 * i;
			}
			PolynomialFunction line = new PolynomialFunction(1);
			LeastSquareFit lsq = new LeastSquareFit(new StandardMetricFunction(new DiscreteFunction(x, y), line));
			lsq.FitRange = x;
			Assert.True(lsq.PrepareMinimize());
			lsq.Minimize();
			Assert.True(lsq.FinishMinimize());
			Assert.Equal(3.0, line.GetCoefficient(0), 8);
			Assert.Equal(0.25, line.GetCoefficient(1), 8);

			for (int i = 0; i < 50; i++)
				y[i] = 2.0 * Math.Exp(-0.5 * (i - 20.0) * (i - 20.0) / 16.0);
			GaussFunction gauss = new GaussFunction(false);
			gauss.Center = 18;
			gauss.Sigma = 3;
			Fit fit = new StandardFit(new StandardMetricFunction(new DiscreteFunction(x, y), gauss));
			fit.FitRange = x;
			Assert.True(fit.PrepareMinimize());
			Assert.True(fit.Minimize());
			Assert.True(fit.FinishMinimize());
			Assert.Equal(20.0, gauss.Center, 4);
			Assert.Equal(4.0, gauss.Sigma, 4);
			Assert.Equal(2.0, gauss.Scale, 4);
			Assert.True(fit.ChiSquare < 1e-8);
		}
	
		private static double Sigma1(double wl) { return Math.Sin((wl - 400.0) / 3.0); }
		private static double Sigma2(double wl) { return Math.Cos((wl - 400.0) / 1.7) * Math.Exp(-(wl - 420.0) * (wl - 420.0) / 200.0); }

		private static Spectrum Reference(string key, Func<double, double> shape)
		{
			Spectrum spec = Calibrated(400);
			spec.ObjectKey = key;
			for (int i = 0; i < 400; i++)
				spec.Intensity[i] = shape(spec.Wavelength[i]);
			return spec;
		}

		// I = exp(poly) * exp(-(c1 sigma1 + c2 sigma2(shifted))) over 400..440 nm
		internal static Spectrum Measurement(double c1, double c2, double shift2)
		{
			Spectrum spec = Calibrated(400);
			for (int i = 0; i < 400; i++)
			{
				double wl = spec.Wavelength[i];
				double od = 8.0 - 0.01 * (wl - 400.0) - c1 * Sigma1(wl) - c2 * Sigma2(wl + shift2);
				spec.Intensity[i] = Math.Exp(od);
			}
			spec.AddFitRange(20, 380);
			return spec;
		}

		internal static DoasFit Scenario(out DoasFitReferenceInfo first, out DoasFitReferenceInfo second)
		{
			DoasFit fit = new DoasFit();
			first = new DoasFitReferenceInfo(Reference("ref1", Sigma1));
			second = new DoasFitReferenceInfo(Reference("ref2", Sigma2));
			fit.ReferencesInfo = new DoasFitReferenceInfo[] { first, second };
			fit.PolynomialOrder = 1;
			fit.LogTargetSpectrum = true;
			fit.NormalizeReferences = false;
			first.SetCoefficientMode(DoasFitReferenceInfo.Coefficients.Shift, DoasFitReferenceInfo.CoefficientMode.Fixed);
			first.SetCoefficientMode(DoasFitReferenceInfo.Coefficients.Squeeze, DoasFitReferenceInfo.CoefficientMode.Fixed);
			first.SetCoefficientFixed(DoasFitReferenceInfo.Coefficients.Squeeze, 1.0);
			second.SetCoefficientMode(DoasFitReferenceInfo.Coefficients.Squeeze, DoasFitReferenceInfo.CoefficientMode.Fixed);
			second.SetCoefficientFixed(DoasFitReferenceInfo.Coefficients.Squeeze, 1.0);
			return fit;
		}

		[Fact]
		public void J23_DoasFitRecoversCoefficientsShiftAndPolynomial()
		{
			DoasFitReferenceInfo first, second;
			DoasFit fit = Scenario(out first, out second);
			Spectrum target = Measurement(0.3, 0.8, 0.15);
			Assert.True(fit.DoFit(target), fit.ErrorText);
			Assert.Equal(0.3, first.FitCoefficient, 4);
			Assert.Equal(0.8, second.FitCoefficient, 4);
			Assert.Equal(0.15, second.Shift, 3);
			Assert.Equal(12.0, fit.Polynomial.GetCoefficient(0), 3);
			Assert.Equal(-0.01, fit.Polynomial.GetCoefficient(1), 6);
			Assert.True(fit.ChiSquare < 1e-6);
			Assert.True(fit.ResidualSpectrum.NChannel > 0);

			Specbar.CloseAllSpectra();
			Spectrum display = new Spectrum(false);
			fit.PrepareFitResultSpectrum(display);
			Assert.True(display.Overlays.Count > 0);
		}

		[Fact]
		public void J24_FixedHardLimitAndLinkedCoefficients()
		{
			DoasFitReferenceInfo first, second;
			DoasFit fit = Scenario(out first, out second);
			first.SetCoefficientMode(DoasFitReferenceInfo.Coefficients.Coefficient, DoasFitReferenceInfo.CoefficientMode.Fixed);
			first.SetCoefficientFixed(DoasFitReferenceInfo.Coefficients.Coefficient, 0.5);
			Assert.True(fit.DoFit(Measurement(0.3, 0.8, 0.0)), fit.ErrorText);
			Assert.Equal(0.5, first.FitCoefficient, 6);

			fit = Scenario(out first, out second);
			// limits act through the chi square penalty, so they hold for the nonlinear shift
			second.SetCoefficientMode(DoasFitReferenceInfo.Coefficients.Shift, DoasFitReferenceInfo.CoefficientMode.LimitHard);
			second.SetCoefficientLowLimit(DoasFitReferenceInfo.Coefficients.Shift, -0.05);
			second.SetCoefficientHighLimit(DoasFitReferenceInfo.Coefficients.Shift, 0.05);
			Assert.True(fit.DoFit(Measurement(0.3, 0.8, 0.15)), fit.ErrorText);
			Assert.InRange(second.Shift, -0.05, 0.05);

			fit = Scenario(out first, out second);
			second.SetCoefficientMode(DoasFitReferenceInfo.Coefficients.Coefficient, DoasFitReferenceInfo.CoefficientMode.Linked);
			second.SetCoefficientLink(DoasFitReferenceInfo.Coefficients.Coefficient, "ref1");
			Assert.True(fit.DoFit(Measurement(0.4, 0.4, 0.0)), fit.ErrorText);
			Assert.Equal(first.FitCoefficient, second.FitCoefficient, 6);
			// the common coefficient fits ref1 + ref2 together
			Assert.Equal(0.4, first.FitCoefficient, 4);
		}

		[Fact]
		public void J25_ScenarioFileAndResultFile()
		{
			DoasFitReferenceInfo first, second;
			DoasFit fit = Scenario(out first, out second);
			string dir = Scratch("fit");
			string scenario = Path.Combine(dir, "s.fs");
			Assert.True(DoasFit.Save(fit, scenario));
			DoasFit opened = DoasFit.Open(scenario);
			Assert.Equal(2, opened.ReferencesInfo.Length);
			Assert.Equal("ref2", opened.ReferencesInfo[1].ObjectKey);
			Assert.Equal(1, opened.PolynomialOrder);
			Assert.True(opened.LogTargetSpectrum);
			Assert.Equal(DoasFitReferenceInfo.CoefficientMode.Fixed, opened["ref1"].GetCoefficientMode(DoasFitReferenceInfo.Coefficients.Shift));

			string results = Path.Combine(dir, "r.txt");
			Assert.True(opened.DoFit(Measurement(0.3, 0.8, 0.1)), opened.ErrorText);
			Assert.True(opened.AppendResultToFile(results));
			Assert.True(opened.DoFit(Measurement(0.2, 0.6, 0.1)));
			Assert.True(opened.AppendResultToFile(results));
			string[] lines = File.ReadAllLines(results);
			Assert.Equal(3, lines.Length);
			Assert.Contains("ref1", lines[0]);
		}
	}
}
