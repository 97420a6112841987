using System;
using System.Collections;

using System.Reflection;

#if Windows

namespace DoasCore.Utils.Win32 {
    /// <summary>
    /// Configuration stored in the Windows registry.
    /// </summary>
    public class Configuration : IConfiguration {
		
        #region Protected Attributes:
        protected const bool bDefaultVersionIndependent = true;
        /// <summary>Indicates a section of the Registry within RootKey.</summary>
        protected string szSection;
        /// <summary>The base key of our registry tree.</summary>
        protected IKey rkBaseFull;
        /// <summary>Tags on the configuration.</summary>
        protected SortedList slTags = new SortedList();
        #endregion
        #region Public Constructors and Destructors
        /// <summary>
        /// Creates a new Configuration.
        /// </summary>
        public Configuration() {
            try {
                RootKey = CreateUserKeyFromAssembly(this.GetType().Assembly,true);
                szSection = "";
            } catch (NotImplementedException) {
                RootKey = null;
            }
        }
        /// <summary>
        /// Creates a new Configuration.
        /// </summary>
        public Configuration(Assembly assemBase) {
            try {
                RootKey = CreateUserKeyFromAssembly(assemBase,true);
                szSection = "";
            } catch (NotImplementedException) {
                RootKey = null;
            }
        }
        /// <summary>
        /// Creates a new Configuration.
        /// </summary>
        public Configuration(ConfigurationBase cbBase, Assembly assemBase) {
            try {
                switch (cbBase) {
                    case ConfigurationBase.LocalMachine:
                        RootKey = CreateLocalMachineKeyFromAssembly(assemBase,true);
                        break;
                    case ConfigurationBase.CurrentUser:
                        RootKey = CreateUserKeyFromAssembly(assemBase,true);
                        break;
                }
                szSection = "";
            } catch (NotImplementedException) {
                RootKey = null;
            }
        }
        /// <summary>
        /// Creates a new Configuration.
        /// </summary>
        public Configuration(ConfigurationBase cbBase) {
            try {
                switch (cbBase) {
                    case ConfigurationBase.LocalMachine:
                        RootKey = CreateLocalMachineKeyFromAssembly(this.GetType().Assembly,true);
                        break;
                    case ConfigurationBase.CurrentUser:
                    default:
                        RootKey = CreateUserKeyFromAssembly(this.GetType().Assembly,true);
                        break;
                }
                szSection = "";
            } catch (NotImplementedException) {
                RootKey = null;
            }
        }
        /// <summary>
        /// Creates a new Configuration.
        /// </summary>
        public Configuration(Assembly assemBase, bool bVersionInd) {
            try {
                RootKey = CreateUserKeyFromAssembly(assemBase,bVersionInd);
                szSection = "";
            } catch (NotImplementedException) {
                RootKey = null;
            }
        }
        /// <summary>
        /// Creates a new Configuration.
        /// </summary>
        public Configuration(ConfigurationBase cbBase, Assembly assemBase, bool bVersionInd) {
            try {
                switch (cbBase) {
                    case ConfigurationBase.LocalMachine:
                        RootKey = CreateLocalMachineKeyFromAssembly(assemBase,bVersionInd);
                        break;
                    case ConfigurationBase.CurrentUser:
                    default:
                        RootKey = CreateUserKeyFromAssembly(assemBase,bVersionInd);
                        break;
                }
                szSection = "";
            } catch (NotImplementedException) {
                RootKey = null;
            }
        }
        /// <summary>
        /// Creates a new Configuration.
        /// </summary>
        public Configuration(ConfigurationBase cbBase,bool bVersionInd) {
            try {
                switch (cbBase) {
                    case ConfigurationBase.LocalMachine:
                        RootKey = CreateLocalMachineKeyFromAssembly(this.GetType().Assembly,bVersionInd);
                        break;
                    case ConfigurationBase.CurrentUser:
                    default:
                        RootKey = CreateUserKeyFromAssembly(this.GetType().Assembly,bVersionInd);
                        break;
                }
                szSection = "";
            } catch (NotImplementedException) {
                RootKey = null;
            }
        }
        #endregion
        #region Public Properties:
        /// <summary>The base object in the Registry for the configuration. This is
        /// the whole registry if the value of the Section string (below) is null.</summary>
        public IKey RootKey {
            get { return rkBaseFull; }
            set { rkBaseFull = value;}
        }
        /// <summary>An optional section().</summary>
        public string Section {
            get { return szSection; }
            set { szSection = value;}
        }
        #endregion
        #region Public Method Members and Properties

