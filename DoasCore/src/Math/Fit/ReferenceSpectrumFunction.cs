using System;
using System.ComponentModel;

namespace DoasCore.Math.Fit
{
	/// <summary>
	/// This function is used to describe a reference spectrum. The fit function is c  f(p_k(x))
	/// where c is a linear scaling factor and f is the reference spectrum. p_k are nonlinear
	/// dislocations in x: p0(x) is a shift while p1(x) is a dilation in x, e.g. a squeeze factor,
	/// f(p_k(x)) is defined by: f_{j+1} = f_j + (f_j-f_{j-1})/(x_j - x_{j-1})*(x - x_j)*p1. x_j is the
	/// Support point of the definition of f. To allow make f self defined it is normalizable:
	/// f_{j+1} = f_j / max(f_j) + ((f_j-f_{j-1})/(x_j - x_{j-1})*(x - x_j)*p1)/max(f_j-f_{j-1}).
	/// The maximum value of f_j can be get with the property AmplitudeScale. The
	/// basis function itself may be set with the property BasisFunction. As default a
	/// CubicSplineFunction is used. To set the parameter value and bounds only the
	/// modelparameter funcitons should be used.
	/// </summary>
	[Serializable]
	public class ReferenceSpectrumFunction : ParamFunction
	{
		/// <summary>
		/// The available model paramers
		/// </summary>
		public enum EModelParam
		{
			COEFFICIENT = 0,
			SHIFT		= 1,
			SQUEEZE		= 2
		};

		/// <summary>
		/// A pointer to the function to use as a base function. Normally this is
		/// a cubic spline interpolation of in the laboratory measured reference
		/// spectrum.
		/// </summary>
		protected Function			mBasisFunction;
		/// <summary>
		/// Indicates if the reference spectrum should be normalized before fitting.
		/// If true the whole multi-dimenional part of this function will be totaly
		/// independent of the amplitude of the reference spectrum.
		/// </summary>
		protected bool				mNormalize;
		/// <summary>
		/// The amplitude of the reference spectrum.
		/// </summary>
		protected double			mAmplitudeScale;
		/// <summary>
		/// The beginning of the fitting range.
		/// </summary>
		protected double			mFitRangeLow;
		/// <summary>
		/// The default basis function. Is used in off the shelf instantiate of
		/// this function. Normally a cubic spline will be used.
		/// </summary>
		protected CubicSplineFunction	mBSpline=new CubicSplineFunction();
								
		/// <summary>
		/// Create an object with the default basis function.
		/// </summary>
		public ReferenceSpectrumFunction()
		{
			// The basis function must be set before InitObject, and SetData later feeds it the
			// (possibly normalized) data.
			BasisFunction = mBSpline;
			InitObject();
		}
		/// <summary>
		/// Create an object with a certain basis function.
		/// </summary>
		/// <param name="fBasisFunction">basis function</param>
		public ReferenceSpectrumFunction(Function fBasisFunction)
		{
			BasisFunction = fBasisFunction;
			InitObject();
		}

