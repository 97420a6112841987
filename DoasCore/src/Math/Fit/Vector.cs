using System;

namespace DoasCore.Math.Fit
{
	/// <summary>
	/// The class Vector provides a simple tratment for vectors and as a special case one-dimensional matrices.
	/// </summary>
	[Serializable()]
	public class Vector
	{	
		/// <summary>
		/// Constructs an empty vector.
		/// </summary>
		public Vector()
		{ }

		/// <summary>
		/// Constructs a copy of another vector.
		/// </summary>
		/// <param name="vRight">The vector to be copied.</param>
		public Vector(Vector vRight)
		{ Copy(vRight); }

		/// <summary>
		/// Constructs an uninitialized vector of a given size.
		/// </summary>
		/// <param name="iSize"></param>
		public Vector(int iSize)
		{ Size = iSize; }


		/// <summary>
		/// Constructs an vector of a given size and a given offset from another vector.
		/// </summary>
		/// <param name="vSecond">Reference to another vector.</param>
		/// <param name="iStart"></param>
		/// <param name="iSize"></param>
		public Vector(Vector vSecond, int iStart, int iSize)
		{
			// The subvector shares its buffer with vSecond, so writes through either one change
			// both. The offsets stack: with step 1, a view at 2 of a view at 3 starts at element 5
			// of the buffer.
			StepSize = vSecond.StepSize;
			Data	 = vSecond.Data;
			iOffset = iStart * vSecond.StepSize + vSecond.Offset;
			this.iLength = iSize;
		}

		/// <summary>
		/// Constructs an vector which uses a given array as data buffer.
		/// </summary>
		/// <param name="fData">Data array of the vector.</param>
		public Vector(double[] fData)
		{
			// The array is shared, not copied. Later writes to either side are visible in both.
			Attach(fData, fData.Length, 1);
		}

		/// <summary>
		/// Constructs an vector which uses a given array as data buffer.
		/// </summary>
		/// <param name="fData">Data array of the vector.</param>
		/// <param name="iSize">Number of valid elements in the vector.</param>
		public Vector(double[] fData, int iSize)
		{
			Attach(fData, iSize, 1);
		}

		/// <summary>
		/// Constructs an vector which uses a given array as data buffer.
		/// </summary>
		/// <param name="fData">Data array of the vector.</param>
		/// <param name="iSize">Number of valid elements in the vector.</param>
		/// <param name="iStepSize">Distance of adjacent vector elements in the data array.</param>
		public Vector(double[] fData, int iSize, int iStepSize)
		{
			Attach(fData, iSize, iStepSize);
		}

		/// <summary>
		/// Copies the size and the contents of another vector to this vector. The new size of the vector will be identical to the size of the other vector.
		/// </summary>
		/// <param name="vSecond">Reference to the vector which shall be copied.</param>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public Vector Copy(Vector vSecond)
		{
			// Setting Size reallocates only when the size differs or no buffer exists. A same-size
			// copy therefore writes into the current buffer, including a shared one.
			int iSize = vSecond.Size;
			Size = iSize;
			if (iSize <= 0)
				return this;

			// Array.Copy is only correct when both sides are contiguous. Any stride other than 1
			// goes element by element.
			if (vSecond.StepSize == 1 && StepSize == 1)
				Array.Copy(vSecond.Data, vSecond.Offset, Data, Offset, Size);
			else
				for (int iIdx = 0; iIdx < iSize; iIdx++)
					this[iIdx] = vSecond[iIdx];
			return this;
		}

		/// <summary>
		/// Copies the size and the contents of an array of doubles to this vector. The new size of the vector will be identical to the size of the array.
		/// </summary>
		/// <param name="fData">Reference to the array of doubles which shall be copied.</param>
		/// <param name="iSize"></param>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public Vector Copy(double[] fData, int iSize)
		{
			return Copy(fData, iSize, 1);
		}

