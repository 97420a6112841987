/*
 * Wraps one ParamFunction and presents all of its parameters, linear and nonlinear, as its own
 * nonlinear parameters, with no linear parameters of its own. Values and slopes pass straight
 * through to the operand; subclasses such as LnFunction transform them. The combined vector holds
 * the operand's linear parameters followed by its nonlinear ones. The setters for parameters,
 * covariance, correlation and errors split incoming data back along that same boundary. Reset
 * methods reset the operand first and then rebuild both parameter sets from it.
 */
using System;
using System.Runtime.Serialization.Formatters.Soap;
using ICSharpCode.SharpZipLib.Zip;
using DoasCore;

namespace DoasCore.Math.Fit
{
	public class NonlinearParameterFunction : ParamFunction
	{
		protected ParamFunction pfOperand;

		public NonlinearParameterFunction(ParamFunction pfOp)
		{
			// Assigned before the two Build calls, because both of them read the operand.
			pfOperand = pfOp;
			BuildLinearParameter();
			BuildNonlinearParameter();
		}

		public override double GetValue (double fXValue)
		{
			return pfOperand.GetValue(fXValue);
		}

		public override Vector GetValues(Vector vXValue, Vector vYValues)
		{
			return pfOperand.GetValues(vXValue, vYValues);
		}

		public override double GetSlope (double fXValue)
		{
			return pfOperand.GetSlope (fXValue);
		}

		public override Vector GetSlopes(Vector vXData, Vector vYData)
		{
			return pfOperand.GetSlopes(vXData, vYData);
		}

		/// <summary>
		/// This function has no linear parameters, so every basis function is zero.
		/// </summary>
		public override double GetLinearBasisFunction(double fXValue, int iParamID, bool bFixedID)
		{
			return 0.0;
		}

		public override Vector NonlinearParameter
		{

			get { return base.NonlinearParameter; }
			set
			{
				// The combined vector is split at the operand's linear count. With 2 linear and 3
				// nonlinear operand parameters, entries 0-1 go to its linear parameters and
				// entries 2-4 to its nonlinear ones. An empty part is skipped.
				base.NonlinearParameter = value;
				int iSizeLinOperand = pfOperand.LinearParameter.Size;
				if (iSizeLinOperand > 0)
				{
					pfOperand.LinearParameter = value.SubVector(0, iSizeLinOperand);
				}
				int iSizeNonlinOperand = pfOperand.NonlinearParameter.Size;
				if (iSizeNonlinOperand > 0)
				{
					pfOperand.NonlinearParameter = value.SubVector(iSizeLinOperand, iSizeNonlinOperand);
				}
			}
		}

		public override Matrix NonlinearCovarMatrix
		{
			get { return base.NonlinearCovarMatrix; }
			set
			{
				// Only the two diagonal blocks are handed down; covariances between the operand's
				// linear and nonlinear parameters remain only in this object's full matrix.
				base.NonlinearCovarMatrix = value;
				int iSizeLinOperand = pfOperand.LinearParameter.Size;
				if (iSizeLinOperand > 0)
				{
					pfOperand.LinearCovarMatrix = value.SubMatrix(0, 0, iSizeLinOperand, iSizeLinOperand);
				}
				int iSizeNonlinOperand = pfOperand.NonlinearParameter.Size;
				if (iSizeNonlinOperand > 0)
				{
					pfOperand.NonlinearCovarMatrix = value.SubMatrix(iSizeLinOperand, iSizeLinOperand, iSizeNonlinOperand, iSizeNonlinOperand);
				}
			}
		}

		public override Matrix NonlinearCorrelMatrix
		{
			get { return base.NonlinearCorrelMatrix; }
			set
			{
				base.NonlinearCorrelMatrix = value;
				int iSizeLinOperand = pfOperand.LinearParameter.Size;
				if (iSizeLinOperand > 0)
				{
					pfOperand.LinearCorrelMatrix = value.SubMatrix(0, 0, iSizeLinOperand, iSizeLinOperand);
				}
				int iSizeNonlinOperand = pfOperand.NonlinearParameter.Size;
				if (iSizeNonlinOperand > 0)
				{
					pfOperand.NonlinearCorrelMatrix = value.SubMatrix(iSizeLinOperand, iSizeLinOperand, iSizeNonlinOperand, iSizeNonlinOperand);
				}
			}
		}

		public override Vector NonlinearError
		{
			get { return base.NonlinearError; }
			set
			{
				base.NonlinearError = value;
				int iSizeLinOperand = pfOperand.LinearParameter.Size;
				if (iSizeLinOperand > 0)
				{

					// Errors follow the same split as the parameter vector, so each operand
					// parameter gets the entry at its position in the combined layout.
					pfOperand.LinearError = value.SubVector(0, iSizeLinOperand);
				}
				int iSizeNonlinOperand = pfOperand.NonlinearParameter.Size;
				if (iSizeNonlinOperand > 0)
				{
					pfOperand.NonlinearError = value.SubVector(iSizeLinOperand, iSizeNonlinOperand);
				}
			}
		}

		public override void ResetLinearParameter()
		{
			pfOperand.ResetLinearParameter();
			BuildLinearParameter();
			BuildNonlinearParameter();
		}

		public override void ResetNonlinearParameter()
		{
			pfOperand.ResetNonlinearParameter();
			BuildLinearParameter();
			BuildNonlinearParameter();
		}

		public override double GetLinearPenalty (double fChiSquare)
		{
			//no linear parameters
			return 0.0;
		}

