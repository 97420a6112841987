/*
 * Models the constant function y = ConstValue for the fitting code: the value is the constant at
 * every x and the slope is zero. The vector forms write into the caller's target vector and return
 * that same vector instead of allocating a new one.
 */
using System;

namespace DoasCore.Math.Fit
{
	public class ConstFunction : ParamFunction
	{
		protected double fValue;

		public ConstFunction() {}
		public ConstFunction(double fConst)
		{
			this.ConstValue = fConst;
		}

		public double ConstValue
		{
			get { return fValue;}
			set { fValue = value;}
		}

		public override double GetValue(double fXValue)
		{
			return fValue;
		}

		public override Vector GetValues(Vector vXValues, Vector vYTargetVector)
		{
			vYTargetVector.Wedge(fValue, 0.0);
			return vYTargetVector;
		}

		public override double GetSlope(double fXValue)
		{
			return 0.0;
		}

		public override Vector GetSlopes(Vector vXValues, Vector vSlopeVector)
		{
			vSlopeVector.Zero();
			return vSlopeVector;
		}

		/// <summary>
		/// This function has no linear parameters, so every basis function is zero.
		/// </summary>
		public override double GetLinearBasisFunction(double fXValue, int iParamID, bool bFixedID)
		{
			return 0.0;
		}
	}
}
