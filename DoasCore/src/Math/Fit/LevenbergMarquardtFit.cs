/*
 * Fits a model's nonlinear parameters by Levenberg-Marquardt iteration. Callers run
 * PrepareMinimize once, call Minimize repeatedly while it returns true, then call FinishMinimize
 * to store covariance, correlation and error estimates on the model. Analyze rebuilds the
 * curvature matrix mAlpha, the vector mBeta and the chi-square from the current parameters. Each
 * Minimize step solves the damped system and keeps the step if chi-square falls. Otherwise it
 * restores the saved parameters, matrix and vector and raises lambda tenfold.
 */
using System;

namespace DoasCore.Math.Fit
{
	///<summary>Implementation of the Levenberg-Marquardt multidimensional curve fitting method</summary>
	[Serializable]
	public class LevenbergMarquardtFit : Minimizer
	{
	  public LevenbergMarquardtFit() {}
	  
	  public LevenbergMarquardtFit(ParamFunction pfModel)
		  : base(pfModel)
	  {
	  }

	  protected const double mSTARTLAMBDA = 0.01;
	  protected const double mMINLAMBDA = 1E-20;
	  protected const double mMAXLAMBDA = 1E+20;
	  protected const double mCHISQUAREMIN = 1E-20;
	  protected double mLambda; //numerical parameter
	  protected double mOldChiSquare;

	  protected Vector mBeta = new Vector();
	  protected Vector mBetaOld = new Vector();
	  protected Matrix mAlpha = new Matrix();
	  protected Matrix mAlphaOld = new Matrix();
	  protected Matrix mDyDa = new Matrix();

	  protected double mEPSILON=0.00001;

	  public override bool PrepareMinimize()
	  {
		  if (mModel.NonlinearParameter.Size <= 0) // no parameters to optimize?
			 return true;

		  if (mFitRange.Size <= 0)
			  throw (new NoFitRangeException());
			
		  mLambda = mSTARTLAMBDA;
		  mSolutionFitSteps = mFitSteps = 0;
		  mDyDa.SetSize(mModel.NonlinearParameter.Size, mFitRange.Size);
		  
		  if (!Analyze())
			  return false;
		  
		  if (mDeltaRelChiSquare <= 0)
			  mDeltaRelChiSquare = mEPSILON;
		  // A negative step limit becomes 1000. Zero stays as it is and means no limit, because
		  // Minimize checks the limit only when it is above zero.
		  if (mMaxFitSteps < 0)
			  mMaxFitSteps = 1000;
		  return true;
	  }

	  public override bool Minimize()
	  {
		  if (mModel.NonlinearParameter.Size <= 0)
			     return false;

		  // Lambda starts at 0.01 and grows tenfold per rejected step, so 22 rejections in a row
		  // reach 1E+20 and end the fit here.
		  if (mLambda >= mMAXLAMBDA)
			  return false;
		  
		  DateTime dateBefore = DateTime.Now;
		  mOldChiSquare = mChiSquare;
		  // Saved before the diagonal is scaled and the matrix is factored in place, so a rejected
		  // step restores the unscaled matrix.
		  mAlphaOld.Copy(mAlpha);
		  mBetaOld.Copy(mBeta);
	  
		  // Marquardt damping multiplies each diagonal entry by 1 + lambda. After the solve, mBeta
		  // is added to the parameters as the step.
		  mAlpha.MulDiag(1.0 + mLambda);
		  mAlpha.LUDecomposition();
		  mAlpha.LUBacksubstitution(mBeta);

		  mModel.BackupNonlinearParameter();          
		  mModel.NonlinearParameter = mModel.NonlinearParameter.Add(mBeta);
		  if (!Analyze())
			  return false;
		  ++mFitSteps;
		  tsEval = DateTime.Now - dateBefore;

		  if (mChiSquare == 0)
		  {
			  mSolutionFitSteps = mFitSteps;
			  return false;
		  }
    
		  if (!double.IsInfinity(mChiSquare) && 
			  !double.IsNaN(mChiSquare) && 
			  mOldChiSquare > mChiSquare)
		  {	// ELSE: if chisquare increased then increase lambda and get back old data
			  mSolutionFitSteps = mFitSteps;
			  if (mLambda > mMINLAMBDA)
				  mLambda /= 10.0;
			  if (mChiSquare == 0)	
				  return false;

			  // Relative decrease: an old value of 10 and a new value of 9.9999 give 1E-4/9.9999,
			  // about 1E-5, which is at or below the default 1E-5 and stops the fit.
			  double fRelErr = (mOldChiSquare - mChiSquare) / mChiSquare;
			  if (fRelErr <= mDeltaRelChiSquare)
				  return false;
		  }
		  else
		  {
			  mModel.RestoreNonlinearParameter();
			  mAlpha.Copy(mAlphaOld);
			  mBeta.Copy(mBetaOld);
			  mLambda *= 10.0;
			  mChiSquare = mOldChiSquare;
		  }

		  if (mMaxFitSteps > 0 && mFitSteps >= mMaxFitSteps)
			  return false;

		  return true;
	  }

