using System;

namespace DoasCore.Math.Fit
{
	/// <summary>
	/// Model that is the product of its operands. Derivatives use the product rule: the derivative
	/// of one operand times the values of all the others.
	/// </summary>
	[Serializable()]
	public class MulFunction : MultiOperandFunction
	{
        
		protected enum SlopeMode
		{
			Standard= 0,
			LinearParam= 1,
			NonlinearParam= 2
		};
		
		/**-------------------------------
				   constructors
		-------------------------------**/
		public MulFunction()
		{}
		
		/// <summary>
		/// add a linear operands. (in the base class the ParamFunction is typed to
		/// a LinearFunction because a LinearFunction is used to make sure that no
		/// function of unknown class is included as linear operand.
		/// So because a cast operation is not allowed an own routine is required
		/// to repeat the function but for the ParamFunction as type.
		/// </summary>
		public bool AddOperand(ParamFunction pfRef)
		{
			return base.AddOperand(pfRef);
		}

		/// <summary>
		/// removes an operand from the internal parameter vector list
		/// (Note that there also might exist an operand of another type which
		/// has to be removed this one with AddOperand
		/// </summary>
		public bool RemoveOperand(ParamFunction pfRef)
		{
			return base.RemoveOperand(pfRef);
		}
		
		/// <summary>
		/// gets a value
		/// </summary>
		public override double GetValue(double fXValue)
		{
			int i,
				iOperandSize= OperandsCount;
			double fValue= 1.0;
			for(i=0; i < iOperandSize; i++)
				fValue *= this[i].GetValue(fXValue);
			return fValue;
		}
        
		public override Vector GetValues(Vector vXValues, Vector vYTargetVector)
		{
			//sets the result vector
			int	i,
				iVectorSize   = vXValues.Size,
				iOperandSize   = OperandsCount;
			vYTargetVector.Size= iVectorSize;
			vYTargetVector.Wedge(1.0, 0.0);
			
            //sets the temporary vector:
			Vector vDummy= new Vector(iVectorSize);
			for(i=0; i < iOperandSize; i++)
			{
                this[i].GetValues(vXValues, vDummy);
				vYTargetVector.MulSimple(vDummy);
				
			}
		
			return vYTargetVector;
		}
        
		/// <summary>
		/// gets a slope value
		/// </summary>
		public override double GetSlope(double fXValue)
		{
			// Product rule: the sum over operands of (this operand's slope times the product of
			// the other operands' values).
			int j,
				iOperandsCount= OperandsCount;
			double	fResult= 0.0;

			for(j=0; j < iOperandsCount; j++)
			{	
                fResult += GetOperandSlope(fXValue, j, -1, false, SlopeMode.Standard);
            }

			return fResult;
		}
		
		/// <summary>
		/// gets a vector of slope values
		/// </summary>
		public override Vector GetSlopes(Vector vXValues, Vector vSlopeVector)
		{
			int j,
				iOperandsCount= OperandsCount;
			
			// vSlopeVector is zeroed but not resized, so it must already have the length of
			// vXValues.
			vSlopeVector.Zero();
			//	Allocate temporary vector:
			Vector vDummy3= new Vector(vXValues.Size);
			Vector vDummy2= new Vector(vXValues.Size);
			
			for(j=0; j < iOperandsCount; j++)
			{		
                vSlopeVector.Add(GetOperandSlopes(vXValues, j, -1, false, SlopeMode.Standard));
			}

			return vSlopeVector;
		}
        
