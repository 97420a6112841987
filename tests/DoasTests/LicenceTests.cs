using System;
using System.IO;
using DoasCore.Licensing;
using DoasCore.Spectra;
using DoasCore.Utils;
using Xunit;

namespace DoasTests
{
	public class LicenceTests : Licensed
	{
		// Runs in a folder holding the program's assemblies and the public key but no licence.
		public class Unlicensed : MarshalByRefObject
		{
			public string NewSpectrum()
			{
				// the runner's working folder holds the tests' licence: leave it meanwhile
				string cwd = Environment.CurrentDirectory;
				Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
				try { new Spectrum(); return null; }
				catch (Exception ex) { return ex.GetType().Name + ": " + ex.Message; }
				finally { Environment.CurrentDirectory = cwd; }
			}
		}

		[Fact]
		public void WithoutLicenceNewSpectrumRefuses()
		{
			string dir = Scratch("unlicensed");
			foreach (string file in Directory.GetFiles(CoreFolder, "*.dll"))
				File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
			File.Copy(Path.Combine(CoreFolder, LicenseKeyProvider.DOASIS_PUBLICKEY), Path.Combine(dir, LicenseKeyProvider.DOASIS_PUBLICKEY));
			AppDomain domain = AppDomain.CreateDomain("unlicensed", null, new AppDomainSetup { ApplicationBase = dir });
			// the domain is not unloaded: Mono's registry emulation fails to flush while unloading it
			{
				Unlicensed probe = (Unlicensed)domain.CreateInstanceAndUnwrap(typeof(Unlicensed).Assembly.FullName, typeof(Unlicensed).FullName);
				string error = probe.NewSpectrum();
				Assert.NotNull(error);
				Assert.Contains("LicenseException: No valid license key found!", error);
			}

		}

		[Fact]
		public void KeyPairLicenceAndLicensor()
		{
			RSACrypto crypto = new RSACrypto();
			string key = LicenseKeyProvider.CreateLicenseKey(crypto, "Some Licensee");
			Assert.True(LicenseKeyProvider.IsValidLicenseKey(crypto, key));
			Assert.Equal("Some Licensee", LicenseKeyProvider.GetLicensor(key));
			Assert.False(LicenseKeyProvider.IsValidLicenseKey(crypto, key.Replace("Some", "Other")));
			Assert.False(LicenseKeyProvider.IsValidLicenseKey(new RSACrypto(), key));

			Assert.Equal("plain text", crypto.Decrypt(crypto.Encrypt("plain text")));
			string sig = crypto.CreateSignature("signed");
			Assert.True(crypto.ValidateSignature("signed", sig));
			Assert.False(crypto.ValidateSignature("changed", sig));
		}

		[Fact]
		public void LicensedSpectrumIsCreated()
		{
			Assert.Equal(Spectrum.DefaultNChannels, new Spectrum(false).NChannel);
		}
	}
}
