using System;

namespace DoasCore.Math.Fit
{
	// Function corresponding to a substracted function of more than one operands.

	[Serializable()]
	public class SubtractFunction : MultiOperandFunction
	{
		/// <summary>
		/// Konstruktor
		/// </summary>
		public SubtractFunction()
		{
		}

		/// <summary>
		/// Adds an operand to the subtract function
		/// </summary>
		public new bool AddOperand(ParamFunction pfRef)
		{
			// Whether an operand is accepted is decided by the base class. The first operand added
			// is the minuend and every later one is subtracted, so the order of adding matters.
			return base.AddOperand(pfRef);
		}

		/// <summary>
		/// Removes an operand from the subtract function
		/// </summary>
		public new bool RemoveOperand(ParamFunction pfRef)
		{
			// Removing the first operand makes the next one the minuend, which changes the sign of
			// everything that follows it.
			return base.RemoveOperand(pfRef);
		}



#region Implementation of class ALinearParamFunction
		/*----------------------------------------------------------------------------*\
		|`````````````````````````implements ALinearParamFunction`````````````````````|
		\----------------------------------------------------------------------------*/

		/// <summary>
		/// Calculates the value of the function for a given X-value.
		/// </summary>
		public override double GetValue(double fXValue)
		{
			// With no operands the function is identically 0.
			double fResult = 0.0;
			if (OperandsCount > 0)
			{
				// Result = op0(x) - op1(x) - ... - opN(x). For example, operands giving 5, 2 and 1
				// yield 2.
				fResult = this[0].GetValue(fXValue);		// First operand
				for (int iOp = 1; iOp < OperandsCount; iOp++)
					fResult -= this[iOp].GetValue(fXValue);	// Sustract remaining operands
			}
			return fResult;
		}

		/// <summary>
		/// Calculates the value of the function for a given array of X-values.
		/// </summary>
		public override Vector GetValues(Vector vXValues, Vector vYTargetVector)
		{
			// The target is resized to the number of X-values. Resizing to a different size drops
			// its old buffer, so a caller cannot rely on the target keeping its storage.
			int		iValues = vXValues.Size;
			vYTargetVector.Size = iValues;
			vYTargetVector.Zero();
			// Each subtracted operand is evaluated into this scratch vector, so the target only
			// ever holds the running difference.
			Vector	vHelp = new Vector(iValues);	// Auxillary vector for calculations
			if (OperandsCount > 0)
			{
				// The first operand writes straight into the target. It must come before the
				// subtraction loop, because the zeroing above is all the target holds until then.
				this[0].GetValues(vXValues, vYTargetVector);	// First operand
				for (int iOp = 1; iOp < OperandsCount; iOp++)
				{
					this[iOp].GetValues(vXValues, vHelp);		// Finally we substract everything from summand vYTargetVector
					vYTargetVector.Sub(vHelp);					// Sustract remaining operands
				}
			}
			return vYTargetVector;
		}

		/// <summary>
		/// Calculates the slope of the function for a given X-value.
		/// </summary>
		public override double GetSlope(double fXValue)
		{
			double fResult = 0.0;
			if (OperandsCount > 0)
			{
				fResult = this[0].GetSlope(fXValue);		// First operand
				for (int iOp = 1; iOp < OperandsCount; iOp++)
					fResult -= this[iOp].GetSlope(fXValue);	// Sustract remaining operands
			}
			return fResult;
		}

		/// <summary>
		/// Calculates the slopes of the function for a given array of X-values.
		/// </summary>
		public override Vector GetSlopes(Vector vXValues, Vector vSlopeVector)
		{
			// Unlike GetValues, the slope vector is not resized here. It must already hold at
			// least as many elements as there are X-values.
			vSlopeVector.Zero();
			Vector	vHelp = new Vector(vXValues.Size);	// Auxillary vector for calculations
			if (OperandsCount > 0)
			{
				// Slopes combine like the values: d(op0 - op1 - ...)/dx = op0' - op1' - ...
				this[0].GetSlopes(vXValues, vSlopeVector);	// First operand
				for (int iOp = 1; iOp < OperandsCount; iOp++)
				{
					this[iOp].GetSlopes(vXValues, vHelp);
					vSlopeVector.Sub(vHelp);					// Sustract remaining operands
				}
			}
			return vSlopeVector;
		}
#endregion Implementation of class ALinearParamFunction

#region Implementation of class ANonlinearParamFunction
		/*----------------------------------------------------------------------------*\
		|`````````implements ANonlinearParamFunction`````````````````````````````````|
		\----------------------------------------------------------------------------*/

