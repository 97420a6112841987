using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DoasCore.HMI;
using DoasCore.IO;
using DoasCore.Math;
using DoasCore.Spectra;
using DoasUI.Docking;
using Xunit;

namespace DoasTests
{
	public class NativeTests : Licensed
	{
		[Fact]
		public void J7_SolarZenithAngleOfASpectrum()
		{
			Assert.Equal(2440588.75, new JulianDateTime(1970, 1, 1, 0, 0, 0).Value, 6);
			Assert.Equal(2451546.25, new JulianDateTime(new DateTime(2000, 1, 1, 12, 0, 0)).Value, 6);

			Spectrum spec = new Spectrum(false);
			spec.Latitude = 49.41;
			spec.Longitude = 8.71;
			spec.StartDateAndTime = new DateTime(2000, 6, 21, 13, 25, 0);
			spec.TimeZoneOffset = TimeSpan.FromHours(2);
			// near local noon at the solstice: 90 - (90 - latitude + declination)
			Assert.Equal(49.41 - 23.44, spec.ScanGeometry.SZA, 0);
			Assert.InRange(spec.ScanGeometry.SZA, 25.6, 26.3);
			Assert.InRange(spec.ScanGeometry.SAZ, 170.0, 190.0);

			// the same place six hours later: the sun is in the west and lower
			ScanGeometry evening = new ScanGeometry(new DateTime(2000, 6, 21, 19, 25, 0), TimeSpan.FromHours(2), 49.41, 8.71);
			Assert.InRange(evening.SZA, 70.0, 80.0);
			Assert.InRange(evening.SAZ, 270.0, 300.0);
		}

		private static string Level1File()
		{
			string file = Path.Combine(Scratch("gome"), "orbit.lv1");
			File.WriteAllText(file,
				"# small GOME level 1 test file\n" +
				"VERSION test 1.0\nSATELLITE 795 6371\nPMD 3 2\n" +
				"BAND 2 2A 4\nWAVELENGTH 2 300 301 302 303\nFRAUNHOFER 2 9 8 7 6\nFRAUNHOFERERROR 2 0.9 0.8 0.7 0.6\n" +
				"PIXEL 18262 43200000 30 1 2 3 4 5 6 7 8 9 10\nSPECTRUM 2 10 11 12 13\nERROR 2 1 1 1 1\n" +
				"PIXEL 27200 43201500 31 1 2 3 4 5 6 7 8 9 10\nSPECTRUM 2 20 21 22 23\nERROR 2 2 2 2 2\n" +
				"PIXEL 18262 43203000 32 1 2 3 4 5 6 7 8 9 10\nSPECTRUM 2 30 31 32 33\nERROR 2 3 3 3 3\n");
			return file;
		}

		[Fact]
		public void J17_GomeLevel1BandsPixelsAndDataTypes()
		{
			string file = Level1File();
			GOMELevel1File.DefaultBand = GOMELevel1File.BandType.BAND_2A;
			GOMELevel1File.DefaultStartPixel = 0;
			GOMELevel1File.DefaultStopPixel = 2;
			GOMELevel1File.DefaultPixelStep = 2;
			try
			{
				GOMELevel1File.DefaultDataType = GOMELevel1File.SpectrumDataType.Spectrum;
				ISpectrum spectra = new SpectrumFile().Open(file);
				Assert.Equal(2, spectra.NumRows);
				Assert.Equal(4, spectra.NChannel);
				Assert.Equal(303.0, spectra.Wavelength[3]);
				Assert.Equal(33.0, ((DoasCore.Utils.IMonitoredArrayDouble)spectra.Rows[1])[3]);
				Assert.Equal(new DateTime(2000, 1, 1, 12, 0, 0), spectra.StartDateAndTime);

				// from pixel 1, with the window's progress panel following the bar
				GOMELevel1File.DefaultStartPixel = 1;
				GOMELevel1File.DefaultPixelStep = 1;
				using (new DoasUI.Tools.ProgressBar())
					spectra = new SpectrumFile().Open(file);
				Assert.Equal(2, spectra.NumRows);
				Assert.Equal(new DateTime(2024, 6, 21, 12, 0, 1, 500), spectra.StartDateAndTime);

				GOMELevel1File.DefaultDataType = GOMELevel1File.SpectrumDataType.SpectrumError;
				Assert.Equal(3.0, ((DoasCore.Utils.IMonitoredArrayDouble)new SpectrumFile().Open(file).Rows[1])[0]);
				GOMELevel1File.DefaultDataType = GOMELevel1File.SpectrumDataType.Fraunhofer;
				Assert.Equal(9.0, new SpectrumFile().Open(file).Intensity[0]);
				GOMELevel1File.DefaultDataType = GOMELevel1File.SpectrumDataType.FraunhoferError;
				Assert.Equal(0.6, new SpectrumFile().Open(file).Intensity[3]);

				GOMELevel1File.DefaultBand = GOMELevel1File.BandType.BAND_3;
				Assert.Null(new SpectrumFile().Open(file));
			}
			finally
			{
				GOMELevel1File.DefaultBand = GOMELevel1File.BandType.BAND_2A;
				GOMELevel1File.DefaultDataType = GOMELevel1File.SpectrumDataType.Spectrum;
			}
		}

		[Fact]
		public void J30_SoundPlay()
		{
			string sound = Path.Combine(Scratch("sound"), "ding.wav");
			File.WriteAllBytes(sound, new byte[44]);
			Assert.True(new OldUI().SoundPlay(sound));
			Assert.False(new OldUI().SoundPlay(sound + ".missing"));
		}

		[Fact]
		public void J31_HotKeyRunsItsQuickScriptAndAssignmentsAreKept()
		{
			string dir = Scratch("quick");
			string marker = Path.Combine(dir, "ran").Replace("\\", "/");
			string script = Path.Combine(dir, "quick.js");
			File.WriteAllText(script, "System.IO.File.WriteAllText('" + marker + "', 'yes');\n");

			ScriptControl scripts = new ScriptControl();
			QuickScripts quick = new QuickScripts();
			quick.ScriptControl = scripts;
			ListView list = UiTests.Field<ListView>(quick, "listViewScripts");
			list.Items[0].SubItems[1].Text = script;
			UiTests.Field<CheckBox>(quick, "checkBoxSystemWide").Checked = true;

			Message hotKey = Message.Create(quick.Handle, 0x0312, (IntPtr)100, IntPtr.Zero);
			typeof(QuickScripts).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(quick, new object[] { hotKey });
			for (int i = 0; i < 100 && !File.Exists(marker); i++)
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}
			Assert.True(File.Exists(marker));

			quick.Dispose();
			QuickScripts again = new QuickScripts();
			Assert.Equal(script, UiTests.Field<ListView>(again, "listViewScripts").Items[0].SubItems[1].Text);
			UiTests.Field<ListView>(again, "listViewScripts").Items[0].SubItems[1].Text = "";
			again.Dispose();
			scripts.Dispose();
		}
	}
}
