/*
 * License that only carries the key string it was given and reports it back; Dispose releases
 * nothing.
 */
namespace DoasCore.Licensing
{
	using System.ComponentModel;

	public class ValidLicense : License
	{
		protected string key;
		
		public ValidLicense(string key)
		{
			this.key = key;
		}
		
		public override string LicenseKey
		{
			get
			{
				return key;
			}
		}
		
		public override void Dispose()
		{
		}
	}
}