		/// <summary>
		/// Calculates the slope of the transfer function with respect to a nonlinear parameter. This function is used internally for fitting purposes and should usually not be needed directly.
		/// </summary>
		/// <param name="fXValue">X-value at which the slope shall be calculated.</param>
		/// <param name="iParamID">Index of the desired nonlinear parameter.</param>
		/// <param name="bFixedID">Tell the function whether to use the full or the fixed parameter index. True indicates that the fixed parameter index shall be used.</param>
		/// <returns>The return value contains the calculated slope.</returns>
		public override double GetNonlinearParamSlope(double fXValue, int iParamID, bool bFixedID)
		{
			// The nonlinear parameters of all operands form one index space, one block per operand
			// in operand order. The loop walks the blocks until iParamID falls inside one. An
			// index beyond all blocks returns 0.
			double fResult = 0.0;
			int		iFullParamID;
            

			for (int iOp = 0; iOp < OperandsCount; iOp++)
			{
                ParamFunction	pfOp = this[iOp];
                ParameterVector pvNonlinear = pfOp.NonlinearParameterVector;
				// A fixed index counts only the non-fixed parameters of a block, and a full index
				// counts all of them. The block size has to use the same counting as iParamID.
				int		iSize = bFixedID ? pvNonlinear.Size : pvNonlinear.FullParameterSize;
				if (iParamID < iSize)
				{
					// Only one operand ever reaches this point, because of the break below, so
					// fResult is still 0 here. Negating it afterwards gives that operand's own
					// sign.
					fResult += pfOp.GetNonlinearParamSlope(fXValue, iParamID, bFixedID);
					if (iOp > 0) 
                        fResult = -fResult;				// Minus

					// closely coupled parameters
					// now check left hand side vector and
                    // probably the right hand side vector too
                    if (bFixedID) 
                        iFullParamID = pvNonlinear.GetFixed2FullParameterIndex(iParamID);
                    else
                        iFullParamID = iParamID;
                    // A parameter can be linked to parameters of other operands. A linked
                    // parameter's slope also enters the derivative, with the sign of the operand
                    // that holds it (+ for operand 0, - for the others).
                    for (int iOp2 = 0; iOp2 < OperandsCount; iOp2++)
                    {
                        if (iOp2 != iOp)
                        {
                            ParamFunction	pfOp2 = this[iOp2];
                            ParameterVector pvNonlinear2 = pfOp2.NonlinearParameterVector;

                            // Link lookups use the full index, which is why a fixed index is
                            // converted first.
                            int	iTargetParamID = pvNonlinear.GetLinkTargetParamID(iFullParamID, pvNonlinear2);
						
                            // A negative target id ends the chain of linked parameters in this
                            // operand.
                            while (iTargetParamID >= 0)
                            {
                                if (iOp2 > 0) fResult -= pfOp2.GetNonlinearParamSlope(fXValue, iTargetParamID, false); // sustract
                                else fResult += pfOp2.GetNonlinearParamSlope(fXValue, iTargetParamID, false); // addition

                                iTargetParamID = pvNonlinear.GetLinkTargetParamID(iFullParamID, pvNonlinear2, iTargetParamID);	// get next parameter to search for
                            }
                        }
                    }
					// Once the owning operand is found, later blocks are not visited.
					break;
				}
				// Shift the index so that it is relative to the next operand's block. For example,
				// with blocks of sizes 2 and 3, id 3 becomes id 1 of operand 1.
				iParamID -= iSize;
			}
			
			return fResult;
		}