		/// <summary>
		/// Copies the size and the contents of an array of doubles to this vector. The new size of the vector will be identical to the size of the array.
		/// </summary>
		/// <param name="fData">Reference to the array of doubles which shall be copied.</param>
		/// <param name="iSize">Number of elements to be copied from fData.</param>
		/// <param name="iStepSize">Stepsize of elements to be copied from fData.</param>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public Vector Copy(double[] fData, int iSize, int iStepSize)
		{
			Size = iSize;
			if (iSize <= 0)
				return this;
			// With a step, source element i is read from fData[i*iStepSize]. For example, step 2
			// and size 3 read indices 0, 2 and 4.
			if (iStepSize == 1)
				Array.Copy(fData, 0, Data, Offset, Size);
			else
				for (int iIdx = 0; iIdx < Size; iIdx++)
					this[iIdx] = fData[iIdx*iStepSize];
			return this;
		}

		/// <summary>
		/// Copies a given number of vector elements to another vector starting at a given offset and a given destination vector element.
		/// </summary>
		/// <param name="iStart">Start element in destination vector.</param>
		/// <param name="vSub">Source vector.</param>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public Vector Copy(int iStart, Vector vSub)
		{
			// The size of this vector is not changed. The caller must make sure iStart + vSub.Size
			// fits.
			int iChangeSize = vSub.Size;
			if (iChangeSize <= 0) return this;
            // The contiguous path copies at most Min(vSub.Size, Size) elements starting at iStart.
            if (StepSize == 1 && vSub.StepSize == 1)
                Array.Copy(vSub.Data, vSub.Offset, Data, Offset + iStart, System.Math.Min(vSub.Size,Size));
            else
                for (int iIdx = 0; iIdx < iChangeSize; iIdx++)
                    this[iIdx+iStart] = vSub[iIdx];
			return this;
		}

		/// <summary>
		/// Attaches another vector to \\a this.  This means
		/// that \\a this and the passed vector share the same data
		/// buffer (of type ieMatrixDataType). Changing the values of \\a this
		/// will also change the second vector and vice
		/// versa. Detaching is for example realized by another call
		/// of Attach() with different arguments or most conveniently by
		/// calling Detach().
		/// </summary>
		/// <param name="vSecond">Reference to an existing vector. See description above.</param>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public Vector Attach(Vector vSecond)
		{
			// After this, both vectors use the same buffer, stride, offset and length. Nothing is
			// copied.
			Data = vSecond.Data;
			StepSize = vSecond.StepSize;
			Offset = vSecond.Offset;
			iLength = vSecond.iLength;
			return this;
		}

		/// <summary>
		/// Attaches a pointer of type ieMatrixDataType to vector. This means
		/// that vector and the passed pointer share the same data
		/// buffer (of type ieMatrixDataType). Changing the values of the vector
		/// will also change the values of the external memory block
		/// and vice versa. Detaching is for example realized by another call
		/// of Attach() or most conveniently by
		/// the call of Detach().
		/// </summary>
		/// <param name="fData">Pointer to an existing data buffer. See description above.</param>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public Vector Attach(double[] fData)
		{
			return Attach(fData, fData.Length, 1);
		}

		/// <summary>
		/// Attaches a pointer of type ieMatrixDataType to vector. This means
		/// that vector and the passed pointer share the same data
		/// buffer (of type ieMatrixDataType). Changing the values of the vector
		/// will also change the values of the external memory block
		/// and vice versa. Detaching is for example realized by another call
		/// of Attach() or most conveniently by
		/// the call of Detach().
		/// </summary>
		/// <param name="fData">Pointer to an existing data buffer. See description above.</param>
		/// <param name="iSize">Number of Elements to count from the beginning of memory pointed to by fData.</param>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public Vector Attach(double[] fData, int iSize)
		{
			return Attach(fData, iSize, 1);
		}

		/// <summary>
		/// Attaches a pointer of type ieMatrixDataType to vector. This means
		/// that vector and the passed pointer share the same data
		/// buffer (of type ieMatrixDataType). Changing the values of the vector
		/// will also change the values of the external memory block
		/// and vice versa. Detaching is for example realized by another call
		/// of Attach() or most conveniently by
		/// the call of Detach().
		/// </summary>
		/// <param name="fData">Pointer to an existing data buffer. See description above.</param>
		/// <param name="iSize">Number of Elements to count from the beginning of memory pointed to by fData.</param>
		/// <param name="iStep">Distance of adjacent vector elements in the data array</param>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public Vector Attach(double[] fData, int iSize, int iStep)
		{
			// The offset is reset to 0, so the vector starts at the first array element.
			Data		= fData;
			StepSize	= iStep;
			iLength	= iSize;
			iOffset		= 0;
			return this;
		}

