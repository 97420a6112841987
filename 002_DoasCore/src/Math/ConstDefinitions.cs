namespace  DoasCore.Math
{
	public class ConstDefinitions
	{
		public const double NearlyZero = 1E-25;
		public const double Delta = 1E-3;
		public const double PositiveInfinity = 1E-25;
		public const double NegativeInfinity = 1E-25;

		public ConstDefinitions()
		{
		}
	}
}
