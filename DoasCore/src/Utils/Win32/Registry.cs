using System;
using System.Windows.Forms;
using System.Reflection;

namespace DoasCore.Utils.Win32
{
	/// <summary>
	/// Extends the .NET Registry-Classes with more functions to ease usage.
	/// </summary>
	public class Registry
	{
		public Registry()
		{
		}

		// **Additional methods that ease the usage of the standard .NET namespace**
		public static IKey CreateSubKey( IKey kRegHive, string szRegPath )
		{
			// The hive must be a Key; any other IKey implementation makes this cast throw
			// InvalidCastException.
			Microsoft.Win32.RegistryKey rkHive = ((DoasCore.Utils.Win32.Key)kRegHive).RegistryKey;
			// Segments are split on single backslashes only, so an empty segment (from a leading,
			// trailing or doubled backslash) is passed on as an empty subkey name.
			string[] aSubKeys = szRegPath.Split('\\');
			Microsoft.Win32.RegistryKey rkParent = rkHive;
			// Descend through the path statement
			for( int i=0; i<aSubKeys.Length; i++ )
			{
				Microsoft.Win32.RegistryKey rkOldParent = rkParent;
				// Each level is opened writable so that the next missing child can be created
				// under it; intermediate keys are never closed here.
				rkParent = rkOldParent.OpenSubKey( aSubKeys[i], true );
				if( rkParent == null )
				{
					// If there is no key in the path, create a new subkey
					rkParent = rkOldParent.CreateSubKey( aSubKeys[i] );
				} // otherwise open it
			}
			// Return the new registry key as an IKey
			return new Key( rkParent );
		}

		/// <summary>
		/// Writes any value into the registry. When the registry path does not exist, it is created.
		/// </summary>
		/// <param name="kRegHive">The registry hive where the new register path will be created.</param>
		/// <param name="szRegPath">The new registry path.</param>
		/// <param name="szKeyName">The name of the subkey.</param>
		/// <param name="objKeyValue">The value to write into the subkey.</param>
		public static void WriteToRegistry( IKey kRegHive, string szRegPath, string szKeyName, object objKeyValue )
		{
			Key kRegistryPath;
			// Create the registry path if necessary
			kRegistryPath = (Key)CreateSubKey( kRegHive, szRegPath );
			// CreateSubKey above never returns null, so this guard only matters if that method
			// changes.
			if( kRegistryPath == null )
				return;
			// Write the new value
			Microsoft.Win32.RegistryKey rkPath = kRegistryPath.RegistryKey;
			// Only these two exceptions are rewrapped; their original type and stack are lost to
			// callers, and any other SetValue failure propagates unchanged.
			try
			{
				// SetValue picks the registry value kind from the runtime type of objKeyValue.
				rkPath.SetValue( szKeyName, objKeyValue );
			}
			catch( NullReferenceException )
			{
                throw new Exception("Null Reference");
			}
			catch( UnauthorizedAccessException )
			{
                throw new Exception("Unauthorized Access to " + szRegPath);
			}
		}

		public static IKey OpenSubKey( IKey kRegHive, string szRegPath )
		{
			Microsoft.Win32.RegistryKey rkHive = ((DoasCore.Utils.Win32.Key)kRegHive).RegistryKey;
			string[] aSubKeys = szRegPath.Split('\\');
			Microsoft.Win32.RegistryKey rkParent = rkHive;
			// Descend through the path statement
			for( int i=0; i<aSubKeys.Length; i++ )
			{
				Microsoft.Win32.RegistryKey rkOldParent = rkParent;
				// A writable open is tried first so that callers who later write through the
				// returned key can do so; when write access is denied, the catch falls back to
				// read-only.
				try
				{
					rkParent = rkParent.OpenSubKey( aSubKeys[i], true );
				}
				catch
				{
					// Use readonly mode
					rkParent = null;
				}
				if( rkParent == null )
				{
					// Read-only retry; a missing segment ends the walk and the whole path is
					// reported as absent with null instead of an exception.
					rkParent = rkOldParent.OpenSubKey( aSubKeys[i] );
					if( rkParent == null )
						return null;
				} // otherwise open it
			}
			// Return the new registry key as an IKey
			return new Key( rkParent );
		}

		/// <summary>
		/// Reads out a given value out of the registry. When the value to read does not exist in
		/// the registry the default value will be returned.
		/// </summary>
		/// <param name="szRegPath">The path in the registry.</param>
		/// <param name="szKeyName">The key value name.</param>
		/// <param name="objDefaultValue">The default value. This value will be returned when the key does not exist.</param>
		public static object ReadFromRegistry( IKey kRegHive, string szRegPath, string szKeyName, object objDefaultValue )
		{
			Key kRegistryPath;
			// Reading never creates keys: a missing path yields the default, as does a missing
			// value inside an existing key.
			kRegistryPath = (Key)OpenSubKey( kRegHive, szRegPath );
			if( kRegistryPath == null )
				return objDefaultValue;
			Microsoft.Win32.RegistryKey rkPath = kRegistryPath.RegistryKey;
			return rkPath.GetValue( szKeyName, objDefaultValue );
		}

