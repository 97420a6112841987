using System;

namespace DoasCore.Math.Fit
{
	/// <summary>
	/// A polynomial y = c0 + c1*x + ... + cn*x^n. Its coefficients, in ascending powers, are its
	/// linear parameters; order -1 is no polynomial at all (no parameters, value 0).
	/// </summary>
	[Serializable]
	public class PolynomialFunction : ParamFunction
	{
		public PolynomialFunction(int iOrder)
		{
			mLinearParams.Size = System.Math.Max(iOrder + 1, 0);
			mLinearParams.Parameter = new Vector(mLinearParams.Size);
		}

		/// <summary>The order of the polynomial, -1 for none.</summary>
		public int Order
		{
			get { return mLinearParams.FullParameterSize - 1; }
		}

		public double GetCoefficient(int iIndex)
		{
			return mLinearParams.FullParameter[iIndex];
		}

		public double GetCoefficientError(int iIndex)
		{
			return mLinearParams.FullParameterError[iIndex];
		}

		public void SetCoefficient(int iIndex, double fValue)
		{
			mLinearParams.SetParameter(iIndex, fValue);
		}

		public override double GetValue(double fXValue)
		{
			if (Order < 0)
				return 0.0;
			return mLinearParams.FullParameter.CalcPoly(fXValue);
		}

		public override double GetSlope(double fXValue)
		{
			return mLinearParams.FullParameter.CalcPolySlope(fXValue);
		}

		/// <summary>
		/// The basis function of coefficient k is x^k.
		/// </summary>
		public override double GetLinearBasisFunction(double fXValue, int iParamID, bool bFixedID)
		{
			int iPower = bFixedID ? mLinearParams.GetFixed2FullParameterIndex(iParamID) : iParamID;
			return System.Math.Pow(fXValue, iPower);
		}
	}
}
