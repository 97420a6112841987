using System;
using DoasCore.Math;

namespace DoasCore.Math.Fit 
{
    /// <summary>
    /// Cubic spline interpolation through a set of data points.
    /// </summary>
    [Serializable]
    
    public class CubicSplineFunction : ParamFunction
    {
        #region private class variables
        /// <summary>
        /// The second order derivates
        /// </summary>
        protected Vector mY2ndDerivates = new Vector();

        /// <summary>
        /// The distance between two x-samples
        /// </summary>
        protected Vector mH = new Vector();

        /// <summary>
        /// The slope for X=0
        /// </summary>
        protected Vector mSlopeInvariant = new Vector();

        /// <summary>
        /// The member of the spline function which is lowered is defined as 
        /// a permanent product member with low and high mixed up.
        /// </summary>
        protected Vector mDeltaHSquareLow = new Vector();

        /// <summary>
        /// The member of the spline function which is lifted is defined as another permanent product 
        /// member with low and high mixed up.
        /// </summary>
        protected Vector mDeltaHSquareHigh = new Vector();

        /// <summary>
        /// The member of the spline function which is lowered is defined as 
        /// a permanent product member with low and high mixed up.
        /// </summary>
        protected Vector mSlopeDeltaHSquareLow = new Vector();

        /// <summary>
        /// The member of the spline function which is lifted is defined as another permanent product 
        /// member with low and high mixed up.
        /// </summary>
        protected Vector mSlopeDeltaHSquareHigh = new Vector();
        #endregion
    
        #region constructors / destructors

        /// <summary>
		/// Creates an empty spline function.
        /// </summary>
        public CubicSplineFunction()
        {
        }

        /// <summary>
		/// The constructor sets the data points. Must be at least 4. The 
		/// X-values must be strictly monotonous.
        /// </summary>
        /// <param name="vXValues">The vector of x-values.</param>
        /// <param name="vYValues">The vector of y-values.</param>
        public CubicSplineFunction(Vector vXValues, Vector vYValues)
        {
             // The result of SetData is dropped; with fewer than four points the spline stays
             // uninitialised and the evaluators return infinity or null.
             SetData(vXValues, vYValues);
        }

        /// <summary>
		/// The constructor sets the data points with their errors. Must be at least 4. The 
		/// X-values must be strictly monotonous.
        /// </summary>
        /// <param name="vXValues">The vector of x-values.</param>
        /// <param name="vYValues">The vector of y-values.</param>
        /// <param name="vError">The vector containing the error values.</param>
        public CubicSplineFunction(Vector vXValues, Vector vYValues, Vector vError)
        {
            SetData(vXValues, vYValues, vError);
        }
        #endregion

        #region methods
        /// <summary>
        /// Copies new data into the spline function.
        /// </summary>
        /// <param name="vXValues">The vector of x-values.</param>
        /// <param name="vYValues">The vector of y-values.</param>
        /// <param name="vError">The vector containing the error values.</param>
        /// <returns>true if the spline function could successfully be initialized.</returns>
        public override bool SetData (Vector vXValues, Vector vYValues, Vector vError)
        {
            // Base data is stored first, because InitializeSpline reads mXData, mYData and mError.
            if(!base.SetData(vXValues, vYValues, vError))
                return false;

            return InitializeSpline();
        }
    
        /// <summary>
        /// Copies new data into the spline function. Errors bares are not changed.
        /// </summary>
        /// <param name="vXValues">The vector of x-values.</param>
        /// <param name="vYValues">The vector of y-values.</param>
        /// <returns>true if the spline function could successfully be initialized.</returns>
        public override bool SetData (Vector vXValues, Vector vYValues)
        {
            if(!base.SetData(vXValues, vYValues))
                return false;

            return InitializeSpline();
        }

        /// <summary>
        /// Gets the value of the spline function for the given sample.
        /// </summary>
        /// <param name="fXValue">The x-sample to evaluate.</param>
        /// <returns>The corresponding y-value.</returns>
        public override double GetValue (double fXValue)
        {
            return EvaluateSpline(fXValue);
        }

