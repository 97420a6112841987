using System.IO;

namespace DoasCore.Math.Fit
{
	/// <summary>
	/// Implements a rectangle matrix operating on real (double) vectors.
	/// </summary>
	[System.Serializable()]
	public class Matrix
	{
		/// defines when the absolute value of a number will be 
		/// recognized as zero. To be used for floating point 
		/// precision inaccuracies.
		public const double fNearlyZero = 1E-25;

		/// stored separately from the vector object, because a matrix
		/// might be of non-square shape (non-quadratic).
		protected int	mSizeX,
						mSizeY;

		/// pointers to row vectors
		protected Vector[] mRows;
		
		/// pointers to column vectors
		protected Vector[] mCols;

		/// pointer to matrix data
		/// if the matrix points to a subvector, it may be not
		/// homogenous with respect to the lines in the vector.
		protected double[]	mData;

		/// difference between two lines in mData;
		/// if the matix points to a submatix, the logical size
		/// sizeY + mLineOffset must be preserved in order to access
		/// the subsequent lines.
		protected int mLineOffset;

		/// permutation index for LU decomposition
		protected int[] mLUIndex;

		public Matrix()
		{
		}

		/// shallow copy constructor
		public Matrix(Matrix mRight)
		{
			Copy(mRight);
		}

		/// constructor creating an empty matrix of a given shape
		public Matrix(int iCols, int iRows)
		{
			SetSize(iCols, iRows);
		}

		/// subvector constructor.
		/// Because a matrix is implemented by non-overlapping row and column
		/// vectors, an L type construct is far too complicated. Therefore the
		/// trick is that the matrix pointer is copied and the row and column 
		/// subvectors are created separately. This is not the most memory 
		/// efficient way to do it, but allows more concurrency.
		public Matrix(	Matrix mSecond,
												int iStartCol, int iStartRow,
												int iCols, int iRows)
		{
			Rows = new Vector[iRows];
			mCols = new Vector[iCols];
			
			for(int i = 0; i < iRows; i++)
			{
				Rows[i] = new Vector();
				Rows[i].Attach(mSecond.GetRow(iStartRow + i).SubVector(iStartCol, iCols));
			}
  
			for(int i = 0; i < iCols; i++)
			{
				mCols[i] = new Vector();
				mCols[i].Attach(mSecond.GetCol(iStartCol + i).SubVector(iStartRow, iRows));
			}

			Data = mSecond.Data;
			mSizeX = iCols;
			mSizeY = iRows;
			mLineOffset = mSecond.mLineOffset;			
		}
		
		/// protected member data access
		public double[] Data
		{
			get{ return mData; }
			set{ mData = value; }
		}
		public Vector[] Cols
		{
			get{ return mCols; }
			set{ mCols = value; }
		}
		public Vector[] Rows
		{
			get{ return mRows; }
			set{ mRows = value; }
		}
			
		/// the number of rows in this matrix
		public int NoRows
		{
			get{ return mSizeY; }
			set{SetSize(mSizeX, value);}
		}

		/// the number of columns in this matrix
		public int NoCols
		{
			get{ return mSizeX; }
			set{SetSize(value, mSizeY);}
		}

		// copies the left over matrix into this matrix
		public Matrix Copy( Matrix mOperand )
		{
			ClearLUDecomposed();
			SetSize(mOperand.NoCols, mOperand.NoRows);

			// quit, if the target matrix has a zero dimension.
			if(mSizeX <= 0 || mSizeY <= 0) 
			{
				return this;
			}
			
			if(mOperand.Data.Length == Data.Length)
			{
				mOperand.Data.CopyTo(Data, 0);
			}
			else
			{
				for(int i = 0; i < mOperand.NoRows; i++)
				{
					for(int j = 0; j < mOperand.NoCols;  j++)
					{
						this[i,j] = mOperand[i,j];
					}
				}
			}

			// if the matrix is LU decomposed, the permutation
			// index is kept in a special vector
			if(mOperand.IsLUDecomposed())
			{
				mLUIndex = new int[NoCols];
				mOperand.mLUIndex.CopyTo(mLUIndex, 0);
			}

			return this;
		}

