/*
 * Declares Windows Installer functions from msi.dll for platform invoke, together with the
 * constants and enums that their arguments and results use. Most calls return an MSI_ERROR code
 * and a few return an INSTALLSTATE or USERINFOSTATE. Many string results come back through a
 * caller-sized StringBuilder paired with a ref character count. No CharSet is given, so strings
 * marshal as ANSI. Enum members pass as their underlying numbers, so the bit-flag enums are
 * combined with | and cast to whatever uint or int a signature expects.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DoasCore.Utils.Win32.Native
{
	public class MSI 
	{
		/// <summary>
		/// Returns the level that was in effect before the call, so a caller can restore it
		/// afterwards.
		/// </summary>
		[DllImport("msi.dll")]
		public static extern INSTALLUILEVEL MsiSetInternalUI(INSTALLUILEVEL dwUILevel, IntPtr pHWND);

		/// <summary>
		/// Returns the handler installed before this call; dwMessageFilter takes INSTALLOGMODE bits
		/// that choose which messages reach puiHandler. A delegate marshaled into puiHandler must
		/// stay referenced for as long as the installer can call it.
		/// </summary>
		[DllImport("msi.dll")]
		public static extern IntPtr MsiSetExternalUI(IntPtr puiHandler, uint dwMessageFilter, IntPtr pvContext);

		/// <summary>
		/// dwLogMode takes INSTALLOGMODE bits, e.g. ERROR | WARNING = 0x2 | 0x4 = 0x6, and
		/// dwLogAttributes takes INSTALLLOGATTRIBUTES bits.
		/// </summary>
		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiEnableLog(uint dwLogMode, string szLogFile, uint dwLogAttributes);

		[DllImport("msi.dll")]
		public static extern INSTALLSTATE MsiQueryProductState(string szProduct);

		/// <summary>
		/// Set pcchValueBuf to the StringBuilder's capacity in characters before the call; on
		/// return it holds the value's length, and a buffer that is too small yields a non-success
		/// code with the needed length, excluding the terminator, in pcchValueBuf.
		/// </summary>
		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiGetProductInfo(string szProduct, string szAttribute, StringBuilder lpValueBuf, ref uint pcchValueBuf);

		/// <summary>
		/// Attribute names passed as szAttribute to MsiGetProductInfo; they are plain static
		/// fields, not constants.
		/// </summary>
		public static string INSTALLPROPERTY_PACKAGENAME = "PackageName";

		public static string INSTALLPROPERTY_TRANSFORMS = "Transforms";

		public static string INSTALLPROPERTY_LANGUAGE = "Language";

		public static string INSTALLPROPERTY_PRODUCTNAME = "ProductName";

		public static string INSTALLPROPERTY_ASSIGNMENTTYPE = "AssignmentType";

		public static string INSTALLPROPERTY_INSTANCETYPE = "InstanceType";

		public static string INSTALLPROPERTY_PACKAGECODE = "PackageCode";

		public static string INSTALLPROPERTY_VERSION = "Version";

		public static string INSTALLPROPERTY_PRODUCTICON = "ProductIcon";

		public static string INSTALLPROPERTY_INSTALLEDPRODUCTNAME = "InstalledProductName";

		public static string INSTALLPROPERTY_VERSIONSTRING = "VersionString";

		public static string INSTALLPROPERTY_HELPLINK = "HelpLink";

		public static string INSTALLPROPERTY_HELPTELEPHONE = "HelpTelephone";

		public static string INSTALLPROPERTY_INSTALLLOCATION = "InstallLocation";

		public static string INSTALLPROPERTY_INSTALLSOURCE = "InstallSource";

		public static string INSTALLPROPERTY_INSTALLDATE = "InstallDate";

		public static string INSTALLPROPERTY_PUBLISHER = "Publisher";

		public static string INSTALLPROPERTY_LOCALPACKAGE = "LocalPackage";

		public static string INSTALLPROPERTY_URLINFOABOUT = "URLInfoAbout";

		public static string INSTALLPROPERTY_URLUPDATEINFO = "URLUpdateInfo";

		public static string INSTALLPROPERTY_VERSIONMINOR = "VersionMinor";

		public static string INSTALLPROPERTY_VERSIONMAJOR = "VersionMajor";

		/// <summary>
		/// szCommandLine carries property settings as space-separated PROPERTY=value pairs.
		/// </summary>
		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiInstallProduct(string szPackagePath, string szCommandLine);

		/// <summary>
		/// iInstallLevel takes INSTALLLEVEL members cast to int.
		/// </summary>
		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiConfigureProduct(string szProduct, int iInstallLevel, INSTALLSTATE eInstallState);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiConfigureProductEx(string szProduct, int iInstallLevel, INSTALLSTATE eInstallState, string szCommandLine);

		/// <summary>
		/// REINSTALLMODE passes as its 32-bit number, so combined modes such as FILEMISSING |
		/// FILEOLDERVERSION | USERDATA = 0x2 | 0x4 | 0x100 = 0x106 reach the native call even
		/// though the enum has no [Flags] attribute.
		/// </summary>
		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiReinstallProduct(string szProduct, REINSTALLMODE szReinstallMode);

		public enum ADVERTISEFLAGS
		{
			ADVERTISEFLAGS_MACHINEASSIGN,
			ADVERTISEFLAGS_USERASSIGN
		}

		public enum REINSTALLMODE
		{
			REINSTALLMODE_REPAIR = 0x1,
			REINSTALLMODE_FILEMISSING = 0x2,
			REINSTALLMODE_FILEOLDERVERSION = 0x4,
			REINSTALLMODE_FILEEQUALVERSION = 0x8,
			REINSTALLMODE_FILEEXACT = 0x10,
			REINSTALLMODE_FILEVERIFY = 0x20,
			REINSTALLMODE_FILEREPLACE = 0x40,
			REINSTALLMODE_MACHINEDATA = 0x80,
			REINSTALLMODE_USERDATA = 0x100,
			REINSTALLMODE_SHORTCUT = 0x200,
			REINSTALLMODE_PACKAGE = 0x400
		}

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiAdvertiseProductEx(string szPackagePath, string szScriptfilePath, string szTransforms, ushort lgidLanguage, uint dwPlatform, uint dwOptions);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiAdvertiseProduct(string szPackagePath, string szScriptfilePath, string szTransforms, ushort lgidLanguage);

		/// <summary>
		/// REGDATA_APPINFO equals CLASSINFO | EXTENSIONINFO (0x80 | 0x100 = 0x180), and REGDATA
		/// adds CNFGINFO (0x180 | 0x20 = 0x1A0), so these composites already contain their parts.
		/// </summary>
		public enum SCRIPTFLAGS
		{
			SCRIPTFLAGS_CACHEINFO = 0x1,
			SCRIPTFLAGS_SHORTCUTS = 0x4,
			SCRIPTFLAGS_MACHINEASSIGN = 0x8,
			SCRIPTFLAGS_REGDATA_CNFGINFO = 0x20,
			SCRIPTFLAGS_VALIDATE_TRANSFORMS_LIST = 0x40,
			SCRIPTFLAGS_REGDATA_CLASSINFO = 0x80,
			SCRIPTFLAGS_REGDATA_EXTENSIONINFO = 0x100,
			SCRIPTFLAGS_REGDATA_APPINFO = 0x180,
			SCRIPTFLAGS_REGDATA = 0x1A0
		}

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiProcessAdvertiseScript(string szScriptFile, string szIconFolder, IntPtr hRegData, bool fShortcuts, bool fRemoveItems);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiAdvertiseScript(string szScriptFile, uint dwFlags, IntPtr phRegData, bool fRemoveItems);
		/// <summary>
		/// lpProductBuf39 needs room for 39 characters, a 38-character braced GUID plus its
		/// terminator; the name and package buffers use the capacity and ref-length pattern.
		/// </summary>
		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiGetProductInfoFromScript(string szScriptFile, StringBuilder lpProductBuf39, ref uint plgidLanguage, ref uint pdwVersion, StringBuilder lpNameBuf, ref uint pcchNameBuf, StringBuilder lpPackageBuf, ref uint pcchPackageBuf);

		/// <summary>
		/// lpBuf39 needs the same 39-character room for the returned product code.
		/// </summary>
		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiGetProductCode(string szComponent, StringBuilder lpBuf39);

		/// <summary>
		/// Returns USERINFOSTATE instead of MSI_ERROR; USERINFOSTATE_MOREDATA (-3) signals that one
		/// of the three buffers was too small.
		/// </summary>
		[DllImport("msi.dll")]
		public static extern USERINFOSTATE MsiGetUserInfo(string szProduct, StringBuilder lpUserNameBuf, ref uint pcchUserNameBuf, StringBuilder lpOrgNameBuf, ref uint pcchOrgNameBuf, StringBuilder lpSerialBuf, ref uint pcchSerialBuf);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiCollectUserInfo(string szProduct);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiApplyPatch(string szPatchPackage, string szInstallPackage, INSTALLTYPE eInstallType, string szCommandLine);

		/// <summary>
		/// Unlike the other length arguments, pcchValueBuf here is a ref int.
		/// </summary>
		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiGetPatchInfo(string szPatch, string szAttribute, StringBuilder lpValueBuf, ref int pcchValueBuf);

		/// <summary>
		/// Enumerated by index: start at 0 and add one per call until a non-success code ends the
		/// list.
		/// </summary>
		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiEnumPatches(string szProduct, uint iPatchIndex, StringBuilder lpPatchBuf, StringBuilder lpTransformsBuf, ref uint pcchTransformsBuf);

		[DllImport("msi.dll")]
		public static extern INSTALLSTATE MsiQueryFeatureState(string szProduct, string szFeature);

		[DllImport("msi.dll")]
		public static extern INSTALLSTATE MsiUseFeature(string szProduct, string szFeature);

		[DllImport("msi.dll")]
		public static extern INSTALLSTATE MsiUseFeatureEx(string szProduct, string szFeature, uint dwInstallMode, uint dwReserved);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiGetFeatureUsage(string szProduct, string szFeature, ref uint pdwUseCount, ref ushort pwDateUsed);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiConfigureFeature(string szProduct, string szFeature, INSTALLSTATE eInstallState);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiReinstallFeature(string szProduct, string szFeature, REINSTALLMODE dwReinstallMode);

		public enum INSTALLMODE
		{
			/// <summary>
			/// These go to uint dwInstallMode parameters; the cast of a negative constant needs
			/// unchecked to compile, and INSTALLMODE_EXISTING (-1) then becomes 0xFFFFFFFF.
			/// </summary>
			INSTALLMODE_NOSOURCERESOLUTION = -3,
			INSTALLMODE_NODETECTION = -2,
			INSTALLMODE_EXISTING = -1,
			INSTALLMODE_DEFAULT = 0
		}

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiProvideComponent(string szProduct, string szFeature, string szComponent, uint dwInstallMode, StringBuilder lpPathBuf, ref uint pcchPathBuf);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiProvideQualifiedComponent(string szCategory, string szQualifier, uint dwInstallMode, StringBuilder lpPathBuf, ref uint pcchPathBuf);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiProvideQualifiedComponentEx(string szCategory, string szQualifier, uint dwInstallMode, string szProduct, uint dwUnused1, uint dwUnused2, StringBuilder lpPathBuf, ref uint pcchPathBuf);

		/// <summary>
		/// Returns an INSTALLSTATE, so success shows up as a state such as INSTALLSTATE_LOCAL
		/// rather than as ERROR_SUCCESS.
		/// </summary>
		[DllImport("msi.dll")]
		public static extern INSTALLSTATE MsiGetComponentPath(string szProduct, string szComponent, StringBuilder lpPathBuf, ref uint pcchBuf);

		public enum MSIASSEMBLYINFO
		{
			MSIASSEMBLYINFO_NETASSEMBLY,
			MSIASSEMBLYINFO_WIN32ASSEMBLY
		}

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiProvideAssembly(string szAssemblyName, string szAppContext, uint dwInstallMode, MSIASSEMBLYINFO dwAssemblyInfo, StringBuilder lpPathBuf, ref uint pcchPathBuf);

		/// <summary>
		/// Call with index 0, 1, 2 and so on; lpProductBuf needs room for 39 characters.
		/// </summary>
		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiEnumProducts(uint iProductIndex, StringBuilder lpProductBuf);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiEnumRelatedProducts(string lpUpgradeCode, uint dwReserved, uint iProductIndex, StringBuilder lpProductBuf);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiEnumFeatures(string szProduct, uint iFeatureIndex, StringBuilder lpFeatureBuf, StringBuilder lpParentBuf);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiEnumComponents(uint iComponentIndex, StringBuilder lpComponentBuf);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiEnumClients(string szComponent, uint iProductIndex, StringBuilder lpProductBuf);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiEnumComponentQualifiers(string szComponent, uint iIndex, StringBuilder lpQualifierBuf, ref uint pcchQualifierBuf, StringBuilder lpApplicationDataBuf, ref uint pcchApplicationDataBuf);

		public enum USERINFOSTATE
		{
			USERINFOSTATE_MOREDATA = -3,
			USERINFOSTATE_INVALIDARG = -2,
			USERINFOSTATE_UNKNOWN = -1,
			USERINFOSTATE_ABSENT = 0,
			USERINFOSTATE_PRESENT = 1
		}

		/// <summary>
		/// Members after NOTUSED count up by one: BADCONFIG is -6, UNKNOWN -1, BROKEN 0 and
		/// ADVERTISED 1. REMOVED is then set to 1 as well, so ADVERTISED and REMOVED compare equal,
		/// and ABSENT through DEFAULT run from 2 to 5.
		/// </summary>
		public enum INSTALLSTATE
		{
			INSTALLSTATE_NOTUSED = -7,
			INSTALLSTATE_BADCONFIG,
			INSTALLSTATE_INCOMPLETE,
			INSTALLSTATE_SOURCEABSENT,
			INSTALLSTATE_MOREDATA,
			INSTALLSTATE_INVALIDARG,
			INSTALLSTATE_UNKNOWN,
			INSTALLSTATE_BROKEN,
			INSTALLSTATE_ADVERTISED,
			INSTALLSTATE_REMOVED = 1,
			INSTALLSTATE_ABSENT,
			INSTALLSTATE_LOCAL,
			INSTALLSTATE_SOURCE,
			INSTALLSTATE_DEFAULT
		}
		/// <summary>
		/// The product handle comes back through the ref argument.
		/// </summary>
		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiOpenProduct(string szProduct, ref IntPtr hProduct);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiOpenPackage(string szPackagePath, ref IntPtr hProduct);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiOpenPackageEx(string szPackagePath, uint dwOptions, ref IntPtr hProduct);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiGetProductProperty(uint hProduct, string szProperty, StringBuilder lpValueBuf, ref uint pcchValueBuf);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiVerifyPackage(string szPackagePath);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiGetFeatureInfo(uint hProduct, string szFeature, ref uint lpAttributes, StringBuilder lpTitleBuf, ref uint pcchTitleBuf, StringBuilder lpHelpBuf, ref uint pcchHelpBuf);

		/// <summary>
		/// Powers of two, tested with &amp; against the lpAttributes value from MsiGetFeatureInfo.
		/// </summary>
		public enum INSTALLFEATUREATTRIBUTE
		{
			INSTALLFEATUREATTRIBUTE_FAVORLOCAL = 1,
			INSTALLFEATUREATTRIBUTE_FAVORSOURCE = 2,
			INSTALLFEATUREATTRIBUTE_FOLLOWPARENT = 4,
			INSTALLFEATUREATTRIBUTE_FAVORADVERTISE = 8,
			INSTALLFEATUREATTRIBUTE_DISALLOWADVERTISE = 16,
			INSTALLFEATUREATTRIBUTE_NOUNSUPPORTEDADVERTISE = 32
		}

		/// <summary>
		/// Members are listed out of numeric order (1601, 1613 and 1624 sit later), which does not
		/// affect their values. A native code not listed here still arrives as its raw number cast
		/// to MSI_ERROR. ERROR_SUCCESS_REBOOT_INITIATED (1641) also reports success, so a test for
		/// ERROR_SUCCESS alone treats it as a failure.
		/// </summary>
		public enum MSI_ERROR
		{
			ERROR_SUCCESS = 0,
			ERROR_INSTALL_USEREXIT = 1602,
			ERROR_INSTALL_FAILURE = 1603,
			ERROR_INSTALL_SUSPEND = 1604,
			ERROR_UNKNOWN_PRODUCT = 1605,
			ERROR_UNKNOWN_FEATURE = 1606,
			ERROR_UNKNOWN_COMPONENT = 1607,
			ERROR_UNKNOWN_PROPERTY = 1608,
			ERROR_INVALID_HANDLE_STATE = 1609,
			ERROR_BAD_CONFIGURATION = 1610,
			ERROR_INDEX_ABSENT = 1611,
			ERROR_INSTALL_SOURCE_ABSENT = 1612,
			ERROR_PRODUCT_UNINSTALLED = 1614,
			ERROR_BAD_QUERY_SYNTAX = 1615,
			ERROR_INVALID_FIELD = 1616,
			ERROR_INSTALL_SERVICE_FAILURE = 1601,
			ERROR_INSTALL_PACKAGE_VERSION = 1613,
			ERROR_INSTALL_ALREADY_RUNNING = 1618,
			ERROR_INSTALL_PACKAGE_OPEN_FAILED = 1619,
			ERROR_INSTALL_PACKAGE_INVALID = 1620,
			ERROR_INSTALL_UI_FAILURE = 1621,
			ERROR_INSTALL_LOG_FAILURE = 1622,
			ERROR_INSTALL_LANGUAGE_UNSUPPORTED = 1623,
			ERROR_INSTALL_PACKAGE_REJECTED = 1625,
			ERROR_FUNCTION_NOT_CALLED = 1626,
			ERROR_FUNCTION_FAILED = 1627,
			ERROR_INVALID_TABLE = 1628,
			ERROR_DATATYPE_MISMATCH = 1629,
			ERROR_UNSUPPORTED_TYPE = 1630,
			ERROR_CREATE_FAILED = 1631,
			ERROR_INSTALL_TEMP_UNWRITABLE = 1632,
			ERROR_INSTALL_PLATFORM_UNSUPPORTED = 1633,
			ERROR_INSTALL_NOTUSED = 1634,
			ERROR_INSTALL_TRANSFORM_FAILURE = 1624,
			ERROR_PATCH_PACKAGE_OPEN_FAILED = 1635,
			ERROR_PATCH_PACKAGE_INVALID = 1636,
			ERROR_PATCH_PACKAGE_UNSUPPORTED = 1637,
			ERROR_PRODUCT_VERSION = 1638,
			ERROR_INVALID_COMMAND_LINE = 1639,
			ERROR_INSTALL_REMOTE_DISALLOWED = 1640,
			ERROR_SUCCESS_REBOOT_INITIATED = 1641,
			ERROR_PATCH_TARGET_NOT_FOUND = 1642,
			ERROR_PATCH_PACKAGE_REJECTED = 1643,
			ERROR_INSTALL_TRANSFORM_REJECTED = 1644,
			ERROR_INSTALL_REMOTE_PROHIBITED = 1645
		}

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiInstallMissingComponent(string szProduct, string szComponent, INSTALLSTATE eInstallState);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiInstallMissingFile(string szProduct, string szFile);

		/// <summary>
		/// Returns an INSTALLSTATE rather than MSI_ERROR, like MsiGetComponentPath.
		/// </summary>
		[DllImport("msi.dll")]
		public static extern INSTALLSTATE MsiLocateComponent(string szComponent, StringBuilder lpPathBuf, ref uint pcchBuf);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiSourceListClearAll(string szProduct, string szUserName, uint dwReserved);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiSourceListAddSource(string szProduct, string szUserName, uint dwReserved, string szSource);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiSourceListForceResolution(string szProduct, string szUserName, uint dwReserved);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiGetFileVersion(string szFilePath, StringBuilder lpVersionBuf, ref uint pcchVersionBuf, StringBuilder lpLangBuf, ref uint pcchLangBuf);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiGetFileHash(string szFilePath, uint dwOptions, IntPtr pHash);

		/// <summary>
		/// Returns a raw uint result rather than MSI_ERROR, so compare it numerically.
		/// </summary>
		[DllImport("msi.dll")]
		public static extern uint MsiGetFileSignatureInformation(string szSignedObjectPath, uint dwFlags, ref IntPtr ppcCertContext, ref byte pbHashData, ref uint pcbHashData);

		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiGetShortcutTarget(string szShortcutPath, StringBuilder szProductCode, StringBuilder szFeatureId, StringBuilder szComponentCode);

		/// <summary>
		/// The bool marshals as a 4-byte Win32 BOOL by default, which matches the native flag.
		/// </summary>
		[DllImport("msi.dll")]
		public static extern MSI_ERROR MsiIsProductElevated(string szProduct, ref bool pfElevated);

		/// <summary>
		/// NOCHANGE through FULL run from 0 to 5 by implicit numbering; the hex members are flags
		/// OR-ed onto one of them, e.g. BASIC | PROGRESSONLY = 3 | 0x40 = 0x43.
		/// </summary>
		public enum INSTALLUILEVEL
		{
			INSTALLUILEVEL_NOCHANGE,
			INSTALLUILEVEL_DEFAULT,
			INSTALLUILEVEL_NONE,
			INSTALLUILEVEL_BASIC,
			INSTALLUILEVEL_REDUCED,
			INSTALLUILEVEL_FULL,
			INSTALLUILEVEL_ENDDIALOG = 0x80,
			INSTALLUILEVEL_PROGRESSONLY = 0x40,
			INSTALLUILEVEL_HIDECANCEL = 0x20,
			INSTALLUILEVEL_SOURCERESONLY = 0x100
		}

		/// <summary>
		/// Each message type sits in the top byte (0x1000000 is 1 &lt;&lt; 24), so a handler
		/// recovers the type by masking its message value with 0xFF000000.
		/// </summary>
		public enum INSTALLMESSAGE
		{
			INSTALLMESSAGE_FATALEXIT = 0x0,
			INSTALLMESSAGE_ERROR = 0x1000000,
			INSTALLMESSAGE_WARNING = 0x2000000,
			INSTALLMESSAGE_USER = 0x3000000,
			INSTALLMESSAGE_INFO = 0x4000000,
			INSTALLMESSAGE_FILESINUSE = 0x5000000,
			INSTALLMESSAGE_RESOLVESOURCE = 0x6000000,
			INSTALLMESSAGE_OUTOFDISKSPACE = 0x7000000,
			INSTALLMESSAGE_ACTIONSTART = 0x8000000,
			INSTALLMESSAGE_ACTIONDATA = 0x9000000,
			INSTALLMESSAGE_PROGRESS = 0xA000000,
			INSTALLMESSAGE_COMMONDATA = 0xB000000,
			INSTALLMESSAGE_INITIALIZE = 0xC000000,
			INSTALLMESSAGE_TERMINATE = 0xD000000,
			INSTALLMESSAGE_SHOWDIALOG = 0xE000000
		}

		/// <summary>
		/// Bits for MsiEnableLog's dwLogMode and MsiSetExternalUI's dwMessageFilter, combined with
		/// |.
		/// </summary>
		public enum INSTALLOGMODE
		{
			INSTALLLOGMODE_FATALEXIT = 0x1,
			INSTALLLOGMODE_ERROR = 0x2,
			INSTALLLOGMODE_WARNING = 0x4,
			INSTALLLOGMODE_USER = 0x8,
			INSTALLLOGMODE_INFO = 0x10,
			INSTALLLOGMODE_RESOLVESOURCE = 0x40,
			INSTALLLOGMODE_OUTOFDISKSPACE = 0x80,
			INSTALLLOGMODE_ACTIONSTART = 0x100,
			INSTALLLOGMODE_ACTIONDATA = 0x200,
			INSTALLLOGMODE_COMMONDATA = 0x800,
			INSTALLLOGMODE_PROPERTYDUMP = 0x400,
			INSTALLLOGMODE_VERBOSE = 0x1000,
			INSTALLLOGMODE_EXTRADEBUG = 0x2000,
			INSTALLLOGMODE_PROGRESS = 0x400,
			INSTALLLOGMODE_INITIALIZE = 0x1000,
			INSTALLLOGMODE_TERMINATE = 0x2000,
			INSTALLLOGMODE_SHOWDIALOG = 0x4000
		}

		public enum INSTALLLOGATTRIBUTES
		{
			/// <summary>
			/// APPEND | FLUSHEACHLINE = 3 appends to an existing log and flushes after every line.
			/// </summary>
			INSTALLLOGATTRIBUTES_APPEND = 1,
			INSTALLLOGATTRIBUTES_FLUSHEACHLINE = 2
		}

		public enum INSTALLTYPE
		{
			/// <summary>
			/// Passed as MsiApplyPatch's eInstallType; the members run from 0 to 2 by implicit
			/// numbering.
			/// </summary>
			INSTALLTYPE_DEFAULT,
			INSTALLTYPE_NETWORK_IMAGE,
			INSTALLTYPE_SINGLE_INSTANCE
		}

		public enum INSTALLLEVEL
		{
			/// <summary>
			/// Cast to int for iInstallLevel; DEFAULT is 0, MINIMUM 1 and MAXIMUM 0xFFFF, that is
			/// 65535.
			/// </summary>
			INSTALLLEVEL_DEFAULT,
			INSTALLLEVEL_MINIMUM = 1,
			INSTALLLEVEL_MAXIMUM = 0xFFFF
		}
	}
}