        /// <summary>
        /// Gets the value of the spline function for the given range of samples.
        /// </summary>
        /// <param name="vXValues">The x-samples to evaluate.</param>
        /// <param name="vYTargetVector">The vector in which to store the results. It will automatically be resized to the 
        /// same size than vXValues.</param>
        /// <returns>A reference to vYTargetVector.</returns>
        public override Vector GetValues (Vector vXValues, Vector vYTargetVector)
        {
            if(vXValues.Size != vYTargetVector.Size)
                vYTargetVector.Size = vXValues.Size;
    
            return EvaluateSplineVector(vXValues, vYTargetVector);
        }

        /// <summary>
        /// Gets the slope of the spline function for the given sample.
        /// </summary>
        /// <param name="fXValue">The x-sample to evaluate.</param>
        /// <returns>The corresponding y-value.</returns>
        public override double GetSlope (double fXValue)
        {
            return SlopeSpline(fXValue);
        }

        /// <summary>
        /// Gets the slope of the spline function for the given range of samples.
        /// </summary>
        /// <param name="vXValues">The x-samples to evaluate.</param>
        /// <param name="vSlopeVector">The vector in which to store the results. It will automatically be resized to the 
        /// same size than vXValues.</param>
        /// <returns>A reference to vSlopeVector.</returns>
        public override Vector GetSlopes (Vector vXValues, Vector vSlopeVector)
        {
            if(vXValues.Size != vSlopeVector.Size)
                vSlopeVector.Size = vXValues.Size;

            return SlopeSplineVector(vXValues, vSlopeVector);
        }

        /// <summary>
        /// This function has no linear parameters, so every basis function is zero.
        /// </summary>
        public override double GetLinearBasisFunction(double fXValue, int iParamID, bool bFixedID)
        {
            return 0.0;
        }
    
