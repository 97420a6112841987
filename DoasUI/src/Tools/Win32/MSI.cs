/*
 * Exposes the Windows Installer functions in msi.dll to managed code as static extern P/Invoke
 * declarations, with enums for their flags and return codes and strings for product property
 * names. The class holds no state and no logic, so each call goes straight to the native library.
 * Callers pass enum values, cast to uint or int where a parameter is declared as a number, and
 * read results as ERROR, INSTALLSTATE or USERINFOSTATE values. Functions that return text fill a
 * StringBuilder whose size the caller sets up front, usually with a ref character count beside it.
 * Handles from MsiOpenProduct or MsiOpenPackage are used by MsiGetProductProperty and
 * MsiGetFeatureInfo.
 */
namespace DoasUI.Tools.Win32;

using System.Runtime.InteropServices;
using System.Text;

using global::System;

/// <summary>
/// Every member is static, so callers use it through the type name and never need an instance.
/// </summary>
public class MSI
{
	/// <summary>
	/// These are the attribute names passed as szAttribute to MsiGetProductInfo. They are plain
	/// static fields, not const, so they cannot appear in case labels or attribute arguments.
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
	/// MACHINEASSIGN is 0 and USERASSIGN is 1 by implicit numbering.
	/// </summary>
	public enum ADVERTISEFLAGS
	{
		ADVERTISEFLAGS_MACHINEASSIGN,
		ADVERTISEFLAGS_USERASSIGN
	}

	/// <summary>
	/// Each member without an explicit value is one more than the member above it, so the file
	/// order sets the codes. For example, USEREXIT = 1602 gives FAILURE 1603, SUSPEND 1604, and so
	/// on up to INSTALL_SOURCE_ABSENT 1612. A native code with no member here still converts to
	/// ERROR, but only as an unnamed number.
	/// </summary>
	public enum ERROR
	{
		ERROR_SUCCESS,
		ERROR_INSTALL_USEREXIT = 1602,
		ERROR_INSTALL_FAILURE,
		ERROR_INSTALL_SUSPEND,
		ERROR_UNKNOWN_PRODUCT,
		ERROR_UNKNOWN_FEATURE,
		ERROR_UNKNOWN_COMPONENT,
		ERROR_UNKNOWN_PROPERTY,
		ERROR_INVALID_HANDLE_STATE,
		ERROR_BAD_CONFIGURATION,
		ERROR_INDEX_ABSENT,
		ERROR_INSTALL_SOURCE_ABSENT,
		ERROR_PRODUCT_UNINSTALLED = 1614,
		ERROR_BAD_QUERY_SYNTAX,
		ERROR_INVALID_FIELD,
		/// <summary>
		/// An explicit value restarts the count. After ALREADY_RUNNING = 1618 come
		/// PACKAGE_OPEN_FAILED 1619 through LANGUAGE_UNSUPPORTED 1623. Moving or inserting an
		/// unnumbered member shifts every code that follows it.
		/// </summary>
		ERROR_INSTALL_SERVICE_FAILURE = 1601,
		ERROR_INSTALL_PACKAGE_VERSION = 1613,
		ERROR_INSTALL_ALREADY_RUNNING = 1618,
		ERROR_INSTALL_PACKAGE_OPEN_FAILED,
		ERROR_INSTALL_PACKAGE_INVALID,
		ERROR_INSTALL_UI_FAILURE,
		ERROR_INSTALL_LOG_FAILURE,
		ERROR_INSTALL_LANGUAGE_UNSUPPORTED,
		ERROR_INSTALL_PACKAGE_REJECTED = 1625,
		ERROR_FUNCTION_NOT_CALLED,
		ERROR_FUNCTION_FAILED,
		ERROR_INVALID_TABLE,
		ERROR_DATATYPE_MISMATCH,
		ERROR_UNSUPPORTED_TYPE,
		ERROR_CREATE_FAILED,
		ERROR_INSTALL_TEMP_UNWRITABLE,
		ERROR_INSTALL_PLATFORM_UNSUPPORTED,
		ERROR_INSTALL_NOTUSED,
		ERROR_INSTALL_TRANSFORM_FAILURE = 1624,
		/// <summary>
		/// From 1635 the count runs on: PATCH_PACKAGE_INVALID 1636, and so on up to
		/// INSTALL_REMOTE_PROHIBITED 1645.
		/// </summary>
		ERROR_PATCH_PACKAGE_OPEN_FAILED = 1635,
		ERROR_PATCH_PACKAGE_INVALID,
		ERROR_PATCH_PACKAGE_UNSUPPORTED,
		ERROR_PRODUCT_VERSION,
		ERROR_INVALID_COMMAND_LINE,
		ERROR_INSTALL_REMOTE_DISALLOWED,
		ERROR_SUCCESS_REBOOT_INITIATED,
		ERROR_PATCH_TARGET_NOT_FOUND,
		ERROR_PATCH_PACKAGE_REJECTED,
		ERROR_INSTALL_TRANSFORM_REJECTED,
		ERROR_INSTALL_REMOTE_PROHIBITED
	}

