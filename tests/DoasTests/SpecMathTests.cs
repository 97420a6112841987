using System;
using DoasCore.Math;
using DoasCore.Spectra;
using DoasCore.Utils;
using Xunit;

namespace DoasTests
{
	public class SpecMathTests : Licensed
	{
		private static Spectrum Of(params double[] values)
		{
			Spectrum spec = new Spectrum(false);
			spec.NChannel = values.Length;
			spec.CalibPolynomial = new MonitoredArrayDouble(new double[] { 0.0, 1.0 });
			for (int i = 0; i < values.Length; i++)
				spec.Intensity[i] = values[i];
			return spec;
		}

		private static void Equal(ISpectrum spec, params double[] expected)
		{
			for (int i = 0; i < expected.Length; i++)
				Assert.Equal(expected[i], spec.Intensity[i], 9);
		}

		[Fact]
		public void J19_Fill()
		{
			Equal(SpecMath.FillPolynomial(Of(0, 0, 0, 0), new double[] { 1, 2, 3 }), 1, 6, 17, 34);
			ISpectrum gauss = SpecMath.FillGauss(Of(0, 0, 0, 0, 0), 2.0, 1.0);
			Assert.Equal(1 / Math.Sqrt(2 * Math.PI), gauss.Intensity[2], 9);
			Assert.Equal(Math.Exp(-0.5) / Math.Sqrt(2 * Math.PI), gauss.Intensity[3], 9);
			Equal(SpecMath.Zero(Of(5, -0.1, 0.2), 0.5), 5, 0, 0);
			ISpectrum random = SpecMath.FillRandom(Of(new double[100]), 2.0);
			for (int i = 0; i < 100; i++)
				Assert.InRange(random.Intensity[i], -1.0, 1.0);
		}

		[Fact]
		public void J19_Arithmetic()
		{
			Equal(SpecMath.AddScalar(Of(1, 2), 3), 4, 5);
			Equal(SpecMath.MulScalar(Of(1, 2), 3), 3, 6);
			Equal(SpecMath.DivScalar(Of(1, 2), 2), 0.5, 1);
			Equal(SpecMath.Add(Of(1, 2), Of(10, 20)), 11, 22);
			Equal(SpecMath.Sub(Of(1, 2), Of(10, 20)), -9, -18);
			Equal(SpecMath.Mul(Of(1, 2), Of(10, 20)), 10, 40);
			Equal(SpecMath.Div(Of(1, 2), Of(10, 20)), 0.1, 0.1);
			// offset per scan, dark current per scan and second
			Spectrum measured = Of(11, 12), offset = Of(1, 2);
			measured.NumScans = 10;
			offset.NumScans = 5;
			Equal(SpecMath.CorrectOffset(measured, offset), 9, 8);
			measured.ExposureTime = 1.0;
			offset.ExposureTime = 4.0;
			Equal(SpecMath.CorrectDarkCurrent(measured, offset), 8.5, 7);
		}

		[Fact]
		public void J19_LogExpInvertReciprocal()
		{
			Equal(SpecMath.Log(Of(1, Math.E)), 0, 1);
			Equal(SpecMath.Exp(Of(0, 1)), 1, Math.E);
			Equal(SpecMath.Invert(Of(1, -2)), -1, 2);
			Equal(SpecMath.Reciprocal(Of(4, 0)), 0.25, 0);
		}

		[Fact]
		public void J19_Normalise()
		{
			Equal(SpecMath.NormalizeAmplitude(Of(1, 4, 2), 2.0), 0.5, 2, 1);
			ISpectrum energy = SpecMath.NormalizeEnergy(Of(1, 1, 1, 1), 2.0);
			Equal(energy, 0.5, 0.5, 0.5, 0.5);
			Equal(SpecMath.BiasAdjust(Of(1, 3)), -1, 1);
		}

		[Fact]
		public void J19_Filters()
		{
			// a binomial low pass keeps a straight line inside the range, a high pass of a line is flat
			ISpectrum line = SpecMath.LowPassBinomial(Of(0, 1, 2, 3, 4, 5, 6, 7), 1);
			Assert.Equal(3.0, line.Intensity[3], 9);
			ISpectrum sg = SpecMath.LowPassSG(Of(0, 1, 4, 9, 16, 25, 36, 49, 64), 2, 2, 2);
			Assert.Equal(16.0, sg.Intensity[4], 6);
			ISpectrum spike = SpecMath.LowPassBinomial(Of(0, 0, 0, 4, 0, 0, 0), 1);
			Assert.Equal(2.0, spike.Intensity[3], 9);
			Assert.Equal(1.0, spike.Intensity[2], 9);
		}

