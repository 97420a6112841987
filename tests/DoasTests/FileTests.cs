using System;
using System.Collections.Generic;
using System.IO;
using DoasCore.HMI;
using DoasCore.IO;
using DoasCore.Spectra;
using DoasCore.Utils;
using Xunit;

namespace DoasTests
{
	public class FileTests : Licensed
	{
		private static Spectrum Sample()
		{
			Spectrum spec = new Spectrum(false);
			spec.NChannel = 16;
			spec.CalibPolynomial = new MonitoredArrayDouble(new double[] { 300.0, 0.5 });
			for (int i = 0; i < 16; i++)
				spec.Intensity[i] = 1000 + 10 * i;
			spec.NumScans = 7;
			spec.Name = "sample";
			return spec;
		}

		private static ISpectrum RoundTrip(string name)
		{
			string file = Path.Combine(Scratch("io"), name);
			new SpectrumFile().SaveAs(Sample(), file);
			return new SpectrumFile().Open(file);
		}

		[Theory]
		[InlineData("s.asc")]   // J10 ASCII columns
		[InlineData("s.std")]   // J13 Extended Standard
		[InlineData("s.spe")]   // J14 MFC binary
		[InlineData("s.sp2")]   // J15 Sp2 binary
		[InlineData("s.asc.zip")] // J9 compressed
		public void J9_SaveAndOpenByExtension(string name)
		{
			ISpectrum spec = RoundTrip(name);
			Assert.Equal(16, spec.NChannel);
			Assert.Equal(1150.0, spec.Intensity[15], 3);
			Assert.Equal(1000.0, spec.Intensity[0], 3);
		}

		[Fact]
		public void J16_XmlKeepsTheSpectrumAndItsDates()
		{
			Spectrum sample = Sample();
			string file = Path.Combine(Scratch("io"), "s.xml");
			new SpectrumFile().SaveAs(sample, file);
			Assert.Contains("SOAP-ENV:Envelope", File.ReadAllText(file));
			ISpectrum spec = new SpectrumFile().Open(file);
			Assert.Equal(1150.0, spec.Intensity[15], 3);
			Assert.Equal("sample", spec.Name);
			Assert.Equal(sample.StartDateAndTime, spec.StartDateAndTime);
		}

		[Fact]
		public void J9_UnknownExtensionEndsInIOException()
		{
			string file = Path.Combine(Scratch("io"), "s.unknown");
			File.WriteAllText(file, "1 2\n");
			Assert.Throws<IOException>(() => new SpectrumFile().Open(file));
			Assert.Throws<IOException>(() => new SpectrumFile().SaveAs(Sample(), file));
		}

		[Fact]
		public void J10_AsciiKeepsWavelengthsAndRows()
		{
			string file = Path.Combine(Scratch("io"), "w.asc");
			File.WriteAllText(file, "# comment\n402 5 50\n401 6 60\n400 7 70\n");
			ISpectrum spec = new SpectrumFile().Open(file);
			Assert.Equal(3, spec.NChannel);
			Assert.Equal(2, spec.NumRows);
			// falling wavelengths are stored rising
			Assert.Equal(400.0, spec.Wavelength[0]);
			spec.SelectedRowIndex = 0;
			Assert.Equal(7.0, spec.Intensity[0]);
		}

		[Fact]
		public void J11_CrossSectionSkipsTheSecondColumn()
		{
			string file = Path.Combine(Scratch("io"), "o3.xs");
			File.WriteAllText(file, "300 99 1e-19\n301 99 2e-19\n302 99 3e-19\n");
			ISpectrum spec = new SpectrumFile().Open(file);
			Assert.Equal(1, spec.NumRows);
			Assert.Equal(2.0, spec.Intensity[1] * 1e19, 6);
			Assert.Equal(302.0, spec.Wavelength[2]);
		}

