/*
 * Combines several ParamFunction operands into one function whose linear and nonlinear parameter
 * vectors are the operands' vectors joined end to end in operand order. Adding, removing or
 * clearing operands rebuilds both joined vectors from the operands, so the joined layout follows
 * the current list. The overridden setters work the other way: they store the whole value on the
 * composite, then cut it into consecutive slices sized by each operand's current parameter count
 * and hand each slice to that operand. Resets, penalties and the fit range are likewise forwarded
 * to every operand.
 */
using System;
using System.Collections;

namespace DoasCore.Math.Fit
{
    public abstract class MultiOperandFunction : ParamFunction
    {
		
        #region Constructors

        protected MultiOperandFunction()
        {
            // empty
        }

        #endregion

        #region Misc funcs
	
        /// <summary>
        /// Null and already-present operands are ignored, but both joined vectors are still rebuilt
        /// and true is returned in every case. A new operand's parameters land after all existing
        /// ones.
        /// </summary>
        protected bool AddOperand( ParamFunction pfOp )
        {
            if( pfOp != null && !alOperands.Contains( pfOp ) )
            {
                alOperands.Add( pfOp );
            }

            BuildLinearParameter();
            BuildNonlinearParameter();

            return true;
        }

        /// <summary>
        /// Returns false only for a non-null operand that is not in the list. Otherwise it removes
        /// the operand and rebuilds both joined vectors, so later slices shift down to close the
        /// gap, and returns true.
        /// </summary>
        protected bool RemoveOperand( ParamFunction pfOp )
        {
            if( pfOp != null && !alOperands.Contains( pfOp ) )
            {
                return false;
            }
            alOperands.Remove( pfOp );

            BuildLinearParameter();
            BuildNonlinearParameter();

            return true;
        }

        /// <summary>
        /// The rebuild appends nothing, so both joined vectors end up with no operand slices.
        /// </summary>
        protected void RemoveAllOperands()
        {
            alOperands.Clear();

            BuildLinearParameter();
            BuildNonlinearParameter();
        }
		
        /// <summary>
        /// An operand's position in the list fixes the offset of its slice in the joined parameter
        /// vectors.
        /// </summary>
        protected ParamFunction this[ int iIndex ]
        {
            get 
            { 
                return  ( ParamFunction ) alOperands[ iIndex ];
            }
        }

        protected int OperandsCount
        {
            get
            {
                return alOperands.Count;
            }
        }

        #endregion

        #region Parameter control funcs ( Resetting, Fixing and Releasing )

        /// <summary>
        /// Splits the joined vector by operand. With linear sizes 2, 0 and 3, operand 0 gets
        /// elements 0–1, operand 1 is skipped, and operand 2 gets elements 2–4. iPos advances by
        /// every size, even zero, so offsets stay aligned past empty operands.
        /// </summary>
        public override Vector LinearParameter
        {
            set 
            { 
                mLinearParams.Parameter = value;

                int iPos = 0;
                int iParamSize = 0;

                for( int i = 0; i < OperandsCount; i++ )
                {
                    // Sizes are read from the operands at call time, so value must follow the
                    // layout of the last rebuild.
                    if( ( iParamSize = this[i].LinearParameter.Size )> 0 )
                    {
                        this[i].LinearParameter = value.SubVector(
                                                                  iPos, 
                                                                  iParamSize
                            );					
                    }
                    iPos += iParamSize;
                }
            }
        }

        /// <summary>
        /// Same slicing as LinearParameter, but using each operand's nonlinear parameter count.
        /// </summary>
        public override Vector NonlinearParameter
        {
            set
            {
                mNonlinearParams.Parameter = value;

                int iPos = 0;
                int iParamSize = 0;

                for( int i = 0; i < OperandsCount; i++ )
                {
                    if( ( iParamSize = this[i].NonlinearParameter.Size )> 0 )
                    {
                        this[i].NonlinearParameter = 
                            value.SubVector(
                            iPos, 
                            iParamSize );					
                    }
                    iPos += iParamSize;
                }
            }
        }

        /// <summary>
        /// Only each operand's diagonal block is passed down, starting at (iPos, iPos) with side
        /// iParamSize. Covariances between different operands stay on the composite alone.
        /// </summary>
        public override Matrix NonlinearCovarMatrix
        {
            set
            {
                mNonlinearParams.CovarMatrix = value;

                int iPos = 0;
                int iParamSize = 0;

                for( int i = 0; i < OperandsCount; i++ )
                {
                    if( ( iParamSize = this[i].NonlinearParameter.Size )> 0 )
                    {
                        this[i].NonlinearCovarMatrix = 
                            value.SubMatrix(
                            iPos, iPos, 
                            iParamSize, iParamSize );					
                    }
                    iPos += iParamSize;
                }
            }
        }

        public override Matrix NonlinearCorrelMatrix
        {
            set
            {
                mNonlinearParams.CorrelMatrix = value;

                int iPos = 0;
                int iParamSize = 0;

                for( int i = 0; i < OperandsCount; i++ )
                {
                    if( ( iParamSize = this[i].NonlinearParameter.Size )> 0 )
                    {
                        this[i].NonlinearCorrelMatrix = 
                            value.SubMatrix(
                            iPos, iPos, 
                            iParamSize, iParamSize );					
                    }
                    iPos += iParamSize;
                }
            }
        }