		/// <summary>
		/// Calculates the slope of the transfer function with respect to a nonlinear parameter. This function is used internally for fitting purposes and should usually not be needed directly.
		/// </summary>
		/// <param name="vXValues">X-values at which the slopes shall be calculated.</param>
		/// <param name="vSlopes">Vector for storing the slope values.</param>
		/// <param name="iParamID">Index of the desired nonlinear parameter.</param>
		/// <param name="bFixedID">Tell the function whether to use the full or the fixed parameter index. True indicates that the fixed parameter index shall be used.</param>
		/// <returns>The return value should be identical to the parameter vSlopes.</returns>
		public override Vector GetNonlinearParamSlopes(Vector vXValues, Vector vSlopes, int iParamID, bool bFixedID)
		{
			// Same block search and link handling as GetNonlinearParamSlope, done on whole
			// vectors. vSlopes must be sized to the X-values, since it is zeroed but not resized.
			vSlopes.Zero();
			// Scratch vector for the slopes of linked parameters. It is reused for every link, so
			// each one is added or subtracted before the next overwrites it.
			Vector	vTemp = new Vector(vXValues.Size);
			int		iFullParamID;
          
			for (int iOp = 0; iOp < OperandsCount; iOp++)
			{
                ParamFunction	pfOp = this[iOp];
                ParameterVector pvNonlinear = pfOp.NonlinearParameterVector;
				int		iSize = bFixedID ? pvNonlinear.Size : pvNonlinear.FullParameterSize;
				if (iParamID < iSize)
				{
                    // The owning operand writes straight into vSlopes. The sign flip below must
                    // happen before any linked contribution is added, otherwise those
                    // contributions would be flipped too.
                    pfOp.GetNonlinearParamSlopes(vXValues, vSlopes, iParamID, bFixedID);
					if (iOp > 0) 
                        vSlopes.Mul(-1.0);	// Minus
					
					if (bFixedID) 
                        iFullParamID = pvNonlinear.GetFixed2FullParameterIndex(iParamID);
                    else 
                        iFullParamID = iParamID;

                    for (int iOp2 = 0; iOp2 < OperandsCount; iOp2++)
                    {
                        if (iOp2 != iOp)
                        {
                            ParamFunction	pfOp2 = this[iOp2];
                            ParameterVector pvNonlinear2 = pfOp2.NonlinearParameterVector;
                            // Linked parameters are looked up by full index in the other operand's
                            // parameter vector.
                            int	iTargetParamID = pvNonlinear.GetLinkTargetParamID(iFullParamID, pvNonlinear2); // get first parameter to search for
                            while (iTargetParamID >= 0)
                            {
                                pfOp2.GetNonlinearParamSlopes(vXValues, vTemp, iTargetParamID, false);
                                if (iOp2 > 0) vSlopes.Sub(vTemp);	// sustract
                                else vSlopes.Add(vTemp);	// addition
                                iTargetParamID = pvNonlinear.GetLinkTargetParamID(iFullParamID, pvNonlinear2, iTargetParamID); // get next parameter to search for
                            }
                        }
                    }
					break;
				}
				// Move on to the next operand's block of parameters.
				iParamID -= iSize;
			}
			return vSlopes;
		}


		/// <summary>
		/// Returns the first order slopes with respect to all nonlinear parameters for a given x-vector. This function is used internally for fitting purposes and should usually not be needed directly.
		/// </summary>
		/// <param name="vXValues">The vector contains all x-values for which the first order gradients will be calculated.</param>
		/// <param name="mDyDa">Matrix for storing the gradiants for all x-values and all parameters.</param>
		/// <returns>The return value should be identical to the parameter mDyDa.</returns>
		public override Matrix GetNonlinearDyDa(Vector vXValues, Matrix mDyDa)
		{
			int iXValues = vXValues.Size;	// number of X-Values
			// One column of mDyDa per nonlinear parameter, filled in parameter order. The matrix
			// needs at least that many columns, and as many rows as there are X-values.
			int	iMax = mNonlinearParams.Size;
			for (int iParam = 0; iParam < iMax; iParam++)
				GetNonlinearParamSlopes(vXValues,mDyDa.GetCol(iParam),iParam);

			return mDyDa;
		}
#endregion Implementation of class ANonlinearParamFunction

#region Implementation of class ALinearParamFunction 2
		/*----------------------------------------------------------------------------*\
		|````````implementation of class ALinearParamFunction```````````````````````|
		|```````````````implementation of 'ALinearParamFunction'````````````````````|
		\----------------------------------------------------------------------------*/

