/*
 * Adds up its operands: values, slopes and basis functions are summed, and parameters use the
 * concatenated layout of MultiOperandFunction. For derivatives and basis functions, a composite
 * parameter index is walked down the operands by subtracting each operand's count until it falls
 * inside one operand. That operand's contribution is then extended by every parameter of the other
 * operands linked to it, since a linked parameter moves with its source. GetLinearOffset gathers
 * what the linear solve keeps constant: it adds operands without linear parameters and removes
 * linked parts already carried by A matrix columns.
 */
using System;

namespace DoasCore.Math.Fit
{
    [Serializable]
    public class SumFunction : MultiOperandFunction
    {
        public SumFunction()
            : base()
        {
        }

        /// <summary>
        /// Makes the protected operand management public; because it is declared with new, the
        /// behaviour is exactly the base one.
        /// </summary>
        public new bool AddOperand( ParamFunction pfRef )
        {
            return base.AddOperand( pfRef );
        }

        public new bool RemoveOperand ( ParamFunction pfRef )
        {
            return base.RemoveOperand( pfRef );
        }

        /// <summary>
        /// Cacluate the X value using the operands
        /// </summary>
        /// <param name="fXValue">Input X value</param>
        /// <returns>Y value of add result</returns>
        public override double GetValue( double fXValue )
        {
            double fResult = 0;
            for( int i = 0; i < OperandsCount ; i++ )
            {
                fResult += this[i].GetValue( fXValue );
            }
            return fResult;
        }

        /// <summary>
        /// Cacluate the X value using the operands
        /// </summary>
        /// <param name="vXValues">Input X values</param>
        /// <param name="vYTargetVector">The vector for the result</param>
        /// <returns>The vector of y vaules of add result</returns>
        public override Vector GetValues( Vector vXValues, Vector vYTargetVector )
        {
            // The target is resized to the number of x values and zeroed, so earlier contents are
            // discarded. pResult is reused as scratch for each operand.
            int ixsize = vXValues.Size;
            vYTargetVector.Size = ixsize;
            vYTargetVector.Zero();
            Vector pResult = new Vector( ixsize );

            for( int i = 0; i < OperandsCount; i++ )
            {
                this[i].GetValues( vXValues, pResult ); 
                vYTargetVector.Add( pResult );
            }
            return vYTargetVector;
        }

        public override double GetSlope(double fXValue)
        {
            double fResult = 0;

            for (int i = 0; i < OperandsCount; i++)
            {
                fResult += this[i].GetSlope(fXValue);
            }
            return fResult;
        }

        public override Vector GetSlopes(Vector vXValues, Vector vSlopeVector)
        {
            // Unlike GetValues, the target is zeroed but not resized, so it must already match the
            // x count.
            vSlopeVector.Zero();

            Vector vTemp = new Vector(vXValues.Size);

            for (int i = 0; i < OperandsCount; i++)
            {
                this[i].GetSlopes(vXValues, vTemp);
                vSlopeVector.Add(vTemp);
            }
            return vSlopeVector;
        }

        /// <summary>
        /// Derivative of the sum with respect to one composite nonlinear parameter. For example,
        /// with operand counts 2 and 3, iParamID 3 fails operand 0 (3 ≥ 2, so it becomes 1) and
        /// lands on operand 1 at local index 1.
        /// </summary>
        public override double GetNonlinearParamSlope(double fXValue, int iParamID, bool bFixedID)
        {
            double fResult = 0;
            for (int j = 0; j < OperandsCount; j++)
            {
                ParamFunction Operand = this[j];
                ParameterVector Parameters = Operand.NonlinearParameterVector;

                // bFixedID true counts only free parameters and false counts full ones, so the
                // walk uses the same indexing as the caller.
                int Count = bFixedID ? Parameters.Size : Parameters.FullParameterSize;
                if (iParamID < Count)
                {
                    fResult += Operand.GetNonlinearParamSlope(fXValue, iParamID, bFixedID);

                    // Link lookups work on full indices, so a free index is first mapped to its
                    // full position.
                    int FullParamID = bFixedID
                                          ? Parameters.GetFixed2FullParameterIndex(iParamID)
                                          : iParamID;
                    for (int i = 0; i < OperandsCount; i++)
                    {
                        if (i != j)
                        {
                            ParamFunction refOperand = this[i];
                            ParameterVector refParameters = refOperand.NonlinearParameterVector;
                            // The two-argument call returns the first target in refParameters, and
                            // the three-argument call returns the next target after a given one. A
                            // negative value ends the walk. Targets are full indices, hence
                            // bFixedID false below.
                            int iParamID_Target = Parameters.GetLinkTargetParamID(FullParamID, refParameters);
                            while (iParamID_Target >= 0)
                            {
                                fResult += refOperand.GetNonlinearParamSlope(fXValue, iParamID_Target, false);
                                iParamID_Target = Parameters.GetLinkTargetParamID(FullParamID, refParameters, iParamID_Target);
                            }

                        }
                    }
                    // The walk stops at the first operand whose slice contains the index.
                    break;
                }
                else
                {
                    // Rebase the index into the next operand's slice.
                    iParamID -= Count;
                }
            }
            return fResult;
        }