        /// <summary>
        /// Initializes the internal values used for the spline evaluation.
        /// </summary>
        private bool InitializeSpline()
        {
            #region copied
            // Three or fewer points leave the spline uninitialised and SetData returns false.
            if(mXData.Size <= 3)	// we need at least four points to initialize
                return false;
    
            // Only the end points are compared; data that falls from first to last is reversed so
            // x rises, with y and errors kept in step.
            if(mXData[0] > mXData[mXData.Size-1]) {
                mXData.Reverse();
                mYData.Reverse();
                mError.Reverse();
            }
    
            // The block below solves the tridiagonal system for the second derivatives of a
            // natural spline.
            int i;
            double d, h, p;
    
            int iSize = mXData.Size;
    
            mY2ndDerivates.Size = iSize;
    
            Vector vTemp = new Vector(iSize-1);
    
            // Natural boundary: the second derivative is zero at both end points.
            mY2ndDerivates[0]       = 0.0;
            mY2ndDerivates[iSize-1] = 0.0;
            vTemp[0]                = 0.0;
            double dTemp = vTemp[0];
    
            double x0 = mXData[0];
            double x1 = mXData[1];
            double ham = x1 - x0;

            double y0 = mYData[0];
            // A NaN or infinite first or second y is taken as 0 in this solve.
            if(double.IsNaN(y0) || double.IsInfinity(y0)) y0 = 0.0;
            double y1 = mYData[1];
            if(double.IsNaN(y1) || double.IsInfinity(y1)) y1 = 0.0;
    
            double yPart1 = y1-y0;
            double ybac, yPart0;
            double y2ndDeriv = mY2ndDerivates[0];
    
            // Forward sweep. For each inner point the decomposition factor goes to
            // mY2ndDerivates[i] and the right-hand side to vTemp[i].
            for(i=1;i<iSize-1;i++)
            {
                x0 = x1;
                x1 = mXData[i+1];
    
                ybac = ham;
                ham = x1-x0;	//h[i]
                h = ybac + ham;
                // d is the share of the left interval in the two around point i. With spacings 1
                // and 3 it is 0.25.
                d = ybac/h;
                p = (d*y2ndDeriv)+2.0;
                y2ndDeriv = (d-1.0)/p;
                mY2ndDerivates[i] = y2ndDeriv;	
                
                y0 = y1;
                y1 = mYData[i+1];
                // Later non-finite y values repeat the previous y, so that step adds no slope.
                if(double.IsNaN(y1) || double.IsInfinity(y1)) y1 = y0;
                yPart0 = yPart1;
                yPart1 = y1 - y0;
                double ySlope = yPart1/ham;
                ySlope = ySlope - (yPart0 / ybac);
    
                // 6 times the change of slope over the two intervals, divided by their sum, minus
                // the earlier term carried forward.
                dTemp = (((6.0 * ySlope / h) - (d * dTemp)) / p);
                vTemp[i] = dTemp;
            }
    
            y2ndDeriv = mY2ndDerivates[iSize-1];
            // Back substitution from the end turns the stored factors into the actual second
            // derivatives.
            for(i=iSize-2;i>=0;i--)
            {
                y2ndDeriv = mY2ndDerivates[i]*y2ndDeriv + vTemp[i];
                mY2ndDerivates[i] = y2ndDeriv;
            }
            #endregion

            #region preevaluate values for fast spline interpolation
            // Index i holds data for the interval from point i-1 to point i; index 0 stays zero
            // and unused.
            mH.Size = iSize;
            mSlopeInvariant.Size = iSize;
            mDeltaHSquareLow.Size = iSize;
            mDeltaHSquareHigh.Size = iSize;
            mSlopeDeltaHSquareLow.Size = iSize;
            mSlopeDeltaHSquareHigh.Size = iSize;

            mH[0] = 0.0;
            mSlopeInvariant[0] = 0.0;
            mDeltaHSquareLow[0] = 0.0;
            mDeltaHSquareHigh[0] = 0.0;
            mSlopeDeltaHSquareLow[0] = 0.0;
            mSlopeDeltaHSquareHigh[0] = 0.0;

            for(i=1; i<iSize; i++)
            {
                double dx = mXData[i] - mXData[i-1];
                mH[i] = dx;
                double div6 = dx/6.0;
                // These terms use the raw mYData, not the NaN-cleaned values used in the solve
                // above.
                mSlopeInvariant[i] = (mYData[i] - mYData[i-1])/dx;
                // dx now holds h*h/6. With h = 3 that is 1.5, so the curvature terms become y2 *
                // 1.5.
                dx = dx*dx/6.0;
                mDeltaHSquareLow[i] = mY2ndDerivates[i-1]*dx;
                mDeltaHSquareHigh[i] = mY2ndDerivates[i]*dx;
                mSlopeDeltaHSquareLow[i] = mY2ndDerivates[i-1]*div6;
                mSlopeDeltaHSquareHigh[i] = mY2ndDerivates[i]*div6;
            }
            #endregion

            return true;
        }

        /// <summary>
        /// Helper function to evaluate the spline for a given x-sample.
        /// </summary>
        /// <param name="fXValue">The x-sample to evaluate.</param>
        /// <returns>The corresponding y-value.</returns>
        private double EvaluateSpline (double fXValue) 
        {
            #region copied
            // Never true after a successful init, which needs at least four points; it only
            // catches a spline that was never initialised.
            if(mY2ndDerivates.Size < 3)	// we need at least 3 points...
                return Double.PositiveInfinity;

            // lo is the last node at or below x. Below the range it is clamped to 0, above the
            // range to the last interval.
            int lo = mXData.FindIndex(fXValue, Vector.EIndexConditions.LESSEQUAL);

            if(lo < 0)
                lo = 0;

            int hi = lo+1;
            if(hi >= mXData.Size) {
                hi = mXData.Size-1;
                lo = hi-1;
            }
            double h = mXData[hi]-mXData[lo];
            double a = (mXData[hi]-fXValue)/h;
            // Clamping a to [0, 1] keeps x outside the range from being extrapolated as a cubic.
            // The curvature term is then zero, so the end value is returned.
            a = System.Math.Min (a, 1.0);
            a = System.Math.Max (a, 0.0);
            // a is the weight of the lower node. At x = x_lo, a = 1 and the result is y_lo.
            double b = 1.0-a;
    
            double fY = a*mYData[lo] + b*mYData[hi];
            fY += ((a*a*a-a)*mY2ndDerivates[lo] + (b*b*b-b)*mY2ndDerivates[hi])*h*h/6.0;
    
            return fY;
            #endregion
        }