		[Fact]
		public void J12_WavelengthCalibrationTable()
		{
			string file = Path.Combine(Scratch("io"), "cal.clb");
			new SpectrumFile().SaveAs(Sample(), file);
			ISpectrum spec = new SpectrumFile().Open(file);
			Assert.Equal(16, spec.NChannel);
			Assert.Equal(300.5, spec.Wavelength[1], 6);
		}

		[Fact]
		public void J18_NumberedFileSeries()
		{
			AutoFileName afn = new AutoFileName(GroupMode.FileNumber);
			afn.BasePath = Scratch("afn") + Path.DirectorySeparatorChar;
			afn.Prefix = "s";
			afn.Suffix = ".asc";
			afn.NumberOfDigits = 3;
			afn.CurrentFileNumber = 0;
			for (int i = 0; i < 3; i++)
				afn.Save(Sample());
			Assert.Equal(3, Directory.GetFiles(afn.BasePath, "s00?.asc", SearchOption.AllDirectories).Length);
			Assert.Equal(2, afn.FindLastIndex());
			Assert.Equal(0, afn.FindFirstIndex());
			afn.CurrentFileNumber = 1;
			Assert.NotNull(afn.Open());
			Assert.NotNull(afn.Open());
			Assert.Null(afn.Open());
		}

		[Fact]
		public void J40_LongAsciiReadReportsProgressAndStopsOnCancel()
		{
			string file = Path.Combine(Scratch("io"), "long.asc");
			using (StreamWriter sw = new StreamWriter(file))
				for (int i = 0; i < 5000; i++)
					sw.WriteLine(i + "\t" + (i * 2));
			int created = 0, changed = 0, disposed = 0;
			ProgressBarEventHandler onCreated = p => created++;
			ProgressBarEventHandler onChanged = p => changed++;
			ProgressBarEventHandler onDisposed = p => disposed++;
			ProgressBarEventHandler onCancel = p => p.CancelPressed = p.CurrentValue >= 3;
			DoasCore.HMI.ProgressBar.ProgressBarCreatedEvent += onCreated;
			DoasCore.HMI.ProgressBar.ProgressBarChangedEvent += onChanged;
			DoasCore.HMI.ProgressBar.ProgressBarDisposedEvent += onDisposed;
			DoasCore.HMI.ProgressBar.ProgressBarCheckCancelEvent += onCancel;
			try
			{
				using (FileStream fs = File.OpenRead(file))
					Assert.Null(new ASCIIFile().Deserialize(fs));
				Assert.Equal(1, created);
				Assert.True(changed >= 3);
				Assert.Equal(1, disposed);
			}
			finally
			{
				DoasCore.HMI.ProgressBar.ProgressBarCreatedEvent -= onCreated;
				DoasCore.HMI.ProgressBar.ProgressBarChangedEvent -= onChanged;
				DoasCore.HMI.ProgressBar.ProgressBarDisposedEvent -= onDisposed;
				DoasCore.HMI.ProgressBar.ProgressBarCheckCancelEvent -= onCancel;
			}
		}

		[Fact]
		public void J45_UserSettingsAreKeptAndMachineTableIsRead()
		{
			IConfiguration user = ConfigurationFactory.CreateConfiguration(typeof(FileTests).Assembly);
			user.Section = "Tests";
			string value = Guid.NewGuid().ToString();
			Assert.True(user.SetString("Value", value));
			IConfiguration again = ConfigurationFactory.CreateConfiguration(typeof(FileTests).Assembly);
			again.Section = "Tests";
			Assert.Equal(value, again.GetString("Value", null));

			IConfiguration machine = ConfigurationFactory.CreateConfiguration(ConfigurationBase.LocalMachine, typeof(Spectrum).Assembly);
			machine.Section = "FileTypes";
			Assert.Contains("ASCII", machine.GetStringArray("PriorityOrder", null));
			Assert.Contains("ASCII", machine.SubKeys);
			Assert.Contains("*.asc", SpectrumFile.Filter);
		}
	}
}