        /// <summary>
        /// iParamID is split into the operands' parameter blocks one after another. For example,
        /// with block sizes 2 and 3, id 3 is operand 1, local id 1.
        /// </summary>
        public override double GetNonlinearParamSlope(double fXValue, int iParamID, bool bFixedID)
		{
            //this one is here copied from the operation of linear param

			int	iLinearParamSize, i, j=0;
			int	iOperandsCount= OperandsCount;
			double	fResult= 0.0;
			
			// search the linear operand which refers to the parameter
			for(i=0; i < iOperandsCount; i++)
			{	if(bFixedID == true)
					iLinearParamSize= this[i].NonlinearParameterVector.Size;
				else
					iLinearParamSize= this[i].NonlinearParameterVector.FullParameterSize;
				
				if(iParamID < iLinearParamSize)
				{	
                    // copy the vector of this operand
					fResult= GetOperandSlope(fXValue, i, iParamID, bFixedID, SlopeMode.NonlinearParam);	
					
					for(j=0; j < iOperandsCount; j++)
					{	if(j != i)
						{   int iParamID2;
							int iInternalParamID;
							
							if(bFixedID == false)
								iInternalParamID= iParamID;
							else
								iInternalParamID=
								this[i].NonlinearParameterVector.GetFixed2FullParameterIndex(iParamID);
							
							// When this parameter is linked into another operand, that operand's
							// derivative with respect to the linked target is added as well,
							// because both depend on the same value.
							iParamID2 = this[i].NonlinearParameterVector.
								GetLinkTargetParamID(iInternalParamID,
								this[j].NonlinearParameterVector);
							while(iParamID2 >= 0)
							{
								// Link targets are always full ids, so bFixedID is false here.
								fResult += GetOperandSlope(fXValue, j, iParamID2, false, SlopeMode.NonlinearParam);
								
								iParamID2= this[i].NonlinearParameterVector.
									GetLinkTargetParamID(iInternalParamID,
									this[j].NonlinearParameterVector, iParamID2);
							}
						}
					}
					break;
				}
				else
					iParamID -= iLinearParamSize;
			}
			
			return fResult;
		}
		
        public override Vector GetNonlinearParamSlopes(Vector vXValues, Vector vSlopes, int iParamID, bool bFixedID)
		{
			vSlopes.Zero();
			int	iLinearParamSize, i, j=0;
			int	iOperandsCount= OperandsCount;
			
			for(i=0; i < iOperandsCount; i++)
			{	if(bFixedID == true)
					iLinearParamSize= this[i].NonlinearParameterVector.Size;
				else
					iLinearParamSize= this[i].NonlinearParameterVector.FullParameterSize;
				
				if(iParamID < iLinearParamSize)
				{	vSlopes.Add(GetOperandSlopes(vXValues, i, iParamID, bFixedID, SlopeMode.NonlinearParam));
					
					for(j=0; j < iOperandsCount; j++)
					{	
                        if(j != i)
						{   int iParamID2;
							int iInternalParamID;
							
							if(bFixedID == false)
								iInternalParamID= iParamID;
							else
								iInternalParamID=
									this[i].NonlinearParameterVector.GetFixed2FullParameterIndex(iParamID);
							
							iParamID2= this[i].NonlinearParameterVector.
											GetLinkTargetParamID(iInternalParamID,
											this[j].NonlinearParameterVector);
							while(iParamID2 >= 0)
							{   
                                //	The operand needs an additional set of parameters
                                //  For these the derivatives are calculated separately and
                                //  added to the result vector
								vSlopes.Add(GetOperandSlopes(vXValues, j, iParamID2, false, SlopeMode.NonlinearParam));
								
								iParamID2= this[i].NonlinearParameterVector.
											GetLinkTargetParamID(iInternalParamID,
											this[j].NonlinearParameterVector, iParamID2);
							}
						}
					}
					break;
				}
				else
					iParamID -= iLinearParamSize;
			}
			
			return vSlopes;
		}

        /// <summary>
        /// Computing Partial Derivates 
        /// </summary>
        /// <param name="vXValues">vector of x values</param>
        /// <param name="mDyDa">Matrix dYda(row:vector X ;Column:parameter)</param>
        public override Matrix GetNonlinearDyDa(Vector vXValues, Matrix mDyDa)
        {
            int iVectorSize = vXValues.Size;
            int iNonlinearParamSize = mNonlinearParams.Size;
            int i;
            Vector vCol;

            for (i = 0; i < iNonlinearParamSize; i++)
            {
                vCol = mDyDa.GetCol(i);
                GetNonlinearParamSlopes(vXValues, vCol, i);
            }
            return mDyDa;
        }

		/// <summary>
		/// gets the slope of a operand. This function is necessary because if the parameter
		/// is a fixed one and calling the same operands GetSlope function
		/// all operand cross products gets lost so the controlled
		/// usage e.g. bFixedID deletes the recalculation of all operand slopes just
		/// recalculating the only one needed by the given parameter vector
		/// </summary>
		/// <param name="smMode">
		/// defines the mode of slope calculations
		/// -0 == standard calculation
		/// -1 == calculation for a linear parameter
		/// -2 == calculation for a nonlinear parameter
		/// </param>
		/// <param name="bFixedID">true if parameter id is a fixed id. false if it is a full id</param>
		/// <returns> the slope of the operand</returns>
		protected double GetOperandSlope(double fXValues, int iOperand, int iParamID, bool bFixedID, SlopeMode smMode)
		{
			int		j,
				iOperandsCount= OperandsCount;
			double	fResult= 1.0;
			
			//  stetup the operand's result
			for(j=0; j < iOperandsCount; j++)
			{	if(iOperand != j)
					fResult *= this[j].GetValue(fXValues);
				else
				{	switch(smMode)
					{	case SlopeMode.Standard:
							fResult *= this[j].GetSlope(fXValues);
							break;
						case SlopeMode.LinearParam:
							fResult *= this[j].GetLinearBasisFunction(fXValues, iParamID, bFixedID);
							break;
						case SlopeMode.NonlinearParam:
					fResult *= this[j].GetNonlinearParamSlope(fXValues, iParamID, bFixedID);
							break;
					}
				}
			}
			
			return fResult;
		}
		
