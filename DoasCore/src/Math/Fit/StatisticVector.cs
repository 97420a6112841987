using System;

namespace DoasCore.Math.Fit
{
	/// <summary>
	/// The StatisticVector class provides some functions more advanced from the Vector class.
	/// </summary>
	[Serializable()]
	public class StatisticVector : Vector 
	{
		/// <summary>
		/// Constructs an empty vector.
		/// </summary>
		public StatisticVector()
		{}

		/// <summary>
		/// Constructs a copy of another vector.
		/// </summary>
		/// <param name="vRight">The vector to be copied.</param>
		public StatisticVector(Vector vRight) : base(vRight) 
		{}

		/// <summary>
		/// Constructs an uninitialized vector of a given size.
		/// </summary>
		/// <param name="iSize"></param>
		public StatisticVector(int iSize) : base(iSize)
		{}

		/// <summary>
		/// Constructs an vector of a given size and a given offset from another vector.
		/// </summary>
		/// <param name="vSecond">Reference to another vector.</param>
		/// <param name="iOffset"></param>
		/// <param name="iSize"></param>
		public StatisticVector(Vector vSecond, int iOffset, int iSize) : base(vSecond, iOffset, iSize)
		{}

		/// <summary>
		/// Constructs an vector which uses a given array as data buffer.
		/// </summary>
		/// <param name="fData">Data array of the vector.</param>
		/// <param name="iSize">Number of valid elements in the vector.</param>
		public StatisticVector(double[] fData, int iSize) : base(fData, iSize) 
		{}

		/// <summary>
		/// Sorts the elements of the vector ascending..
		/// </summary>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public StatisticVector Sort()							// sorts a vector ascending
		{
			// An offset of 0 and a size of -1 select the whole vector.
			int	iOffset = 0;
			int	iSize = -1;
			bool	bAscend = true;
			return Sort(bAscend, iOffset, iSize);
		}

		/// <summary>
		/// Sorts the elements of the vector ascending or descending.
		/// </summary>
		/// <param name="bAscend">True if elements shall be sorted ascending, false otherwise.</param>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public StatisticVector Sort(bool bAscend)	// sorts a vector ascending/descending
		{
			int	iOffset = 0;
			int	iSize = -1;
			return Sort(bAscend, iOffset, iSize);
		}

		/// <summary>
		/// Sorts the elements of the vector ascending or descending.
		/// </summary>
		/// <param name="bAscend">True if elements shall be sorted ascending, false otherwise.</param>
		/// <param name="iOffset">Index of element where sorting shall start.</param>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public StatisticVector Sort(bool bAscend, int iOffset)		// sorts a vector ascending/descending
		{
			int	iSize = -1;
			return Sort(bAscend, iOffset, iSize);
		}

		/// <summary>
		/// Sorts the elements of the vector ascending or descending.
		/// </summary>
		/// <param name="bAscend">True if elements shall be sorted ascending, false otherwise.</param>
		/// <param name="iOffset">Index of element where sorting shall start.</param>
		/// <param name="iSize">Number of elements to be sorted.</param>
		/// <returns>Pointer to vector after sorting.</returns>
		public StatisticVector Sort(bool bAscend, int iOffset, int iSize)	// sorts a vector ascending/descending
		{
			// A size of zero or less means the whole vector. Sorting is in place with pairwise
			// exchanges, O(n²), so shared buffers see the new order.
			if (iSize <= 0) iSize =Size - iOffset;
			int iLimit = iOffset + iSize;
			int iIdx, iJdx;
			if (bAscend)
			{
				// After pass iIdx, position iIdx holds the smallest remaining element.
				for (iIdx = iOffset; iIdx < iLimit; iIdx++)
						for (iJdx = iIdx+1; iJdx < iLimit; iJdx++)
							if (this[iIdx] > this[iJdx])
							{
								double fTemp = this[iIdx];
								this[iIdx] = this[iJdx];
								this[iJdx] = fTemp;
							}
			}
			else
			{
				// Same exchange sort with the comparison reversed, for descending order.
				for (iIdx = iOffset; iIdx < iLimit;  iIdx++)
						for (iJdx = iIdx+1; iJdx < iLimit;  iJdx++)
							if (this[iIdx] < this[iJdx])
							{
								double fTemp = this[iIdx];
								this[iIdx] = this[iJdx];
								this[iJdx] = fTemp;
							}
			}
			return this;
		}

