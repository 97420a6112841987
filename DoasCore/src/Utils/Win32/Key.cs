/*
 * Wraps a registry key behind the IKey interface. The sub-key methods return new wrappers, and the
 * three delete methods turn any exception into a false result.
 */
using Microsoft.Win32;

namespace DoasCore.Utils.Win32
{
	/// <summary>
	/// The Key class represents a registry key for the Doas remote control.
	/// </summary>
	public class Key : DoasCore.Utils.IKey
	{
		protected RegistryKey rkBase = null;
		
		public Key (RegistryKey rkData)
		{
			RegistryKey = rkData;
		}
		
		public RegistryKey RegistryKey { get { return rkBase; } set { rkBase = value; } }
		public string Name { get { return RegistryKey.Name; } }
		
		public IKey OpenSubKey (string szSubKey)
		{
			// RegistryKey.OpenSubKey returns null for a missing key, and the wrapper is still
			// created, so the problem appears only when a later member is called.
			return new DoasCore.Utils.Win32.Key (RegistryKey.OpenSubKey (szSubKey));
		}
		/// <summary>
		/// Passing true is required before SetValue or any delete method can change the opened key.
		/// </summary>
		public IKey OpenSubKey (string szSubKey, bool bWriteable)
		{
			return new DoasCore.Utils.Win32.Key (RegistryKey.OpenSubKey (szSubKey, bWriteable));
		}

		public IKey CreateSubKey (string szSubKey)
		{
			return new DoasCore.Utils.Win32.Key (RegistryKey.CreateSubKey (szSubKey));
		}
		public bool DeleteSubKey (string szSubKey)
		{
			try {
				// Fails, returning false, when the sub-key has children; use DeleteSubKeyTree for
				// those.
				RegistryKey.DeleteSubKey (szSubKey);
			} catch {
				return false;
			}
			return true;
		}

		public bool DeleteSubKeyTree (string szSubKey)
		{
			try {
				RegistryKey.DeleteSubKeyTree (szSubKey);
			} catch {
				return false;
			}
			return true;
		}
	
		public bool DeleteValue (string szValue)
		{
			try {
				// A missing value makes RegistryKey throw, so this returns false.
				RegistryKey.DeleteValue (szValue);
			} catch {
				return false;
			}
			return true;
		}
	
		public void SetValue (string szValue, object objData)
		{
			// Unlike the delete methods, exceptions here are not caught, such as writing to a key
			// opened read-only.
			RegistryKey.SetValue (szValue, objData);
		}
		
		public object GetValue (string szValue)
		{
			return RegistryKey.GetValue (szValue);
		}
		public object GetValue (string szValue, object objDefaultValue)
		{
			return RegistryKey.GetValue (szValue, objDefaultValue);
		}
		
		/// <summary>
		/// Reads the names again from the registry on each access.
		/// </summary>
		public string[] SubKeys { get { return RegistryKey.GetSubKeyNames(); } }
	}
}
