using System;
using DoasCore.Math;
using DoasCore.Math.Fit;
using Xunit;

namespace DoasTests
{
	public class FitTests
	{
		[Fact]
		public void J22_LeastSquaresAndLevenbergMarquardt()
		{
			Vector x = new Vector(50), y = new Vector(50);
			for (int i = 0; i < 50; i++)
			{
				x[i] = i;
				y[i] = 3.0 + 0.25 * i;
			}
			PolynomialFunction line = new PolynomialFunction(1);
			LeastSquareFit lsq = new LeastSquareFit(new StandardMetricFunction(new DiscreteFunction(x, y), line));
			lsq.FitRange = x;
			Assert.True(lsq.PrepareMinimize());
			lsq.Minimize();
			Assert.True(lsq.FinishMinimize());
			Assert.Equal(3.0, line.GetCoefficient(0), 8);
			Assert.Equal(0.25, line.GetCoefficient(1), 8);

			for (int i = 0; i < 50; i++)
				y[i] = 2.0 * Math.Exp(-0.5 * (i - 20.0) * (i - 20.0) / 16.0);
			GaussFunction gauss = new GaussFunction(false);
			gauss.Center = 18;
			gauss.Sigma = 3;
			Fit fit = new StandardFit(new StandardMetricFunction(new DiscreteFunction(x, y), gauss));
			fit.FitRange = x;
			Assert.True(fit.PrepareMinimize());
			Assert.True(fit.Minimize());
			Assert.True(fit.FinishMinimize());
			Assert.Equal(20.0, gauss.Center, 4);
			Assert.Equal(4.0, gauss.Sigma, 4);
			Assert.Equal(2.0, gauss.Scale, 4);
			Assert.True(fit.ChiSquare < 1e-8);
		}
	}
}