		/// <summary>
		/// Forms the squares of all elements of the vector.
		/// </summary>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public StatisticVector Power()
		{
			int	iOffset = 0;
			int	iSize = -1;
			return Power(iOffset, iSize);
		}

		/// <summary>
		/// Forms the squares of all elements of the vector.
		/// </summary>
		/// <param name="iOffset">Index of element where processing shall start.</param>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public StatisticVector Power(int iOffset)
		{
			int	iSize = -1;
			return Power(iOffset, iSize);
		}

		/// <summary>
		/// Forms the squares of all elements of the vector.
		/// </summary>
		/// <param name="iOffset">Index of element where processing shall start.</param>
		/// <param name="iSize">Number of elements to be processed.</param>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public StatisticVector Power(int iOffset, int iSize)
		{
			// A size of zero or less means the whole vector. Each element is squared in place, for
			// example -3 becomes 9.
			if (iSize <= 0) iSize =Size - iOffset;
			int	iIdx;
			int	iLimit = iOffset + iSize;
			for (iIdx = iOffset; iIdx < iLimit; iIdx++)
				this[iIdx] *= this[iIdx];
			return this;
		}

		/// <summary>
		/// Forms the absolute values of all elements of the vector.
		/// </summary>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public StatisticVector Norm()
		{
			int	iOffset = 0;
			int	iSize = -1;
			return Norm(iOffset, iSize);
		}

		/// <summary>
		/// Forms the absolute values of all elements of the vector.
		/// </summary>
		/// <param name="iOffset">Index of element where processing shall start.</param>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public StatisticVector Norm(int iOffset)
		{
			int	iSize = -1;
			return Norm(iOffset, iSize);
		}

		/// <summary>
		/// Forms the absolute values of all elements of the vector.
		/// </summary>
		/// <param name="iOffset">Index of element where processing shall start.</param>
		/// <param name="iSize">Number of elements to be processed.</param>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public StatisticVector Norm(int iOffset, int iSize)
		{
			// A size of zero or less means the whole vector. The absolute values overwrite the
			// elements.
			if (iSize <= 0) iSize = Size - iOffset;
			int	iIdx;
			int	iLimit = iOffset + iSize;
			for (iIdx = iOffset; iIdx < iLimit; iIdx++)
				this[iIdx] = System.Math.Abs(this[iIdx]);
			return this;
		}

		/// <summary>
		/// Calculates the sum all elements of the vector.
		/// </summary>
		/// <returns>The sum of all elements of the vector.</returns>
		public double Sum() //Summe
		{
			int	iOffset = 0;
			int	iSize = -1;
			return Sum(iOffset, iSize);
		}

		/// <summary>
		/// Calculates the sum all elements of the vector.
		/// </summary>
		/// <param name="iOffset">Index of element where processing shall start.</param>
		/// <returns>The sum of all elements of the vector.</returns>
		public double Sum(int iOffset) //Summe
		{
			int	iSize = -1;
			return Sum(iOffset, iSize);
		}

		/// <summary>
		/// Calculates the sum all elements of the vector.
		/// </summary>
		/// <param name="iOffset">Index of element where processing shall start.</param>
		/// <param name="iSize">Number of elements to be processed.</param>
		/// <returns>The sum of all elements of the vector.</returns>
		public double Sum(int iOffset, int iSize) //Summe
		{
			// A size of zero or less means the whole vector. An empty vector sums to 0.
			if (iSize <= 0) iSize = Size - iOffset;
			int iIdx;
			int iLimit = iOffset + iSize;
			double fSum = 0;
			for (iIdx = iOffset; iIdx < iLimit; iIdx++)
				fSum += this[iIdx];
			return fSum;
		}

