using System;
using System.Collections.Generic;
using DoasCore.Spectra;
using DoasCore.Utils;
using Xunit;

namespace DoasTests
{
	public class SpectraTests : Licensed
	{
		private static Spectrum Ramp(int n)
		{
			Spectrum spec = new Spectrum(false);
			spec.NChannel = n;
			for (int i = 0; i < n; i++)
				spec.Intensity[i] = i;
			return spec;
		}

		[Fact]
		public void J1_SpecbarWorkspaceAndCollectionEvents()
		{
			Specbar.CloseAllSpectra();
			List<string> events = new List<string>();
			Specbar.Spectra.SpectraAddedEvent += (c, key, s) => events.Add("added " + key);
			Specbar.Spectra.SpectraRemovedEvent += (c, key, s) => events.Add("removed " + key);
			Specbar.Spectra.SpectraPrimaryChangedEvent += (c, key, s) => events.Add("primary " + key);

			ISpectrum a = Specbar.NewSpectrum("A");
			ISpectrum b = Specbar.NewSpectrum("B");
			Assert.Same(a, Specbar.GetSpectrum("A"));
			Specbar.CurrentSpectrum = b;
			Assert.Same(b, Specbar.CurrentSpectrum);
			Assert.True(Specbar.CloseAllSpectra());
			Assert.Equal(0, Specbar.Spectra.Count);
			Assert.Contains("added A", events);
			Assert.Contains("added B", events);
			Assert.Contains("primary B", events);
			Assert.Contains("removed A", events);
		}

		[Fact]
		public void J2_StatisticsOverTheMathRangeAndUserParams()
		{
			Spectrum spec = Ramp(10);
			spec.MathLow = 2;
			spec.MathHigh = 5;
			Assert.Equal(5.0, spec.Max);
			Assert.Equal(2.0, spec.Min);
			Assert.Equal(3.5, spec.Average);
			Assert.Equal(3.0, spec.Delta);
			Assert.Equal(1.25, spec.Variance, 10);
			Assert.Equal(Math.Sqrt(1.25), spec.Deviation, 10);

			spec.UserParam3 = "note";
			Assert.Equal("note", spec.Properties["UserParam3"]);
			spec.Name = "named";
			Assert.Equal("named", spec.Name);
		}

		[Fact]
		public void J3_MarkersRangesAndAutoMarker()
		{
			Spectrum spec = Ramp(20);
			spec.Intensity[7] = 100;
			spec.Intensity[12] = -5;
			spec.AutoSetMarker(SetMarkerMode.MaxIntensity);
			Assert.Equal(7.0, spec.Marker);
			spec.AutoSetMarker(SetMarkerMode.MinIntensity);
			Assert.Equal(12.0, spec.Marker);

			Assert.True(spec.AddFitRange(3, 8));
			bool found = false;
			foreach (Range r in spec.FitRanges)
				found |= r.LimitLow == 3 && r.LimitHigh == 8;
			Assert.True(found);

			spec.MinChannel = 4;
			spec.MaxChannel = 15;
			Assert.Equal(4, spec.MinChannel);
			Assert.Equal(15, spec.MaxChannel);
		}

		[Fact]
		public void J4_WavelengthCalibration()
		{
			Spectrum spec = Ramp(5);
			spec.CalibPolynomial = new MonitoredArrayDouble(new double[] { 300.0, 0.5 });
			Assert.True(spec.IsWavelengthValid);
			Assert.Equal(301.0, spec.Wavelength[2], 10);

			// a new centre keeps the polynomial's dispersion
			Spectrum wide = Ramp(100);
			wide.CalibPolynomial = new MonitoredArrayDouble(new double[] { 300.0, 0.25 });
			wide.CenterWavelength = 400.0;
			Assert.Equal(0.25, wide.CalibPolynomial[1], 10);
			Assert.Equal(400.0, wide.Wavelength[50], 10);

			MonitoredArrayDouble previous = Spectrum.DefaultCalibPolynomial;
			Spectrum.DefaultCalibPolynomial = new MonitoredArrayDouble(new double[] { 400.0, 0.25 });
			try { Assert.Equal(400.25, new Spectrum(true).Wavelength[1], 10); }
			finally { Spectrum.DefaultCalibPolynomial = previous; }
		}

		[Fact]
		public void J5_RowsSplitCopyCrop()
		{
			Spectrum spec = Ramp(10);
			spec.NumRows = 2;
			for (int row = 0; row < 2; row++)
			{
				spec.SelectedRowIndex = row;
				for (int i = 0; i < 10; i++)
					spec.Intensity[i] = 100 * row + i;
			}
			ISpectrum[] rows = spec.Split();
			Assert.Equal(2, rows.Length);
			Assert.Equal(3.0, rows[0].Intensity[3]);
			Assert.Equal(103.0, rows[1].Intensity[3]);

			ISpectrum copy = Ramp(10).CreateCopy();
			Assert.Equal(9.0, copy.Intensity[9]);
			Assert.True(copy.Crop(2, 5));
			Assert.Equal(4, copy.NChannel);
			Assert.Equal(2.0, copy.Intensity[0]);

			// a dropped clone leaves the original it shares its data with in the workspace
			Specbar.CloseAllSpectra();
			ISpectrum original = Specbar.NewSpectrum("original");
			original.NChannel = 4;
			original.Intensity[2] = 7.0;
			DropAClone(original);
			GC.Collect();
			GC.WaitForPendingFinalizers();
			Assert.Same(original, Specbar.GetSpectrum("original"));
			Assert.Equal(7.0, original.Intensity[2]);
			Specbar.CloseAllSpectra();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void DropAClone(ISpectrum spec)
		{
			Assert.Equal(7.0, spec.Clone().Intensity[2]);
		}

		[Fact]
		public void J6_OverlaysAndMultiCharts()
		{
			Spectrum spec = Ramp(10);
			Spectrum overlay = Ramp(10);
			spec.AddOverlay(overlay);
			spec.AddMultiChart(Ramp(10));
			Assert.Equal(1, spec.Overlays.Count);
			Assert.Equal(1, spec.MultiCharts.Count);
			spec.RemoveOverlay(overlay);
			Assert.Equal(0, spec.Overlays.Count);
		}

		[Fact]
		public void J8_PrepareFitLogAndNormalize()
		{
			Spectrum spec = Ramp(10);
			for (int i = 0; i < 10; i++)
				spec.Intensity[i] = Math.E;
			spec.AddFitRange(0, 9);
			Assert.True(spec.PrepareFit(PrepareFitMode.ChannelBasedPrepared | PrepareFitMode.LogarithmSpectrum));
			Assert.Equal(1.0, spec.GetValue(4.0), 6);
		}
	}
}
