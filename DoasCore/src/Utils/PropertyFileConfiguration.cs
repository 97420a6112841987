using System;
using System.IO;
using System.Collections.Specialized;
using System.Collections;
using System.Reflection;

namespace DoasCore.Utils
{
	/// <summary>
	/// The <see cref="PropertyFileConfiguration"/> class implements read-only access to *.properties files 
	/// (which are normal simple text files).
	/// </summary>
	public class PropertyFileConfiguration : IConfiguration
	{
		protected NameValueCollection	props = new NameValueCollection();
		protected string				section = "";
		protected SortedList			tags = new SortedList();

	// Construction
	
		public PropertyFileConfiguration() : this (ConfigurationBase.LocalMachine, typeof(PropertyFileConfiguration).Assembly)
		{}
		public PropertyFileConfiguration (Assembly assemBase) 
			: this (ConfigurationBase.LocalMachine, assemBase)
		{}
		public PropertyFileConfiguration (ConfigurationBase cbBase, Assembly assemBase)
		{
			// Configuration file names come from the assembly path minus its extension, for
			// example C:\app\Core.dll gives C:\app\Core.Machine.props.
			string szFile = GetFilePrefix(assemBase);
			switch (cbBase) {
			case ConfigurationBase.LocalMachine: szFile += ".Machine.props"; break;
			case ConfigurationBase.CurrentUser: szFile += ".CurrentUser.props"; break;
			}
			// A missing or unreadable file leaves an empty property set, so every getter returns
			// its default.
			LoadPropertiesFile (szFile);
			Section = "";
		}
		protected string GetFilePrefix (Assembly assemBase)
		{
			string  szPath = Path.GetFullPath (assemBase.Location);
			// LastIndexOf finds the last occurrence of the extension, which is the suffix itself.
			int iIdx = szPath.LastIndexOf(Path.GetExtension (szPath));
			return szPath.Substring(0, iIdx);
		}
		public PropertyFileConfiguration (ConfigurationBase cbBase)
			: this (cbBase, typeof(PropertyFileConfiguration).Assembly)
		{}
		/// <summary>
		/// The version-independence flag is ignored by this implementation.
		/// </summary>
		public PropertyFileConfiguration (Assembly assemBase, bool bVersionInd) 
			: this (ConfigurationBase.LocalMachine, assemBase)
		{}
		public PropertyFileConfiguration (ConfigurationBase cbBase, Assembly assemBase, bool bVersionInd) 
			: this (cbBase, assemBase)
		{}
		public PropertyFileConfiguration (ConfigurationBase cbBase, bool bVersionInd) 
			: this (cbBase, typeof(PropertyFileConfiguration).Assembly)
		{}

	//Properties

		public IKey RootKey { get { return null; } set {} }
		public string Section { get { return section; } set { section = value; } }

		public SortedList Tags { get { return tags; } }
		public bool IsKeyAvailable (string szKey) 
		{
		// simply return whether the key is already present
			if (GetValue (szKey, null) != null)
				return true;
			return false;
		}

	// value manipulation (not supported for now !!!) just do nothing

		// get/set named values
		public bool SetValue (string szKey, object objValue)
		{
		// simply return false as this kind of storage does not support any writes
			return false;
		}
		public object GetValue (string szKey, object objDefault)
		{
			string szProp = szKey;
			if (section.Length > 0)
				szProp = section + "." + szKey;
			// Backslashes in keys become dots, so "A\B" with section "S" is looked up as "S.A.B".
			szProp = szProp.Replace ("\\", ".");
			
			// Get joins repeated keys with commas, so a duplicate key reads as one longer array.
			object objRet = props.Get (szProp);
			if (objRet == null)
				return objDefault;
			return objRet;
		}
		
	// get/set values from the current configuration - these methods only use the section from
	// the KeyBase object
		public bool SetBoolean (string szKey, bool bValue)
		{
		// simply return false as this kind of storage does not support any writes
			return false;
		}
		public bool GetBoolean (string szKey, bool bDefault)
		{
			// GetBoolean, GetInt32 and GetDouble throw FormatException on unparsable text; they
			// use the current culture.
			return Convert.ToBoolean (GetValue (szKey, bDefault));
		}
		
		public bool SetString (string szKey, string szValue)
		{
		// simply return false as this kind of storage does not support any writes
			return false;
		}
		public string GetString (string szKey, string szDefault)
		{
			object objVal = GetValue (szKey, szDefault);
			if (objVal == null)
				return szDefault;
			return Convert.ToString (objVal);
		}

		public bool SetInt32 (string szKey, int iValue)
		{
		// simply return false as this kind of storage does not support any writes
			return false;
		}
		public int GetInt32 (string szKey, int iDefault)
		{
			return Convert.ToInt32 (GetValue (szKey, iDefault));
		}
		
		public bool SetDouble (string szKey, double fValue)
		{
		// simply return false as this kind of storage does not support any writes
			return false;
		}
		public double GetDouble (string szKey, double fDefault)
		{
			return Convert.ToDouble (GetValue (szKey, fDefault), System.Globalization.CultureInfo.InvariantCulture);
		}
		
		public bool SetStringArray (string szKey, string[] arrayValue)
		{
		// simply return false as this kind of storage does not support any writes
			return false;
		}
		public string[] GetStringArray (string szKey, string[] arrayDefault)
		{
			string szData = GetString (szKey, null);
			if (szData == null || szData.Trim().Length <= 0)
				return arrayDefault;

			// Array items are not trimmed, so "1, 2" yields " 2"; numeric parsing tolerates the
			// spaces.
			return szData.Split (',');
		}
		
		// create a standard key from some assembly (SYSTEM\CurrentControlSet\...)
		// the given section is the minimal configuration of one assembly
		public IKey CreateUserKeyFromAssembly(Assembly assemBase, bool bVersionIndependent)
		{
			return null;
		}
		public IKey CreateLocalMachineKeyFromAssembly(Assembly assemBase, bool bVersionIndependent)
		{
			return null;
		}

		public string[] SubKeys {
			get {
				// the sub sections are the next name part of every key below the current section
				string szPrefix = section.Length > 0 ? section.Replace ("\\", ".") + "." : "";
				ArrayList alKeys = new ArrayList();
				foreach (string szProp in props.AllKeys) {
					if (!szProp.StartsWith (szPrefix))
						continue;
					string[] szParts = szProp.Substring (szPrefix.Length).Split ('.');
					if (szParts.Length > 1 && !alKeys.Contains (szParts[0]))
						alKeys.Add (szParts[0]);
				}
				return (string[])alKeys.ToArray (typeof (string));
			}
		}

	// helper functions
		protected bool LoadPropertiesFile (string fileName)
		{
			// reads and stores the properties file
			StreamReader tfIn = null;
			try {
				props.Clear();
				tfIn = File.OpenText(fileName);
				string strLine;
				while ((strLine = tfIn.ReadLine()) != null) 
				{
					// split at '='
					strLine = strLine.Trim();
					// Lines of three characters or fewer are skipped, so "a=1" is ignored while
					// "ab=1" is read.
					if (!strLine.StartsWith("#") && strLine.Length > 3)
					{
						// The text is split at the first '=' only, so the value part may itself
						// contain '='.
						string[] strParts = strLine.Split(new char[] {'='}, 2);
				
						// there should be at least 2 elements
						if (strParts.Length >= 2) 
							props.Add (strParts[0].Trim(), strParts[1].Trim());
					}
				}
				return true;
			} catch {
				return false;
			}
			finally {
				if (tfIn != null) 
					tfIn.Close();
			}
		}
	} // PropertyFileConfiguration
}