        #region IConfiguration Members

        /// <summary>
        /// Indicates if a key is available for this configuration.
        /// </summary>
        /// <param name="szKey">Key name.</param>
        /// <returns>True if the key is avaialble.</returns>
        public bool IsKeyAvailable(string szKey) {
            if (GetValue(szKey,null)!=null) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Sets the value of a key in the Configuration.
        /// </summary>
        /// <param name="szKey">Name of the key to set.</param>
        /// <param name="objValue">The value to write.</param>
        /// <returns>True of false if the value was set.</returns>
        public bool SetValue(string szKey, object objValue) {
            if (RootKey == null) {
                return false;
            }
            try {
                Registry.WriteToRegistry(RootKey,szSection,szKey,objValue);
            } catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Gets the value of a key in the Configuration.
        /// </summary>
        /// <param name="szKey">Key name to fetch.</param>
        /// <param name="objDefault">Default value if the key doesn't exist.</param>
        /// <returns>The value matching the key (or the default value).</returns>
        public object GetValue(string szKey, object objDefault) {
            if (RootKey == null) {
                return objDefault;
            }
            return Registry.ReadFromRegistry(RootKey,szSection,szKey,objDefault);
        }
        /// <summary>
        /// Sets a key value, expressing it as a <see cref="System.Boolean"/> type.
        /// </summary>
        /// <param name="szKey">Key name.</param>
        /// <param name="bValue">Value of the key</param>
        /// <returns>True if the key was set.</returns>
        public bool SetBoolean(string szKey, bool bValue) {
            if (RootKey == null) {
                return false;
            }
            try {
                Registry.WriteToRegistry(RootKey,szSection,szKey,bValue);
            } catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Gets a Boolean value from the key named.
        /// </summary>
        /// <param name="szKey">Name of the key to fetch.</param>
        /// <param name="bDefault">Default value if the key doesn't exist.</param>
        /// <returns>True or false if the key exists, else the default.</returns>
        public bool GetBoolean(string szKey, bool bDefault) {
            if (RootKey == null) {
                return bDefault;
            }
            return Convert.ToBoolean(Registry.ReadFromRegistry(RootKey,szSection,szKey,bDefault));
        }
        /// <summary>
        /// Sets a string value from the key named.
        /// </summary>
        /// <param name="szKey">Key name.</param>
        /// <param name="szValue">Value of the key</param>
        /// <returns>True or false if the key was set.</returns>
        public bool SetString(string szKey, string szValue) {
            if (RootKey == null) {
                return false;
            }
            try {
                Registry.WriteToRegistry(RootKey,szSection,szKey,szValue);
            } catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Gets a string value from the key named.
        /// </summary>
        /// <param name="szKey">Name of the key to fetch.</param>
        /// <param name="szDefault">Default value if the key doesn't exist.</param>
        /// <returns>A string representing the value of the key (or the default string).</returns>
        public string GetString(string szKey, string szDefault) {
            if (RootKey == null) {
                return szDefault;
            }
            return Convert.ToString(Registry.ReadFromRegistry(RootKey,szSection,szKey,szDefault));
        }
        /// <summary>
        /// Sets an int value from the key named.
        /// </summary>
        /// <param name="szKey">Key name.</param>
        /// <param name="iValue">Value of the key</param>
        /// <returns>True or false if the key was set.</returns>
        public bool SetInt32(string szKey, int iValue) {
            if (RootKey == null) {
                return false;
            }
            try {
                Registry.WriteToRegistry(RootKey,szSection,szKey,iValue);
            } catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Gets an Int32 value from the key named.
        /// </summary>
        /// <param name="szKey">Name of the key to fetch.</param>
        /// <param name="iDefault">Default value if the key doesn't exist.</param>
        /// <returns>An Int32 representing the value of the key (or the default value).</returns>
        public int GetInt32(string szKey, int iDefault) {
            if (RootKey == null) {
                return iDefault;
            }
            return Convert.ToInt32(Registry.ReadFromRegistry(RootKey,szSection,szKey,iDefault));
        }
        /// <summary>
        /// Sets a double value from the key named.
        /// </summary>
        /// <param name="szKey">Key name.</param>
        /// <param name="fValue">Value of the key</param>
        /// <returns>True or false if the key was set.</returns>
        public bool SetDouble(string szKey, double fValue) {
            if (RootKey == null) {
                return false;
            }
            try {
                Registry.WriteToRegistry(RootKey,szSection,szKey,fValue);
            } catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Gets a double value from the key named.
        /// </summary>
        /// <param name="szKey">Name of the key to fetch.</param>
        /// <param name="fDefault">Default value if the key doesn't exist.</param>
        /// <returns>A double representing the value of the key (or the default double).</returns>
        public double GetDouble(string szKey, double fDefault) {
            if (RootKey == null) {
                return fDefault;
            }
            return Convert.ToDouble(Registry.ReadFromRegistry(RootKey,szSection,szKey,fDefault));
        }
        /// <summary>
        /// Sets a string array value from the key named.
        /// </summary>
        /// <param name="szKey">Key name.</param>
        /// <param name="arrayValue">Value of the key</param>
        /// <returns>True or false if the key was set.</returns>
        public bool SetStringArray(string szKey, string[] arrayValue) {
            if (RootKey == null) {
                return false;
            }
            try {
                Registry.WriteToRegistry(RootKey,szSection,szKey,arrayValue);
            } catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Gets a string array value from the key named.
        /// </summary>
        /// <param name="szKey">Name of the key to fetch.</param>
        /// <param name="arrayDefault">Default value if the key doesn't exist.</param>
        /// <returns>A string array representing the value of the key (or the default string array).</returns>
        public string[] GetStringArray(string szKey, string[] arrayDefault) {
            if (RootKey == null) {
                return arrayDefault;
            }
            return (string[])Registry.ReadFromRegistry(RootKey,szSection,szKey,arrayDefault);
        }
        /// <summary>
        /// Creates a key based off of an existing assembly
        /// </summary>
        /// <param name="assemBase">The assembly to use as the key (AssemblyName, and Version).</param>
        /// <param name="bVersionIndependent">If this is false, the version is emebdded as part of the key.</param>
        /// <returns>IKey form of the registry key.</returns>
        public IKey CreateUserKeyFromAssembly(Assembly assemBase, bool bVersionIndependent) {
            return Registry.CreateUserKeyFromAssembly(assemBase,bVersionIndependent);
        }
        /// <summary>
        /// Creates a key based off of an existing assembly
        /// </summary>
        /// <param name="assemBase">The assembly to use as the key (AssemblyName, and Version).</param>
        /// <param name="bVerionIndependent">If this is false, the version is emebdded as part of the key.</param>
        /// <returns>IKey form of the registry key.</returns>
        public IKey CreateLocalMachineKeyFromAssembly(Assembly assemBase, bool bVerionIndependent) {
            return Registry.CreateLocalMachineKeyFromAssembly(assemBase,bVerionIndependent);
        }
        /// <summary>
        /// Tags applied to the object.
        /// </summary>
        public SortedList Tags {
            get { return slTags;}
        }
        /// <summary>
        /// Returns a list of subkeys in the configuration.
        /// </summary>
        /// <returns>Array of strings, one per subkey.</returns>
        public string[] SubKeys {
            get {
                if (RootKey==null) {
                    return null;
                }
                return Registry.GetSubKeys(RootKey,szSection);
            }
        }
        #endregion
        #endregion
    }
}

#endif
