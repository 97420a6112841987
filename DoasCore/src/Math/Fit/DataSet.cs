/*
C# implementation of data handling classes.
Describes an abstract dataset or a function consisting of discrete values.
*/

using System;

namespace DoasCore.Math.Fit
{
	// Base class:
	[Serializable()]
	public class DataSet
	{
		//	function returns for each variable x one result y
		protected Vector	mYData	=	new Vector();
		/// <summary>
		/// X, Y and error values are parallel by index. The getters return these vectors
		/// themselves, so a caller's changes alter the dataset.
		/// </summary>
		protected Vector	mXData	=	new Vector();
		protected Vector	mError	=	new Vector();

		//constructors:
		protected DataSet() {}
		protected DataSet(Vector vXValues, Vector vYValues, Vector vError)
		{
			SetData(vXValues, vYValues, vError);
		}
		protected DataSet(Vector vXValues, Vector vYValues)
		{
			SetData(vXValues, vYValues);
		}

		// set data:
		public virtual bool SetData(Vector vXValues, Vector vYValues)
		{
			Vector	vTmp	=	new Vector(vXValues.Size);
			vTmp.Wedge(1.0, 0.0);// statistical error of 1.0 +- 0.0
			return SetData(vXValues, vYValues, vTmp);
		}
		public virtual bool SetData(Vector vXValues, Vector vYValues, Vector vError)
		{
			mXData.Copy(vXValues);// Remember Clone vs&memberwise copy
			mYData.Copy(vYValues);
			mError.Copy(vError);
			return true;
		}
		public virtual bool SetXData(Vector vXValues)
		{
			mXData.Copy(vXValues);// Remember Clone vs&memberwise copy
			return true;
		}

		// get data:
		public virtual Vector GetXData()
		{
			return mXData;
		}

		// set data Y:
		public virtual bool SetYData(Vector vYValues)
		{
			mYData.Copy(vYValues);// Remember Clone vs&memberwise copy
			return true;
		}

		// get data Y:
		public virtual Vector GetYData()
		{
			return mYData;
		}

		// set data Error:
		public virtual bool SetErrorData(Vector vError)
		{
			mError.Copy(vError);// Remember Clone vs&memberwise copy
			return true;
		}

		// get data Error:
		public virtual Vector GetErrorData()
		{
			return mError;
		}

	}

	// Abstract class:
	[Serializable()]
	public abstract class Function : DataSet
	{
		// the X-position of the convolution
		protected double 		fConvolutionPosition;

		/// <summary>
		/// Hidden from property grids.
		/// </summary>
		[System.ComponentModel.Browsable (false)]
		public double ConvolutionPosition
		{
			get { return fConvolutionPosition; }
			set { fConvolutionPosition = value; }
		}
		protected Function(){}
		protected Function(Vector vXValues, Vector vYValues) : base(vXValues, vYValues) {}
		protected Function(Vector vXValues, Vector vYValues, Vector vError) : base(vXValues, vYValues, vError) {}

		public abstract double GetValue(double fXValue);

		public abstract double GetSlope(double fXValue);

		/// <summary>
		/// Writes into the caller's target without resizing; it must hold at least vXValues.Size
		/// entries.
		/// </summary>
		public virtual Vector GetValues(Vector vXValues, Vector vYTargetVector)
		{
			int iSize = vXValues.Size;
			for(int i=0; i < iSize; i++)
			{
				vYTargetVector[i] = GetValue(vXValues[i]);
			}
			return vYTargetVector;
		}

		public virtual Vector GetSlopes(Vector vXValues, Vector vSlopeVector)
		{
			int iSize = vXValues.Size;
			for(int i=0; i < iSize; i++)
			{
				vSlopeVector[i] = GetSlope(vXValues[i]);
			}
			return vSlopeVector;
		}

		// Statistical error of the function
		public virtual double GetFunctionError(double fXValue)
		{
			// Assumes mXData ascending. Returns 1.0 with no data or past the last x, the first
			// matching error on an exact hit, and linear interpolation otherwise: x = 15 between
			// points 10 and 20 with errors 0.2 and 0.4 gives 0.3.
			if (mXData.Size == 0)
				return 1.0;
			int	i=0;
   			for(; i < mXData.Size && mXData[i] < fXValue; i++)
				;
			if (i >= mXData.Size)
				return 1.0;
			if (mXData[i] == fXValue)
				return mError[i];
			else if (mXData.Size > 1)
			{
				int	iMin = (i > 0) ? i - 1 : 0, iMax = iMin + 1;
				// Below the first point i is 0, so alpha is negative and the error is extrapolated
				// from the first two points; with a single point its error is returned.
				double alpha = (fXValue-mXData[iMin]) / (mXData[iMax]-mXData[iMin]);
				return (1.0-alpha)*mError[iMin] + alpha*mError[iMax];
			}
			else
				return mError[i];
		}

		// Statistical error of the function at a given number of X-values
		public virtual Vector GetFunctionErrors(Vector vXValues, Vector vError)
		{
			// Output is resized to the query length, unlike GetValues.
			vError.Size	= vXValues.Size;
			if (mXData.Size == 0)
			{
				vError.Wedge(1.0, 0.0);
				return vError;
			}

			// k is not reset between queries, so vXValues must be ascending as well as mXData.
			int i, j = vError.Size, iXSize = mXData.Size, k = 0;
			for(i=0; i<j; i++)
			{
   				for (; k < iXSize && mXData[k] < vXValues[i]; k++)
					;
				if (k >= iXSize)
					vError[i] = 1.0;
				else if (mXData[k] == vXValues[i])
					vError[i] = mError[k];
				else if (iXSize > 1)
				{
					int	iMin = (k > 0) ? k - 1 : 0, iMax = iMin + 1;
					double alpha = (vXValues[i]-mXData[iMin]) / (mXData[iMax]-mXData[iMin]);
					vError[i] = (1.0 - alpha)*mError[iMin] + alpha*mError[iMax];
				}
				else
					vError[i] = mError[k];
			}
			return vError;
		}
	}
}