		/// <summary>
		/// Initialize the function.
		/// </summary>
		/// <param name="vXValues">The x-values of the reference spectrum</param>
		/// <param name="vYValues">The y-values of the reference spectrum</param>
		/// <param name="vError">The errors of the data points. Not used by this function.</param>
		/// <returns>If the initialization was successful</returns>
		public override bool SetData(Vector vXValues, Vector vYValues, Vector vError)
		{
			if( !base.SetData( vXValues, vYValues, vError ) )
				return false;
			// Normalization changes mYData in place before it is handed to the basis function;
			// AmplitudeScale keeps the factor so the coefficient getters and setters can undo it.
			if( mNormalize )
				mAmplitudeScale = mYData.Normalize();
			else
				mAmplitudeScale = 1;

			if( !mBasisFunction.SetData( mXData, mYData, vError ) ) 
				return false;

			return true;
		}
		/// <summary>
		/// Initialize the reference spectrum.
		/// </summary>
		/// <param name="vXValues">The x-values of the reference spectrum</param>
		/// <param name="vYValues">The y-values of the reference spectrum</param>
		/// <returns>If the initialization was successful</returns>
		public override bool SetData(Vector vXValues, Vector vYValues)
		{
			// When no errors are given, a vector of the data length is filled by Wedge(1.0, 0.0)
			// and passed as errors.
			Vector vWedge = new Vector( vYValues.Size );
			vWedge.Wedge( 1.0, 0.0 );
			return SetData(vXValues, vYValues, vWedge );
		}
		/// <summary>
		/// Calculates the value at a given x-value
		/// </summary>
		/// <param name="fXValue">The value of the x-value</param>
		/// <returns>The function value</returns>
		public override double GetValue(double fXValue)
		{
			double	fXValueNew;
			// Get the scaled and stretched value
			fXValueNew = mNonlinearParams.FullParameter.CalcPoly( fXValue-mFitRangeLow ) + mFitRangeLow;
			return mLinearParams.FullParameter[0]*mBasisFunction.GetValue( fXValueNew );
		}
		/// <summary>
		/// Calculates the values of the reference spectrum for a given set of x-values
		/// </summary>
		/// <param name="vXValues">The x values</param>
		/// <param name="vYTargetVector">The target for the resulting y values</param>
		/// <returns>A reference on vYTargetVector</returns>
		public override Vector GetValues(Vector vXValues, Vector vYTargetVector)
		{
			
			int				iSize = vXValues.Size;
			Vector	vXValuesNew;
			int				i;
			// Copy the X values to a new vector and scale and stretch them
			vXValuesNew = new Vector( iSize );
			for( i=0; i<iSize; i++ )
				vXValuesNew[i] = mNonlinearParams.FullParameter.CalcPoly( vXValues[i]-mFitRangeLow ) + mFitRangeLow;
			// Get the basis values with the new x values
			mBasisFunction.GetValues( vXValuesNew, vYTargetVector );
			// Multiply all values by the coefficent
			vYTargetVector.Mul( mLinearParams.FullParameter[0] );
			return vYTargetVector;
		}
		/// <summary>
		/// Calculate the slope value 
		/// </summary>
		/// <param name="fXValue">The x value to calculate the slope at</param>
		/// <returns>The slope of the function at the given x-value</returns>
		public override double GetSlope(double fXValue)
		{
			// Get the scaled and stretched value
			fXValue -= mFitRangeLow;
			double fXValueNew, fXmPrime;
			// Chain rule: d/dx c*f(p(x)) = c * f'(p(x)) * p'(x); the offset mFitRangeLow does not
			// change the derivative.
			fXValueNew	= mNonlinearParams.FullParameter.CalcPoly( fXValue ) + mFitRangeLow;
			fXmPrime	= mNonlinearParams.FullParameter.CalcPolySlope( fXValue );
			// dy/dx = dy/dx|x=x(x,p0,p1) df/dx
			return mLinearParams.FullParameter[0]*
				mBasisFunction.GetSlope( fXValueNew )*
				fXmPrime;
		}
		/// <summary>
		/// Calculate the slopes of the function at certains x-values.
		/// </summary>
		/// <param name="vXValues">The x-values to take.</param>
		/// <param name="vSlopeVector">The vector where to write the real resulting y-values in. This must have the same size as vXValues.</param>
		/// <returns>A reference to vSlopeVector. Values are the resulting slopes in the scanned range.</returns>
		public override Vector GetSlopes( Vector vXValues, Vector vSlopeVector )
		{
			
			int				iSize = vXValues.Size;
			Vector	vXValuesNew;
			int				i;
			// Copy the X values to a new vector and scale and stretch them
			vXValuesNew = new Vector( iSize );
			for( i=0; i<iSize; i++ )
				vXValuesNew[i] = mNonlinearParams.FullParameter.CalcPoly( vXValues[i]-mFitRangeLow ) + mFitRangeLow;
			// Get the basis values with the new x values
			mBasisFunction.GetSlopes( vXValuesNew, vSlopeVector );
			// Multiply all values by the coefficent
			vSlopeVector.Mul( mLinearParams.FullParameter[0] );
			// dy/dx = dy/dx|x=x(x,p0,p1) df/dx
			for( i=0; i<iSize; i++ )
				vSlopeVector[i] *= mNonlinearParams.FullParameter.CalcPolySlope( vXValues[i]-mFitRangeLow );
			return vSlopeVector;
		}
		/// <summary>
		/// Calculate the Jacobian for the nonlinear part of this function.
		/// This also works if the nonlinear parameters are fixed.
		/// </summary>
		/// <param name="fXValue">The x value to calculate the slope at</param>
		/// <param name="iParamID">The scope (full size) parameter ID to get the slope for; -1 for all</param>
		/// <param name="bFixedID">If the parameter ID from parameter is the ID of a fixed parameter (real parameters numbering)</param>
		/// <returns>The slope of the function at the given x-value</returns>
		public override double GetNonlinearParamSlope(double fXValue, int iParamID, bool bFixedID)
		{
			double fXValue1, fXValue2;
			fXValue -= mFitRangeLow;
			fXValue1 = mNonlinearParams.FullParameter.CalcPoly( fXValue );
			fXValue2 = mLinearParams.FullParameter[0]*
				mBasisFunction.GetSlope( fXValue1+mFitRangeLow );
			// Get the highest power needed
			int iPower = (bFixedID?mNonlinearParams.GetFixed2FullParameterIndex(iParamID):iParamID);
			// fXValue is always in the range 0...1, the multiplication of many numbers that are
			// very close to zero should therefore be the smallest number
			for( int i=0; i<iPower; i++ )
				fXValue2 *= fXValue;
			return fXValue2;
		}
		/// <summary>
		/// Calculate the Jacobian for the nonlinear part of this function.
		/// This also works if the nonlinear parameters are fixed.
		/// </summary>
		/// <param name="vXValues">The x values to calculate the slope at</param>
		/// <param name="vSlopes">The target to write the resulting slopes to.</param>
		/// <param name="iParamID">The scope (full size) parameter ID to get the slope for; -1 for all</param>
		/// <param name="bFixedID">If the parameter ID from parameter is the ID of a fixed parameter (real parameters numbering)</param>
		/// <returns>Reference to vSlopes</returns>
		public override Vector GetNonlinearParamSlopes( Vector vXValues, Vector vSlopes, int iParamID, bool bFixedID)
		{
			int				iSize = vXValues.Size;
			int				i;
			Vector	vXValuesNew=new Vector(vXValues);
			vXValuesNew.Sub( mFitRangeLow );
			// A copy of x - xlow is kept before vXValuesNew is overwritten with the mapped
			// positions, because the power terms need the unmapped offsets.
			Vector	vXValuesPowered=new Vector(vXValuesNew);

			// Copy the X values to vSlopes and scale and stretch them
			for( i=0; i<iSize; i++ )
				vXValuesNew[i] = mNonlinearParams.FullParameter.CalcPoly( vXValuesNew[i] ) + mFitRangeLow;
			// Get the basis values with the new x values
			mBasisFunction.GetSlopes( vXValuesNew, vSlopes );
			// Multiply all values by the coefficent
			vSlopes.Mul( mLinearParams.FullParameter[0] );
			// Get the highest power needed
			int iPower = (bFixedID?mNonlinearParams.GetFixed2FullParameterIndex(iParamID):iParamID);
			// fXValue is always in the range 0...1, the multiplication of many numbers that are
			// very close to zero should therefore be the smallest number
			for( i=0; i<iPower; i++ )
				vSlopes.MulSimple( vXValuesPowered );
			return vSlopes;
		}
		/// <summary>
		/// Calculates the full Jacobian of the reference spectrum function with the nonlinear parameters as arguments.
		/// The Jacobian also will also work with fixed parameters. Only the calculation of nonlinear parameters
		/// is done.
		/// </summary>
		/// <param name="vXValues">The x values</param>
		/// <param name="mDyDa">The target matrix where to write the result to</param>
		/// <returns>Reference of the target matrix</returns>
		public override Matrix GetNonlinearDyDa(Vector vXValues, Matrix mDyDa)
		{
			// The matrix will contain the partial derivations{y(x_i)}/{a_j} for all x_i of vXValues
			// and all a_j of the parameter array.
			int iParams = mNonlinearParams.Size;
			int iRows = vXValues.Size;
			for( int i=0; i<iParams; i++ )
				GetNonlinearParamSlopes(vXValues, mDyDa.GetCol(i), i );
			return mDyDa;
		}
		/// <summary>
		/// Gets the value of the linear basis function at a given x-value
		/// </summary>
		/// <param name="fXValue">The x-value</param>
		/// <param name="iParamID">The scope (full size) parameter ID to get the slope for; -1 for all</param>
		/// <param name="bFixedID">If the parameter ID from parameter is the ID of a fixed parameter (real parameters numbering)</param>
		/// <returns>The value of the function at this x-value</returns>
		public override double GetLinearBasisFunction(double fXValue, int iParamID, bool bFixedID)
		{
			// Get the value of the linear basis function
			double fXValueNew = mNonlinearParams.FullParameter.CalcPoly( fXValue-mFitRangeLow ) + mFitRangeLow;
			return mBasisFunction.GetValue( fXValueNew );
		}
		/// <summary>
		/// Gets the linear basis functions for an array of x-values
		/// </summary>
		/// <param name="vXValues">The x-values</param>
		/// <param name="vBasisFunctions">The target for the resulting y-values</param>
		/// <param name="iParamID">The scope (full size) parameter ID to get the slope for; -1 for all</param>
		/// <param name="bFixedID">If the parameter ID from parameter is the ID of a fixed parameter (real parameters numbering)</param>
		/// <returns>A reference to vBasisFunctions</returns>
		public override Vector GetLinearBasisFunctions(Vector vXValues, Vector vBasisFunctions, int iParamID, bool bFixedID)
		{
			// Get the value of the linear basis function
			int iSize = vXValues.Size;
			Vector vXValuesNew = new Vector( iSize );
			for( int i=0; i<iSize; i++ )
				vXValuesNew[i] = mNonlinearParams.FullParameter.CalcPoly( vXValues[i]-mFitRangeLow ) + mFitRangeLow;
			mBasisFunction.GetValues( vXValuesNew, vBasisFunctions );
			return vBasisFunctions;
		}
		/// <summary>
		/// Calculates the full linear A-Matrix of the reference spectrum function
		/// </summary>
		/// <param name="vXValues">The x values</param>
		/// <param name="mA">The target matrix where to write the result to</param>
		/// <returns>Reference of the target matrix</returns>
		public override Matrix GetLinearAMatrix(Vector vXValues, Matrix mA)
		{
			int iSize = vXValues.Size;
			// Directly calculate the function at the x-positions; they can be fetched from vB offsets
			if( mLinearParams.IsParamFixed( 0 ) )
				return mA;
			// The matrix will contain the partial derivations{y(x_i)}/{a_j} for all x_i of vXValues
			// and all a_j of the parameter array.
			for( int i=0; i<iSize; i++ )
				mA[i,0] = mBasisFunction.GetValue( mNonlinearParams.FullParameter.CalcPoly( vXValues[i]-mFitRangeLow ) + mFitRangeLow );
			return mA;
		}
		/// <summary>
		/// Calculated the linear off-set for the full linear part of this functions
		/// </summary>
		/// <param name="vXValues">The x-values</param>
		/// <param name="vB">The target for the linear off-set</param>
		/// <returns>Reference of the target vector</returns>
		public override Vector GetLinearOffset(Vector vXValues, Vector vB)
		{
			// Directly calculate the function at the x-positions
			if( mLinearParams.IsParamFixed( 0 ) )
			{
				Vector vYValues=new Vector(vXValues.Size);
				GetValues( vXValues, vYValues );
				vB.Add( vYValues );
			}
			return vB;
		}
		/// <summary>
		/// Gets the value of a certain model parameter
		/// </summary>
		/// <param name="eParamID">Identifies the parameter to be returned</param>
		/// <returns>The parameter value</returns>
		public virtual double GetModelParameter( EModelParam eParamID )
		{
			switch (eParamID)
			{
				case EModelParam.COEFFICIENT:
					// The stored linear parameter is the negated and amplitude-scaled form of the
					// coefficient: a coefficient of 2 with AmplitudeScale 0.5 is stored as -1. All
					// coefficient getters and setters must apply the same conversion.
					return -mLinearParams.FullParameter[0]/AmplitudeScale;
				case EModelParam.SHIFT:
					return mNonlinearParams.FullParameter[0];
				case EModelParam.SQUEEZE:
					return mNonlinearParams.FullParameter[1];
			}
			return 0;
		}
		/// <summary>
		/// Sets the value of a given model parameter
		/// </summary>
		/// <param name="eParamID">The parameter ID to set the value for</param>
		/// <param name="fValue">The new value</param>
		/// <returns>If the value was within the limits</returns>
		public virtual bool SetModelParameter( EModelParam eParamID, double fValue )
		{
			switch (eParamID)
			{
				case EModelParam.COEFFICIENT:
					// Inverse of the conversion in GetModelParameter: value v is stored as
					// -v*AmplitudeScale.
					return mLinearParams.SetParameter( 0, -fValue*AmplitudeScale );
				case EModelParam.SHIFT:
					return mNonlinearParams.SetParameter( 0, fValue );
				case EModelParam.SQUEEZE:
					return mNonlinearParams.SetParameter( 1, fValue);
			}
			return true;
		}
		/// <summary>
		/// Gets/Sets the fit coefficient
		/// </summary>
		[Description("The fit coefficient parameter.")]
		[Category("Fit Results")]
		[Browsable(false)]
		public double Coefficient
		{
			get { return GetModelParameter( EModelParam.COEFFICIENT ); }
			set { SetModelParameter( EModelParam.COEFFICIENT, value ); }
		}
		/// <summary>
		/// Gets/Sets the fit shift parameter
		/// </summary>
		[Category("Fit Results")]
		[Browsable(false)]
		[Description("The shift parameter.")]
		public double Shift
		{
			get { return GetModelParameter( EModelParam.SHIFT ); }
			set { SetModelParameter( EModelParam.SHIFT, value ); }
		}
		/// <summary>
		/// Gets/Sets the fit squeeze parameter
		/// </summary>
		[Browsable(false)]
		[Description("The squeeze parameter.")]
		[Category("Fit Results")]
		public double Squeeze
		{
			get { return GetModelParameter( EModelParam.SQUEEZE ); }
			set { SetModelParameter( EModelParam.SQUEEZE, value ); }
		}
		/// <summary>
		/// Set the start value of a certain model parameter
		/// </summary>
		/// <param name="eParamID">The parameter to set the value for</param>
		/// <param name="fValue">The start value</param>
		/// <returns>If the value was within the limits</returns>
		public virtual bool SetModelParameterDefault( EModelParam eParamID, double fValue )
		{
			switch (eParamID)
			{
				case EModelParam.COEFFICIENT:
					return mLinearParams.SetFullParameterDefault( 0, -fValue*AmplitudeScale );
				case EModelParam.SHIFT:
					return mNonlinearParams.SetFullParameterDefault( 0, fValue );
				case EModelParam.SQUEEZE:
					return mNonlinearParams.SetFullParameterDefault( 1, fValue );
			}
			return true;
		}
		/// <summary>
		/// Get the start value of a certain model parameter
		/// </summary>
		/// <param name="eParamID">The parameter to set the value for</param>
		/// <returns>The start value</returns>
		public virtual double GetModelParameterDefault( EModelParam eParamID )
		{
			switch (eParamID)
			{
				case EModelParam.COEFFICIENT:
					return -mLinearParams.GetFullParameterDefault(0)/AmplitudeScale;
				case EModelParam.SHIFT:
					return mNonlinearParams.GetFullParameterDefault(0);
				case EModelParam.SQUEEZE:
					return mNonlinearParams.GetFullParameterDefault(1);
			}
			return 0;
		}
		/// <summary>
		/// Get/Set the start value of the fit coefficient
		/// </summary>
		[Category("Fit Results")]
		[Browsable(false)]
		[Description("The default start value of the fit coefficient parameter.")]
		public double CoefficientDefault
		{
			get { return GetModelParameterDefault( EModelParam.COEFFICIENT ); }
			set { SetModelParameterDefault( EModelParam.COEFFICIENT, value ); }
		}
		/// <summary>
		/// Get/Set the start value of the fit shift factor
		/// </summary>
		[Description("The default start value of the shift parameter.")]
		[Browsable(false)]
		[Category("Fit Results")]
		public double ShiftDefault
		{
			get { return GetModelParameterDefault( EModelParam.SHIFT ); }
			set { SetModelParameterDefault( EModelParam.SHIFT, value ); }
		}
		/// <summary>
		/// Get/Set the start value of the fit squeeze factor
		/// </summary>
		[Description("The default start value of the squeeze parameter.")]
		[Category("Fit Results")]
		[Browsable(false)]
		public double SqueezeDefault
		{
			get { return GetModelParameterDefault( EModelParam.SQUEEZE ); }
			set { SetModelParameterDefault( EModelParam.SQUEEZE, value ); }
		}
		/// <summary>
		/// Get the error of certain model parameter
		/// </summary>
		/// <param name="eParamID">Identifies the parameter whos error to return</param>
		/// <returns>The parameter error</returns>
		public virtual double GetModelParameterError( EModelParam eParamID )
		{
			switch (eParamID)
			{
				case EModelParam.COEFFICIENT:
					// The error is divided by AmplitudeScale like the value but not negated, since
					// an error is a magnitude.
					return mLinearParams.FullParameterError[0]/AmplitudeScale;
				case EModelParam.SHIFT:
					return mNonlinearParams.FullParameterError[0];
				case EModelParam.SQUEEZE:
					return mNonlinearParams.FullParameterError[1];
			}
			return 0;
		}
		/// <summary>
		/// Gets the error of the fit coefficient
		/// </summary>
		[Browsable(false)]
		[Description("The error of the fit coefficient parameter.")]
		[Category("Fit Results")]
		public double CoefficientError
		{
			get { return GetModelParameterError( EModelParam.COEFFICIENT ); }
		}
		/// <summary>
		/// Gets the error of the fit shift factor
		/// </summary>
		[Description("The error of the shift parameter.")]
		[Browsable(false)]
		[Category("Fit Results")]
		public double ShiftError
		{
			get { return GetModelParameterError( EModelParam.SHIFT ); }
		}
		/// <summary>
		/// Gets the error of the fit squeeze factor
		/// </summary>
		[Browsable(false)]
		[Category("Fit Results")]
		[Description("The error of the squeeze parameter.")]
		public double SqueezeError
		{
			get { return GetModelParameterError( EModelParam.SQUEEZE ); }
		}
		/// <summary>
		/// Sets the limits for the given parameter.
		/// </summary>
		/// <param name="eParamID">The parameter to set the limits for.</param>
		/// <param name="fLowLimit">The low limit for the parameter value.</param>
		/// <param name="fHighLimit">The high limit for the parameter value.</param>
		/// <param name="fPenaltyFactor">The penalty factor</param>
		/// <returns>False On error</returns>
		public virtual bool SetParameterLimits( EModelParam eParamID, double fLowLimit, double fHighLimit, double fPenaltyFactor )
		{
			// Test to deteect if low/high boundaries should be switched
			switch(eParamID)
			{
				case EModelParam.COEFFICIENT:
					// Limits are mapped into the stored, negated space; negation reverses their
					// order, so they are swapped back to keep low <= high. Like the value
					// setters, the AmplitudeScale factor is applied here.
					fLowLimit *= -AmplitudeScale;
					fHighLimit *= -AmplitudeScale;
					if( fLowLimit > fHighLimit )
					{
						double fTemp = fLowLimit;
						fLowLimit = fHighLimit;
						fHighLimit = fTemp;
					}
					break;
				default:
					break;
			}
			return base.SetParameterLimits( (int)eParamID, fLowLimit, fHighLimit, fPenaltyFactor );
		}
		/// <summary>
		/// Removes the limits of the given parameter
		/// </summary>
		/// <param name="eParamID">The parameter to remove the limits.</param>
		/// <returns>False On error</returns>
		public virtual bool ClearParameterLimits( EModelParam eParamID )
		{
			return base.ClearParameterLimits( (int)eParamID );
		}
		/// <summary>
		/// Fixes the given parameter for optimization process.
		/// </summary>
		/// <param name="eParamID">The parameter to fix.</param>
		/// <returns>False on error.</returns>
		public virtual bool FixParameter( EModelParam eParamID )
		{
			return base.FixParameter( (int)eParamID );
		}
		/// <summary>
		/// Fixes the given parameter for optimization process.
		/// </summary>
		/// <param name="eParamID">The parameter to fix.</param>
		/// <param name="fValue">The value of the fix parameter.</param>
		/// <returns>False on error.</returns>
		public virtual bool FixParameter( EModelParam eParamID, double fValue )
		{
			switch(eParamID)
			{
				case EModelParam.COEFFICIENT:
					fValue *= -1;
					// Here the scale is applied only when normalizing, while SetModelParameter
					// always multiplies by AmplitudeScale; both agree because the scale is 1
					// without normalization.
					if( mNormalize )
						fValue *= mAmplitudeScale;
					break;
				default:
					break;
			}
			return base.FixParameter( (int)eParamID, fValue );
		}
		/// <summary>
		/// Sets a fixed parameter free again.
		/// </summary>
		/// <param name="eParamID">The parameter to set free again.</param>
		/// <returns>True on success.</returns>
		public virtual bool ReleaseParameter(EModelParam eParamID )
		{
			return base.ReleaseParameter( (int)eParamID );
		}
		/// <summary>
		/// Link one parameter of this function to one parameter in another function
		/// </summary>
		/// <param name="eSrcID">The parameter of this function</param>
		/// <param name="ipfTarget">A pointer to the other function</param>
		/// <param name="eTargetID">THe parameter of the other function</param>
		/// <returns>False on any error</returns>
		public virtual bool LinkParameter( EModelParam eSrcID, ParamFunction ipfTarget, EModelParam eTargetID )
		{
			return base.LinkParameter( (int)eSrcID, ipfTarget, (int)eTargetID );
		}
		/// <summary>
		/// Removes a link created with Link or removes the entire link list.
		/// In the second case use -1 for one of the parameters.
		/// </summary>
		/// <param name="eSrcID">The parameter of this function</param>
		/// <param name="ipfTarget">A pointer to the other function</param>
		/// <param name="eTargetID">THe parameter of the other function</param>
		/// <returns>False on any error</returns>
		public virtual bool UnlinkParameter( EModelParam eSrcID, ParamFunction ipfTarget, EModelParam eTargetID )
		{
			return base.UnlinkParameter( (int)eSrcID, ipfTarget, (int)eTargetID );
		}
		/// <summary>
		/// Gets the amplitude factor by which the reference spectrum is multiplied to fit it
		/// into the given fitting range.
		/// </summary>
		[Browsable(false)]
		public double AmplitudeScale
		{
			get { return mAmplitudeScale; }
		}
		/// <summary>
		/// Specifies if the reference spectrum should be scaled to its maximum value in the fit range.
		/// </summary>
		[Browsable(false)]
		public bool Normalize
		{
			get	{ return mNormalize; }
			// Takes effect only on the next SetData, which is where the data is normalized and
			// AmplitudeScale recomputed.
			set	{ mNormalize = value; }
		}
		/// <summary>
		/// Sets the fitting range in which the modify of the offset by the nonlinear parameters
		/// should occur
		/// </summary>
		[Browsable(false)]
		public override Vector FitRange
		{
			get { return mFitRange; }
			set {
				// mFitRangeLow is cached here because all x mappings measure from it; it is
				// updated only through this setter.
				mFitRange.Copy( value );
				mFitRangeLow = mFitRange[0];
			}
		}
		/// <summary>
		/// Sets the basis function to use later. On default this is a cubic spline
		/// which will be generated in the constructor.
		/// </summary>
		[Browsable(false)]
		public virtual Function BasisFunction
		{
			set { mBasisFunction = value; }
			get { return mBasisFunction; }
		}
		private void InitObject()
		{
			// One linear parameter (coefficient) and two nonlinear ones (shift, squeeze) match the
			// enum indices; the default squeeze of 1 with shift 0 makes the x mapping the
			// identity.
			mLinearParams.Size = 1;
			mNonlinearParams.Size = 2;
			mLinearParams.SetFullParameterDefault( 0, 1.0 );
			mNonlinearParams.SetFullParameterDefault( 1, 1.0 );
			ResetLinearParameter();
			ResetNonlinearParameter();
			mFitRangeLow = 0;
			mAmplitudeScale = 1;
			Normalize = false;
		}
	}
}