	/// <summary>
	/// FAVORSOURCE is 2 by implicit numbering, so each member is a single bit. MsiGetFeatureInfo
	/// writes a combination of these bits into lpAttributes.
	/// </summary>
	public enum INSTALLFEATUREATTRIBUTE
	{
		INSTALLFEATUREATTRIBUTE_FAVORLOCAL = 1,
		INSTALLFEATUREATTRIBUTE_FAVORSOURCE,
		INSTALLFEATUREATTRIBUTE_FOLLOWPARENT = 4,
		INSTALLFEATUREATTRIBUTE_FAVORADVERTISE = 8,
		INSTALLFEATUREATTRIBUTE_DISALLOWADVERTISE = 0x10,
		INSTALLFEATUREATTRIBUTE_NOUNSUPPORTEDADVERTISE = 0x20
	}

	/// <summary>
	/// DEFAULT is 0, MINIMUM 1 and MAXIMUM 65535. MsiConfigureProduct takes an int, so these need
	/// an (int) cast.
	/// </summary>
	public enum INSTALLLEVEL
	{
		INSTALLLEVEL_DEFAULT,
		INSTALLLEVEL_MINIMUM,
		INSTALLLEVEL_MAXIMUM = 0xFFFF
	}

	/// <summary>
	/// APPEND is 1 and FLUSHEACHLINE 2. They can be OR-ed together (3) for MsiEnableLog's
	/// dwLogAttributes.
	/// </summary>
	public enum INSTALLLOGATTRIBUTES
	{
		INSTALLLOGATTRIBUTES_APPEND = 1,
		INSTALLLOGATTRIBUTES_FLUSHEACHLINE
	}

	/// <summary>
	/// The message type sits in the top byte. For example, PROGRESS 0xA000000 &gt;&gt; 24 gives
	/// type 10.
	/// </summary>
	public enum INSTALLMESSAGE
	{
		INSTALLMESSAGE_FATALEXIT,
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
	/// Values run -3, -2, -1, 0. Negative values cast to uint in a constant expression need
	/// unchecked, or the compiler reports an overflow.
	/// </summary>
	public enum INSTALLMODE
	{
		INSTALLMODE_NOSOURCERESOLUTION = -3,
		INSTALLMODE_NODETECTION,
		INSTALLMODE_EXISTING,
		INSTALLMODE_DEFAULT
	}

	/// <summary>
	/// Each bit is 1 shifted left by the matching INSTALLMESSAGE type. ERROR is type 1, so 1
	/// &lt;&lt; 1 = 2. PROGRESS is type 10, so 1 &lt;&lt; 10 = 0x400.
	/// </summary>
	public enum INSTALLOGMODE
	{
		INSTALLLOGMODE_FATALEXIT = 1,
		INSTALLLOGMODE_ERROR = 2,
		INSTALLLOGMODE_WARNING = 4,
		INSTALLLOGMODE_USER = 8,
		INSTALLLOGMODE_INFO = 0x10,
		INSTALLLOGMODE_RESOLVESOURCE = 0x40,
		INSTALLLOGMODE_OUTOFDISKSPACE = 0x80,
		INSTALLLOGMODE_ACTIONSTART = 0x100,
		INSTALLLOGMODE_ACTIONDATA = 0x200,
		INSTALLLOGMODE_COMMONDATA = 0x800,
		/// <summary>
		/// PROPERTYDUMP and PROGRESS share 0x400, VERBOSE and INITIALIZE share 0x1000, and
		/// EXTRADEBUG and TERMINATE share 0x2000. Setting one of these bits sets both names, and
		/// ToString may show either.
		/// </summary>
		INSTALLLOGMODE_PROPERTYDUMP = 0x400,
		INSTALLLOGMODE_VERBOSE = 0x1000,
		INSTALLLOGMODE_EXTRADEBUG = 0x2000,
		INSTALLLOGMODE_PROGRESS = 0x400,
		INSTALLLOGMODE_INITIALIZE = 0x1000,
		INSTALLLOGMODE_TERMINATE = 0x2000,
		INSTALLLOGMODE_SHOWDIALOG = 0x4000
	}