		/// <summary>
		/// Attaches a pointer of type ieMatrixDataType to vector. This means
		/// that vector and the passed pointer share the same data
		/// buffer (of type ieMatrixDataType). Changing the values of the vector
		/// will also change the values of the external memory block
		/// and vice versa. Detaching is for example realized by another call
		/// of Attach() or most conveniently by
		/// the call of Detach().
		/// </summary>
		/// <param name="fData">Pointer to an existing data buffer. See description above.</param>
		/// <param name="iSize">Number of Elements to count from the beginning of memory pointed to by fData.</param>
		/// <param name="iStep">Distance of adjacent vector elements in the data array</param>
		/// <param name="iOffset">Offset to start of vector in the data array</param>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public Vector Attach(double[] fData, int iSize, int iStep, int iOffset)
		{
			Data		= fData;
			StepSize	= iStep;
			iLength	= iSize;
			this.iOffset	= iOffset;
			return this;
		}

		/// <summary>
		/// Detaches vector from an external memory buffer.
		/// After detaching the buffer is reinitialized and still
		/// owned by vector, but it has
		/// only the size 0.
		/// </summary>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public Vector Detach()
		{
			// Only the reference to the buffer is dropped. Other vectors attached to the same
			// buffer keep it.
			Data = null;
			StepSize = 1;
			iLength = 0;
			iOffset = 0;
			return this;
		}

		/// <summary>
		/// Returns a subvector of the vector by shifted offset and maybe smaller size.
		/// </summary>
		/// <param name="iOffset">New offset of the subvector (elements to be skipped from beginning).</param>
		/// <param name="iSize">Size of the subvector.</param>
		/// <returns>The subvector.</returns>
		public Vector SubVector(int iOffset, int iSize)
		{
			return new Vector(this, iOffset, iSize);
		}

		/// <summary>
		/// Exchanges the contents of two vectors. Their sizes also will be
		/// exchanged.
		/// </summary>
		/// <param name="vSecond">Reference to the vector to be exchanged</param>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public Vector Exchange(Vector vSecond)
		{
			// Only references and bookkeeping are swapped. No element is moved, so this costs the
			// same for any size.
			int iStep	 = vSecond.StepSize;
			double[] fHelp	 = vSecond.Data;
			int iSize	 = vSecond.Size;
			int iOffs	 = vSecond.Offset;

			vSecond.StepSize = StepSize;
			vSecond.Data	 = Data;
			vSecond.iLength = Size;
			vSecond.Offset	 = Offset;

			StepSize = iStep;
			Data	 = fHelp;
			iLength = iSize;
			Offset	 = iOffs;
			return this;
		}

		/// <summary>
		/// Exchanges values of elements at position iFirst and iSec.
		/// </summary>
		/// <param name="iFirst">Index of the first element that shall be exchanged</param>
		/// <param name="iSec">Index of the second element that shall be exchanged</param>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public Vector ExchangeElements(int iFirst, int iSec)
		{
			double fHelp		=this[iFirst];
			this[iFirst]		=this[iSec];
			this[iSec]			=fHelp;
			return this;
		}

		/// <summary>
		/// Reverses the order of the vector's elements.
		/// </summary>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public Vector Reverse()
		{
			// Size/2 swaps are enough. For an odd size the middle element stays where it is.
			for (int iIdx = 0; iIdx < Size/2; iIdx++)
			{
				int		iIdxOpposite = Size-1-iIdx;
				double	fHelp		 = this[iIdx];
				this[iIdx]			 = this[iIdxOpposite];
				this[iIdxOpposite]	 = fHelp;
			}
			return this;
		}

		/// <summary>
		/// Access operator for vector elements.
		/// </summary>
		public double this[int iIndex]
		{
			// Element i lives at fData[iOffset + i*iStepSize]. For example, offset 1 and step 3
			// put element 2 at index 7. No bounds check is made against iLength.
			get { return fData[iOffset+iIndex*iStepSize]; }
			set { fData[iOffset+iIndex*iStepSize] = value; }
		}

