using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DoasCore.Device
{
	/// <summary>
	/// Finds the type of a driver by its ProgID. Where the runtime has no unmanaged activation
	/// (Mono), the ProgID resolves to a .NET class in the program's folder that carries the same
	/// [ProgId], so such a class plugs in for the COM driver.
	/// </summary>
	public static class ComType
	{
		private static Dictionary<string, Type> managedTypes;

		public static Type FromProgID(string szProgID)
		{
			try
			{
				return Type.GetTypeFromProgID(szProgID);
			}
			catch (NotImplementedException)
			{
				Type type;
				ManagedTypes().TryGetValue(szProgID, out type);
				return type;
			}
		}

		private static Dictionary<string, Type> ManagedTypes()
		{
			lock (typeof(ComType))
			{
				if (managedTypes == null)
				{
					managedTypes = new Dictionary<string, Type>();
					string szFolder = Path.GetDirectoryName(typeof(ComType).Assembly.Location);
					foreach (string szFile in Directory.GetFiles(szFolder, "*.dll"))
					{
						try
						{
							foreach (Type type in Assembly.LoadFrom(szFile).GetExportedTypes())
								foreach (ProgIdAttribute progId in type.GetCustomAttributes(typeof(ProgIdAttribute), false))
									managedTypes[progId.Value] = type;
						}
						catch (Exception)
						{
							// not an assembly, or one that cannot be loaded here
						}
					}
				}
				return managedTypes;
			}
		}
	}
}