		/// copy from double[] to a matrix defaults to row-major order -> i.e. line after line
		public Matrix Copy(double[] fData, int iRows, int iCols)
		{
			return Copy(fData, iRows, iCols, true);
		}

		/// copy from double[] to a matrix, either in row-major order (line after line)
		/// or directly in the internal column-major order
		public Matrix Copy (double[] fData, int iRows, int iCols, bool bRowmajor)
		{
			SetSize(iCols, iRows);

			// quit, if the target matrix has a zero dimension.
			if(iCols <= 0 || iRows <= 0) return this;

			if(!bRowmajor)
			{
				fData.CopyTo(Data, 0);
			}
			else
			{
				for(int i = 0; i < iRows; i++)
				{
					for(int j = 0; j < iCols;j++)
					{
						this[i,j] = fData[i*iCols+j];
					}
				}
			}

			return this;
		}

		/// shallow copy from parameter to this
		public Matrix Attach (Matrix mSecond)
		{
			Rows = mSecond.Rows;
			mCols = mSecond.mCols;
			Data = mSecond.Data;
			mLUIndex = mSecond.mLUIndex;
			mSizeX = mSecond.mSizeX;
			mSizeY = mSecond.mSizeY;
			mLineOffset = mSecond.mLineOffset;
			return this;
		}

		public Matrix Attach (double[] fData, int iRows, int iCols)
		{
			mLUIndex = null;
			Data = fData;
			mSizeX = iCols;
			mSizeY = iRows;
			Rows = new Vector[mSizeY];
			int i;
			for(i = 0; i < Rows.Length; i++)
			{
				Rows[i] = new Vector();
			}

			Cols = new Vector[mSizeX];
			for(i = 0; i < Cols.Length; i++)
			{
				Cols[i] = new Vector();
			}

			// set offset to one matrix line
			mLineOffset = mSizeY;		
			
			// attach row vectors
			for(i = 0; i < mSizeY; i++)
			{
				Rows[i].Attach(Data, mSizeX, mLineOffset, i);
			}
			
			// attach col vectors
			for(i = 0; i < mSizeX; i++)
			{
				mCols[i].Attach(Data, mSizeY, 1, i * mLineOffset);
			}


			return this;
		}

		/// detaches Data and all rows and cols from the matrix, even
		/// if it has been created by it's own.
		public Matrix Detach()
		{
			Rows = null;
			mCols = null;
			mSizeX = mSizeY = 0;
			mLineOffset = 0;
			Data = null;
			mLUIndex = null;
			return this;
		}

		/// create a submatrix without copying any data. Only sizeX number of 
		/// elements of each sizeY line are valid for use by the submatrix.
		public Matrix SubMatrix(int iStartCol, int iStartRow, int iCols, int iRows)
		{
			return new Matrix(this, iStartCol, iStartRow, iCols, iRows);
		}
		

		/// exchanges the contents of the two matrices by swapping their
		/// sizes, row and column vectors, data and LU permutation index.
		/// No element data is copied.
		public Matrix Exchange (Matrix mSecond)
		{
			int t_sizeX = mSecond.mSizeX;
			int t_sizeY	= mSecond.mSizeY;
			int t_LineOffset = mSecond.mLineOffset;
			Vector[] t_Rows  = mSecond.Rows;
			Vector[] t_Cols  = mSecond.mCols;
			double[] t_Data  = mSecond.Data;
			int[] t_LUIndex  = mSecond.mLUIndex;

			mSecond.mSizeX = mSizeX;
			mSecond.mSizeY = mSizeY;
			mSecond.mLineOffset = mLineOffset;
			mSecond.Rows = Rows;
			mSecond.mCols = mCols;
			mSecond.Data = Data;
			mSecond.mLUIndex = mLUIndex;
			
			mSizeX = t_sizeX;
			mSizeY = t_sizeY;
			mLineOffset = t_LineOffset;
			Rows = t_Rows;
			mCols = t_Cols;
			Data = t_Data;
			mLUIndex = t_LUIndex;

			return this;
		}


		public Matrix ExchangeRows (int iFirst, int iSec)
		{
			Vector v1 = this.GetRow(iFirst);
			Vector v2 = this.GetRow(iSec);
			Vector vHold = new Vector(v1);
			v1.Copy (v2);
			v2.Copy (vHold);
			return this;			
		}