		/// <summary>
		/// Defines of activates the number of elements.
		/// </summary>
		public int Size
		{
			get	{ return iLength; }
			set
			{
				// A new size, or a missing buffer, always creates a fresh zeroed array. The old
				// contents are discarded, any sharing with other vectors is broken, and stride and
				// offset reset to 1 and 0.
				if (value != iLength || Data == null)
				{
					// Deallocate prior memory if allocated
					Data = null;
					StepSize = 1;
					iLength = value;
					// A size of zero or less leaves the vector without a buffer.
					if (iLength <= 0)
						return;
					Data = new double[iLength];
					Offset = 0;
				}
			}
		}

		/// <summary>
		/// The size of the vector is changed to a specified new size. If the size
		/// is increased the original elements are kept, the new ones are left uninitialized.
		/// </summary>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public Vector Resize(int iNewSize)
		{
			// The new vector gets its own buffer, and this vector takes it over. Detaching the
			// helper afterwards keeps the two from sharing. Added elements are 0, because new
			// arrays are zero-filled.
			Vector vHelp = new Vector(iNewSize);
			int iSize = System.Math.Min(iNewSize, Size);
			for (int iIdx = 0; iIdx < iSize; iIdx++)
				vHelp[iIdx] = this[iIdx];
			Attach(vHelp);
			vHelp.Detach();
			return this;
		}

		/// <summary>
		/// Appends a given vector at the end of the current vector.
		/// </summary>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public Vector Append(Vector vApp)
		{
			int	iSize = Size;
			// Remember the old size before resizing, because Copy needs it as the insertion point.
			Resize(iSize+vApp.Size);
			Copy(iSize, vApp);
			return this;
		}

		/// <summary>
		/// A given double-value is appended to the vector.
		/// </summary>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public Vector Append(double fValue)
		{
			int	iSize = Size;
			Resize(iSize+1);
			this[Size-1] = fValue;
			return this;
		}

		/// <summary>
		/// Sets all vector elements to zero.
		/// </summary>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public Vector Zero()
		{
			for (int iIdx = 0; iIdx < Size; iIdx++)
				this[iIdx] = 0;
			return this;
		}

		/// <summary>
		/// Checks whether all vector elements are zero.
		/// </summary>
		/// <returns>True if the vector is zero, false otherwise.</returns>
		public bool IsZero
		{
			get	
			{
				for (int iIdx = 0; iIdx < Size; iIdx++)
					if (this[iIdx]!=0) return false;
				return true;
			}
		}

		/// <summary>
		/// Inverts the sign of all vector elements.
		/// </summary>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public Vector Invert()
		{
			for (int iIdx = 0; iIdx < Size; iIdx++)
				this[iIdx] = -this[iIdx];
			return this;
		}

		/// <summary>
		/// Forms the inverse of all vector elements.
		/// </summary>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public Vector Inverse()
		{
			// Zero elements become infinity, following IEEE division.
			for (int iIdx = 0; iIdx < Size; iIdx++)
				this[iIdx] = 1/this[iIdx];
			return this;
		}

		/// <summary>
		/// Forms a wedge according to a start value and a slope.
		/// </summary>
		/// <param name="fStart">Value for the first element.</param>
		/// <param name="fSlope">Step to increase from the preceding element to the actual element.</param>
		/// <returns>The return value contains a reference to this vector and is mainly intended to construct data copying via nested expressions.</returns>
		public Vector Wedge(double fStart, double fSlope)
		{
			// For example, start 1 and slope 0.5 on size 3 give 1, 1.5, 2.
			double fTemp = fStart;
			for (int iIdx = 0; iIdx < Size; iIdx++, fTemp += fSlope)
				this[iIdx] = fTemp;
			return this;
		}

		/// <summary>
		/// Adds a given summand to the actual vector.
		/// </summary>
		/// <param name="vOperant">Vector to be added to the actual vector.</param>
		/// <returns>Actual vector after addition.</returns>
		public Vector Add(Vector vOperant)
		{
			// The loop runs over this vector's size. The operand must have at least as many
			// elements.
			for (int iIdx = 0; iIdx < Size; iIdx++)
				this[iIdx] += vOperant[iIdx];
			return this;
		}