		/// <summary>
		/// This function makes a registry path version independent. The path is walked through
		/// (missing keys are created) and the deepest key whose name does not start with a digit
		/// is returned.
		/// </summary>
		public static IKey MakeVersionIndependent( IKey kRoot )
		{
			Microsoft.Win32.RegistryKey rkRoot = ((DoasCore.Utils.Win32.Key)kRoot).RegistryKey;
			// RegistryKey.Name holds the full path starting with the hive name, e.g.
			// HKEY_CURRENT_USER\SOFTWARE\Co\Prod\1.2, so element 0 selects the hive and the rest
			// are walked below it.
			string[] aKeys = rkRoot.Name.Split('\\');
            Microsoft.Win32.RegistryKey rkHive = null, rkParent, rkCurrentKey=null, rkResult;
			// get the hive
			switch(aKeys[0])
			{
				case "HKEY_CURRENT_USER":
					rkHive = Microsoft.Win32.Registry.CurrentUser;
					break;
				case "HKEY_LOCAL_MACHINE":
					rkHive = Microsoft.Win32.Registry.LocalMachine;
					break;
				case "HKEY_CLASSES_ROOT":
					rkHive = Microsoft.Win32.Registry.ClassesRoot;
					break;
				case "HKEY_USERS":
					rkHive = Microsoft.Win32.Registry.Users;
					break;
				case "HKEY_CURRENT_CONFIG":
					rkHive = Microsoft.Win32.Registry.CurrentConfig;
					break;
				case "HKEY_DYN_DATA":
					rkHive = Microsoft.Win32.Registry.DynData;
					break;
				case "HKEY_PERFORMANCE_DATA":
					rkHive = Microsoft.Win32.Registry.PerformanceData;
					break;	
			}
			// Walk the path and remember the last key that is not a version number
			rkParent = rkHive;
			rkResult = rkHive;
			// Missing keys along the path are created, so this call can write to the registry even
			// though it only selects a key.
			for( int n=1; n<aKeys.Length; n++ )
			{
				rkCurrentKey = rkParent.OpenSubKey( aKeys[n], true );
				if( rkCurrentKey == null )
					rkCurrentKey = rkParent.CreateSubKey( aKeys[n] );
			
				// Check if major.minor exists
				int iPos = rkCurrentKey.Name.LastIndexOf('\\')+1;
				string szCurKey = rkCurrentKey.Name.Substring( iPos );

				// Only the first character is tested: for SOFTWARE\Co\Prod\1.2 the result is Prod;
				// a later non-numeric key after a numeric one (e.g. ...\1.2\Settings) would become
				// the result again. IsDigit throws on an empty key name.
				if( !Char.IsDigit( szCurKey, 0 ) )
				{
                    rkResult = rkCurrentKey;
				}
				rkParent = rkCurrentKey;
			}
			// Return the version independent key
			return new Key( rkResult );
		}

		/// <summary>
		/// Creates a key of the form:
		/// hkKeyRoot\Software\Company\Product\Version
		/// </summary>
		public static IKey CreateUserKeyFromAssembly( Assembly assemBase, bool bVersionIndependent )
		{
			IKey kRootKey;
			// Create a root key
			kRootKey = new Key(Microsoft.Win32.Registry.CurrentUser);
			return CreateKeyFromAssembly( kRootKey, assemBase, bVersionIndependent );
		}

		/// <summary>
		/// Creates a key of the form:
		/// hkKeyRoot\Software\Company\Product\Version
		/// </summary>
		public static IKey CreateLocalMachineKeyFromAssembly( Assembly assemBase, bool bVersionIndependent )
		{
			IKey kRootKey;
			// Create a root key
			kRootKey = new Key(Microsoft.Win32.Registry.LocalMachine);
			return CreateKeyFromAssembly( kRootKey, assemBase, bVersionIndependent );
		}

		protected static IKey CreateKeyFromAssembly( IKey kRoot, Assembly assemBase, bool bVersionIndependent )
		{
			// Company, product and version come from the file version resource of the assembly
			// file, so Location must point to a real file.
			System.Diagnostics.FileVersionInfo vri = System.Diagnostics.FileVersionInfo.GetVersionInfo( assemBase.Location );
			IKey kVersionRoot;
			string szRegPath = "SOFTWARE\\" +
				vri.CompanyName + "\\" +
				vri.ProductName;

			// Test if this root key already exists
			if( bVersionIndependent )
			{
				kVersionRoot = OpenSubKey( kRoot, szRegPath );
				// If not create the root key
				if( kVersionRoot == null )
					kVersionRoot = CreateSubKey( kRoot, szRegPath );
				// Return the new key
				return kVersionRoot;
			}
			// Create a path for the application and version type
			kVersionRoot = OpenSubKey( kRoot, szRegPath + "\\" + vri.ProductVersion );
			if( kVersionRoot == null )
				kVersionRoot = CreateSubKey( kRoot, "SOFTWARE\\" +
					vri.CompanyName + "\\" +
					vri.ProductName + "\\" +
					vri.ProductVersion
					);
			return kVersionRoot;
		}

		// Enumerates all subkeys of the given Key
		public static string[] GetSubKeys( IKey ikKey, string szRegPath )
		{
			Key kSearchKey;
			Microsoft.Win32.RegistryKey krSearchResult;
			// Returns null both when the path does not exist and when the key cannot be opened,
			// never an empty array in those cases.
			kSearchKey = (Key)OpenSubKey( ikKey, szRegPath );
			if( kSearchKey == null )
				return null;
			krSearchResult = kSearchKey.RegistryKey;
			if( krSearchResult == null )
				return null;
			return krSearchResult.GetSubKeyNames();
		}
	}
}