		/// <summary>
		/// Returns the basis function for linear parameters. This function is used internally for fitting purposes and should usually not be needed directly.
		/// </summary>
		/// <param name="fXValue">X-Value for the basis function.</param>
		/// <param name="iParamID">Index of the desired linear parameter.</param>
		/// <param name="bFixedID">Tell the function whether to use the full or the fixed parameter index. True indicates that the fixed parameter index shall be used.</param>
		/// <returns>The return value contains the calculated basis function.</returns>
		public override double GetLinearBasisFunction(double fXValue, int iParamID, bool bFixedID)
		{
			// Linear parameters use the same concatenated index space and link rules as the
			// nonlinear ones. An index outside every block returns 0.
			double	fBasis=0.0;	// Basisfunktion eines Parameters
			int		iFullParamID;

			for (int iOp = 0; iOp < OperandsCount; iOp++)
			{
                ParamFunction	pfOp = this[iOp];
                ParameterVector pvLinear = pfOp.LinearParameterVector;
				int iSize = bFixedID ? pvLinear.Size : pvLinear.FullParameterSize;
				if (iParamID < iSize)
				{
					// The owning operand's basis value takes that operand's sign: + for operand 0,
					// - for the others.
					fBasis = pfOp.GetLinearBasisFunction(fXValue, iParamID, bFixedID);
					if (iOp > 0) fBasis = -fBasis; // Minus
					
					if (bFixedID) iFullParamID = pvLinear.GetFixed2FullParameterIndex(iParamID);
                    else iFullParamID = iParamID;

                    // closely coupled parameters
                    for (int iOp2 = 0; iOp2 < OperandsCount; iOp2++)
                    {
                        if (iOp2 != iOp)
                        {
                            ParamFunction	pfOpLinear2 = this[iOp2];
                            ParameterVector pvLinear2 = pfOpLinear2.LinearParameterVector;

                            // Basis values of linked linear parameters in other operands are
                            // summed in with their operand's sign, so a shared parameter gets one
                            // combined column.
                            int	iTargetParamID = pvLinear.GetLinkTargetParamID(iFullParamID, pvLinear2);
                            // now check left hand side vector and
                            // probably the right hand side vector too

                            while (iTargetParamID >= 0)
                            {
                                if (iOp2 > 0) fBasis -= pfOpLinear2.GetLinearBasisFunction(fXValue, iTargetParamID, false); // subtract
                                else fBasis += pfOpLinear2.GetLinearBasisFunction(fXValue, iTargetParamID, false);   // add

                                iTargetParamID = pvLinear.GetLinkTargetParamID(iFullParamID, pvLinear2, iTargetParamID);	// get next parameter to search for
                            }
                        }
                    }
					break;
				}
				// Make iParamID relative to the next operand's block.
				iParamID -= iSize;
			}

			return fBasis;
		}

		/// <summary>
		/// Calculates the basis functions for linear parameters and a given array of X-values. This function is used internally for fitting purposes and should usually not be needed directly.
		/// </summary>
		/// <param name="vXValues">The vector contains the the X-values for which the basis function shall be calculated.</param>
		/// <param name="vBasisFunctions">Vector for storing the basis function values.</param>
		/// <param name="iParamID">Index of the desired linear parameter.</param>
		/// <param name="bFixedID">Tell the function whether to use the full or the fixed parameter index. True indicates that the fixed parameter index shall be used.</param>
		/// <returns>The return value contains the calculated basis function.</returns>
		public override Vector GetLinearBasisFunctions(Vector vXValues, Vector vBasisFunctions, int iParamID, bool bFixedID)
		{
			// vBasisFunctions must already have one element per X-value. It is zeroed here so that
			// an index found in no block yields a zero column.
			vBasisFunctions.Zero();
			Vector	vTemp = new Vector(vXValues.Size);
			vTemp.Zero();

			int		iFullParamID;

			for (int iOp =0; iOp < OperandsCount; iOp++)
			{
				ParamFunction	pfOped = this[iOp];
				ParameterVector pvLinear = pfOped.LinearParameterVector;
				int		iSize = bFixedID ? pvLinear.Size : pvLinear.FullParameterSize;
				if (iParamID < iSize)
				{
					// The owning operand fills the output before the sign flip and the linked
					// contributions, which keeps those contributions from being negated.
					pfOped.GetLinearBasisFunctions(vXValues, vBasisFunctions, iParamID, bFixedID);
					if (iOp > 0) vBasisFunctions.Mul(-1.0);	// Minus
					
					if (bFixedID) iFullParamID = pvLinear.GetFixed2FullParameterIndex(iParamID);
					else iFullParamID = iParamID;
					// closely coupled parameters
					for (int iOp2 = 0; iOp2 < OperandsCount; iOp2++)
                    {
                        if (iOp2 != iOp)
                        {
                            ParamFunction	pfOpLinear2 = this[iOp2];
                            ParameterVector pvLinear2 = pfOpLinear2.LinearParameterVector;
                            int	iTargetParamID = pvLinear.GetLinkTargetParamID(iFullParamID, pvLinear2);
                            // now check left hand side vector and 
                            // probably the right hand side vector too

                            while (iTargetParamID >= 0)
                            {
                                // vTemp is overwritten for each linked parameter and folded in
                                // immediately.
                                pfOpLinear2.GetLinearBasisFunctions(vXValues, vTemp, iTargetParamID, false);
                                if (iOp2 > 0) vBasisFunctions.Sub(vTemp);	// subtract
                                else vBasisFunctions.Add(vTemp);	// add
                                iTargetParamID = pvLinear.GetLinkTargetParamID(iFullParamID, pvLinear2, iTargetParamID);	// get next parameter to search for
                            }
                        }
                    }
					break;
				}
				// Step the index past this operand's block.
				iParamID -= iSize;
			}
			return vBasisFunctions;
		}