		/// <summary>
		/// Adds a weighted summand to the actual vector.
		/// </summary>
		/// <param name="vOperant">Vector to be added to the actual vector.</param>
		/// <param name="fFactor">Weighting of the summand.</param>
		/// <returns>The actual vector after addition.</returns>
		public Vector Add(Vector vOperant, double fFactor)
		{
			for (int iIdx = 0; iIdx < Size; iIdx++)
				this[iIdx] += fFactor*vOperant[iIdx];
			return this;
		}

		/// <summary>
		/// Sustracts a given vector from the actual vector.
		/// </summary>
		/// <param name="vOperant">Vector to be sustracted from the actual vector.</param>
		/// <returns>Actual vector after substraction.</returns>
		public Vector Sub(Vector vOperant)
		{
			for (int iIdx = 0; iIdx < Size; iIdx++)
				this[iIdx] -= vOperant[iIdx];
			return this;
		}

		/// <summary>
		/// Sustracts a weighted vector from the actual vector.
		/// </summary>
		/// <param name="vOperant">Vector to be sustracted from the actual vector.</param>
		/// <param name="fFactor">Weighting of the summand.</param>
		/// <returns></returns>
		public Vector Sub(Vector vOperant, double fFactor)
		{
			for (int iIdx = 0; iIdx < Size; iIdx++)
				this[iIdx] -= fFactor*vOperant[iIdx];
			return this;
		}

		/// <summary>
		/// Calculates the scalar product of the vector with a given vector.
		/// </summary>
		/// <param name="vOperant">Reference to the factor.</param>
		/// <returns></returns>
		public double Mul(Vector vOperant)
		{
			// This is the dot product. For example, (1,2,3)·(4,5,6) = 4 + 10 + 18 = 32.
			double	fSum = 0;
			for (int iIdx = 0; iIdx < Size; iIdx++)
				fSum += this[iIdx]*vOperant[iIdx];
			return fSum;
		}

		/// <summary>
		/// Direct multiplication of the elements of the actual vector and a given vector.
		/// </summary>
		/// <param name="vOperant">Reference to the other vector.</param>
		/// <returns>Actual vector after multiplication with factor.</returns>
		public Vector MulSimple(Vector vOperant)
		{
			for (int iIdx = 0; iIdx < Size; iIdx++)
				this[iIdx] *= vOperant[iIdx];
			return this;
		}

		/// <summary>
		/// Direct division of the elements of the actual vector and a given vector.
		/// </summary>
		/// <param name="vOperant">Reference to the other vector.</param>
		/// <returns>Actual vector after division with other vector.</returns>
		public Vector DivSimple(Vector vOperant)
		{
			for (int iIdx = 0; iIdx < Size; iIdx++)
				this[iIdx] /= vOperant[iIdx];
			return this;
		}

		/// <summary>
		/// Direct division of the elements of the actual vector and a given vector. In contrast to DivSimple, this is safe against operation with zero.
		/// </summary>
		/// <param name="vOperant">Reference to the other vector.</param>
		/// <returns>Actual vector after division with other vector.</returns>
		public Vector DivSimpleSafe(Vector vOperant)
		{
			// A zero divisor yields 0 instead of infinity or NaN.
			for (int iIdx = 0; iIdx < Size; iIdx++)
				if (vOperant[iIdx] != 0) this[iIdx] /= vOperant[iIdx];
				else this[iIdx] = 0;
			return this;
		}

		/// <summary>
		/// Adds a scalar value to the actual vector.
		/// </summary>
		/// <param name="fScalar">Reference to a scalar.</param>
		/// <returns>Actual vector after addition.</returns>
		public Vector Add(double fScalar)
		{
			for (int iIdx = 0; iIdx < Size; iIdx++)
				this[iIdx] += fScalar;
			return this;
		}

		/// <summary>
		/// Substract a scalar value from the actual vector.
		/// </summary>
		/// <param name="fScalar">Reference to a scalar.</param>
		/// <returns>Actual vector after subtraction.</returns>
		public Vector Sub(double fScalar)
		{
			for (int iIdx = 0; iIdx < Size; iIdx++)
				this[iIdx] -= fScalar;
			return this;
		}