        /// <summary>
        /// Helper function to evaluate the spline for a given vector of x-samples.
        /// </summary>
        /// <param name="vXData">The x-samples to evaluate.</param>
        /// <param name="vYData">The vector in which to store the results. It will automatically be resized to the 
        /// same size than vXValues.</param>
        /// <returns>A reference to vYData.</returns>
        private Vector EvaluateSplineVector (Vector vXData, Vector vYData)
        {
            #region copied
            if(mY2ndDerivates.Size < 3)	// we need at least 3 points...
                return null;
            
            // The input is walked upward through the nodes, so falling x values are reversed here
            // and both vectors are flipped back at the end.
            bool bReverse = false;

            // The order of x-values is reversed for processing and reversed back after
            // processing.
            if(vXData[0] > vXData[vXData.Size-1]) { 
                bReverse=true;
                vXData.Reverse(); 
            }
    
            // Only the first sample is located by search; the walk below assumes the input x
            // values are sorted.
            int lo = mXData.FindIndex(vXData[0], Vector.EIndexConditions.LESSEQUAL);
            int min = mXData.Size-1;
            if(lo < 0)
                lo = 0;
    
            int hi = lo+1;
            // Guarantees hi >= 1 so the precomputed per-interval terms at index hi are valid.
            if(hi > min) {
                hi = min;
                lo = hi-1;
            }
    
            int pos = 0;
            int iLength = vXData.Size;
            double x,y, step,a,b;
            double yLow, yHigh, h;
            do
            {
                yLow = mXData[hi];		// replace functioncalls with direct array access
                x = vXData[pos];
                h = mH[hi];
                y = mDeltaHSquareLow[hi];
                yHigh = mDeltaHSquareHigh[hi];
                // All samples below the upper node of the interval are evaluated here. Once hi is
                // the last node, every remaining sample is, with a clamped to 1 or 0.
                while(x<yLow || hi >= min)
                {
                    a = (yLow-x)/h;
                    a = System.Math.Min (a, 1.0);
                    a = System.Math.Max (a, 0.0);
                    b = 1.0 - a;
                    step = mYData[lo]*a + mYData[hi]*b;
                    // Uses the precomputed h*h/6 terms, the same formula as EvaluateSpline without
                    // a multiply per sample.
                    step += (a*a*a-a)*y + (b*b*b-b)*yHigh;
                    vYData[pos++] = step;
                    if(pos >= iLength)
                    {
                        if(bReverse)	// order of x-values was reversed -reverse xvalues and yvalues back to order of xvalues
                        {
                            vXData.Reverse();
                            vYData.Reverse();
                        }
                        return vYData;
                    }
                    x = vXData[pos];
                }
                // Steps hi up to the first node at or above x; it is capped at the last node so
                // samples beyond the range use the last interval.
                do
                {
                    hi++;
                    if(hi > min) {
                        hi = min;
                        break;
                    }
                } while(mXData[hi] < x);
                lo = hi -1;
            }
            while(pos<iLength);
            if(bReverse)	// order of x-values was reversed -reverse xvalues and yvalues back to order of xvalues
            {
                vXData.Reverse();
                vYData.Reverse();
            }
            return vYData;
            #endregion
        }
    
