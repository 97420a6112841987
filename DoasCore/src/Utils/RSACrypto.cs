using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DoasCore.Utils
{

	/// <summary>
	/// This class handles RSA public key encryption / decryption utility.
	/// </summary>
	public class RSACrypto
	{
		// RSA algorithm object
		protected RSACryptoServiceProvider rsaCrypto = null;

		/// <summary>
		/// Every instance starts with a freshly generated key pair until a key is opened.
		/// </summary>
		public RSACrypto()
		{
			CreateCryptoProvider();
		}

		// Create a new provider
		public bool CreateCryptoProvider()
		{
			rsaCrypto = new RSACryptoServiceProvider();
			return true;
		}
	
		// open an existing file
		public bool OpenCryptoProvider (string keyInfo)
		{
			// The provider is cleared before opening, so a failed open leaves no key, and later
			// calls return null or false.
			rsaCrypto = null;
			StreamReader tfIn = null;

			try {
				tfIn = File.OpenText(keyInfo);
				return OpenCryptoProvider (tfIn);
			} catch (IOException) {
				return false;
			} finally {
				if (tfIn != null) 
					tfIn.Close();
			}
		}
		public bool OpenCryptoProvider (StreamReader sr)
		{
			rsaCrypto = null;
			string text = sr.ReadToEnd();
		
			RSACryptoServiceProvider rsaNew = new RSACryptoServiceProvider();
			// The XML can hold either a public key alone or the full key pair; private-key
			// operations need the pair.
			rsaNew.FromXmlString(text);                 // open key
		
			rsaCrypto = rsaNew;
			return true;
		}
		public bool OpenCryptoProvider (Stream sIn)
		{
			StreamReader sr = new StreamReader (sIn);
			return OpenCryptoProvider (sr);
		}
	
		// save the current key data to a file
		public bool SaveCryptoProvider (string keyInfo, bool includePrivateKey)
		{
			if (rsaCrypto == null)
				return false;

			StreamWriter tfIn = null;
			try {
				// CreateText overwrites an existing file.
				tfIn = File.CreateText(keyInfo);
				return SaveCryptoProvider (tfIn, includePrivateKey);
			} catch (IOException) {
				return false;
			} finally {
				if (tfIn != null) 
					tfIn.Close();
			}
		}
		public bool SaveCryptoProvider (StreamWriter sw, bool includePrivateKey)
		{
			// With includePrivateKey set, the private parameters are written as plain XML.
			string szData = rsaCrypto.ToXmlString (includePrivateKey);
			sw.WriteLine (szData);
			return true;
		}
		/// <summary>
		/// The writer is flushed but not closed, so the caller keeps ownership of the stream.
		/// </summary>
		public bool SaveCryptoProvider (Stream sOut, bool includePrivateKey)
		{
			StreamWriter sw = new StreamWriter (sOut);
			bool bRet = SaveCryptoProvider (sw, includePrivateKey);
			sw.Flush();
			return bRet;
		}
	
		// save the current provider (including private info) to a file
		public bool SavePrivateInfo (string file)
		{
			return SaveCryptoProvider (file, true);
		}
		// save the current provider (without any private info) to a file
		public bool SavePublicInfo (string file)
		{
			return SaveCryptoProvider (file, false);
		}

		// create a digital signature for some text
		public string CreateSignature (string text)
		{
			if (rsaCrypto == null)
				return null;
		
			// ASCII encoding maps characters outside 7-bit ASCII to '?', so texts that differ only
			// in such characters sign the same.
			byte[] bArrayIn = Encoding.ASCII.GetBytes (text);

			// sign the text, using the  Hash algorithm.
			byte[] signedText = rsaCrypto.SignData(bArrayIn, "SHA1");

			if (signedText == null || signedText.Length == 0)
				return null;
			return Convert.ToBase64String (signedText);
		}

		// validates some text hat was signed with this RSA object.
		public bool ValidateSignature (string text, string signature)
		{
			if (rsaCrypto == null)
				return false;
		
			byte[] bArrayIn = Encoding.ASCII.GetBytes (text);
			// A malformed signature string throws FormatException instead of returning false.
			byte[] signBytes = Convert.FromBase64String (signature);

			// verify the data that was signed with this instance.
			return rsaCrypto.VerifyData(bArrayIn, "SHA1", signBytes);
		}

		// Encrypt some text
		public string Encrypt (string text)
		{
			if (rsaCrypto == null)
				return null;
		
			byte[] bArrayIn = Encoding.ASCII.GetBytes (text);
			// false selects PKCS#1 v1.5 padding, which limits the input to the key size in bytes
			// minus 11, for example 117 bytes for a 1024-bit key.
			byte[] bArrayOut = rsaCrypto.Encrypt(bArrayIn, false);
		
			if (bArrayOut == null || bArrayOut.Length == 0)
				return null;
			return Convert.ToBase64String (bArrayOut);
		}

		// Decrypt some text
		public string Decrypt (string text)
		{
			if (rsaCrypto == null)
				return null;
		
			byte[] bArrayIn = Convert.FromBase64String (text);
			// Needs the private key; with only a public key this throws CryptographicException.
			byte[] bArrayOut = rsaCrypto.Decrypt(bArrayIn, false);
			return Encoding.ASCII.GetString (bArrayOut);
		}
	}
}