		/// <summary>
		/// Multiplies the actual vector with a scalar This operation does not correspond to the
		/// scalar product of two vectors.
		/// </summary>
		/// <param name="fScalar">Reference to a scalar.</param>
		/// <returns>Actual vector after multiplication with scalar.</returns>
		public Vector Mul(double fScalar)
		{
			for (int iIdx = 0; iIdx < Size; iIdx++)
				this[iIdx] *= fScalar;
			return this;
		}

		/// <summary>
		/// Divides the actual vector by a scalar.
		/// </summary>
		/// <param name="fScalar">Reference to a scalar.</param>
		/// <returns>Actual vector after division by scalar.</returns>
		public Vector Div(double fScalar)
		{
			for (int iIdx = 0; iIdx < Size; iIdx++)
				this[iIdx] /= fScalar;
			return this;
		}

		/// <summary>
		/// Calculates the value of a polynomial for a given X.
		/// </summary>
		/// <param name="fXValue">The x-value.</param>
		/// <returns>The calculated value.</returns>
		public double CalcPoly(double fXValue)
		{
			// Coefficients are in ascending power order: element k multiplies x^k. Horner scheme:
			// for (1,2,3) at x=2, ((3)*2+2)*2+1 = 17, which is 1 + 4 + 12.
			int iIdx = Size - 1;
			// An empty coefficient vector behaves as the identity, not as 0.
			if (iIdx < 0) return fXValue;	// NOTE! Empty Vector means y = x
			double fSum = this[iIdx--];
			for (; iIdx >= 0 ; iIdx--)
				fSum = fSum * fXValue + this[iIdx];
			return fSum;
		}

		/// <summary>
		/// Calculates the slope of a given polynomial for a given X.
		/// </summary>
		/// <param name="fXValue">The x-value at which ythe slope shall be calculated.</param>
		/// <returns>The calculated slope value.</returns>
		public double CalcPolySlope(double fXValue)
		{
			// Derivative of the same ascending-order polynomial. For (1,2,3) at x=2, 3*2 = 6, then
			// 6*2 + 1*2 = 14, which is 2 + 2*3*2. Constant and empty polynomials give 0.
			int iIdx = Size - 1;
			if (iIdx <= 0) return 0;
			double fSum = this[iIdx]*iIdx--;
			for (; iIdx >= 1 ; iIdx--)
				fSum = fSum * fXValue	+ iIdx * this[iIdx];
			return fSum;
		}

		/// <summary>
		/// Calculates the minimum vector element.
		/// </summary>
		/// <returns>The minimum element.</returns>
		public double Min()
		{
			int	iStart = 0, iSize = -1;
			return Min(iStart, iSize);
		}

		/// <summary>
		/// Calculates the minimum vector element.
		/// </summary>
		/// <param name="iStart">Offset of elements to be calculated.</param>
		/// <returns>The minimum element.</returns>
		public double Min(int iStart)
		{
			int	iSize = -1;
			return Min(iStart, iSize);
		}

		/// <summary>
		/// Calculates the minimum vector element.
		/// </summary>
		/// <param name="iStart">Offset of elements to be calculated.</param>
		/// <param name="iSize">Number of elements to be calculated.</param>
		/// <returns>The minimum element.</returns>
		public double Min(int iStart, int iSize)
		{
			// A negative size means the rest of the vector from iStart. The first element is read
			// before any check, so an empty range throws.
			if (iSize < 0) iSize = Size - iStart;
			double fMin = this[iStart];
			int iStop = iStart+iSize;
			for (int iIdx = iStart+1; iIdx < iStop; iIdx++)
				if (this[iIdx] < fMin)
					fMin = this[iIdx];
			return fMin;
		}

		/// <summary>
		/// Calculates the maximum vector element.
		/// </summary>
		/// <returns>The maximum element.</returns>
		public double Max()
		{
			int	iStart = 0, iSize = -1;
			return Max(iStart, iSize);
		}

		/// <summary>
		/// Calculates the maximum vector element.
		/// </summary>
		/// <param name="iStart">Offset of elements to be calculated.</param>
		/// <returns>The maximum element.</returns>
		public double Max(int iStart)
		{
			int	iSize = -1;
			return Max(iStart, iSize);
		}