	/// <summary>
	/// Implicit numbering from -7 gives BADCONFIG -6 through UNKNOWN -1, BROKEN 0 and ADVERTISED 1.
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
		/// <summary>
		/// REMOVED is also 1, the same as ADVERTISED. A switch cannot list both as cases, and a
		/// returned 1 matches both names.
		/// </summary>
		INSTALLSTATE_REMOVED = 1,
		INSTALLSTATE_ABSENT = 2,
		INSTALLSTATE_LOCAL = 3,
		INSTALLSTATE_SOURCE = 4,
		INSTALLSTATE_DEFAULT = 5
	}

	public enum INSTALLTYPE
	{
		INSTALLTYPE_DEFAULT,
		INSTALLTYPE_NETWORK_IMAGE,
		INSTALLTYPE_SINGLE_INSTANCE
	}

	/// <summary>
	/// Base levels 0 to 5 take the low bits and the flags below are OR-ed onto them. For example,
	/// BASIC | PROGRESSONLY = 3 | 0x40 = 0x43.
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

	public enum MSIASSEMBLYINFO
	{
		MSIASSEMBLYINFO_NETASSEMBLY,
		MSIASSEMBLYINFO_WIN32ASSEMBLY
	}

	/// <summary>
	/// Each member is a single bit, so modes combine. For example, FILEOLDERVERSION | MACHINEDATA |
	/// USERDATA | SHORTCUT = 4 | 0x80 | 0x100 | 0x200 = 0x384.
	/// </summary>
	public enum REINSTALLMODE
	{
		REINSTALLMODE_REPAIR = 1,
		REINSTALLMODE_FILEMISSING = 2,
		REINSTALLMODE_FILEOLDERVERSION = 4,
		REINSTALLMODE_FILEEQUALVERSION = 8,
		REINSTALLMODE_FILEEXACT = 0x10,
		REINSTALLMODE_FILEVERIFY = 0x20,
		REINSTALLMODE_FILEREPLACE = 0x40,
		REINSTALLMODE_MACHINEDATA = 0x80,
		REINSTALLMODE_USERDATA = 0x100,
		REINSTALLMODE_SHORTCUT = 0x200,
		REINSTALLMODE_PACKAGE = 0x400
	}

	/// <summary>
	/// MsiAdvertiseScript takes dwFlags as uint, so these values need a cast.
	/// </summary>
	public enum SCRIPTFLAGS
	{
		SCRIPTFLAGS_CACHEINFO = 1,
		SCRIPTFLAGS_SHORTCUTS = 4,
		SCRIPTFLAGS_MACHINEASSIGN = 8,
		SCRIPTFLAGS_REGDATA_CNFGINFO = 0x20,
		SCRIPTFLAGS_VALIDATE_TRANSFORMS_LIST = 0x40,
		SCRIPTFLAGS_REGDATA_CLASSINFO = 0x80,
		SCRIPTFLAGS_REGDATA_EXTENSIONINFO = 0x100,
		/// <summary>
		/// APPINFO 0x180 is CLASSINFO 0x80 | EXTENSIONINFO 0x100. REGDATA 0x1A0 adds CNFGINFO 0x20
		/// to that.
		/// </summary>
		SCRIPTFLAGS_REGDATA_APPINFO = 0x180,
		SCRIPTFLAGS_REGDATA = 0x1A0
	}

	/// <summary>
	/// Values run -3 for MOREDATA through 1 for PRESENT.
	/// </summary>
	public enum USERINFOSTATE
	{
		USERINFOSTATE_MOREDATA = -3,
		USERINFOSTATE_INVALIDARG,
		USERINFOSTATE_UNKNOWN,
		USERINFOSTATE_ABSENT,
		USERINFOSTATE_PRESENT
	}

	/// <summary>
	/// Returns the UI level that was in force before the call, so a caller can restore it when
	/// finished.
	/// </summary>
	[DllImport("msi.dll")]
	public static extern INSTALLUILEVEL MsiSetInternalUI(INSTALLUILEVEL dwUILevel, IntPtr pHWND);

