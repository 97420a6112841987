/*
 * Checks licensing in two ways. Licensed classes refuse to build when no public key can be read. A
 * licence key signed with an RSACrypto key pair validates only unchanged and only against the same
 * instance.
 */
using System;
using System.ComponentModel;
using DoasCore.Licensing;
using DoasCore.Math;
using DoasCore.Script;
using DoasCore.Spectra;
using DoasCore.Utils;
using Xunit;

namespace DoasTests
{
	public class LicenceTests
	{
		[Fact]
		public void AsShippedSpectrumScriptAndFitRefuse()
		{
			// the provider is made through reflection: the program shows the base exception
			foreach (Action make in new Action[] { () => new Spectrum(true), () => new Script(), () => new DoasFit() })
			{
				// Construction may come back wrapped in another exception. GetBaseException
				// reaches the innermost one, the LicenseException the program shows.
				Exception error = Assert.ThrowsAny<Exception>(make).GetBaseException();
				Assert.IsType<LicenseException>(error);
				Assert.Equal("Unable to open public key information!", error.Message);
			}
		}

		[Fact]
		public void KeyPairLicenceAndLicensor()
		{
			RSACrypto crypto = new RSACrypto();
			string key = LicenseKeyProvider.CreateLicenseKey(crypto, "Some Licensee");
			Assert.True(LicenseKeyProvider.IsValidLicenseKey(crypto, key));
			Assert.Equal("Some Licensee", LicenseKeyProvider.GetLicensor(key));
			// Changing the licensee text inside the key breaks its signature.
			Assert.False(LicenseKeyProvider.IsValidLicenseKey(crypto, key.Replace("Some", "Other")));
			// A second RSACrypto does not accept a key signed by the first.
			Assert.False(LicenseKeyProvider.IsValidLicenseKey(new RSACrypto(), key));

			Assert.Equal("plain text", crypto.Decrypt(crypto.Encrypt("plain text")));
			string sig = crypto.CreateSignature("signed");
			Assert.True(crypto.ValidateSignature("signed", sig));
			Assert.False(crypto.ValidateSignature("changed", sig));
		}
	}
}
