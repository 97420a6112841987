using System;

namespace DoasCore.Math.Fit
{
	/// <summary>
	/// The standard metric of a fit: measured data minus the model, whose squares the
	/// minimizers reduce. The measured operand is data: only the model's parameters are the
	/// parameters of this function.
	/// </summary>
	[Serializable]
	public class StandardMetricFunction : ParamFunction
	{
		protected Function fMeasured;
		protected ParamFunction pfModel;

		public StandardMetricFunction(Function fMeasuredData, ParamFunction pfModelFunction)
		{
			fMeasured = fMeasuredData;
			pfModel = pfModelFunction;
			mLinearParams = pfModel.LinearParameterVector;
			mNonlinearParams = pfModel.NonlinearParameterVector;
		}

		public override double GetValue(double fXValue)
		{
			return fMeasured.GetValue(fXValue) - pfModel.GetValue(fXValue);
		}

		public override Vector GetValues(Vector vXValues, Vector vYTargetVector)
		{
			vYTargetVector.Size = vXValues.Size;
			fMeasured.GetValues(vXValues, vYTargetVector);
			Vector vModel = new Vector(vXValues.Size);
			pfModel.GetValues(vXValues, vModel);
			vYTargetVector.Sub(vModel);
			return vYTargetVector;
		}

		public override double GetSlope(double fXValue)
		{
			return fMeasured.GetSlope(fXValue) - pfModel.GetSlope(fXValue);
		}

		public override Vector GetFunctionErrors(Vector vXValues, Vector vError)
		{
			return fMeasured.GetFunctionErrors(vXValues, vError);
		}

		// The minimizers take the model's derivatives: the linear fit solves A p = B with the
		// model's basis functions in A and the measured data less the model's fixed part in B,
		// and Levenberg-Marquardt steps along the model's slopes of the nonlinear parameters.
		public override Matrix GetNonlinearDyDa(Vector vXValues, Matrix mDyDa)
		{
			return pfModel.GetNonlinearDyDa(vXValues, mDyDa);
		}

		public override double GetLinearBasisFunction(double fXValue, int iParamID, bool bFixedID)
		{
			return pfModel.GetLinearBasisFunction(fXValue, iParamID, bFixedID);
		}

		public override Vector GetLinearBasisFunctions(Vector vXValues, Vector vBasisFunctions, int iParamID, bool bFixedID)
		{
			return pfModel.GetLinearBasisFunctions(vXValues, vBasisFunctions, iParamID, bFixedID);
		}

		public override Matrix GetLinearAMatrix(Vector vXValues, Matrix mA)
		{
			return pfModel.GetLinearAMatrix(vXValues, mA);
		}

		/// <summary>
		/// The measured data and everything of the model that no free linear parameter scales.
		/// </summary>
		public override Vector GetLinearOffset(Vector vXValues, Vector vB)
		{
			Vector vHelp = new Vector(vXValues.Size);
			fMeasured.GetValues(vXValues, vHelp);
			vB.Add(vHelp);
			if (pfModel.LinearParameter.Size > 0)
			{
				vHelp.Zero();
				pfModel.GetLinearOffset(vXValues, vHelp);
			}
			else
				pfModel.GetValues(vXValues, vHelp);
			return vB.Sub(vHelp);
		}

		public override Vector LinearParameter
		{
			get { return pfModel.LinearParameter; }
			set { pfModel.LinearParameter = value; }
		}

		public override Vector NonlinearParameter
		{
			get { return pfModel.NonlinearParameter; }
			set { pfModel.NonlinearParameter = value; }
		}

		public override void BackupNonlinearParameter()
		{
			pfModel.BackupNonlinearParameter();
		}

		public override void RestoreNonlinearParameter()
		{
			pfModel.RestoreNonlinearParameter();
		}

		public override Matrix LinearCovarMatrix
		{
			get { return pfModel.LinearCovarMatrix; }
			set { pfModel.LinearCovarMatrix = value; }
		}

		public override Matrix LinearCorrelMatrix
		{
			get { return pfModel.LinearCorrelMatrix; }
			set { pfModel.LinearCorrelMatrix = value; }
		}

		public override Vector LinearError
		{
			get { return pfModel.LinearError; }
			set { pfModel.LinearError = value; }
		}

		public override Matrix NonlinearCovarMatrix
		{
			get { return pfModel.NonlinearCovarMatrix; }
			set { pfModel.NonlinearCovarMatrix = value; }
		}

		public override Matrix NonlinearCorrelMatrix
		{
			get { return pfModel.NonlinearCorrelMatrix; }
			set { pfModel.NonlinearCorrelMatrix = value; }
		}

		public override Vector NonlinearError
		{
			get { return pfModel.NonlinearError; }
			set { pfModel.NonlinearError = value; }
		}

		public override double GetLinearPenalty(double fChiSquare)
		{
			return pfModel.GetLinearPenalty(fChiSquare);
		}

		public override double GetNonlinearPenalty(double fChiSquare)
		{
			return pfModel.GetNonlinearPenalty(fChiSquare);
		}

		public override Vector FitRange
		{
			get { return pfModel.FitRange; }
			set { pfModel.FitRange = value; }
		}
	}
}