		public Matrix ExchangeCols (int iFirst, int iSec)
		{
			Vector v1 = this.GetCol(iFirst);
			Vector v2 = this.GetCol(iSec);
			Vector vHold = new Vector(v1);
			v1.Copy (v2);
			v2.Copy (vHold);
			return this;			
		}

		
		/// element access using two indices
		public double this[int iRow, int iCol] 
		{
			get { return mRows[iRow][iCol]; }
			set { mRows[iRow][iCol] = value; }
		}

		/// get a vector object that points to one matrix line
		public Vector this [int iRow]
		{
			get {return mRows[iRow]; }
			set {mRows[iRow].Copy(value); }
		}


		public Vector GetRow(int iRow)
		{
			return Rows[iRow];
		}

		public Vector GetCol(int iCol)
		{
			return mCols[iCol];
		}
		
		public Matrix SetRow (int iRow, Vector vRow)
		{
			this.GetRow(iRow).Copy (vRow);
			return this;
		}

		public Matrix SetCol (int iCol, Vector vCol)
		{
			this.GetCol (iCol).Copy (vCol);
			return this;
		}

		/// sets matrix to zero and adapts it to
		/// the new shape specified.
		public void SetSize(int iXSize, int iYSize)
		{
			if (iYSize != mSizeY || iXSize != mSizeX || Data == null)
			{
				ClearLUDecomposed();
				Data = null;
				Rows = null;
				Cols = null;

				mSizeY = iYSize;
				mSizeX = iXSize;

				// quit, if any dimension is zero
				if(mSizeX <= 0 || mSizeY <= 0) 
				{
					return;
				}
				
				Rows = new Vector[iYSize];
				int i;
				for(i = 0; i < Rows.Length; i++)
				{
					Rows[i] = new Vector();
				}

				Cols = new Vector[iXSize];
				for(i = 0; i < Cols.Length; i++)
				{
					Cols[i] = new Vector();
				}

				Data = new double[iXSize*iYSize];

				// set offset to one matrix line
				mLineOffset = mSizeY;		
				
				// attach row vectors
				for(i = 0; i < mSizeY; i++)
				{
					Rows[i].Attach(Data, mSizeX, mLineOffset, i);
				}

				// attach col vectors
				for(i = 0; i < iXSize; i++)
				{
					Cols[i].Attach(Data, mSizeY, 1, i * mLineOffset);
				}
			}
		}	

		public Matrix Idendity ()
		{
			this.Zero();
			for(int i = 0; i < mSizeY; i++)
			{
				this[i,i] = 1;
			}
			return this;
		}

		public Matrix Wedge (double fStart, double fColSlope, double fRowSlope)
		{
			double afStart = fStart;
			int i;
			for(i = 0; i < mSizeY; i++)
			{
				this.GetRow(i).Wedge (afStart, fColSlope);
				afStart += fRowSlope;
			}

			return this;
		}

		// add/subtract other matrix elementwise
		public Matrix Add (Matrix mOperant)
		{
			for(int i = 0; i < mSizeY; i++) 
			{
				this.GetRow(i).Add (mOperant.GetRow(i));
			}
			return this;
		}

		public Matrix Sub (Matrix mOperant)
		{
			for(int i = 0; i < mSizeY; i++) 
			{
				this.GetRow(i).Sub (mOperant.GetRow(i));
			}
			return this;
		}

		// multiply this matrix with another matrix
		public Matrix Mul (Matrix mOperant)
		{			
			Matrix mTemp = new Matrix(mOperant.NoCols, mSizeY);
			
			for(int i = 0; i < mSizeY; i++) 
			{
				for(int k = 0; k < mOperant.NoCols; k++) 
				{
					double fHold=0;
					for(int j = 0; j < mSizeX; j++) 
					{
						fHold += this[i,j] * mOperant[j,k];
					}
					mTemp[i,k] = fHold;
				}
			}
			
			Attach (mTemp);
			// detach mTemp, so that it no longer shares the data now held by this matrix
			mTemp.Detach();
			return this;
		}

