/*
 * Evaluates exp(f) for a wrapped function f and supplies its derivatives by the chain rule. Each
 * operand derivative, with respect to x or to one of its parameters, is multiplied by exp(f) at
 * the same point. Parameters come from the base wrapper, which exposes all of the operand's
 * parameters as nonlinear ones.
 */
using System;
using System.Runtime.Serialization.Formatters.Soap;
using ICSharpCode.SharpZipLib.Zip;

namespace DoasCore.Math.Fit
{
	///<summary>Calculates the natural exponent of the function given in the constructor.
	///All Parameters of the operand are considered as Nonlinear Parameters.</summary>
	public class ExpFunction : NonlinearParameterFunction
	{
		public ExpFunction(ParamFunction pfOp) : base(pfOp)
		{
		}

		public override double GetValue(double fXValue)
		{
			return System.Math.Exp(base.GetValue(fXValue));
		}

		public override Vector GetValues (Vector vXData, Vector vYData)
		{
			// Fills vYData with the operand's values, then calls Exp on it through a DOASVector
			// wrapper and returns vYData itself.
			base.GetValues(vXData, vYData);
			DOASVector doasVec = new DOASVector();
			doasVec.Attach(vYData);
			doasVec.Exp();
			return vYData;
		}

		public override double GetSlope (double fXValue)
		{
			return pfOperand.GetSlope(fXValue) * System.Math.Exp(pfOperand.GetValue(fXValue));
		}

		public override Vector GetSlopes(Vector vXValues, Vector vSlopes)
		{
			pfOperand.GetSlopes (vXValues, vSlopes);
			Vector vFncs = new Vector(vSlopes.Size);
			pfOperand.GetValues(vXValues, vFncs);
			
			for (int i=0; i<vSlopes.Size; i++)
			{
			   vSlopes[i] = vSlopes[i] * System.Math.Exp(vFncs[i]);
			}
			return vSlopes;
		}

		public override double GetNonlinearPenalty (double fChiSquare)
		{
			return base.GetNonlinearPenalty (fChiSquare);
		}

		public override double GetNonlinearParamSlope (double fXValue, int iParamID, bool bFixedID)
		{
			// Parameter IDs follow the combined vector: the operand's linear parameters first,
			// then its nonlinear ones. With 2 linear operand parameters, ID 3 is operand nonlinear
			// parameter 1. A linear parameter's derivative is its basis function.
			double f = pfOperand.GetValue(fXValue);
			int iSize = bFixedID ? pfOperand.LinearParameterVector.Size :
				pfOperand.LinearParameterVector.FullParameterSize;
			double fSlope;
			if (iParamID < iSize)
			{
				fSlope = pfOperand.GetLinearBasisFunction(fXValue, iParamID, bFixedID);
			}
			else
			{
				fSlope = pfOperand.GetNonlinearParamSlope(fXValue, iParamID-iSize, bFixedID);
			}

			return (fSlope * System.Math.Exp(f));
		}

		public override Vector GetNonlinearParamSlopes(Vector vXValues, Vector vSlopes,
			int iParamID, bool bFixedID)
		{
			Vector vOperandFuncs = new Vector(vXValues.Size);
			pfOperand.GetValues(vXValues, vOperandFuncs);
			int iSize = bFixedID ? pfOperand.LinearParameterVector.Size : 
				pfOperand.LinearParameterVector.FullParameterSize;

			if (iParamID < iSize)
			{
				pfOperand.GetLinearBasisFunctions(vXValues, vSlopes, iParamID, bFixedID);
			}
			else
			{
				pfOperand.GetNonlinearParamSlopes(vXValues, vSlopes, iParamID-iSize, bFixedID);
			}

			for (int i=0; i<vXValues.Size; i++)
			{
				vSlopes[i] = vSlopes[i] * System.Math.Exp(vOperandFuncs[i]);
			}
			return vSlopes;
		}

		/// <summary>
		/// This function has no linear parameters, so its whole value is added to vB as a fixed
		/// offset.
		/// </summary>
		public override Vector GetLinearOffset(Vector vXValues, Vector vB)
		{
			Vector vVal = new Vector(vB.Size);
			GetValues(vXValues, vVal);
			vB.Add(vVal);
			return vB;
		}
	}
}
