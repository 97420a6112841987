using System;
using System.Reflection;

namespace DoasCore.Utils
{
	/// <summary>
	/// Creates the configuration adapters: user settings are kept in the registry (the property
	/// file where the registry store is not built), machine settings are read from the
	/// *.Machine.props file that ships beside the assembly.
	/// </summary>
	public static class ConfigurationFactory
	{
		public static IConfiguration CreateConfiguration(Assembly assemBase)
		{
			return CreateConfiguration(ConfigurationBase.CurrentUser, assemBase, false);
		}

		public static IConfiguration CreateConfiguration(Assembly assemBase, bool bVersionIndependent)
		{
			return CreateConfiguration(ConfigurationBase.CurrentUser, assemBase, bVersionIndependent);
		}

		public static IConfiguration CreateConfiguration(ConfigurationBase cbBase, Assembly assemBase)
		{
			return CreateConfiguration(cbBase, assemBase, false);
		}

		private static IConfiguration CreateConfiguration(ConfigurationBase cbBase, Assembly assemBase, bool bVersionIndependent)
		{
			if (cbBase == ConfigurationBase.LocalMachine)
				return new PropertyFileConfiguration(cbBase, assemBase, bVersionIndependent);
#if Windows
			return new Win32.Configuration(cbBase, assemBase, bVersionIndependent);
#else
			return new PropertyFileConfiguration(cbBase, assemBase, bVersionIndependent);
#endif
		}
	}
}
