using System;
using System.Collections;

namespace DoasCore.Utils
{
	/// <summary>
	/// This enumeration defines the user or local machine wide configuration settings.
	/// </summary>
	public enum ConfigurationBase
	{
		/// <summary>
		/// Value marks the current users settings database.
		/// </summary>
		CurrentUser,

		/// <summary>
		/// Value marks the local machines settings database.
		/// </summary>
		LocalMachine
	}

	/// <summary>
	/// The configuration factory is used to create an adapter for the configuration.
	/// </summary>
	public interface IConfigurationFactory
	{
		/// <summary>
		/// The simpliest of creators. Uses the current running executable's name to connect as nested node to
		/// the current users configuration setting.
		/// </summary>
		/// <returns>A configuration wrapper class.</returns>
		IConfiguration Create();

		/// <summary>
		/// Version dependent user settings base with a base provided by app name and version.
		/// </summary>
		/// <param name="assemBase">Assembly</param>
		/// <returns>Configuration base data.</returns>
		/// <note>
		/// This includes the DoAS path and the product version.
		/// </note>
		IConfiguration Create(System.Reflection.Assembly assemBase);

		/// <summary>
		/// Version independant base.
		/// </summary>
		/// <param name="assemBase">Assembly</param>
		/// <param name="bVersionIndependent">Version dependant.</param>
		/// <returns>Configuration base data.</returns>
		/// <note>
		/// This includes the DoAS path but not the product version.
		/// </note>
		IConfiguration Create(System.Reflection.Assembly assemBase, bool bVersionIndependent);

		/// <summary>
		/// Version dependent configuration base with a base provided by app name and version.
		/// </summary>
		/// <param name="cbBase">Base configuration. (User or local machine.)</param>
		/// <param name="assemBase">Assembly</param>
		/// <returns>Configuration base data.</returns>
		/// <note>
		/// This includes the DoAS path and the product version.
		/// </note>
		IConfiguration Create(ConfigurationBase cbBase, System.Reflection.Assembly assemBase);

		/// <summary>
		/// Version independant base configuration.
		/// </summary>
		/// <param name="cbBase">Base configuration. (User or local machine.)</param>
		/// <param name="assemBase">Assembly</param>
		/// <param name="bVersionIndependent">Version dependant.</param>
		/// <returns>Configuration base data.</returns>
		/// <note>
		/// This includes the DoAS path but not the product version.
		/// </note>
		IConfiguration Create(ConfigurationBase cbBase, System.Reflection.Assembly assemBase, bool bVersionIndependent);
	}

	/// <summary>
	/// The configuration interface defines a wrapper for the system settings base.
	/// </summary>
	public interface IConfiguration
	{
		/// <summary>
		/// Sets the root node adapter class.
		/// </summary>
		IKey RootKey{ get; set; }

		/// <summary>
		/// Gets or sets the current configuration section for each variable to be associated with.
		/// </summary>
		string Section{ get; set; } 

		/// <summary>
		/// List that can be used to associate key values with query values.
		/// </summary>
		/// <note>
		/// When using EnsureSettingValue this will be useful.
		/// </note>
		SortedList Tags { get; }

		/// <summary>
		/// Tests whether a key is available in the current key.
		/// </summary>
		/// <param name="szKey">A key valid for the key system. In windows systems this can be a complete path or just
		/// a localized key value.</param>
		/// <returns>Success.</returns>
		bool IsKeyAvailable(string szKey);

		/// <summary>
		/// Set any subkeys value.
		/// </summary>
		/// <param name="szKey">Complete path of the key.</param>
		/// <param name="objValue">Value.</param>
		/// <returns>Success.</returns>
		bool SetValue(string szKey, object objValue);

		/// <summary>
		/// Get the value of a key.
		/// </summary>
		/// <param name="szKey">Complete path of the key</param>
		/// <param name="objDefault">Default value. If no key/subkeys were found</param>
		/// <returns>Value.</returns>
		object GetValue(string szKey, object objDefault);

		/// <summary>
		/// Sets a boolean value.
		/// </summary>
		/// <param name="szKey">Full path of the key.</param>
		/// <param name="bValue">The value.</param>
		/// <returns>Success.</returns>
		bool SetBoolean(string szKey, bool bValue);

		/// <summary>
		/// Gets a boolean value.
		/// </summary>
		/// <param name="szKey">Full path of the key.</param>
		/// <param name="bDefault">Default value</param>
		/// <returns>Success.</returns>
		bool GetBoolean(string szKey, bool bDefault);

		/// <summary>
		/// Sets a string value.
		/// </summary>
		/// <param name="szKey">Full path of the key.</param>
		/// <param name="szValue">The value.</param>
		/// <returns>Success.</returns>
		bool SetString(string szKey, string szValue);

		/// <summary>
		/// Sets a string value.
		/// </summary>
		/// <param name="szKey">Full path of the key.</param>
		/// <param name="szDefault">Default value.</param>
		/// <returns>Success.</returns>
		string GetString(string szKey, string szDefault);

		/// <summary>
		/// Sets a integer 32bit value.
		/// </summary>
		/// <param name="szKey">Full path of the key.</param>
		/// <param name="iValue">The value.</param>
		/// <returns>Success.</returns>
		bool SetInt32(string szKey, int iValue);