		/// <summary>
		/// Calculates the basis function for linear parameters and a given array of X-values. This function is used internally for fitting purposes and should usually not be needed directly.
		/// </summary>
		/// <param name="vXValues">The vector contains the the X-values for which the basis function shall be calculated.</param>
		/// <param name="mA">Matrix for storing the values of the basis function. Number of rows has to be the number of X-values, the number of column has to be the number of linear parameters.</param>
		/// <returns>The return value should be identical to the parameter mA.</returns>
		public override Matrix GetLinearAMatrix(Vector vXValues, Matrix mA)
		{
			int	iXValues = vXValues.Size;		// Number of X-Values
			Vector	vA = new Vector(iXValues);	// Helpvector
			// iParam is the running column index across all operands, so columns follow the
			// operands' parameter order.
			int		iParam = 0;
			for (int iOp = 0; iOp < OperandsCount; iOp++)
			{
				ParamFunction	pfOperand = this[iOp];
				int	iCountLinearParams = pfOperand.LinearParameter.Size;
				if (iCountLinearParams > 0)
				{
					for (int iOpPar = 0; iOpPar < iCountLinearParams; iOpPar++)
					{
						// Each column is filled through GetLinearBasisFunctions, so the
						// subtraction signs and the linked parameters are applied per column.
						GetLinearBasisFunctions(vXValues, mA.GetCol(iParam), iParam);
						iParam++;
					}
				}
			}
			return mA;
		}

		/// <summary>
		/// This function returns the  linear offset for a given array of X-values. The offset-vector will not be set to zero at the beginning, it is assumed that a suitable offset vector is passed when the function is called. Use this function to specify "anchor" data points that shall not be distorted by fitting.
		/// </summary>
		/// <param name="vXValues">The vector contains the the X-values for which the linear offsets shall be calculated..</param>
		/// <param name="vB">The vector which will later be used as the rhs when fitting the data (vector B in Ax=B).</param>
		/// <returns>Contains the linear offset vector for the given x-values. Result should be identical to the parameter vB.</returns>
		public override Vector GetLinearOffset(Vector vXValues, Vector vB)
		{
			// vB is accumulated, never cleared. Whatever the caller passes in stays part of the
			// offset.
			int	iXValues = vXValues.Size;
			Vector	vHelp = new Vector(iXValues);
			for(int iOp = 0; iOp < OperandsCount; iOp++)
			{
				ParamFunction	pfOperand = this[iOp];
				if (pfOperand.LinearParameter.Size > 0)
				{
					// A zeroed helper per operand keeps the operand's own offset apart from what
					// has already been collected in vB.
					Vector	vHelpOffset =new Vector(vB.Size);
					vHelpOffset.Zero();
					pfOperand.GetLinearOffset(vXValues, vHelpOffset);
					// The first operand adds to vB and every later one subtracts, matching the
					// function's sign rule.
					if (iOp == 0)
						vB.Add(vHelpOffset);	// Summe
					else
						vB.Sub(vHelpOffset);	// Differenz
				}
				else	// kein linearer Parameter
				{
					// An operand without linear parameters has nothing to fit, so its complete
					// values go into the right-hand side as a fixed offset.
					pfOperand.GetValues(vXValues, vHelp);
					if (iOp == 0)
						vB.Add(vHelp);		// Summe
					else
						vB.Sub(vHelp);		// Differenz
				}
			}
			return vB;
		}
#endregion Implementation of class ALinearParamFunction 2
	}
}