		/// <summary>
		/// The operand's linear penalty is included here because its linear parameters are
		/// optimized as this function's nonlinear ones.
		/// </summary>
		public override double GetNonlinearPenalty (double fChiSquare)
		{
			return pfOperand.GetNonlinearPenalty (fChiSquare) + pfOperand.GetLinearPenalty(fChiSquare);
		}

		protected void BuildLinearParameter()
		{
			//no linear parameters
			mLinearParams.Size = 0;
		}

		protected void BuildNonlinearParameter()
		{
			// This order fixes the parameter ID layout that subclass slope methods rely on: linear
			// entries first, then nonlinear.
			Vector vLin = new Vector();
			vLin.Append(pfOperand.LinearParameter);
			vLin.Append(pfOperand.NonlinearParameter);
			mNonlinearParams.Size = vLin.Size;
			mNonlinearParams.Parameter = vLin;
		}

		public override Vector FitRange
		{
		  get
		  {
			 return mFitRange;
		  }
		  set
		  {
			 // Kept locally and forwarded, so the operand evaluates over the same range.
			 mFitRange.Copy(value);
			 pfOperand.FitRange = value;
		  }
		}
	}

	///<summary>Calculates the natural logarithm of a given ParamFunction with the possibility to optimize
	///parameters within the operand ParamFunction. All Parameters of the operand are
	///considered as Nonlinear Parameters. If the model function of the wrapped ParamFunction gets zero or below,
	///1e-25 is used instead and the invalid flag is set.</summary>
	public class LnFunction : NonlinearParameterFunction
	{
		protected bool bInvalid; //function value can't be log'd, so set function value to something low

		public LnFunction(ParamFunction pfOp) : base(pfOp)
		{
		}

		public override double GetValue(double fXValue)
		{
			// A value at or below zero has no logarithm, so NearlyZero is returned and bInvalid is
			// set. GetNonlinearPenalty turns that flag into a penalty of double.MaxValue.
			double fVal = pfOperand.GetValue(fXValue);
			if (fVal <= 0)
			{
				bInvalid = true;
				return ConstDefinitions.NearlyZero;
			}
			bInvalid = false;
			return System.Math.Log(fVal);
		}

		public override Vector GetValues (Vector vXData, Vector vYData)
		{
			pfOperand.GetValues(vXData, vYData);
			// The flag covers the whole vector: a single non-positive value marks the result
			// invalid.
			bInvalid = false;

			for (int i=0; i<vYData.Size; i++)
			{
				double fVal = vYData[i];
				if (fVal <= 0)
				{
					bInvalid = true;
					fVal = ConstDefinitions.NearlyZero;
				}
				else
				{
					fVal = System.Math.Log(fVal);
				}
				vYData[i] = fVal;
			}

			return vYData;
		}

		public override double GetSlope (double fXValue)
		{
			double fValue = pfOperand.GetValue(fXValue);
			bInvalid = false;
			// Only an exact zero is flagged here; a negative operand value still yields f'/f.
			if (fValue == 0)
			{
				bInvalid = true;
				return ConstDefinitions.NearlyZero;
			}
			return (pfOperand.GetSlope(fXValue) / fValue);
		}

		public override Vector GetSlopes (Vector vXValues, Vector vSlopes)
		{
			// vSlopes first holds the operand's values and is then overwritten point by point with
			// slope divided by value.
			pfOperand.GetValues(vXValues, vSlopes);
			Vector vGet = new Vector(vXValues.Size);
			pfOperand.GetSlopes(vXValues, vGet);
			bInvalid = false;
			
			for (int i=0; i<vSlopes.Size; i++)
			{
				double fValue = vSlopes[i];
				if (fValue == 0)
				{
					bInvalid = true;
					fValue = ConstDefinitions.NearlyZero;
				}
				else
				{
					fValue = vGet[i] / fValue;
				}
				vSlopes[i] = fValue;
			}

			return vSlopes;
		}

		public override double GetNonlinearPenalty (double fChiSquare)
		{
			// bInvalid reflects only the most recent evaluation call, because each call resets it.
			if (bInvalid)
				return double.MaxValue;
			
			return pfOperand.GetNonlinearPenalty(fChiSquare) + pfOperand.GetLinearPenalty(fChiSquare);
		}

		public override double GetNonlinearParamSlope (double fXValue, int iParamID, bool bFixedID)
		{
			double fVal = pfOperand.GetValue(fXValue);
			bInvalid = false;
			if (fVal <= 0)
			{
				bInvalid = true;
				return ConstDefinitions.NearlyZero;
			}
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
			// d ln f / dp = (df/dp) / f; parameter IDs follow the same combined layout as in the
			// base class.
			return (fSlope / fVal);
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
			// Reset after the operand calls, so only the values checked in this loop decide the
			// flag.
			bInvalid = false;

			for (int i=0; i<vXValues.Size; i++)
			{
				double fVal = vOperandFuncs[i];
				if (fVal <= 0)
				{
					bInvalid = true;
					fVal = ConstDefinitions.NearlyZero;
				}
				else
				{
					fVal = vSlopes[i] / fVal;
				}
				vSlopes[i] = fVal;
			}
			return vSlopes;
		}

		public override Vector GetLinearOffset(Vector vXValues, Vector vB)
		{
			// With no linear parameters, the whole logarithm is added to vB as a fixed offset, as
			// in ExpFunction.
			Vector vVal = new Vector(vB.Size);
			GetValues(vXValues, vVal);
			vB.Add(vVal);
			return vB;
		}
	}
}