        /// <summary>
        /// Slices are sized by the nonlinear parameter counts, so the error vector must share
        /// NonlinearParameter's layout.
        /// </summary>
        public override Vector NonlinearError
        {
            set
            {
                mNonlinearParams.Error = value;

                int iPos = 0;
                int iParamSize = 0;

                for( int i = 0; i < OperandsCount; i++ )
                {
                    if( ( iParamSize = this[i].NonlinearParameter.Size )> 0 )
                    {
                        this[i].NonlinearError = 
                            value.SubVector(
                            iPos, iParamSize );					
                    }
                    iPos += iParamSize;
                }
            }
        }

        /// <summary>
        /// Diagonal blocks are sized by the linear counts; off-diagonal blocks between operands are
        /// not forwarded.
        /// </summary>
        public override Matrix LinearCovarMatrix
        {
            set
            {
                mLinearParams.CovarMatrix = value;

                int iPos = 0;
                int iParamSize = 0;

                for( int i = 0; i < OperandsCount; i++ )
                {
                    if( ( iParamSize = this[i].LinearParameter.Size )> 0 )
                    {
                        this[i].LinearCovarMatrix = 
                            value.SubMatrix(
                            iPos, iPos, 
                            iParamSize, iParamSize );					
                    }
                    iPos += iParamSize;
                }
            }
        }

        public override Matrix LinearCorrelMatrix
        {
            set
            {
                mLinearParams.CorrelMatrix = value;

                int iPos = 0;
                int iParamSize = 0;

                for( int i = 0; i < OperandsCount; i++ )
                {
                    if( ( iParamSize = this[i].LinearParameter.Size )> 0 )
                    {
                        this[i].LinearCorrelMatrix = 
                            value.SubMatrix(
                            iPos, iPos, 
                            iParamSize, iParamSize );					
                    }
                    iPos += iParamSize;
                }
            }
        }

        public override Vector LinearError
        {
            set
            {
                mLinearParams.Error = value;

                int iPos = 0;
                int iParamSize = 0;

                for( int i = 0; i < OperandsCount; i++ )
                {
                    if( ( iParamSize = this[i].LinearParameter.Size )> 0 )
                    {
                        this[i].LinearError = 
                            value.SubVector(
                            iPos, iParamSize );					
                    }
                    iPos += iParamSize;
                }
            }
        }

        /// <summary>
        /// Operands are reset first so that the rebuild copies their reset values. Rebuilding
        /// earlier would copy the old values into the joined vector.
        /// </summary>
        public override void ResetLinearParameter()
        {
            for( int i = 0; i < OperandsCount; i++ )
            {
                this[i].ResetLinearParameter();
            }
            BuildLinearParameter();
        }

        public override void ResetNonlinearParameter()
        {
            for( int i = 0; i < OperandsCount; i++ )
            {
                this[i].ResetNonlinearParameter();
            }
            BuildNonlinearParameter();
        }

        /// <summary>
        /// Sums only the operands' penalties; the composite's own mLinearParams limits are not
        /// consulted here.
        /// </summary>
        public override double GetLinearPenalty( double fChiSquare )
        {
            double fPenalty = 0;

            for( int i = 0; i < OperandsCount; i++ )
            {
                fPenalty += this[i].GetLinearPenalty( fChiSquare );
            }

            return fPenalty;
        }

        public override double GetNonlinearPenalty( double fChiSquare )
        {
            double fPenalty = 0;

            for( int i = 0; i < OperandsCount; i++ )
            {
                fPenalty += this[i].GetNonlinearPenalty( fChiSquare );
            }

            return fPenalty;
        }

        /// <summary>
        /// The composite keeps its own copy and passes the same vector to every operand, so nested
        /// composites forward it further down.
        /// </summary>
        public override Vector FitRange
        {
            get { return mFitRange; }
            set 
            { 
                mFitRange.Copy( value ); 
                for( int i = 0; i < OperandsCount; i++ )
                {
                    this[i].FitRange = value;
                }
            }
        }
        #endregion

        #region Private funcs

        /// <summary>
        /// Concatenates each operand's LinearParameter in list order. Size is set to the joined
        /// length before the vector itself is assigned.
        /// </summary>
        private void BuildLinearParameter()
        {
            Vector vPara = new Vector();

            for( int i = 0; i < OperandsCount; i++ )
            {
                vPara.Append( this[i].LinearParameter );
            }			

            mLinearParams.Size = vPara.Size;
            mLinearParams.Parameter = vPara;
        }

        /// <summary>
        /// Nonlinear counterpart of BuildLinearParameter, using the same operand order.
        /// </summary>
        private void BuildNonlinearParameter()
        {
            Vector vPara = new Vector();

            for( int i = 0; i < OperandsCount; i++ )
            {
                vPara.Append( this[i].NonlinearParameter );
            }

            mNonlinearParams.Size = vPara.Size;
            mNonlinearParams.Parameter = vPara;
        }

        /// <summary>
        /// Insertion order here defines the parameter layout that every slicing loop above relies
        /// on.
        /// </summary>
        protected ArrayList alOperands = new ArrayList();

        #endregion

    }
}