		/// <summary>
		/// Gets a integer 32 bit value.
		/// </summary>
		/// <param name="szKey">Full path of the key.</param>
		/// <param name="iDefault">Default value</param>
		/// <returns>Success.</returns>
		int GetInt32(string szKey, int iDefault);

		/// <summary>
		/// Sets a double value.
		/// </summary>
		/// <param name="szKey">Full path of the key.</param>
		/// <param name="fValue">The value.</param>
		/// <returns>Success.</returns>
		bool SetDouble(string szKey, double fValue);

		/// <summary>
		/// Gets a double value.
		/// </summary>
		/// <param name="szKey">Full path of the key.</param>
		/// <param name="fDefault">Default value</param>
		/// <returns>Success.</returns>
		double GetDouble(string szKey, double fDefault);

		/// <summary>
		/// Sets a string array.
		/// </summary>
		/// <param name="szKey">Full path of the key.</param>
		/// <param name="arrayValue">The value.</param>
		/// <returns>Success.</returns>
		bool SetStringArray(string szKey, string[] arrayValue);

		/// <summary>
		/// Gets a string array value.
		/// </summary>
		/// <param name="szKey">Full path of the key.</param>
		/// <param name="arrayDefault">Default value</param>
		/// <returns>Success.</returns>
		string []GetStringArray(string szKey, string []arrayDefault);

		/// <summary>
		/// Creates a user configuration base path from an assembly.
		/// </summary>
		/// <param name="assemBase">The assembly.</param>
		/// <param name="bVersionIndependent">Version independent?</param>
		/// <returns>A configuration wrapper base key.</returns>
		/// <note>
		/// The name path is below HKEY_CURRENT_USER\Software.
		/// </note>
		IKey CreateUserKeyFromAssembly(System.Reflection.Assembly assemBase, bool bVersionIndependent);

		/// <summary>
		/// Creates a local machine configuration base path from an assembly.
		/// </summary>
		/// <param name="assemBase">The assembly.</param>
		/// <param name="bVersionIndependent">Version independent?</param>
		/// <returns>A configuration wrapper base key.</returns>
		/// <note>
		/// The name path is below HKEY_LOCAL_MACHINE\Software.
		/// </note>
		IKey CreateLocalMachineKeyFromAssembly(System.Reflection.Assembly assemBase, bool bVersionIndependent);

		/// <summary>
		/// Gets the subkeys below the current node.
		/// </summary>
		string []SubKeys{ get; }
	};

	/// <summary>
	/// General key interface. Abstracts the localized key to a general
	/// configuration management interface.
	/// </summary>
	public interface IKey
	{
		/// <summary>
		/// Gets the name of the current subkey.
		/// </summary>
		string Name{ get; }

		/// <summary>
		/// Opens a subkey readonly.
		/// </summary>
		/// <param name="szSubKey">Subkey name.</param>
		/// <returns>A new key or null if subkey wasn't found..</returns>
		/// <note>
		/// Don't call Close method on the returned keys unless the SubKeys property is used.
		/// </note>
		IKey OpenSubKey(string szSubKey);

		/// <summary>
		/// Opens a subkey with a writeable property.
		/// </summary>
		/// <param name="szSubKey">Subkey name.</param>
		/// <param name="bWriteable">Is key writeable.</param>
		/// <returns>A new key or null if subkey wasn't found..</returns>
		/// <note>
		/// Don't call Close method on the returned keys unless the SubKeys property is used.
		/// </note>
		IKey OpenSubKey(string szSubKey, bool bWriteable);

		/// <summary>
		/// Creates subkeys and their parents if necessary.
		/// </summary>
		/// <param name="szSubKey">Name of the new key. May include multilevel key names.</param>
		/// <returns>A writeable key opened.</returns>
		IKey CreateSubKey(string szSubKey);

		/// <summary>
		/// Deletes only a subkey. Not its parents.
		/// </summary>
		/// <param name="szSubKey">Name of the subkey. May only contain one level.</param>
		/// <returns>Success. False, if error occured.</returns>
		bool DeleteSubKey(string szSubKey);

		/// <summary>
		/// Deletes a subkey and its parents.
		/// </summary>
		/// <param name="szSubKey">Name of the subkey. May contain multilevel keys.</param>
		/// <returns>Success. False, if error occured.</returns>
		bool DeleteSubKeyTree(string szSubKey);

		/// <summary>
		/// Deletes a single value.
		/// </summary>
		/// <param name="szValue">Value name.</param>
		/// <returns>Success. False, if error occured.</returns>
		bool DeleteValue(string szValue);

		/// <summary>
		/// Sets a value.
		/// </summary>
		/// <param name="szValue">Value name.</param>
		/// <param name="objData">Value.</param>
		void SetValue(string szValue, Object objData);

		/// <summary>
		/// Gets a value or null if no value with the passed name available.
		/// </summary>
		/// <param name="szValue">Value name.</param>
		/// <returns>Value, or null if no value with the passed name available.</returns>
		object GetValue(string szValue);

		/// <summary>
		/// Gets a value or null if no value with the passed name available.
		/// </summary>
		/// <param name="szValue">Value name.</param>
		/// <param name="objDefaultValue">Default value.</param>
		/// <returns>Default value, or the value associated with this key.</returns>
		object GetValue(string szValue, object objDefaultValue);

		/// <summary>
		/// Gets an arrays of subkeys below the current node.
		/// </summary>
		string []SubKeys{ get; }
	}
}