        /// <summary>
        /// Helper function to evaluate the spline slope for a given x-sample.
        /// </summary>
        /// <param name="fXValue">The x-sample to evaluate.</param>
        /// <returns>The corresponding y-value.</returns>
        private double SlopeSpline (double fXValue) 
        {
            #region copied
            if(mY2ndDerivates.Size < 3)	// we need at least 3 points...
                return Double.PositiveInfinity;

            int lo = mXData.FindIndex(fXValue, Vector.EIndexConditions.LESSEQUAL);
    
            if(lo < 0)
                lo = 0;
    
            int hi = lo+1;
            if(hi >= mXData.Size) {
                hi = mXData.Size-1;
                lo = hi-1;
            }
            // Derivative of the cubic: the chord slope plus a correction from both second
            // derivatives.
            double h = mXData[hi]-mXData[lo];
            double a = (mXData[hi]-fXValue)/h;
            a = System.Math.Min (a, 1.0);
            a = System.Math.Max (a, 0.0);
            // When x lies outside the range, a and b are clamped, so the slope at the nearest end
            // is returned.
            double b = 1.0-a;
    
            double fY = (mYData[hi] - mYData[lo])/h;
            fY += ((3.0*b*b-1.0)*mY2ndDerivates[hi] - (3.0*a*a-1.0)*mY2ndDerivates[lo])*h/6.0;
    
            return fY;
            #endregion
        }

        /// <summary>
        /// Helper function to evaluate the spline slope for a given vector of x-samples.
        /// </summary>
        /// <param name="vXData">The x-samples to evaluate.</param>
        /// <param name="vYData">The vector in which to store the results. It will automatically be resized to the 
        /// same size than vXValues.</param>
        /// <returns>A reference to vYData.</returns>
        private Vector SlopeSplineVector (Vector vXData, Vector vYData)
        {
            #region copied
            if(mY2ndDerivates.Size < 3)	// we need at least 3 points...
                return null;

            bool bReverse = false;
            
            // The order of x-values is reversed for processing and reversed back after
            // processing.
            if(vXData[0] > vXData[vXData.Size-1]) { 
                bReverse=true;
                vXData.Reverse(); 
            }
    
            // Same upward walk as EvaluateSplineVector, but using the precomputed chord slopes and
            // h/6 terms.
            int lo = mXData.FindIndex(vXData[0], Vector.EIndexConditions.LESSEQUAL);
            int min = mXData.Size-1;
            if(lo < 0)
                lo = 0;
    
            int hi = lo+1;
            if(hi > min) {
                hi = min;
                lo = hi-1;
            }
    
            int pos = 0;
            int iLength = vXData.Size;
            double x,y, step,a,b;
            double yLow, hPart0, hPart1;
            do
            {
                yLow = mXData[hi];		// replace functioncalls with direct array access
                x = vXData[pos];
                hPart0 = mH[hi];
                y = mSlopeInvariant[hi];
                hPart1 = mSlopeDeltaHSquareLow[hi];
                double hPart2 = mSlopeDeltaHSquareHigh[hi];
                while(x<yLow || hi >= min)
                {
                    a = (yLow-x)/hPart0;
                    a = System.Math.Min (a, 1.0);
                    a = System.Math.Max (a, 0.0);
                    b = 1.0-a;
                    // Equals SlopeSpline: the chord slope plus (3b²-1)·y2hi·h/6 minus
                    // (3a²-1)·y2lo·h/6.
                    step = y + ((3.0*b*b-1.0)*hPart2 - (3.0*a*a-1.0)*hPart1);
                    vYData[pos++] = step;
                    if(pos >= iLength)
                    {
                        if(bReverse)	// order of x-values was reversed -reverse xvalues and yvalues back to order of xvalues
                        {
                            vXData.Reverse();
                            vYData.Reverse();
                        }
                        return vYData;
                    }
                    x = vXData[pos];
                }
                do
                {
                    hi++;
                    if(hi > min) {
                        hi = min;
                        break;
                    }
                } while(mXData[hi] < x);
                lo = hi-1;
            }
            while(pos<iLength);
            if(bReverse)	// order of x-values was reversed -reverse xvalues and yvalues back to order of xvalues
            {
                vXData.Reverse();
                vYData.Reverse();
            }
            return vYData;
            #endregion
        }

        #endregion


     }
}
