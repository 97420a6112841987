/*
 * Checks the fit library on noise-free data, where each fit must recover the generating parameters
 * exactly. Every fit follows the same order: PrepareMinimize, then Minimize, then FinishMinimize,
 * over the x values given as FitRange. The tests also check a product function's linear basis, a
 * matrix product whose shape changes, and that a fixed coefficient keeps its value.
 */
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

			// a product's basis function and a product of matrices whose shapes differ
			MulFunction product = new MulFunction();
			PolynomialFunction factor = new PolynomialFunction(1);
			factor.SetCoefficient(0, 1.0);
			factor.SetCoefficient(1, 3.0);
			product.AddOperand(new PolynomialFunction(0));
			product.AddOperand(factor);
			// The degree-0 polynomial's only basis function is 1, so the product's basis for it is
			// the other factor at x: 1 + 3·2 = 7.
			Assert.Equal(7.0, product.GetLinearBasisFunction(2.0, 0, false), 10);
			Matrix rows = new Matrix().Copy(new double[] { 1, 2, 3, 4, 5, 6 }, 2, 3);
			// The 2×3 matrix times a 3×1 column of ones gives a 2×1 result of row sums, 1+2+3 = 6
			// and 4+5+6 = 15.
			rows.Mul(new Matrix().Copy(new double[] { 1, 1, 1 }, 3, 1));
			Assert.Equal(new double[] { 6, 15 }, new double[] { rows[0, 0], rows[1, 0] });
		}

		[Fact]
		public void J24_FixedParameterStaysWhileTheOthersAreFitted()
		{
			Vector x = new Vector(20), y = new Vector(20);
			for (int i = 0; i < 20; i++)
			{
				x[i] = i;
				y[i] = 2.0 * i + 3.0 * i * i;
			}
			PolynomialFunction parabola = new PolynomialFunction(2);
			// The constant term is fixed at 0 before fitting, and the data 2x + 3x² has no
			// constant. So the fit must reach exactly 2 and 3 for the free terms while the fixed
			// one stays 0.
			Assert.True(parabola.FixParameter(0, 0.0));
			LeastSquareFit lsq = new LeastSquareFit(new StandardMetricFunction(new DiscreteFunction(x, y), parabola));
			lsq.FitRange = x;
			Assert.True(lsq.PrepareMinimize());
			lsq.Minimize();
			Assert.Equal(0.0, parabola.GetCoefficient(0), 8);
			Assert.Equal(2.0, parabola.GetCoefficient(1), 8);
			Assert.Equal(3.0, parabola.GetCoefficient(2), 8);
		}
	}
}