	/// <summary>
	/// puiHandler must be a native callback pointer, for example from
	/// Marshal.GetFunctionPointerForDelegate. Keep the delegate referenced while the handler is
	/// installed, or the garbage collector may reclaim it. dwMessageFilter takes INSTALLOGMODE bits
	/// cast to uint. The return value is the handler that was set before.
	/// </summary>
	[DllImport("msi.dll")]
	public static extern IntPtr MsiSetExternalUI(IntPtr puiHandler, uint dwMessageFilter, IntPtr pvContext);

	/// <summary>
	/// Both flag parameters take enum values cast to uint. For example, ERROR | WARNING with APPEND
	/// gives dwLogMode 2 | 4 = 6 and dwLogAttributes 1.
	/// </summary>
	[DllImport("msi.dll")]
	public static extern ERROR MsiEnableLog(uint dwLogMode, string szLogFile, uint dwLogAttributes);

	/// <summary>
	/// For example, DEFAULT (5) means the product is installed for the current user, and UNKNOWN
	/// (-1) means it is neither advertised nor installed.
	/// </summary>
	[DllImport("msi.dll")]
	public static extern INSTALLSTATE MsiQueryProductState(string szProduct);

	/// <summary>
	/// Before the call, pcchValueBuf holds the builder's capacity in characters. After it, the
	/// count holds the value's length without the terminator. If the buffer is too small, the call
	/// returns ERROR_MORE_DATA (234), which arrives here as an unnamed number. Raise the capacity
	/// to the count plus one and call again. With no CharSet given, strings are marshalled as ANSI.
	/// </summary>
	[DllImport("msi.dll")]
	public static extern ERROR MsiGetProductInfo(string szProduct, string szAttribute, StringBuilder lpValueBuf, ref uint pcchValueBuf);

	/// <summary>
	/// szCommandLine carries space-separated PROPERTY=value pairs. A reboot-required result, 3010,
	/// also comes back as an unnamed ERROR number.
	/// </summary>
	[DllImport("msi.dll")]
	public static extern ERROR MsiInstallProduct(string szPackagePath, string szCommandLine);

	/// <summary>
	/// For example, passing INSTALLSTATE_ABSENT (2) with (int)INSTALLLEVEL_DEFAULT (0) asks for the
	/// product's removal.
	/// </summary>
	[DllImport("msi.dll")]
	public static extern ERROR MsiConfigureProduct(string szProduct, int iInstallLevel, INSTALLSTATE eInstallState);

	[DllImport("msi.dll")]
	public static extern ERROR MsiConfigureProductEx(string szProduct, int iInstallLevel, INSTALLSTATE eInstallState, string szCommandLine);

	[DllImport("msi.dll")]
	public static extern ERROR MsiReinstallProduct(string szProduct, REINSTALLMODE szReinstallMode);

	[DllImport("msi.dll")]
	public static extern ERROR MsiAdvertiseProductEx(string szPackagePath, string szScriptfilePath, string szTransforms, uint lgidLanguage, uint dwPlatform, uint dwOptions);

	[DllImport("msi.dll")]
	public static extern ERROR MsiAdvertiseProduct(string szPackagePath, string szScriptfilePath, string szTransforms, uint lgidLanguage);

	/// <summary>
	/// Both bool parameters are marshalled by default as 4-byte Win32 BOOL values.
	/// </summary>
	[DllImport("msi.dll")]
	public static extern ERROR MsiProcessAdvertiseScript(string szScriptFile, string szIconFolder, IntPtr hRegData, bool fShortcuts, bool fRemoveItems);

	/// <summary>
	/// dwFlags takes SCRIPTFLAGS values cast to uint, such as (uint)SCRIPTFLAGS_REGDATA = 0x1A0.
	/// </summary>
	[DllImport("msi.dll")]
	public static extern ERROR MsiAdvertiseScript(string szScriptFile, uint dwFlags, IntPtr phRegData, bool fRemoveItems);

	[DllImport("msi.dll")]
	public static extern ERROR MsiGetProductInfoFromScript(string szScriptFile, StringBuilder lpProductBuf39, ref uint plgidLanguage, ref uint pdwVersion, StringBuilder lpNameBuf, ref uint pcchNameBuf, StringBuilder lpPackageBuf, ref uint pcchPackageBuf);

	/// <summary>
	/// Give lpBuf39 a capacity of at least 39 characters: a braced GUID product code is 38
	/// characters plus the terminator.
	/// </summary>
	[DllImport("msi.dll")]
	public static extern ERROR MsiGetProductCode(string szComponent, StringBuilder lpBuf39);