        // multiply sizeX X sizeY with a sizeX row vector
        public Vector Mul(Vector mOperant)
        {
            Vector mTemp = new Vector(mSizeY);

            for (int i = 0; i < mSizeY; i++)
            {
                double value = 0;
                for (int j = 0; j < mSizeX; j++)
                {
                    value += this[i, j] * mOperant[j];
                }
                mTemp[i] = value;
            }

            mOperant.Attach(mTemp);
            // detach mTemp, so that it no longer shares the data now held by the operand
            mTemp.Detach();
            return mOperant;
        }

		public Matrix Div (Matrix mOperant)
		{
			Matrix mTemp = new Matrix(mOperant);
			mTemp.Inverse();
			return Mul(mTemp);
		}

		public Matrix Add (double fOperant)
		{
			for(int i = 0; i < mSizeY; i++) 
			{
				GetRow(i).Add(fOperant);
			}
			return this;
		}

		public Matrix Sub (double fOperant)
		{
			for(int i = 0; i < mSizeY; i++) 
			{
				GetRow(i).Sub(fOperant);
			}
			return this;
		}

		public Matrix Mul (double fOperant)
		{
			for(int i = 0; i < mSizeY; i++) 
			{
				GetRow(i).Mul(fOperant);
			}
			return this;
		}

		public Matrix Div (double fOperant)
		{
			for(int i = 0; i < mSizeY; i++) 
			{
				GetRow(i).Div(fOperant);
			}
			return this;
		}

		public Matrix Add (Matrix mOperant, double fFactor)
		{
			for(int i = 0; i < mSizeY; i++) 
			{
				this.GetRow(i).Add (mOperant.GetRow(i), fFactor);
			}
			return this;
		}

		public Matrix Sub (Matrix mOperant, double fFactor)
		{
			for(int i = 0; i < mSizeY; i++) 
			{
				this.GetRow(i).Sub (mOperant.GetRow(i) , fFactor);
			}
			return this;
		}

		public Matrix AddDiag (Vector vSec)
		{
			int iSize = vSec.Size;
			for(int i = 0; i < iSize; i++) 
			{
				this[i,i] += vSec[i];
			}
			return this;
		}

		public Matrix SubDiag (Vector vSec)
		{
			int iSize = vSec.Size;
			for(int i = 0; i < iSize; i++) 
			{
				this[i,i] -= vSec[i];
			}
			return this;
		}

		public Matrix MulDiag (Vector vSec)
		{
			int iSize = vSec.Size;
			for(int i = 0; i < iSize; i++) 
			{
				this[i,i] *= vSec[i];
			}
			return this;
		}

		public Matrix DivDiag (Vector vSec)
		{
			int iSize = vSec.Size;
			for(int i = 0; i < iSize; i++) 
			{
				this[i,i] /= vSec[i];
			}
			return this;
		}

		public Matrix AddDiag (double fSec)
		{
			for(int i = 0; i < mSizeX; i++) 
			{
				this[i,i] += fSec;
			}
			return this;
		}

		public Matrix SubDiag (double fSec)
		{
			for(int i = 0; i < mSizeX; i++) 
			{
				this[i,i] -= fSec;
			}
			return this;
		}

		public Matrix MulDiag (double fSec)
		{
			for(int i = 0; i < mSizeX; i++) 
			{
				this[i,i] *= fSec;
			}
			return this;
		}