        /// <summary>
        /// Vector form of the slope above. The owning operand writes straight into vSlopes, and
        /// each linked target's slopes are computed into vTemp and added. If iParamID lies past
        /// every slice, vSlopes stays zero.
        /// </summary>
        public override Vector GetNonlinearParamSlopes(Vector vXValues, Vector vSlopes, int iParamID, bool bFixedID)
        {
            vSlopes.Zero();
            Vector vTemp = new Vector(vXValues.Size);

            for (int j = 0; j < OperandsCount; j++)
            {
                ParamFunction Operand = this[j];
                ParameterVector Parameters = Operand.NonlinearParameterVector;

                int Count = bFixedID ? Parameters.Size : Parameters.FullParameterSize;
                if (iParamID < Count)
                {
                    Operand.GetNonlinearParamSlopes(vXValues, vSlopes, iParamID, bFixedID);
                    
                    int FullParamID = bFixedID
                                          ? Parameters.GetFixed2FullParameterIndex(iParamID)
                                          : iParamID;
                    for (int i = 0; i < OperandsCount; i++)
                    {
                        if (i != j)
                        {
                            ParamFunction refOperand = this[i];
                            ParameterVector refParameters = refOperand.NonlinearParameterVector;
                            int iParamID_Target = Parameters.GetLinkTargetParamID(FullParamID, refParameters);
                            while (iParamID_Target >= 0)
                            {
                                refOperand.GetNonlinearParamSlopes(vXValues, vTemp, iParamID_Target, false);
                                vSlopes.Add(vTemp);
                                iParamID_Target = Parameters.GetLinkTargetParamID(FullParamID, refParameters, iParamID_Target);
                            }

                        }
                    }
                    break;
                }
                else
                {
                    iParamID -= Count;
                }
            }
            return vSlopes;
        }

        /// <summary>
        /// One column per free composite nonlinear parameter, each filled by
        /// GetNonlinearParamSlopes with free indexing. Links across operands therefore enter the
        /// Jacobian, and the base class's per-parameter perturbation is not used.
        /// </summary>
        public override Matrix GetNonlinearDyDa(Vector vXValues, Matrix mDyDa)
        {
            int iNumberOfXValues = vXValues.Size;
            int iNumberOfFreeParams = mNonlinearParams.Size;

            for (int iParamID = 0; iParamID < iNumberOfFreeParams; iParamID++)
            {
                GetNonlinearParamSlopes(vXValues, mDyDa.GetCol(iParamID), iParamID);
            }
            return mDyDa;
        }

        /// <summary>
        /// Scalar basis function for a composite linear index, found by the same walk. Linked
        /// parameters of other operands add their basis functions, so a single coefficient
        /// multiplies all of them.
        /// </summary>
        public override double GetLinearBasisFunction(double fXValue, int iParamID, bool bFixedID)
        {
            double fResult = 0;
            for (int j = 0; j < OperandsCount; j++)
            {
                ParamFunction Operand = this[j];
                ParameterVector Parameters = Operand.LinearParameterVector;

                int Count = bFixedID ? Parameters.Size : Parameters.FullParameterSize;
                if (iParamID < Count)
                {
                    // Plain assignment is enough because fResult is still 0 at this point.
                    fResult = Operand.GetLinearBasisFunction(fXValue, iParamID, bFixedID);

                    int FullParamID = bFixedID
                                          ? Parameters.GetFixed2FullParameterIndex(iParamID)
                                          : iParamID;
                    for (int i = 0; i < OperandsCount; i++)
                    {
                        if (i != j)
                        {
                            ParamFunction refOperand = this[i];
                            ParameterVector refParameters = refOperand.LinearParameterVector;
                            int iParamID_Target = Parameters.GetLinkTargetParamID(FullParamID, refParameters);
                            while (iParamID_Target >= 0)
                            {
                                fResult += refOperand.GetLinearBasisFunction(fXValue, iParamID_Target, false);
                                iParamID_Target = Parameters.GetLinkTargetParamID(FullParamID, refParameters, iParamID_Target);
                            }

                        }
                    }
                    break;
                }
                else
                {
                    iParamID -= Count;
                }
            }
            return fResult;
        }

