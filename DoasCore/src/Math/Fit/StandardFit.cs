using System;

namespace DoasCore.Math.Fit
{
	/// <summary>
	/// The standard minimizer: linear least squares for the linear parameters inside a
	/// Levenberg-Marquardt loop for the nonlinear ones.
	/// </summary>
	[Serializable]
	public class StandardFit : Fit
	{
		public StandardFit(ParamFunction pfModel)
			: base(pfModel, new LeastSquareFit(pfModel), new LevenbergMarquardtFit(pfModel))
		{
		}
	}
}