		/// <summary>
		/// Calculates the maximum vector element.
		/// </summary>
		/// <param name="iStart">Offset of elements to be calculated.</param>
		/// <param name="iSize">Number of elements to be calculated.</param>
		/// <returns>The maximum element.</returns>
		public double Max(int iStart, int iSize)
		{
			// A negative size means the rest of the vector from iStart. As in Min, an empty range throws.
			if (iSize < 0) iSize = Size - iStart;
			double fMax = this[iStart];
			int iStop = iStart+iSize;
			for (int iIdx = iStart+1; iIdx < iStop; iIdx++)
				if (this[iIdx] > fMax)
					fMax = this[iIdx];
			return fMax;
		}

		/// <summary>
		/// Shifts the elements of the vector upwards so that the minimum element becomes zero.
		/// </summary>
		/// <returns>The calculated offset.</returns>
		public double BiasAdjust()
		{
			int	iStart = 0, iSize = -1;
			return BiasAdjust(iStart, iSize);
		}

		/// <summary>
		/// Shifts the elements of the vector upwards so that the minimum element becomes zero.
		/// </summary>
		/// <param name="iStart">Offset of elements to be processed.</param>
		/// <returns>The calculated offset.</returns>
		public double BiasAdjust(int iStart)
		{
			int	iSize = -1;
			return BiasAdjust(iStart, iSize);
		}

		/// <summary>
		/// Shifts the elements of the vector upwards so that the minimum element becomes zero.
		/// </summary>
		/// <param name="iStart">Offset of elements to be processed.</param>
		/// <param name="iSize">Number of elements to be processed.</param>
		/// <returns>The calculated offset.</returns>
		public double BiasAdjust(int iStart, int iSize)
		{
			if (iSize < 0) iSize = Size - iStart;
			// The returned value is the minimum of the given range.
			double fMin = Min(iStart, iSize);
			Sub(fMin);
			return fMin;
		}

		/// <summary>
		/// Normalizes the vector elements (maximum absolute value gets one).
		/// </summary>
		/// <returns>The calculated normalization factor.</returns>
		public double Normalize()
		{
			int	iStart = 0, iSize = -1;
			return Normalize(iStart, iSize);
		}

		/// <summary>
		/// Normalizes the vector elements (maximum absolute value gets one).
		/// </summary>
		/// <param name="iStart">Starting offset of elements to be processed.</param>
		/// <returns>The calculated normalization factor.</returns>
		public double Normalize(int iStart)
		{
			int	iSize =- 1;
			return Normalize(iStart, iSize);
		}

		/// <summary>
		/// Normalizes the vector elements (maximum absolute value gets one).
		/// </summary>
		/// <param name="iStart">Starting offset of elements to be processed.</param>
		/// <param name="iSize">Number of elements to be processed.</param>
		/// <returns>The calculated normalization factor.</returns>
		public double Normalize(int iStart, int iSize)
		{
			if (iSize < 0) iSize = Size - iStart;
			// The divisor is the largest absolute value. For (-4, 2) it is 4, which gives (-1,
			// 0.5). An all-zero vector divides by 0 and yields NaN.
			double fMaxAbs = System.Math.Max(System.Math.Abs(Max(iStart, iSize)), System.Math.Abs(Min(iStart, iSize)));
			Div(fMaxAbs);
			return fMaxAbs;
		}

		/// <summary>
		/// Defines or returns the step size for vectors based on foreign data.
		/// </summary>
		public int StepSize
		{
			get { return iStepSize; }
			set { iStepSize = value; }
		}

		/// <summary>
		/// Defines or returns the offset for vectors based on foreign data.
		/// </summary>
		public int Offset
		{
			get { return iOffset; }
			set { iOffset = value; }
		}


		/// <summary>
		/// Defines or returns the vectors data.
		/// </summary>
		public double[] Data
		{
			get { return fData;	}
			set { fData = value; }
		}

		#region Index conditions
		public enum EIndexConditions 
		{
			EQUAL			= 1,	// Find exact X-Value
			GREATER			= 2,	// Find nearest point on the left side
			LESS			= 3,	// Find nearest point on the right side
			LESSEQUAL		= 4,	// Find nearest point on left side, return exact X-Value if exists
			GREATEREQUAL	= 5		// Find nearest point on the right side, return exact X-Value if exists
		}
		#endregion Index conditions