	/// <summary>
	/// Reports through USERINFOSTATE, not ERROR. MOREDATA (-3) means a buffer was too small, and
	/// its count then holds the length needed.
	/// </summary>
	[DllImport("msi.dll")]
	public static extern USERINFOSTATE MsiGetUserInfo(string szProduct, StringBuilder lpUserNameBuf, ref uint pcchUserNameBuf, StringBuilder lpOrgNameBuf, ref uint pcchOrgNameBuf, StringBuilder lpSerialBuf, ref uint pcchSerialBuf);

	[DllImport("msi.dll")]
	public static extern ERROR MsiCollectUserInfo(string szProduct);

	[DllImport("msi.dll")]
	public static extern ERROR MsiApplyPatch(string szPatchPackage, string szInstallPackage, INSTALLTYPE eInstallType, string szCommandLine);

	[DllImport("msi.dll")]
	public static extern ERROR MsiGetPatchInfo(string szPatch, string szAttribute, StringBuilder lpValueBuf, ref int pcchValueBuf);

	/// <summary>
	/// lpPatchBuf takes a 39-character patch code. pcchTransformsBuf follows the same in/out count
	/// rule as MsiGetProductInfo.
	/// </summary>
	[DllImport("msi.dll")]
	public static extern ERROR MsiEnumPatches(string szProduct, uint iPatchIndex, StringBuilder lpPatchBuf, StringBuilder lpTransformsBuf, ref uint pcchTransformsBuf);

	[DllImport("msi.dll")]
	public static extern INSTALLSTATE MsiQueryFeatureState(string szProduct, string szFeature);

	[DllImport("msi.dll")]
	public static extern INSTALLSTATE MsiUseFeature(string szProduct, string szFeature);

	[DllImport("msi.dll")]
	public static extern INSTALLSTATE MsiUseFeatureEx(string szProduct, string szFeature, uint dwInstallMode, uint dwReserved);

	[DllImport("msi.dll")]
	public static extern ERROR MsiGetFeatureUsage(string szProduct, string szFeature, ref uint pdwUseCount, ref ushort pwDateUsed);

	[DllImport("msi.dll")]
	public static extern ERROR MsiConfigureFeature(string szProduct, string szFeature, INSTALLSTATE eInstallState);

	[DllImport("msi.dll")]
	public static extern ERROR MsiReinstallFeature(string szProduct, string szFeature, REINSTALLMODE dwReinstallMode);

	/// <summary>
	/// dwInstallMode takes an INSTALLMODE value cast to uint. For example, INSTALLMODE_EXISTING
	/// (-1) becomes 0xFFFFFFFF and needs unchecked as a constant.
	/// </summary>
	[DllImport("msi.dll")]
	public static extern ERROR MsiProvideComponent(string szProduct, string szFeature, string szComponent, uint dwInstallMode, StringBuilder lpPathBuf, ref uint pcchPathBuf);

	[DllImport("msi.dll")]
	public static extern ERROR MsiProvideQualifiedComponent(string szCategory, string szQualifier, uint dwInstallMode, StringBuilder lpPathBuf, ref uint pcchPathBuf);

	[DllImport("msi.dll")]
	public static extern ERROR MsiProvideQualifiedComponentEx(string szCategory, string szQualifier, uint dwInstallMode, string szProduct, uint dwUnused1, uint dwUnused2, StringBuilder lpPathBuf, ref uint pcchPathBuf);

	/// <summary>
	/// A usable path comes back with LOCAL (3) or SOURCE (4). Other states mean there is no usable
	/// path in the buffer.
	/// </summary>
	[DllImport("msi.dll")]
	public static extern INSTALLSTATE MsiGetComponentPath(string szProduct, string szComponent, StringBuilder lpPathBuf, ref uint pcchBuf);

	[DllImport("msi.dll")]
	public static extern ERROR MsiProvideAssembly(string szAssemblyName, string szAppContext, uint dwInstallMode, MSIASSEMBLYINFO dwAssemblyInfo, StringBuilder lpPathBuf, ref uint pcchPathBuf);

	/// <summary>
	/// Start at index 0 and add one per call until the call returns ERROR_NO_MORE_ITEMS (259), an
	/// unnamed value here. Each call fills a 39-character product code.
	/// </summary>
	[DllImport("msi.dll")]
	public static extern ERROR MsiEnumProducts(uint iProductIndex, StringBuilder lpProductBuf);

	[DllImport("msi.dll")]
	public static extern ERROR MsiEnumRelatedProducts(string lpUpgradeCode, uint dwReserved, uint iProductIndex, StringBuilder lpProductBuf);