		/// <summary>
		/// Calculates the error weighted sum of vector elements.
		/// </summary>
		/// <param name="vError">Reference to a vector containing the error of its partner vector elements.</param>
		/// <returns>The error weighted sum of vector elements.</returns>
		/// 
		public double SumErrorWeighted(Vector vError)
		{
			int	iOffset = 0;
			int	iSize = -1;
			return SumErrorWeighted(vError, iOffset, iSize);
		}

		/// <summary>
		/// Calculates the error weighted sum of vector elements.
		/// </summary>
		/// <param name="vError">Reference to a vector containing the error of its partner vector elements.</param>
		/// <param name="iOffset">Index of element where processing shall start.</param>
		/// <returns>The error weighted sum of vector elements.</returns>
		public double SumErrorWeighted(Vector vError, int iOffset)
		{
			int	iSize = -1;
			return SumErrorWeighted(vError, iOffset, iSize);
		}

		/// <summary>
		/// Calculates the error weighted sum of vector elements.
		/// </summary>
		/// <param name="vError">Reference to a vector containing the error of its partner vector elements.</param>
		/// <param name="iOffset">Index of element where processing shall start.</param>
		/// <param name="iSize">Number of elements to be processed.</param>
		/// <returns>The error weighted sum of vector elements.</returns>
		public double SumErrorWeighted(Vector vError, int iOffset, int iSize)
		{
			// Each element is divided by its error, for example 6/2 + 4/4 = 4. A zero error gives
			// infinity or NaN.
			if (iSize <= 0) iSize = Size - iOffset;
			int iIdx;
			int iLimit = iOffset + iSize;
			double fSum = 0;
			for (iIdx = iOffset; iIdx < iLimit; iIdx++)
			{
				double	fTemp = vError[iIdx];
				fSum += this[iIdx] / fTemp;
			}
			return fSum;
		}


		/// <summary>
		/// Calculates the squared sum all elements of the vector.
		/// </summary>
		/// <returns>The squared sum all elements of the vector.</returns>
		public double SquareSum()
		{
			int	iOffset = 0;
			int	iSize = -1;
			return SquareSum(iOffset, iSize);
		}

		/// <summary>
		/// Calculates the squared sum all elements of the vector.
		/// </summary>
		/// <param name="iOffset">Index of element where processing shall start.</param>
		/// <returns>The squared sum all elements of the vector.</returns>
		public double SquareSum(int iOffset)
		{
			int	iSize = -1;
			return SquareSum(iOffset, iSize);
		}

		/// <summary>
		/// Calculates the squared sum all elements of the vector.
		/// </summary>
		/// <param name="iOffset">Index of element where processing shall start.</param>
		/// <param name="iSize">Number of elements to be processed.</param>
		/// <returns>The squared sum all elements of the vector.</returns>
		public double SquareSum(int iOffset, int iSize)
		{
			// A size of zero or less means the whole vector. For example, (1,2,3) gives 14.
			if (iSize <= 0) iSize = Size - iOffset;
			int iIdx;
			int iLimit = iOffset + iSize;
			double fSum = 0;
			for (iIdx = iOffset; iIdx < iLimit; iIdx++)
				fSum += this[iIdx]*this[iIdx];
			return fSum;
		}

		/// <summary>
		/// Calculates the error weighted squared sum of vector elements.
		/// </summary>
		/// <param name="vError">Reference to a vector containing the error of its partner vector elements.</param>
		/// <returns>The error weighted squared sum of vector elements.</returns>
		public double SquareSumErrorWeighted(Vector vError)
		{
			int	iOffset = 0;
			int	iSize = -1;
			return SquareSumErrorWeighted(vError, iOffset, iSize);
		}

		/// <summary>
		/// Calculates the error weighted squared sum of vector elements.
		/// </summary>
		/// <param name="vError">Reference to a vector containing the error of its partner vector elements.</param>
		/// <param name="iOffset">Index of element where processing shall start.</param>
		/// <returns>The error weighted squared sum of vector elements.</returns>
		public double SquareSumErrorWeighted(Vector vError, int iOffset)
		{
			int	iSize = -1;
			return SquareSumErrorWeighted(vError, iOffset, iSize);
		}