		public Matrix DivDiag (double fSec)
		{
			for(int i = 0; i < mSizeX; i++) 
			{
				this[i,i] /= fSec;
			}
			return this;
		}
			

		
		/// gauss solution algorithm adapted from the book 
		/// "Numeric Recipes in C" ;
		/// may produce zero pivotisation elements.
		public Matrix GaussJordanSolve(Matrix mBeta)
		{
			int i,j, k,l;
			int m;

			int iCols = NoCols;
			int iRows = NoRows;

			if(iCols != iRows) 
			{
				throw new MatrixNotSquareException();
			}

			if(iRows != mBeta.NoRows)
			{
				throw new VectorSizeMismatchException();
			}

			int [] ICol = new int[iCols];
			int [] IRow = new int[iRows];
			int [] Pivot = new int[iCols];

			for (j=0;j<iCols;j++) Pivot[j]=0;
			for (i=0;i<iCols;i++) 
			{
				double FMax=0;
				l = k = i;
				for (j=0;j<iRows;j++) 
				{
					if (Pivot[j]!=1) 
					{
						for (m=0;m<iRows;m++)
						{
							if (Pivot[m]==0) 
							{
								if (System.Math.Abs(this[j,m])>=FMax) 
								{
									FMax=System.Math.Abs(this[j,m]);
									l=j;k=m;
								}
							} 
							else 
							{
								if (Pivot[m]>1) 
								{
									throw new MatrixSolveFailedException();// Matrix is singular
								}
							}
						}
					}
				}
				
				Pivot[k]++;
				if (l!=k) 
				{
					ExchangeRows(l,k);
					mBeta.ExchangeRows(l,k);
				}
				
				IRow[i]=l;
				ICol[i]=k;
				FMax = this[k,k];
				
				if (FMax==0) 
				{
					throw new MatrixSolveFailedException();// Matrix is singular        
				}
				
				this[k,k] = 1;
				GetRow(k).Div(FMax );
				mBeta.GetRow(k).Div(FMax);

				for (m=0;m<iRows;m++)
				{
					if (m!=k) 
					{
						double Hold=this[m,k];
						this[m,k]=0;
						GetRow(m).Sub(GetRow(k), Hold);
						mBeta.GetRow(m).Sub(mBeta.GetRow(k), Hold);
					}
				}
			}
			for(int m1=iRows-1;m1>=0;m1--)
			{
				if (IRow[m1]!=ICol[m1])
				{
					ExchangeCols(IRow[m1],ICol[m1]);
				}
			}
			return mBeta; 
		}

		// solve the matrix equation for the given parameter vector vBeta
		public Vector GaussJordanSolve(Vector vBeta)
		{
			Matrix Beta = new Matrix();
			Beta.Attach(vBeta.Data, vBeta.Size, 1);
			this.GaussJordanSolve (Beta);
			return vBeta;
		}

		public Matrix Inverse()
		{
			Matrix mBeta = new Matrix();
			mBeta.SetSize(1, NoRows);

			this.GaussJordanSolve(mBeta);
			
			return this;
		}

	
		/// makes target matrix a zero matrix. Size stays unchanged.
		public Matrix Zero()
		{
			ClearLUDecomposed();
			for(int i = 0; i < mSizeX; i++)
			{
				GetCol(i).Zero();
			}
			return this;
		}


		/// returns true, if this matrix is a zero matrix
		public bool IsZero
		{
			get
			{
				for(int i = 0; i < mSizeY; i++)
				{
					if(!this.GetRow(i).IsZero) return false;
				}
				return true;
			}
		}

		public Matrix Transpose()
		{
			Matrix mTemp = new Matrix(mSizeY, mSizeX);
			
			for(int i= 0; i < mSizeY; i++)
			{
				for (int j = 0; j < mSizeX; j++)
				{
					mTemp[j,i] = this[i,j];
				}
			}
			Attach(mTemp);
			mTemp.Detach();
			return this;
		}

		/// make a Square matrix out of a nonsquare matrix (A^T * A) so that it
		/// can be inverted with Gauss Jordan.
		public Matrix PseudoInverse()
		{
			Matrix mTemp = new Matrix(mSizeX, mSizeX);
			int i, j;
			for(i = 0; i < mSizeX; i++)
			{
				for(j = i ; j < mSizeX; j++)
				{
					double fHold = 0;
					for(int k = 0; k < mSizeY; k++)
					{
						fHold += this[k,i] * this[k,j];
					}
					mTemp[i,j] = fHold;
				}
			}

			for(i = 0; i < mSizeX; i++)
			{
				for(j = i; j < mSizeX; j++)
				{
					mTemp[j,i] = mTemp[i,j];
				}
			}
			Attach(mTemp);
			mTemp.Detach();			
			return this;
		}


