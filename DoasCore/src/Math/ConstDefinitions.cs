/*
 * Shared numeric constants: a near-zero threshold, a small step size, and both double infinities.
 */
namespace  DoasCore.Math
{
	public class ConstDefinitions
	{
		public const double NearlyZero = 1E-25;
		public const double Delta = 1E-3;
		public const double PositiveInfinity = double.PositiveInfinity;
		public const double NegativeInfinity = double.NegativeInfinity;

		public ConstDefinitions()
		{
		}
	}
}