	[DllImport("msi.dll")]
	public static extern ERROR MsiEnumFeatures(string szProduct, uint iFeatureIndex, StringBuilder lpFeatureBuf, StringBuilder lpParentBuf);

	[DllImport("msi.dll")]
	public static extern ERROR MsiEnumComponents(uint iComponentIndex, StringBuilder lpComponentBuf);

	[DllImport("msi.dll")]
	public static extern ERROR MsiEnumClients(string szComponent, uint iProductIndex, StringBuilder lpProductBuf);

	[DllImport("msi.dll")]
	public static extern ERROR MsiEnumComponentQualifiers(string szComponent, uint iIndex, StringBuilder lpQualifierBuf, ref uint pcchQualifierBuf, StringBuilder lpApplicationDataBuf, ref uint pcchApplicationDataBuf);

	/// <summary>
	/// On success, hProduct receives an installer handle that MsiGetProductProperty and
	/// MsiGetFeatureInfo read from. Under the Windows Installer API it must be released with
	/// MsiCloseHandle.
	/// </summary>
	[DllImport("msi.dll")]
	public static extern ERROR MsiOpenProduct(string szProduct, ref IntPtr hProduct);

	[DllImport("msi.dll")]
	public static extern ERROR MsiOpenPackage(string szPackagePath, ref IntPtr hProduct);

	[DllImport("msi.dll")]
	public static extern ERROR MsiOpenPackageEx(string szPackagePath, uint dwOptions, ref IntPtr hProduct);

	/// <summary>
	/// hProduct must come from MsiOpenProduct, MsiOpenPackage or MsiOpenPackageEx. The buffer count
	/// works as described for MsiGetProductInfo.
	/// </summary>
	[DllImport("msi.dll")]
	public static extern ERROR MsiGetProductProperty(IntPtr hProduct, string szProperty, StringBuilder lpValueBuf, ref uint pcchValueBuf);

	[DllImport("msi.dll")]
	public static extern ERROR MsiVerifyPackage(string szPackagePath);

	[DllImport("msi.dll")]
	public static extern ERROR MsiGetFeatureInfo(IntPtr hProduct, string szFeature, ref uint lpAttributes, StringBuilder lpTitleBuf, ref uint pcchTitleBuf, StringBuilder lpHelpBuf, ref uint pcchHelpBuf);

	[DllImport("msi.dll")]
	public static extern ERROR MsiInstallMissingComponent(string szProduct, string szComponent, INSTALLSTATE eInstallState);

	[DllImport("msi.dll")]
	public static extern ERROR MsiInstallMissingFile(string szProduct, string szFile);

	[DllImport("msi.dll")]
	public static extern INSTALLSTATE MsiLocateComponent(string szComponent, StringBuilder lpPathBuf, ref uint pcchBuf);

	[DllImport("msi.dll")]
	public static extern ERROR MsiSourceListClearAll(string szProduct, string szUserName, uint dwReserved);

	[DllImport("msi.dll")]
	public static extern ERROR MsiSourceListAddSource(string szProduct, string szUserName, uint dwReserved, string szSource);

	[DllImport("msi.dll")]
	public static extern ERROR MsiSourceListForceResolution(string szProduct, string szUserName, uint dwReserved);

	[DllImport("msi.dll")]
	public static extern ERROR MsiGetFileVersion(string szFilePath, StringBuilder lpVersionBuf, ref uint pcchVersionBuf, StringBuilder lpLangBuf, ref uint pcchLangBuf);

	/// <summary>
	/// pHash must point to unmanaged memory holding an MSIFILEHASHINFO structure. The caller sets
	/// its size field before the call.
	/// </summary>
	[DllImport("msi.dll")]
	public static extern ERROR MsiGetFileHash(string szFilePath, uint dwOptions, IntPtr pHash);

	[DllImport("msi.dll")]
	public static extern IntPtr MsiGetFileSignatureInformation(string szSignedObjectPath, uint dwFlags, ref IntPtr ppcCertContext, ref byte pbHashData, ref uint pcbHashData);

	[DllImport("msi.dll")]
	public static extern ERROR MsiGetShortcutTarget(string szShortcutPath, StringBuilder szProductCode, StringBuilder szFeatureId, StringBuilder szComponentCode);

	/// <summary>
	/// The ref bool is marshalled as a 4-byte Win32 BOOL, which matches the native output
	/// parameter.
	/// </summary>
	[DllImport("msi.dll")]
	public static extern ERROR MsiIsProductElevated(string szProduct, ref bool pfElevated);
}