		/// LU decomposition adapted from book 
		/// "Numerical Recipes in C"
		public Matrix LUDecomposition()
		{
			if(NoCols != NoRows)
			{
				throw new MatrixNotSquareException();
			}

			int iPivot = 0, i, j;
			int iSize = NoCols;
			mLUIndex = new int[iSize];
			
			double
				fAbsLarge, 
				fHold, 
				fHold_dash, 
				fSmall;

			Vector	vTemp = new Vector(iSize); // scaling vector
			
			// scaling factors for pivoting
			for(i = 0; i < iSize; i++)
			{
				fAbsLarge = 0;
				for(j = 0; j < iSize; j++)
				{
					if((fSmall = System.Math.Abs(this[j,i])) > fAbsLarge)
					{
						fAbsLarge = fSmall;
					}

				}
				if(fAbsLarge == 0) 
				{
					mLUIndex = null;
					throw new MatrixSingularException();
				}
				vTemp[i] = 1 / fAbsLarge;
			}
			
			for(j = 0; j < iSize; j++)
			{
				for(i = 0; i < j; i++)
				{
					fHold = this[i,j];
					for(int k = 0; k < i; k++)
					{
						fHold -= this[i,k] * this[k, j];
					}
					this[i,j] = fHold;
				}
				
				fAbsLarge = 0;

				for(i = j; i < iSize; i++)
				{
					fHold = this[i,j];
					for(int k = 0; k < j; k++)
					{
						fHold -= this[i,k] * this[k, j];
					}				
					this[i,j] = fHold;
					
					if((fSmall = vTemp[i] * System.Math.Abs(fHold)) >= fAbsLarge)
					{
						fAbsLarge = fSmall;
						iPivot = i;
					}
				}
				
				if(j != iPivot)
				{
					for(int k = 0; k < iSize; k++)
					{
						fHold_dash = this[iPivot, k];
						this[iPivot, k] = this[j,k];
						this[j,k] = fHold_dash;
					}
					vTemp[iPivot] = vTemp[j];
				}
				
				mLUIndex[j] = iPivot;
				if(this[j,j] == 0)
				{
					this[j,j] = fNearlyZero;
				}
				
				if(j != iSize-1)
				{
					fHold = 1/this[j,j];
					for(i = j+1; i < iSize; i++)
					{
						this[i, j] = this[i,j] * fHold;
					}
				}
			}
			return this;
		}

		// back substitution (linear equation solving) for LU decomposed matrices
		public Vector LUBacksubstitution(Vector vResult)
		{
			int iSize = NoCols;
			double fHold;
			int ll;
			int ii = -1;

			for(int i = 0; i < iSize; i++)
			{
				ll = mLUIndex[i];
				fHold = vResult[ll];
				vResult[ll] = vResult[i];

				if(ii >= 0)
				{
					for(int j = ii; j < i; j++)
					{
						fHold -= this[i,j] * vResult[j];
					}
				}
				else if(fHold != 0)
				{
					ii = i;
				}
					
				vResult[i] = fHold;
			}

			for(int i = iSize-1; i >= 0; i--)
			{
				fHold = vResult[i];
				for(int j = i+1; j < iSize; j++)
				{
					fHold -= this[i,j]*vResult[j];
				}
				vResult[i] = fHold/this[i,i];
			}
			return vResult;
		}

		/// returns inverse of a matrix, using a LU decomposition
		public Matrix LUInverse()
		{
			int iSize = NoCols;
			int j;

			Matrix mNew = new Matrix( iSize, iSize);
			mNew.Zero();

			for(j = 0; j < iSize; j++)
			{
				mNew[j, j] = 1.0;			
				this.LUBacksubstitution(mNew.GetCol(j));
			}

			Attach(mNew);
			mNew.Detach();

			return this;
		}

		/// checks if the matrix has been LU decomposed by testing 
		/// mLUIndex != null
		public bool IsLUDecomposed()
		{
			if (mLUIndex == null)
				return false;
			return true;
		}

		/// frees array for LU decomposition and 
		/// sets it to null
		public void ClearLUDecomposed()
		{
			mLUIndex = null;
		}

		public override string ToString()
		{
			StringWriter sWriter = new StringWriter();

			for(int i = 0; i < NoRows; i++)
			{
				sWriter.WriteLine(this[i].ToString());
			}
			sWriter.Flush();

			string strTemp = sWriter.ToString();
			sWriter.Close();

			return strTemp;
		}
	}
}