		/// <summary>
		/// gets the slope of a operand. This function is necessary because if the parameter
		/// is a fixed one and calling the same operands GetSlope function
		/// all operand cross products gets lost so the controlled
		/// usage e.g. bFixedID deletes the recalculation of all operand slopes just
		/// recalculating the only one needed by the given parameter vector
		/// --note-- this call is not recursive
		/// </summary>
		/// <param name="smMode">
		/// defines the mode of slope calculations
		/// -0 == standard calculation
		/// -1 == calculation for a linear parameter
		/// -2 == calculation for a nonlinear parameter
		/// </param>
		/// <param name="bFixedID">true if parameter id is a fixed id. false if it is a full id</param>
		/// <returns>the slope of the operand</returns>
		protected Vector GetOperandSlopes(Vector vXValues, int iOperand, int iParamID, bool bFixedID, SlopeMode smMode)
		{
			int		j,
				iVectorSize   = vXValues.Size,
				iOperandsCount= OperandsCount;
			
			Vector	vDummy  = new Vector(iVectorSize), vDummy2= new Vector(iVectorSize);
			
			//	Set vector to 1, because one event must result in the operand result
			vDummy2.Wedge(1.0, 0.0);
			for(j=0; j < iOperandsCount; j++)
			{	//  setup the operand's result vector:
				vDummy.Zero();
				if(iOperand != j)
					this[j].GetValues(vXValues, vDummy);
				else
					switch(smMode)
					{	case SlopeMode.Standard:
							this[j].GetSlopes(vXValues, vDummy);
							break;
						case SlopeMode.LinearParam:
							this[j].GetLinearBasisFunctions(vXValues, vDummy, iParamID, bFixedID);
							break;
						case SlopeMode.NonlinearParam:
							this[j].GetNonlinearParamSlopes(vXValues, vDummy, iParamID, bFixedID);
							break;
					}
				//  continuously multiply the product with the operand's
				//  result vector:
				vDummy2.MulSimple(vDummy);
			}
			
			return vDummy2;
		}

        //.............................................
		// LINEAR INTERFACE:
		
		/// <summary>
		/// gets the basifunctionvalue according to a XValue and a parameter id
		/// </summary>
		public override double GetLinearBasisFunction(double fXValue, int iParamID, bool bFixedID)
		{
			int i, j, iLinearParamSize,
				iOperandsCount= OperandsCount;
			
			double	fResult=0.0;
			
			// search the linear operand which refers to the parameter
			for(i=0; i < iOperandsCount; i++)
			{	if(bFixedID == true)
					iLinearParamSize= this[i].LinearParameterVector.Size;
				else
					iLinearParamSize= this[i].LinearParameterVector.FullParameterSize;
				
				if(iParamID < iLinearParamSize)
				{	
                    // copy the vector of this operand
					fResult= GetOperandSlope(fXValue, i, iParamID, bFixedID, SlopeMode.LinearParam);
					
					for(j=0; j < iOperandsCount; j++)
					{	if(j != i)
						{   int iParamID2;
							int iInternalParamID;
							
							if(bFixedID == false)
								iInternalParamID= iParamID;
							else
								iInternalParamID=
								this[i].LinearParameterVector.GetFixed2FullParameterIndex(iParamID);
							
							iParamID2= this[i].LinearParameterVector.
								GetLinkTargetParamID(iInternalParamID,
								this[j].LinearParameterVector);
							while(iParamID2 >= 0)
							{
								fResult += GetOperandSlope(fXValue, j, iParamID2, false, SlopeMode.LinearParam);
								
								iParamID2= this[i].LinearParameterVector.
									GetLinkTargetParamID(iInternalParamID,
									this[j].LinearParameterVector, iParamID2);
							}
						}
					}
					break;
				}
				else
					iParamID -= iLinearParamSize;
			}
			
			return fResult;
		}
		