		[Fact]
		public void J19_ReverseShiftRotate()
		{
			Equal(SpecMath.Reverse(Of(1, 2, 3)), 3, 2, 1);
			Equal(SpecMath.Rotate(Of(1, 2, 3, 4), 1), 2, 3, 4, 1);
			ISpectrum shifted = SpecMath.Shift(Of(0, 1, 2, 3, 4, 5, 6, 7), 1.0);
			Assert.Equal(4.0, shifted.Intensity[3], 6);
		}

		[Fact]
		public void J19_FFTAndInverse()
		{
			double[] values = new double[16];
			for (int i = 0; i < 16; i++)
				values[i] = Math.Cos(2 * Math.PI * i / 8.0);
			ISpectrum fft = SpecMath.FFT(Of(values));
			Assert.Equal(3, fft.NumRows);
			ISpectrum back = SpecMath.InverseFFT(fft);
			for (int i = 0; i < 16; i++)
				Assert.Equal(values[i], back.Intensity[i], 6);
		}

		[Fact]
		public void J19_PeaksPyramidsAndCorrelation()
		{
			ISpectrum peak = SpecMath.MarkStrongestPeak(Of(0, 1, 5, 9, 5, 1, 0, 0, 0, 0));
			Assert.Equal(3.0, peak.Marker);
			Assert.Equal(1, peak.MathLow);
			Assert.Equal(5, peak.MathHigh);

			// a dip whose ends fall away
			ISpectrum dip = Of(5, 6, 7, 6, 3, 1, 3, 6, 8, 7, 6, 5);
			Assert.True(SpecMath.FindStringestAbsorption(dip));
			Assert.Equal(2, dip.OpticalDensityLeft);
			Assert.Equal(5, dip.OpticalDensityCenter);
			Assert.Equal(8, dip.OpticalDensityRight);

			// 16 channels down to 8: rows of 16 and 8 values
			ISpectrum pyramid = SpecMath.GaussPyramid(Of(new double[16]), 8);
			Assert.Equal(2, pyramid.NumRows);
			Assert.Equal(8, ((IMonitoredArrayDouble)pyramid.Rows[1]).Count);

			// the correlation of a spike with itself peaks where the spike is
			ISpectrum correlation = SpecMath.CrossCorrelate(Of(0, 0, 0, 1, 0, 0, 0, 0), Of(0, 0, 0, 0, 1, 0, 0, 0));
			int best = 0;
			for (int i = 1; i < 8; i++)
				if (correlation.Intensity[i] > correlation.Intensity[best])
					best = i;
			Assert.Equal(3, best);
		}

		[Fact]
		public void J19_CorrelationConvolutionHistogram()
		{
			ISpectrum histogram = SpecMath.Histogramm(Of(0, 0, 1, 2, 2, 2), 2);
			Assert.Equal(2.0, histogram.Intensity[0]);
			Assert.Equal(4.0, histogram.Intensity[1]);

			Spectrum kernel = Of(0, 0, 1, 0, 0);
			kernel.CalibPolynomial = new MonitoredArrayDouble(new double[] { -2.0, 1.0 });
			ISpectrum conv = SpecMath.Convolute(Of(0, 1, 5, 1, 0, 0), kernel);
			Assert.Equal(5.0, conv.Intensity[2], 6);

			Assert.True(SpecMath.FitRes2ppb(2.5e10, 1.0, 20.0, 1013.0) > 0.9);
			Assert.Equal(1.0, SpecMath.FitRes2MicroGrammPerCubicMeter(6.022137e11, 1.0, 1.0), 9);
		}

		[Fact]
		public void J20_RingAndRaman()
		{
			Spectrum solar = new Spectrum(false);
			solar.NChannel = 300;
			solar.CalibPolynomial = new MonitoredArrayDouble(new double[] { 400.0, 0.1 });
			for (int i = 0; i < 300; i++)
				solar.Intensity[i] = 1000 + 200 * Math.Sin(i / 5.0);
			ISpectrum raman = Scattering.CalcRamanSpectrum(solar);
			ISpectrum ring = Scattering.CalcRingSpectrum(solar);
			Assert.Equal(300, raman.NChannel);
			Assert.True(raman.Intensity[150] > 0);
			// the Ring spectrum is the Raman spectrum relative to the source: finite and structured
			Assert.False(double.IsNaN(ring.Intensity[150]));
			Assert.NotEqual(ring.Intensity[100], ring.Intensity[150]);
			solar.IsWavelengthValid = false;
			Assert.Null(Scattering.CalcRingSpectrum(solar));
		}
	}
}