		/// <summary>
		/// Calculates the error weighted squared sum of vector elements.
		/// </summary>
		/// <param name="vError">Reference to a vector containing the error of its partner vector elements.</param>
		/// <param name="iOffset">Index of element where processing shall start.</param>
		/// <param name="iSize">Number of elements to be processed.</param>
		/// <returns>The error weighted squared sum of vector elements.</returns>
		public double SquareSumErrorWeighted(Vector vError, int iOffset, int iSize)
		{
			// Sum of (value/error)². For example, value 6 with error 2 contributes 9. A zero error
			// gives infinity or NaN.
			if (iSize <= 0) iSize = Size - iOffset;
			int iIdx;
			int iLimit = iOffset + iSize;
			double fSum = 0;
			for (iIdx = iOffset; iIdx < iLimit; iIdx++)
			{
				double fTemp = vError[iIdx]*vError[iIdx];
				double fValue = this[iIdx]*this[iIdx];
				fSum += fValue / fTemp;
			}
			return fSum;
		}

		/// <summary>
		/// Calculates the average of the vector elements.
		/// </summary>
		/// <returns>The average of all vector elements.</returns>
		public double Average()
		{
			int	iOffset = 0;
			int	iSize = -1;
			return Average(iOffset, iSize);
		}

		/// <summary>
		/// Calculates the average of the vector elements.
		/// </summary>
		/// <param name="iOffset">Index of element where processing shall start.</param>
		/// <returns>The average of all vector elements.</returns>
		public double Average(int iOffset)
		{
			int	iSize = -1;
			return Average(iOffset, iSize);
		}

		/// <summary>
		/// Calculates the average of the vector elements.
		/// </summary>
		/// <param name="iOffset">Index of element where processing shall start.</param>
		/// <param name="iSize">Number of elements to be processed.</param>
		/// <returns>The average of all vector elements.</returns>
		public double Average(int iOffset, int iSize)
		{
			if (iSize <= 0) iSize = Size - iOffset;
			// An empty vector returns 0 instead of dividing by zero.
			if (iSize == 0) return 0;
			return Sum(iOffset, iSize) / iSize;
		}

		/// <summary>
		/// Calculates the variance of the vector elements.
		/// </summary>
		/// <returns>The variance of the vector elements.</returns>
		public double Variance()
		{
			int	iOffset = 0;
			int	iSize = -1;
			return Variance(iOffset, iSize);
		}

		/// <summary>
		/// Calculates the variance of the vector elements.
		/// </summary>
		/// <param name="iOffset">Index of element where processing shall start.</param>
		/// <returns>The variance of the vector elements.</returns>
		public double Variance(int iOffset)
		{
			int	iSize = -1;
			return Variance(iOffset, iSize);
		}

		/// <summary>
		/// Calculates the variance of the vector elements.
		/// </summary>
		/// <param name="iOffset">Index of element where processing shall start.</param>
		/// <param name="iSize">Number of elements to be processed.</param>
		/// <returns>The variance of the vector elements.</returns>
		public double Variance(int iOffset, int iSize)
		{
			if (iSize <= 0) iSize = Size - iOffset;
			if (iSize == 0) return 0.0;
			double fAvg = Average(iOffset, iSize);
			int iLimit = iOffset + iSize;
			double fSum = 0;
			for (int iIdx = iOffset; iIdx < iLimit; iIdx++)
			{
				double fTemp = this[iIdx] - fAvg;
				fSum += fTemp*fTemp;
			}
			// Divides by n, not n-1, so this is the population variance. For (1,2,3,4) it is
			// (2.25+0.25+0.25+2.25)/4 = 1.25.
			return fSum / iSize;
		}

		/// <summary>
		/// Calculates the deviation of the vector elements.
		/// </summary>
		/// <returns>The deviation of the vector elements.</returns>
		public double Deviation()
		{
			int	iOffset = 0;
			int	iSize = -1;
			return Deviation(iOffset, iSize);
		}

