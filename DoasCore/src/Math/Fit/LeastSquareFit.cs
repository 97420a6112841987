using System;

namespace DoasCore.Math.Fit
{
	/// <summary>
	/// Provides a fit algorithm using the least square method.
	/// </summary>
	[Serializable]
	public class LeastSquareFit : Minimizer 
	{
		/// <summary>
		/// temp data for evaluation
		/// </summary>
		protected Matrix mPseudoInverse	= new Matrix();
		/// <summary>
		/// temp data for evaluation
		/// </summary>
		protected Matrix mA				= new Matrix();
		/// <summary>
		/// temp data for evaluation
		/// </summary>
		protected Vector mAIndex		= new Vector();
		/// <summary>
		/// temp data for evaluation
		/// </summary>
		protected Vector mB				= new Vector();
		/// <summary>
		/// temp data for evaluation
		/// </summary>
		protected Matrix mTranspose		= new Matrix();

		/// <summary>
		/// default constructor
		/// </summary>
		public LeastSquareFit() : base()
		{		
		}

		/// <summary>
		/// Constructor for initialization with explicit model
		/// </summary>
		/// <param name="pfModel">explicit model function</param>
		public LeastSquareFit(ParamFunction pfModel) : base(pfModel) {}
	
		/// <summary>
		/// Called before fit run to prepare variables
		/// </summary>
		/// <returns>returns true when fit can be run, otherwise exception</returns>
		public override bool PrepareMinimize()
		{
			// An empty fit range is an error, not a silent no-op; Minimize relies on at least one
			// row.
			if(mFitRange.Size <= 0)
				throw new NoFitRangeException();
			return true;
		}

	
		/// <summary>
		/// This function runs the fit
		/// </summary>
		public override bool Minimize()
		{
			// With no linear parameters there is nothing to solve; FinishMinimize skips the
			// statistics for the same case.
			if (mModel.LinearParameter.Size <= 0)
				return false;
			DateTime dtStart = DateTime.Now;

			mA.SetSize(mModel.LinearParameter.Size,mFitRange.Size);
			mB.Size				= mFitRange.Size;
			mB.Zero();

			// Standard least-squares fitting
			mModel.GetLinearAMatrix(mFitRange,mA);

			// Set up the rhs
			mModel.GetLinearOffset(mFitRange,mB);

			// reweight with errors to work with a diagonal covariance matrix
			Vector fErrors		= new Vector(mFitRange.Size);
			// Each residual is divided by its error, so an error of zero here produces infinities
			// in A and b.
			mModel.GetFunctionErrors(mFitRange,fErrors);

			for(int i=0;i<mB.Size;i++)
			{
				// Row i of A and entry i of b share one weight, so the weighted system keeps the
				// same solution set.
				mA.GetRow(i).Div(fErrors[i]);
				mB[i]/=fErrors[i];
			}

			// Solve the normal equations
			// As = b => A't*A*a = A'*b => LU*a = A'*b (LU=A't*A)
			mTranspose.Copy(mA);
			mTranspose.Transpose();
			mTranspose.Mul(mB);
			// This call sits between the transpose product and the LU steps and works on mA in
			// place; LUDecomposition then runs on whatever it leaves there.
			mA.PseudoInverse();		
			mA.LUDecomposition();
			mA.LUBacksubstitution(mB);

			// copy solution back into model
			mModel.LinearParameter=mB;

			tsEval = DateTime.Now-dtStart;

			// Always false after solving; the linear solve is done in one pass.
			return false;
		}

		public override bool FinishMinimize ()
		{
			// Must run after Minimize, since mA still holds the LU factors that LUInverse turns
			// into the covariance.
			int numParam = mModel.LinearParameter.Size;
			if ( numParam <= 0) return true;
			
			// calculate chi square
			mDiff.Size 		= mFitRange.Size;
			mModel.GetValues(mFitRange,mDiff);
			Vector fErrors		= new Vector(mFitRange.Size);
			mModel.GetFunctionErrors(mFitRange,fErrors);
			
			mChiSquare = mDiff.SquareSumErrorWeighted(fErrors);
			mChiSquare += mModel.GetLinearPenalty ( mChiSquare );
			// Reduced chi square, residual variance per degree of freedom: 50 points, 3 parameters
			// gives sqrt(chi2/47). Equal point and parameter counts divide by zero.
			double fAvgErr = System.Math.Sqrt(mChiSquare / (mDiff.Size - numParam));
			
			// compute covariance matrix
			mA.LUInverse();
		
			// Copied so the model keeps its own covariance even when mA is resized by the next
			// fit.
			Matrix covar = new Matrix(mA);
			mModel.LinearCovarMatrix=covar;

				
			// copy linear error
			Vector fSquareError= new Vector(numParam);
			for (int i=0; i<numParam; i++)
				fSquareError[i] = System.Math.Sqrt(covar[i,i]);

			// Correlation is covariance scaled by both standard deviations; a zero diagonal entry
			// yields NaN here.
			Matrix correl = new Matrix(numParam,numParam);
			for (int i=0; i<numParam; i++)
				for (int j=0; j<numParam; j++)
					correl[i,j] = covar[i,j] / (fSquareError[i]*fSquareError[j]);
			mModel.LinearCorrelMatrix = correl;

			// The raw sqrt of the diagonal is scaled by the average error so the reported errors
			// reflect the actual residual scatter.
			fSquareError.Mul(fAvgErr);
			mModel.LinearError=fSquareError;
			
			return true;
		}

	}
}
