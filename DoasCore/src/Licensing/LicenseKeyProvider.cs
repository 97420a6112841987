namespace DoasCore.Licensing
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Reflection;
	using System.Reflection.Emit;
	using System.IO;

	using System.Windows.Forms;
	using DoasCore.Utils;

	/// <summary>
	/// Looks up the DOASIS license key and accepts it only if its signature verifies against the
	/// DOASIS public key.
	/// </summary>
	public sealed class LicenseKeyProvider : LicFileLicenseProvider
	{
		public const string DOASIS_PUBLICKEY  = "DOASIS.publicKey";
		public const string DOASIS_PRIVATEKEY = "DOASIS.privateKey";
		public const string DOASIS_LICENSEFILE= "DOASIS.lic";

		// the RSA crypto provider to be used
		private RSACrypto crypto;

		// opens the public key used to validate license keys
		public LicenseKeyProvider()
		{
			crypto = new RSACrypto();
			
			// Open publicKey resource
			Stream stream = GetType().Assembly.GetManifestResourceStream(
				GetType().Assembly.GetName().Name + "." + LicenseKeyProvider.DOASIS_PUBLICKEY
			);
			// An embedded public key takes precedence; the file search below runs only if the
			// resource is missing or fails to open.
			if (stream != null && crypto.OpenCryptoProvider(stream)) {
				return;
			}
		
			// the resource is missing or unreadable: look for the public key file
			string location = Path.GetDirectoryName(GetType().Assembly.Location) + "\\";
			// Same fallback directories as the license file search in GetLicense.
			if (! (crypto.OpenCryptoProvider(location + LicenseKeyProvider.DOASIS_PUBLICKEY) ||
				crypto.OpenCryptoProvider(location + "..\\..\\" + LicenseKeyProvider.DOASIS_PUBLICKEY) ||
				crypto.OpenCryptoProvider(location + "..\\..\\..\\" + LicenseKeyProvider.DOASIS_PUBLICKEY))) {
				throw new LicenseException(GetType(), this,  "Unable to open public key information!");
			}
		}

		// overloaded GetLicense method
		// first tries to read the resource DOASIS.lic - this succeeds only upon execution
		// if the resource is not found, it looks into following places for DOASIS.lic file:
		// 1. next to the assembly trigerred by the current context type (Location)
		// 2. two and three directories up (location + ..\..\DOASIS.lic) Useful when run in C# builder
		// 3. next to the entry assembly (if an executable has triggered the call)
		// 4. in the current working directory.
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			string licenseKey = null;
			Assembly assembly = null;
			
			// At run time a key saved into the licensing context at design time is tried first,
			// before any resource lookup.
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				licenseKey = context.GetSavedLicenseKey(type, null);
				
				if (licenseKey != null && IsValidLicenseKey(crypto, licenseKey)) {
					return new ValidLicense(licenseKey);
				}
				
				Stream stream = null;
				
				// When there is no entry assembly, every loaded assembly is scanned and the first
				// one embedding the license resource wins.
				assembly = Assembly.GetEntryAssembly();
				
				if (assembly != null) {
					stream = assembly.GetManifestResourceStream(assembly.GetName().Name + "." + LicenseKeyProvider.DOASIS_LICENSEFILE);
				} else {
					foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
						if (a is AssemblyBuilder) {
							// Downloaded components cause an exception if you call GetManifestResourceStream
							continue;
						}
						try {
							stream = a.GetManifestResourceStream(a.GetName().Name + "." + LicenseKeyProvider.DOASIS_LICENSEFILE);
						} catch (NotSupportedException) {
							// Just in case some wierd assemblies exist
						}
						if (stream != null) {
							break;
						}
					}
				}
				if (stream != null) {
					StreamReader reader = new StreamReader(stream);
					licenseKey = reader.ReadToEnd();
				}
			}
			
			// Reached at design time, or at run time when no resource was found; the file search
			// order is listed above GetLicense.
			if (licenseKey == null) {
				string typeLocation = null;
				if (context != null) {
					// The designer's type resolution service reports where the type's assembly
					// lives; otherwise the module path is used.
					ITypeResolutionService rts = (ITypeResolutionService)context.GetService(typeof(ITypeResolutionService));
					if (rts != null) {
						typeLocation = rts.GetPathOfAssembly(type.Assembly.GetName());
					}
				}
				
				if (typeLocation == null) {
					typeLocation = type.Module.FullyQualifiedName;
				}
				typeLocation = Path.GetDirectoryName(typeLocation) + "\\";
				if ((licenseKey = ReadLicenseKey(typeLocation + LicenseKeyProvider.DOASIS_LICENSEFILE)) == null) {
					if ((licenseKey = ReadLicenseKey(typeLocation + "..\\..\\" + LicenseKeyProvider.DOASIS_LICENSEFILE)) == null) {
						if ((licenseKey = ReadLicenseKey(typeLocation + "..\\..\\..\\" + LicenseKeyProvider.DOASIS_LICENSEFILE)) == null) {
							// The entry assembly's directory is tried only when one was found in
							// the run-time branch.
							if (assembly == null || (licenseKey = ReadLicenseKey(Path.GetDirectoryName(assembly.Location) + "\\" + LicenseKeyProvider.DOASIS_LICENSEFILE)) == null) {
								if ((licenseKey = ReadLicenseKey(LicenseKeyProvider.DOASIS_LICENSEFILE)) == null) {
									// A missing key throws here regardless of allowExceptions;
									// that flag only governs an invalid key below.
									throw new LicenseException(type, instance , "No valid license key found! (Resource: " + LicenseKeyProvider.DOASIS_LICENSEFILE +")");
								}
							}
						}
					}
				}
			}
			
			if (IsValidLicenseKey(crypto, licenseKey)) {
				// Saving the key at design time lets the run-time lookup find it through
				// GetSavedLicenseKey.
				if (context.UsageMode == LicenseUsageMode.Designtime) {
					context.SetSavedLicenseKey(type, licenseKey);
				}
				return new ValidLicense(licenseKey);
			}
			
			if (allowExceptions) {
				throw new LicenseException(type, instance, "No valid license key found! (Resource: " + LicenseKeyProvider.DOASIS_LICENSEFILE + ")");
			}
			return null;
		}
		
		private string ReadLicenseKey(string keyFile)
		{
			if (keyFile == null)
				return null;
			StreamReader reader = null;
			
			try {
				reader = File.OpenText(keyFile);
				return reader.ReadToEnd();
			} catch (IOException) {
				return null;
			} finally {
				if (reader != null) {
					reader.Close();
				}
			}
		}
		
		//----------------------------------------------------
		// static methods                          
		//----------------------------------------------------
		
		/// Create a valid license key for the Licensor
		public static string CreateLicenseKey(RSACrypto crypto, string licensor) 
		{
			// The licensor is lower-cased before signing, and IsValidLicenseKey lowers it the same
			// way, so the name's case does not matter.
			string sig = crypto.CreateSignature(licensor.ToLower());
			
			return 	licensor 
				+ Environment.NewLine 
				+ "------ BEGIN LICENSE ------"
				+ Environment.NewLine 
				+ sig 
				+ Environment.NewLine 
				+ "------ END LICENSE ------";
		}
	
	
		/// returns true if the given key contains a valid license
		/// to check this the license.publickey crypto provider is
		/// used.
		public static bool IsValidLicenseKey (RSACrypto crypto, string licenseKey) 
		{
			// Key layout is the licensor, then the signature between the BEGIN and END markers; a
			// marker at index 0 means no licensor, so the key is rejected.
			int begip = licenseKey.IndexOf("------ BEGIN LICENSE ------");
			int endip = licenseKey.IndexOf("------ END LICENSE ------");
	
			//license key can't be valid if the markers aren't found
			if (begip <= 0 || endip <= 0) {
				return false;
			}
	
			string licensor = licenseKey.Substring(0, begip).Trim();
			// Step past the marker; Trim drops the newlines CreateLicenseKey put around the
			// signature.
			begip += "------ BEGIN LICENSE ------".Length;
			string sig = 	(licenseKey.Substring(begip, endip-begip)).Trim();
	
			return crypto.ValidateSignature(licensor.ToLower(), sig);
		}
	
		/// Returns the licensor (customer) name from a license key
		public static string GetLicensor (string licenseKey) 
		{
			// Same rule as IsValidLicenseKey: null when the marker is absent or has no licensor
			// before it.
			int begip = licenseKey.IndexOf("------ BEGIN LICENSE ------");
	
			//license key can't be valid if the markers aren't found
			if (begip <= 0) {
				return null;
			}
			return licenseKey.Substring(0,begip).Trim();
		}

	}
}
