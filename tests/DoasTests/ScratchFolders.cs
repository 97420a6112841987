using System;
using System.IO;

namespace DoasTests
{
	/// <summary>
	/// Gives the tests scratch folders of their own.
	/// </summary>
	public abstract class ScratchFolders
	{
		/// <summary>A scratch folder of the test's own.</summary>
		protected static string Scratch(string name)
		{
			string dir = Path.Combine(Path.GetTempPath(), "doastests", name + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}
	}
}
