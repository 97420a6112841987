/*
 * Evaluates a Gaussian and its x-derivative for fitting, keeping center and sigma as two nonlinear
 * parameters and the amplitude as one linear parameter in the base class's parameter sets.
 * GetValues and GetSlopes write into a caller-supplied vector and return it; GetSlopes first
 * stores the values there, then turns each into a slope. With normalized amplitude, Scale is
 * derived from Sigma so the curve has unit area, and the linear parameter is fixed.
 */
using System;

namespace DoasCore.Math.Fit
{
	/// <summary>
	/// Implements a one-dimensional Gaussian function: f(x) = A * exp(-(x-x0)^2/(2*sigma^2))
	/// The Gaussian is parametrized in two nonlinear parameters (x0, sigma) and the amplitude A
	/// </summary>
	public class GaussFunction : ParamFunction
	{
		/// <summary>
		/// When true, Scale ignores the linear parameter and returns the unit-area amplitude
		/// computed from Sigma.
		/// </summary>
		private bool mNormAmp;

		// ratio that transforms sigma into the full width at half maximum:
		// FWHM = 2 sqrt(2 ln(2)) * sigma
		private readonly double fFWHMSigma = 2 * System.Math.Sqrt(-2 * System.Math.Log(0.5));

		/// <summary>
		/// The linear reset must come after mNormAmp is set, because it decides from that flag
		/// whether the amplitude is fixed or free.
		/// </summary>
		public GaussFunction(bool bNormAmp)
		{
			ResetNonlinearParameter();
			mNormAmp = bNormAmp;
			ResetLinearParameter();
		}
		
		public GaussFunction()
		{
			ResetNonlinearParameter();
			mNormAmp = false;
			ResetLinearParameter();
		}

		// calculates the value of the Gaussian function at fXValue
		public override double GetValue(double fXValue)
		{
			double val = fXValue - Center;
			val /= Sigma;
			val *= val;
			val *= -0.5;
			return Scale * System.Math.Exp(val);
		}

		public override Vector GetValues (Vector vXValues, Vector vYTargetVector)
		{
			// Computes -1/(2 sigma^2) once so the loop only squares each offset; for example,
			// sigma 2 gives -0.125.
			double f = -0.5 / (Sigma * Sigma);

			int iNoX = vXValues.Size;
			
			for(int i = 0; i < iNoX; i++)
			{
				double v = vXValues[i] - Center;
				v *= v;
				vYTargetVector[i] = Scale * System.Math.Exp(v * f);
			}

			return vYTargetVector;
		}

		/// <summary>
		/// Derivative is f(x) * -(x - x0) / sigma^2; for example, center 0, sigma 1 and x 1 give
		/// -f(1).
		/// </summary>
		public override double GetSlope (double fXValue)
		{
			double f = GetValue(fXValue);
			f *= -(fXValue - Center);
			f /= Sigma * Sigma;
			return f;
		}

		public override Vector GetSlopes (Vector vXValues, Vector vSlopeVector)
		{
			GetValues(vXValues, vSlopeVector);
			double fSigSquare = Sigma * Sigma;

			int iNoX = vXValues.Size;
			
			for(int i = 0; i < iNoX; i++)
			{
				vSlopeVector[i] = -vSlopeVector[i]
					*(vXValues[i] - Center) / fSigSquare;
			}

			return vSlopeVector;
		}

		/// <summary>
		/// Returns the Gaussian shape without Scale, that is, the factor the linear amplitude
		/// multiplies; the parameter id arguments are not used.
		/// </summary>
		public override double GetLinearBasisFunction	(double fXValue, int iParamID, bool bFixedID)
		{
			double f = fXValue - Center;
			f *= f;
			f /= Sigma * Sigma;
			f *= -0.5;
			return System.Math.Exp(f);
		}

		// center of the Gaussian
		public double Center
		{
			get
			{
				return mNonlinearParams.FullParameter[0];
			}
			set
			{
				mNonlinearParams.SetParameter(0, value);
			}
		}

		public double CenterError
		{
			get
			{
				return mNonlinearParams.FullParameterError[0];
			}
		}
		

		// sigma parameter of the Gaussian
		public double Sigma
		{
			get
			{
				return mNonlinearParams.FullParameter[1];
			}
			set
			{
				mNonlinearParams.SetParameter(1, value);
			}
		}

		public double SigmaError
		{
			get
			{
				return mNonlinearParams.FullParameterError[1];
			}
		}

		public double FWHM
		{
			get
			{
				// fFWHMSigma is about 2.3548, so sigma 1 gives an FWHM of about 2.355.
				return fFWHMSigma * Sigma;
			}
			set
			{
				Sigma = value / fFWHMSigma;
			}
		}

		public double FWHMError
		{
			get
			{
				return SigmaError*fFWHMSigma;
			}
		}

		public double Scale
		{
			get
			{
				if(mNormAmp)
				{
					return 1/(System.Math.Sqrt(2*System.Math.PI)*Sigma);
				}
				return mLinearParams.FullParameter[0];
			}
			set
			{
				mLinearParams.SetParameter(0, value);
			}
		}

		public double ScaleError
		{
			get
			{
				if(mNormAmp)
				{
					// Propagated from sigma: the derivative of 1/(sqrt(2pi) sigma) with respect to
					// sigma has magnitude 1/(sqrt(2pi) sigma^2).
					return SigmaError/(System.Math.Sqrt(2*System.Math.PI)*Sigma*Sigma);
				}
				return mLinearParams.FullParameterError[0];
			}
		}

        public override void ResetLinearParameter()
        {
            mLinearParams.Size = 1;
            if (mNormAmp)
            {
                mLinearParams.FixParameter(0, 1);
            }
            else
            {
                mLinearParams.ReleaseParameter(0);
            }
            // Set to 1 after the fix or release, so a free amplitude starts at unit scale.
            mLinearParams.SetParameter(0, 1);
        }

        public override void ResetNonlinearParameter()
        {
            mNonlinearParams.Size = 2;
            // The defaults give a standard Gaussian with center 0 and sigma 1.
            mNonlinearParams.SetParameter(0, 0); // Center
            mNonlinearParams.SetParameter(1, 1); // Sigma
        }
	}
}