        /// <summary>
        /// Column form: vBasisFunctions gets the owning operand's basis plus every linked one, with
        /// vTemp as scratch for each linked target.
        /// </summary>
        public override Vector GetLinearBasisFunctions(Vector vXValues, Vector vBasisFunctions, int iParamID, bool bFixedID)
        {
            vBasisFunctions.Zero();

            Vector vTemp = new Vector(vXValues.Size);
            vTemp.Zero();

            for (int j = 0; j < OperandsCount; j++)
            {
                ParamFunction Operand = this[j];
                ParameterVector Parameters = Operand.LinearParameterVector;

                int Count = bFixedID ? Parameters.Size : Parameters.FullParameterSize;
                if (iParamID < Count)
                {
                    Operand.GetLinearBasisFunctions(vXValues, vBasisFunctions, iParamID, bFixedID);
                    
                    int FullParamID = bFixedID
                                          ? Parameters.GetFixed2FullParameterIndex(iParamID)
                                          : iParamID;
                    for (int i = 0; i < OperandsCount; i++)
                    {
                        if (i != j)
                        {
                            ParamFunction refOperand = this[i];
                            ParameterVector refParameters = refOperand.LinearParameterVector;
                            int iParamID_Target = Parameters.GetLinkTargetParamID(FullParamID, refParameters);
                            while (iParamID_Target >= 0)
                            {
                                refOperand.GetLinearBasisFunctions(vXValues, vTemp, iParamID_Target, false);
                                vBasisFunctions.Add(vTemp);
                                iParamID_Target = Parameters.GetLinkTargetParamID(FullParamID, refParameters, iParamID_Target);
                            }

                        }
                    }
                    break;
                }
                else
                {
                    iParamID -= Count;
                }
            }
            return vBasisFunctions;
        }

        /// <summary>
        /// Column i of A holds the composite basis for free linear index i. The operand loop only
        /// counts each operand's LinearParameter size, so i runs from 0 up to the total number of
        /// joined linear parameters.
        /// </summary>
        public override Matrix GetLinearAMatrix(Vector vXValues, Matrix mA)
        {
            int iNumberOfXValues = vXValues.Size;
            Vector v1 = new Vector(iNumberOfXValues);
            int i = 0;
            for (int j = 0; j < OperandsCount; j++)
            {
                ParamFunction Operand = this[j];
                int iNumOfParams = Operand.LinearParameter.Size;
                if (iNumOfParams > 0)
                {
                    for (; iNumOfParams > 0; iNumOfParams--)
                    {
                        GetLinearBasisFunctions(vXValues, mA.GetCol(i), i);
                        i++;
                    }
                }
            }
            return mA;
        }

        /// <summary>
        /// Adds to vB without clearing it, so the caller supplies the starting vector. Operands
        /// with linear parameters add their own offset; an operand with none contributes its full
        /// values as a constant term.
        /// </summary>
        public override Vector GetLinearOffset(Vector vXValues, Vector vB)
        {
            int iNumberOfXValues = vXValues.Size;

            Vector vTemp = new Vector(iNumberOfXValues);
            for (int j = 0; j < OperandsCount; j++)
            {
                ParamFunction Operand = this[j];
                int iNumOfParams = Operand.LinearParameter.Size;
                if (iNumOfParams > 0)
                {
                    Operand.GetLinearOffset(vXValues, vB);
                }
                else
                {
                    Operand.GetValues(vXValues, vTemp);
                    vB.Add(vTemp);
                    // A parameter linked to a free parameter of another operand is already in
                    // that parameter's column of the A matrix (see GetLinearBasisFunctions).
                    ParameterVector Parameters = Operand.LinearParameterVector;
                    for (int i = 0; i < OperandsCount; i++)
                    {
                        ParameterVector srcParameters = this[i].LinearParameterVector;
                        // The i != j test sits in the loop condition, so an operand is never
                        // checked against its own parameters.
                        for (int k = 0; i != j && k < srcParameters.FullParameterSize; k++)
                        {
                            // Fixed source parameters are skipped; only a free source has an A
                            // column that already carries its linked targets.
                            int iParamID_Target = srcParameters.IsParamFixed(k) ? -1 : srcParameters.GetLinkTargetParamID(k, Parameters);
                            while (iParamID_Target >= 0)
                            {
                                Operand.GetLinearBasisFunctions(vXValues, vTemp, iParamID_Target, false);
                                // Subtracts from vB the target's basis vector together with its
                                // current full value, taking back out the part of the GetValues
                                // sum that the A column accounts for.
                                vB.Sub(vTemp, Parameters.FullParameter[iParamID_Target]);
                                iParamID_Target = srcParameters.GetLinkTargetParamID(k, Parameters, iParamID_Target);
                            }
                        }
                    }
                }
            }
            return vB;
        }
    }
}
