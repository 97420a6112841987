/*
 * Tests reading and writing of spectrum files, numbered file-name series, progress reporting
 * during a long read, and stored configuration. Each test writes its input under a scratch folder
 * from ScratchFolders. It then drives the DoasCore readers directly or through SpectrumFile.Open.
 * Static ProgressBar handlers and the thread culture are changed only inside try blocks whose
 * finally restores them, so later tests see neither.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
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
			// The content is valid two-column data, so the IOException has to come from the
			// extension alone.
			string file = Path.Combine(Scratch("io"), "s.unknown");
			File.WriteAllText(file, "1 2\n");
			Assert.Throws<IOException>(() => new SpectrumFile().Open(file));
		}

		[Fact]
		public void J10_AsciiCommentsAfterASemicolonAreSkipped()
		{
			string file = Path.Combine(Scratch("io"), "comments.asc");
			// Row 2 has a trailing comment and row 3 is only a comment, which leaves three data
			// rows: 1/10, 2/20 and 3/30.
			File.WriteAllText(file, "1\t10\n2\t20 ; lamp on\n; note\n3\t30\n");
			// every row is read; the spectrum it then makes ends at the licence check
			using (FileStream fs = File.OpenRead(file))
				Assert.IsType<LicenseException>(Record.Exception(() => new ASCIIFile().Deserialize(fs)).GetBaseException());
		}

		[Fact]
		public void J15_Sp2KeepsPropertyKeysAndRefusesForeignTypes()
		{
			// a property stored under another key comes back under that key
			SpectrumPropertyList list = new SpectrumPropertyList();
			list["Site"] = "Heidelberg";
			list["Copy"] = list.GetSpectrumPropertyObject("Site");
			Sp2File sp2 = new Sp2File();
			sp2.Binder = new VersionIndependentBinder();
			MemoryStream ms = new MemoryStream();
			sp2.Serialize(ms, list);
			// Rewinds the memory stream so Deserialize starts at the first byte written.
			ms.Position = 0;
			SpectrumPropertyList read = (SpectrumPropertyList)sp2.Deserialize(ms);
			// The keys are expected as Copy then Site, which is not the order they were added in.
			Assert.Equal(new object[] { "Copy", "Site" }, new ArrayList(read.Keys).ToArray());
			Assert.Equal("Heidelberg", read["Copy"]);

			// a file holding a type that no spectrum holds is refused
			string file = Path.Combine(Scratch("io"), "foreign.sp2");
			using (FileStream fs = File.Create(file))
				sp2.Serialize(fs, new Version(1, 2));
			Assert.Throws<SerializationException>(() => new SpectrumFile().Open(file));
		}

		[Fact]
		public void J18_NumberedFileSeries()
		{
			AutoFileName afn = new AutoFileName(GroupMode.FileNumber);
			afn.BasePath = Scratch("afn") + Path.DirectorySeparatorChar;
			afn.Prefix = "s";
			afn.Suffix = ".asc";
			afn.NumberOfDigits = 3;
			afn.FilesPerFolder = 0;
			// Writes numbers 0, 1 and 2 through CurrentFilePath, so the folder search must report
			// 0 as the first index and 2 as the last.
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
			// Asks to cancel once progress reaches 3, so the 5000-line read stops early and
			// Deserialize returns null instead of a spectrum.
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
				// The check is only a lower bound because cancel can only trigger after at least
				// three updates.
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
			// A new GUID on each run means the read-back can only pass if the value was stored
			// now.
			string value = Guid.NewGuid().ToString();
			Assert.True(user.SetString("Value", value));
			// A second configuration object must see the value, so SetString has to persist it
			// beyond the first instance.
			IConfiguration again = ConfigurationFactory.CreateConfiguration(typeof(FileTests).Assembly);
			again.Section = "Tests";
			Assert.Equal(value, again.GetString("Value", null));

			IConfiguration machine = ConfigurationFactory.CreateConfiguration(ConfigurationBase.LocalMachine, typeof(Spectrum).Assembly);
			machine.Section = "FileTypes";
			Assert.Contains("ASCII", machine.GetStringArray("PriorityOrder", null));
			Assert.Contains("ASCII", machine.SubKeys);
			Assert.Contains("*.asc", SpectrumFile.Filter);

			// a properties file's numbers are read the same on a comma-decimal machine
			File.WriteAllText(Path.ChangeExtension(typeof(FileTests).Assembly.Location, ".Machine.props"), "Tests.Gain=1.5\n");
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// de-DE uses a comma as its decimal separator, so reading "1.5" by the current culture
			// would not give 1.5.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				PropertyFileConfiguration props = new PropertyFileConfiguration(typeof(FileTests).Assembly);
				props.Section = "Tests";
				Assert.Equal(1.5, props.GetDouble("Gain", 0));
			}
			finally { Thread.CurrentThread.CurrentCulture = culture; }
		}
	}
}