		/// <summary>
		/// Finds a value in vector for which the vector is monoton.
		/// </summary>
		/// <param name="fValue">Vector value for which elements shall be found.</param>
		/// <returns>Resulting index or -1 otherwise.</returns>
		public int FindIndex(double fValue)
		{
			return FindIndex(fValue, EIndexConditions.EQUAL);
		}

		/// <summary>
		/// Finds a value in vector for which the vector is monoton
		/// There are various conditions for finding.
		/// </summary>
		/// <param name="fValue">Vector value for which elements shall be found.</param>
		/// <param name="eCondition">Condition for disambiguity.</param>
		/// <returns>Resulting index or -1 otherwise.</returns>
		public int FindIndex(double fValue, EIndexConditions eCondition)
		{
			// Assumes ascending order. The search narrows [iMin, iMax] until the two are adjacent
			// or equal, with this[iMax] >= fValue where such an element exists.
			int iMin = 0;
			int iMax = Size - 1;
			
			// binary search for value, by reducing search area by processing the vector monotoneously
			while (iMax - iMin > 1)
			{
				int	iIdx = iMin + (iMax - iMin) / 2;
				if (this[iIdx] >= fValue)
					iMax = iIdx;
				else
					iMin = iIdx;
			}
			double fAtMin = this[iMin];
			double fAtMax = this[iMax];
			int iSize = Size;
			// Step iMax past a run of equal values so that the pair brackets a real change.
			for (; fAtMax == fAtMin && iMax < iSize-1; fAtMax = this[++iMax]);

			if ((eCondition == EIndexConditions.EQUAL)			// exact
				||(eCondition == EIndexConditions.LESSEQUAL)	// return exact X-Value, if existing
				||(eCondition == EIndexConditions.GREATEREQUAL))// return exact X-Value, if existing
			{
				// Exact hits win for EQUAL and the two ...EQUAL conditions. With plain GREATER or
				// LESS, an exact value is never returned.
				if (fAtMin == fValue) return iMin;	// exact value
				if (fAtMax == fValue) return iMax;	// exact value
			}

			// now take the condition into account
			if ((eCondition == EIndexConditions.GREATER)		// next higher value
				||(eCondition == EIndexConditions.GREATEREQUAL))// return exact X-Value, if existing
			{
				// skip monotonous area
				if (fAtMin > fValue) return iMin;
				// Scan forward from iMax for the first element above fValue, stopping where the
				// order drops.
				for (int iIdx = iMax; iIdx < iSize && this[iIdx] >= fAtMax; iIdx++)
					if (this[iIdx] > fValue)
						return iIdx;
			}
			if ((eCondition == EIndexConditions.LESS)			// next lower value
				||(eCondition == EIndexConditions.LESSEQUAL))	// return exact X-Value, if existing
			{
				// skip monotonous area
				if (fAtMax < fValue) return iMax;
				if (fAtMin < fValue) return iMin;
			}

			// This is also returned when EQUAL finds no exact match.
			return -1;	// value not found, because conditions are not met
		}

		/// <summary>
		/// Returns the contents of a vector as string. The elements of the vector are space-separated.
		/// </summary>
		/// <returns>The vector values as string.</returns>
		public override string ToString()
		{
			string s="";
			for (int iIdx = 0, iSize = Size; iIdx < iSize; iIdx++)
			{
				if (iIdx > 0) s += ' ';
				// "g5" keeps five significant digits, so the text is not a lossless round trip.
				s += this[iIdx].ToString("g5");
			}
			return s;
		}

		/// <summary>
		/// Converts a vector to array of doubles. The array's data are copied from the vector's data.
		/// </summary>
		/// <returns>The array of doubles.</returns>
		public double[] ToArray()
		{
			double[] fArray = new double[Size];
			// The copy is independent of a shared buffer, because elements are read through offset
			// and stride.
			if (StepSize == 1)
				Array.Copy(Data, Offset, fArray, 0, Size);
			else
				for (int iIdx = 0; iIdx < fArray.Length; iIdx++)
					fArray[iIdx] = this[iIdx];
			return fArray;
		}

		protected double[] fData;			// data array pointer
		protected int	iOffset=0;			// data array offset to first vector element
		protected int	iLength=0;			// number of vector elements
		protected int	iStepSize = 1;		// step size between two vector elements using the same data array
	}
}