		/// <summary>
		/// gets the vector of basifunctionvalue according to a XValues vector
		/// and a parameter id
		/// </summary>
		public override Vector GetLinearBasisFunctions(Vector vXValues, Vector vBasisFunctions, int iParamID, bool bFixedID)
		{
			vBasisFunctions.Zero();
			int	iLinearParamSize, i, j;
			int	iOperandsCount= OperandsCount;
			
			//temporary vector
			Vector	vDummy= new Vector(vXValues.Size);
			vDummy.Zero();
			
			for(i=0; i < iOperandsCount; i++)
			{	if(bFixedID == true)
					iLinearParamSize= this[i].LinearParameterVector.Size;
				else
					iLinearParamSize= this[i].LinearParameterVector.FullParameterSize;
				
				if(iParamID < iLinearParamSize)
				{	vBasisFunctions.Add(GetOperandSlopes(vXValues, i, iParamID, bFixedID, SlopeMode.LinearParam));
					
					// A fixed id is translated to a full id for the link lookup.
					int iInternalParamID = bFixedID ? this[i].LinearParameterVector.GetFixed2FullParameterIndex(iParamID) : iParamID;
					for(j=0; j < iOperandsCount; j++)
					{	if(j != i)
						{   int iParamID2= this[i].LinearParameterVector.GetLinkTargetParamID(iInternalParamID, this[j].LinearParameterVector);
							while(iParamID2 >= 0)
							{   
                                //	The operand needs an additional set of parameters
                                //  For these the derivatives are calculated separately and
                                //  added to the result vector
								vBasisFunctions.Add(GetOperandSlopes(vXValues, j, iParamID2,
									false, SlopeMode.LinearParam));
								
								iParamID2= this[i].LinearParameterVector
									.GetLinkTargetParamID(iInternalParamID, this[j].LinearParameterVector
									, iParamID2);
							}
						}
					}
					break;
				}
				else
					iParamID -= iLinearParamSize;
			}
			
			return vBasisFunctions;
		}
		
		/// <summary>
		/// gets matrix A(row:datapoint;column:parameter) to fit with linear least-squares
		/// </summary>
		public override Matrix GetLinearAMatrix(Vector vXValues, Matrix mA)
		{
            int i,
                iVectorSize= vXValues.Size, iLinearParams= 0, j;
            int	iOperandsCount= OperandsCount;
            
            Vector vVector= new Vector(iVectorSize);

            for(i=0; i < iOperandsCount; i++)
            {   ParamFunction pfRef= this[i];
				
				int iSize= pfRef.LinearParameter.Size;
				
				if(iSize == 0)
                {
                    continue;
                }
					
                // One column per linear parameter of each operand, numbered across operands one
                // after another; operands without linear parameters add no columns.
                for(j= iSize; j > 0; j--)
                {   
                    //let the amatrix fit all operands with linear paramters
                    GetLinearBasisFunctions(vXValues, mA.GetCol(iLinearParams), iLinearParams);
                    iLinearParams++;
                }
			}
			
			
			return mA;
		}
		
		/// <summary>
		/// gets the vector of offset Values to move the curve (defined by matrix A)
		/// </summary>
		public override Vector GetLinearOffset(Vector vXValues, Vector vB)
		{
			int i, iVectorSize= vXValues.Size,
				iLinearParams= 0;
			int iOperandsCount= OperandsCount;
			
			Vector vVector= new Vector(iVectorSize);
			Vector	vOperationVector= new Vector(iVectorSize);
			// Operands with linear parameters contribute their offset and the others their full
			// values. The product is added to vB, so vB must already be sized and start out
			// cleared or hold an existing offset.
			vOperationVector.Wedge(1.0, 0.0);
			
			// search the linear operand which refers by its dimension
			for(i=0; i < iOperandsCount; i++)
			{	ParamFunction pfRef= this[i];
				
				int iParamSize= pfRef.LinearParameter.Size;
				
				if(iParamSize > 0)
				{	
					pfRef.GetLinearOffset(vXValues, vVector);
					vOperationVector.MulSimple(vVector);
				}
				else
				{	pfRef.GetValues(vXValues, vVector);
					vOperationVector.MulSimple(vVector);
				}
			}
			
			vB.Add(vOperationVector);
			return vB;
		}
        
	}
}
