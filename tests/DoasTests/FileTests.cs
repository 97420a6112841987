using System;
using System.IO;
using DoasCore.HMI;
using DoasCore.IO;
using DoasCore.Spectra;
using DoasCore.Utils;
using Xunit;

namespace DoasTests
{
	public class FileTests : ScratchFolders
	{
		[Fact]
		public void J9_UnknownExtensionEndsInIOException()
		{
			// Any extension with no registered file type must fail with an IOException, even when
			// the content is readable ASCII.
			string file = Path.Combine(Scratch("io"), "s.unknown");
			File.WriteAllText(file, "1 2\n");
			Assert.Throws<IOException>(() => new SpectrumFile().Open(file));
		}

		[Fact]
		public void J18_NumberedFileSeries()
		{
			AutoFileName afn = new AutoFileName(GroupMode.FileNumber);
			// BasePath is given with a trailing separator.
			afn.BasePath = Scratch("afn") + Path.DirectorySeparatorChar;
			afn.Prefix = "s";
			afn.Suffix = ".asc";
			afn.NumberOfDigits = 3;
			afn.FilesPerFolder = 0;
			// Files numbered 0, 1 and 2 are written through CurrentFilePath, so the search must
			// report 2 as the last index and 0 as the first.
			for (afn.CurrentFileNumber = 0; afn.CurrentFileNumber < 3; afn.CurrentFileNumber++)
				File.WriteAllText(afn.CurrentFilePath, "1\t2\n");
			Assert.Equal(2, afn.FindLastIndex());
			Assert.Equal(0, afn.FindFirstIndex());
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
			// Cancel is requested once the bar reaches 3, so the 5000-line read stops early and
			// Deserialize returns null.
			ProgressBarEventHandler onCancel = p => p.CancelPressed = p.CurrentValue >= 3;
			DoasCore.HMI.ProgressBar.ProgressBarCreatedEvent += onCreated;
			DoasCore.HMI.ProgressBar.ProgressBarChangedEvent += onChanged;
			DoasCore.HMI.ProgressBar.ProgressBarDisposedEvent += onDisposed;
			DoasCore.HMI.ProgressBar.ProgressBarCheckCancelEvent += onCancel;
			// The progress events are static; the handlers are removed in finally so they cannot
			// count or cancel progress in other tests.
			try
			{
				using (FileStream fs = File.OpenRead(file))
					Assert.Null(new ASCIIFile().Deserialize(fs));
				// Even a cancelled read creates and disposes its progress bar exactly once.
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
			// A fresh Guid keeps a value left over from an earlier run from passing the test.
			string value = Guid.NewGuid().ToString();
			Assert.True(user.SetString("Value", value));
			// A second configuration object must read what the first stored, so SetString persists
			// beyond the instance.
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
