using System;
using System.IO;
using DoasCore.Licensing;
using DoasCore.Spectra;
using DoasCore.Utils;

namespace DoasTests
{
	/// <summary>
	/// Gets the tests behind the licence check: a throwaway key pair and a licence made at run
	/// time with the project's own RSACrypto and LicenseKeyProvider, beside the DoasCore.dll the
	/// tests load.
	/// </summary>
	public abstract class Licensed
	{
		public static readonly string CoreFolder = Path.GetDirectoryName(typeof(Spectrum).Assembly.Location);

		static Licensed()
		{
			RSACrypto crypto = new RSACrypto();
			crypto.SavePublicInfo(Path.Combine(CoreFolder, LicenseKeyProvider.DOASIS_PUBLICKEY));
			File.WriteAllText(Path.Combine(CoreFolder, LicenseKeyProvider.DOASIS_LICENSEFILE),
				LicenseKeyProvider.CreateLicenseKey(crypto, "DoasTests"));
		}

		/// <summary>A scratch folder of the test's own.</summary>
		protected static string Scratch(string name)
		{
			string dir = Path.Combine(Path.GetTempPath(), "doastests", name + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}
	}
}