		/// <summary>
		/// Calculates the deviation of the vector elements.
		/// </summary>
		/// <param name="iOffset">Index of element where processing shall start.</param>
		/// <returns>The deviation of the vector elements.</returns>
		public double Deviation(int iOffset)
		{
			int	iSize = -1;
			return Deviation(iOffset, iSize);
		}

		/// <summary>
		/// Calculates the deviation of the vector elements.
		/// </summary>
		/// <param name="iOffset">Index of element where processing shall start.</param>
		/// <param name="iSize">Number of elements to be processed.</param>
		/// <returns>The deviation of the vector elements.</returns>
		public double Deviation(int iOffset, int iSize)
		{
			// Square root of the population variance. For (1,2,3,4) it is sqrt(1.25) ≈ 1.118.
			return System.Math.Sqrt(Variance(iOffset, iSize));
		}

		/// <summary>
		/// Calculates the median of the vector elements.
		/// </summary>
		/// <returns>The median of the vector elements.</returns>
		public double Median()
		{
			int	iOffset = 0;
			int	iSize = -1;
			return Median(iOffset, iSize);
		}

		/// <summary>
		/// Calculates the median of the vector elements.
		/// </summary>
		/// <param name="iOffset">Index of element where processing shall start.</param>
		/// <returns>The median of the vector elements.</returns>
		public double Median(int iOffset)
		{
			int	iSize = -1;
			return Median(iOffset, iSize);
		}

		/// <summary>
		/// Calculates the median of the vector elements.
		/// </summary>
		/// <param name="iOffset">Index of element where processing shall start.</param>
		/// <param name="iSize">Number of elements to be processed.</param>
		/// <returns>The median of the vector elements.</returns>
		public double Median(int iOffset, int iSize)
		{
			if (iSize <= 0) iSize = Size - iOffset;
			// Works on a copy of the range, so the vector's own order stays untouched.
			StatisticVector vTemp = new StatisticVector();
			vTemp.Copy(SubVector(iOffset, iSize));
			vTemp.Sort();
			int iSize2 = vTemp.Size;
			double fMedian;
			// An even count averages the two middle values. For example, (3,1,2,4) sorts to
			// 1,2,3,4 and gives (2+3)/2 = 2.5.
			if ((iSize2 & 1) == 1)	// odd? / ungerade?
				fMedian = vTemp[iSize2 / 2];
			else
				fMedian = (vTemp[iSize2 / 2] + vTemp[iSize2 / 2 - 1]) / 2;
			return fMedian;
		}

		/// <summary>
		/// Calculates the forward difference of the vector elements.
		/// </summary>
		public void ForwardDiff(int iOffset, int iSize)
		{
			if (iSize <= 0) iSize = Size - iOffset;
			int iIdx;
			int iSmaller = System.Math.Min(iOffset+iSize-1, Size-1);
			// Element i becomes x[i+1] - x[i]. The last slot has no successor and repeats the
			// final difference. For example, (1,4,9,16) becomes (3,5,7,7).
			double fTemp2 = this[iOffset];
			for (iIdx = iOffset; iIdx < iSmaller; iIdx++)
			{
				// The old next value is carried in fTemp2, because this[iIdx] is overwritten
				// before the next step reads it.
				double	fTemp1 = fTemp2;
				fTemp2 = this[iIdx + 1];
				this[iIdx] = fTemp2 - fTemp1; // forward difference
			}
			double	fLast = this[iIdx-1];
			for (; iIdx < iOffset + iSize; iIdx++) this[iIdx] = fLast; 
		}

		/// <summary>
		/// Calculates the forward difference of the vector elements.
		/// </summary>
		/// <param name="iOffset">Index of element where processing shall start.</param>
		public void ForwardDiff(int iOffset)
		{
			int iSize = -1;
			ForwardDiff(iOffset, iSize);
		}

		/// <summary>
		/// Calculates the forward difference of the vector elements.
		/// </summary>
		public void ForwardDiff()
		{
			int iOffset = 0;
			int iSize = -1;
			ForwardDiff(iOffset, iSize);
		}
	}
}