	  public override bool FinishMinimize()
	  {
		  int n = mModel.NonlinearParameter.Size;
			 if (n <= 0)
				 return true;

		  // final covariance matrix
		  mDiff.Size = mFitRange.Size;
		  mModel.GetValues (mFitRange, mDiff);
		  Vector errVector = new Vector(mFitRange.Size);
		  mModel.GetFunctionErrors(mFitRange, errVector);
		  mChiSquare = mDiff.SquareSumErrorWeighted(errVector);
		  mChiSquare += mModel.GetNonlinearPenalty(mChiSquare);
		  // Scales the errors by the square root of the reduced chi-square, chi-square / (N - n).
		  // With 100 points, 3 parameters and chi-square 194, this is sqrt(2), about 1.41.
		  double ff = System.Math.Sqrt(mChiSquare / (mFitRange.Size - n));
    
		  // covariance matrix
		  if (!mAlpha.IsLUDecomposed())
			  mAlpha.LUDecomposition();
		  // The inverse of the curvature matrix is used as the covariance matrix; the roots of its
		  // diagonal are the unscaled sigmas that feed the correlations.
		  mAlpha.LUInverse();

		  Matrix covMat = new Matrix (n, n);
		  covMat.Copy(mAlpha);
		  mModel.NonlinearCovarMatrix = covMat;

		  // square roots of the diagonal
		  Vector vSigma = new Vector(n);
		  for (int i=0; i<n; i++)
		  {
			  vSigma[i] = System.Math.Sqrt(covMat[i,i]);
		  }

		  // correlation matrix
		  Matrix correlMatrix = new Matrix(n, n);
		  for (int i=0; i<n; i++)
		  {
			  for (int j=0; j<n; j++)
			  {
				  correlMatrix[i,j] = covMat[i,j] / (vSigma[i]*vSigma[j]);
			  }        
		  }                                                                

		  mModel.NonlinearCorrelMatrix = correlMatrix;

		  vSigma.Mul(ff);
		  mModel.NonlinearError = vSigma;
		  return true;
	  }

	  protected bool Analyze()
	  {
		  mModel.GetNonlinearDyDa (mFitRange, mDyDa);	// derivatives
		  int iVars = mModel.NonlinearParameter.Size;

		  // calculate beta and alpha
		  mBeta.Size = iVars;
		  mAlpha.SetSize(iVars, iVars);
		  mBeta.Zero();
		  mAlpha.Zero();
		  mChiSquare = 0.0;
    
		  mDiff.Size = mFitRange.Size;
		  mModel.GetValues(mFitRange, mDiff);
		  Vector vError = new Vector(mFitRange.Size);
		  mModel.GetFunctionErrors(mFitRange, vError);
    
		  // loop over actual data points
          int mIter = mDiff.Size;
		  for (int j=0; j<mIter; j++)
		  {
			  // Each point adds diff²/error² to chi-square, and its derivatives add to mBeta and
			  // to the lower triangle of mAlpha, weighted by 1/error².
			  double pSquare = mDiff[j] * mDiff[j];
			  double eSquare = vError[j] * vError[j];
			  mChiSquare += pSquare / eSquare;
	  	
			  for (int l=0; l<iVars; l++)
			  {
				  // fit parameter l
				  double wt = mDyDa[j,l] / eSquare;
				  mBeta[l] = mBeta[l] + mDiff[j] * wt;

				  for (int k=0; k<=l; k++)
				  {
					  // fit parameter k (symmetric matrix)
					  mAlpha[l,k] = mAlpha[l,k] + mDyDa[j,k]*wt;
				  }
			  }
		  }
    
		  // A zero diagonal entry would stay zero under damping, since MulDiag only multiplies it.
		  // The nested loop mirrors the lower triangle into the upper one.
		  for (int j=0; j<iVars; j++)
		  {
			  // fill skipped mAlpha entries
			  if (mAlpha[j,j] == 0.0)
				  mAlpha[j,j] = Matrix.fNearlyZero;
			  for (int k=0; k<j; k++)
			  {
				  mAlpha[k,j] = mAlpha[j,k];
			  }
		  }

		  mChiSquare += mModel.GetNonlinearPenalty(mChiSquare);

		  return true;
	  }
   }
}
