/*
 * Base for fit functions whose parameters are split into a linear and a nonlinear ParameterVector.
 * Callers address parameters through one combined index: all linear full-parameter slots come
 * first and the nonlinear ones follow. The fix, release, set, limit and link methods route that
 * index to the right set. For fitting it supplies a design matrix of linear basis functions and a
 * forward-difference Jacobian for the nonlinear parameters, both evaluated through the subclass's
 * GetValue or GetValues. It also keeps backups of both parameter sets, covariance, correlation and
 * error results, and a fit range.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

namespace DoasCore.Math.Fit
{
    /// <summary>
    /// Summary description for ParamFunction.
    /// </summary>
    [Serializable]
    public abstract class ParamFunction : Function
    {
        protected ParamFunction()
        {
        }

        protected ParamFunction(Vector vXValues, Vector vYValues)
            : base(vXValues, vYValues)
        {
        }

        protected ParamFunction(Vector vXValues, Vector vYValues, Vector vError)
            : base(vXValues, vYValues, vError)
        {
        }

        #region Linear parameter related funcs

        [Category("Fit Results (Advanced)")]
        [Browsable(false)]
        [Description("The linear parameters.")]
        public virtual Vector LinearParameter
        {
            get { return mLinearParams.Parameter; }
            set { mLinearParams.Parameter = value; }
        }

        /// <summary>
        /// Saves the current values into a separate vector so that RestoreLinearParameter can
        /// return to them later.
        /// </summary>
        public virtual void BackupLinearParameter()
        {
            mBackupLinearParams.Copy(mLinearParams.Parameter);
        }

        /// <summary>
        /// Assigns the saved vector through the Parameter setter; it only gives back values saved
        /// by an earlier BackupLinearParameter call.
        /// </summary>
        public virtual void RestoreLinearParameter()
        {
            mLinearParams.Parameter = mBackupLinearParams;
        }

        #endregion

        #region Nonlinear parameter related funcs

        [Category("Fit Results (Advanced)")]
        [Browsable(false)]
        [Description("The nonlinear parameters.")]
        public virtual Vector NonlinearParameter
        {
            get { return mNonlinearParams.Parameter; }
            set { mNonlinearParams.Parameter = value; }
        }

        public virtual void BackupNonlinearParameter()
        {
            mBackupNonlinearParams.Copy(mNonlinearParams.Parameter);
        }

        /// <summary>
        /// Nonlinear counterpart of the linear restore; it needs a prior BackupNonlinearParameter
        /// call.
        /// </summary>
        public virtual void RestoreNonlinearParameter()
        {
            mNonlinearParams.Parameter = mBackupNonlinearParams;
        }

        /// <summary>
        /// Treats iParamID as an index into the free parameters (bFixedID true).
        /// </summary>
        public virtual double GetNonlinearParamSlope(double fXValue, int iParamID)
        {
            return GetNonlinearParamSlope(fXValue, iParamID, true);
        }

        /// <summary>
        /// Forward-difference derivative of the value at fXValue with respect to one nonlinear
        /// parameter. It evaluates f, raises the parameter by its own value times Delta, evaluates
        /// again and divides the change by that step. bFixedID chooses whether iParamID indexes
        /// Parameter or FullParameter.
        /// </summary>
        public virtual double GetNonlinearParamSlope(double fXValue, int iParamID, bool bFixedID)
        {
            double fBasic, fModified;
            double fDelAmount;
            bool bLoop = true;

            // The baseline is taken before any parameter is touched, at the unperturbed point.
            fBasic = GetValue(fXValue);

            mDelta = ConstDefinitions.Delta;
            mNearlyZero = ConstDefinitions.NearlyZero;

            do
            {
                Vector vPara = bFixedID ? mNonlinearParams.Parameter : mNonlinearParams.FullParameter;
                double oldvalue = vPara[iParamID];

                // A parameter near zero would give a near-zero step to divide by, so its value is
                // replaced by NearlyZero first. A parameter of 0, or a tiny negative one, is
                // therefore stepped from NearlyZero to NearlyZero·(1+Delta).
                if (System.Math.Abs(vPara[iParamID]) < mNearlyZero)
                {
                    vPara[iParamID] = mNearlyZero;
                }

                // The step is relative: p = 2 gives a step of 2·Delta and p = -2 a step of
                // -2·Delta, and the final division uses the same signed step.
                fDelAmount = vPara[iParamID] * mDelta;

                vPara[iParamID] = vPara[iParamID] + fDelAmount;
                // The perturbed vector is written back through the setter before GetValue reads
                // the parameter set, so the second evaluation sees the change.
                if (bFixedID)
                    mNonlinearParams.Parameter = vPara;
                else
                    mNonlinearParams.FullParameter = vPara;

                fModified = GetValue(fXValue) - fBasic;

                // Restores the original value, not the NearlyZero substitute, so a zero parameter
                // comes back as zero.
                vPara[iParamID] = oldvalue;
                if (bFixedID)
                    mNonlinearParams.Parameter = vPara;
                else
                    mNonlinearParams.FullParameter = vPara;

                // bLoop is true when the condition is tested, so the body runs exactly once.
                bLoop = true;
            } while ((!bLoop) && (!mStopAutoTune));

            return fModified / fDelAmount;
        }

        /// <summary>
        /// Defaults to indexing among the free parameters.
        /// </summary>
        public virtual Vector GetNonlinearParamSlopes(Vector vXValues, Vector vSlopes, int iParamID)
        {
            return GetNonlinearParamSlopes(vXValues, vSlopes, iParamID, true);
        }

        /// <summary>
        /// Vector form of GetNonlinearParamSlope. vSlopes first receives the perturbed values; then
        /// the baseline is subtracted and the result divided by the step. It ends up holding the
        /// derivative at every x and is also returned.
        /// </summary>
        public virtual Vector GetNonlinearParamSlopes(Vector vXValues, Vector vSlopes, int iParamID, bool bFixedID)
        {
            Vector vBasic = new Vector(vXValues.Size);
            GetValues(vXValues, vBasic);
            double fDelAmount;
            bool bLoop = true;

            mDelta = ConstDefinitions.Delta;
            mNearlyZero = ConstDefinitions.NearlyZero;

            do
            {
                Vector vPara = bFixedID ? mNonlinearParams.Parameter : mNonlinearParams.FullParameter;
                double tmp = vPara[iParamID];

                if (System.Math.Abs(vPara[iParamID]) < mNearlyZero)
                {
                    vPara[iParamID] = mNearlyZero;
                }

                fDelAmount = vPara[iParamID] * mDelta;

                vPara[iParamID] = vPara[iParamID] + fDelAmount;
                if (bFixedID)
                    mNonlinearParams.Parameter = vPara;
                else
                    mNonlinearParams.FullParameter = vPara;

                GetValues(vXValues, vSlopes);

                vPara[iParamID] = tmp;
                if (bFixedID)
                    mNonlinearParams.Parameter = vPara;
                else
                    mNonlinearParams.FullParameter = vPara;
                vSlopes.Sub(vBasic);

                bLoop = true;
            } while ((!bLoop) && (!mStopAutoTune));
            vSlopes.Div(fDelAmount);
            return vSlopes;
        }

        /// <summary>
        /// Builds the Jacobian one free nonlinear parameter at a time, writing each
        /// forward-difference column into the vector GetCol returns. Unlike the single-parameter
        /// methods, it goes through the virtual NonlinearParameter setter, so overriding setters,
        /// such as the slicing one of a multi-operand function, receive the perturbed vector.
        /// </summary>
        public virtual Matrix GetNonlinearDyDa(Vector vXValues, Matrix mDyDa)
        {
            Vector vBasic = new Vector(vXValues.Size);
            GetValues(vXValues, vBasic);

            Vector vPara = mNonlinearParams.Parameter;
            // Only free parameters get columns, and each column receives one value per x from
            // GetValues.
            int iNumberOfFreeParams = mNonlinearParams.Size;

            int iNumOfMaximumUnstableVector = 0;

            for (int iParamID = 0; iParamID < iNumberOfFreeParams; iParamID++)
            {
                Vector vDerivative = mDyDa.GetCol(iParamID);
                double fDelAmount;
                bool bLoop = true;

                mDelta = ConstDefinitions.Delta;
                mNearlyZero = ConstDefinitions.NearlyZero;

                do
                {
                    double tmp;
                    tmp = vPara[iParamID];

                    if (System.Math.Abs(vPara[iParamID]) < mNearlyZero)
                    {
                        vPara[iParamID] = mNearlyZero;
                    }

                    fDelAmount = vPara[iParamID] * mDelta;

                    vPara[iParamID] = vPara[iParamID] + fDelAmount;
                    NonlinearParameter = vPara;
                    GetValues(vXValues, vDerivative);

                    vPara[iParamID] = tmp;
                    NonlinearParameter = vPara;
                    vDerivative.Sub(vBasic);

                    bLoop = true;
                } while ((!bLoop) && (!mStopAutoTune));
                vDerivative.Div(fDelAmount);
            }
            // The counter is not raised anywhere in this method, so mStopAutoTune is cleared
            // whenever there are two or more free parameters (0 < n/2).
            if (iNumOfMaximumUnstableVector < (iNumberOfFreeParams / 2))
            {
                mStopAutoTune = false;
            }

            return mDyDa;
        }

        public virtual double GetLinearBasisFunction(double fXValue, int iParamID)
        {
            return GetLinearBasisFunction(fXValue, iParamID, true);
        }

        /// <summary>
        /// Subclasses return the value at fXValue of the basis function used for linear parameter
        /// iParamID. bFixedID picks free or full indexing, as in the nonlinear methods.
        /// </summary>
        public abstract double GetLinearBasisFunction(double fXValue, int iParamID, bool bFixedID);

        public virtual Vector GetLinearBasisFunctions(Vector vXValues, Vector vBasisFunctions, int iParamID)
        {
            return GetLinearBasisFunctions(vXValues, vBasisFunctions, iParamID, true);
        }

        /// <summary>
        /// Fills vBasisFunctions element by element without resizing it, so it must already hold
        /// vXValues.Size elements.
        /// </summary>
        public virtual Vector GetLinearBasisFunctions(Vector vXValues, Vector vBasisFunctions, int iParamID, bool bFixedID)
        {
            int iNumberOfXValues = vXValues.Size;
            for (int i = 0; i < iNumberOfXValues; i++)
            {
                vBasisFunctions[i] = GetLinearBasisFunction(vXValues[i], iParamID, bFixedID);
            }
            return vBasisFunctions;
        }

        /// <summary>
        /// Design matrix A with A[i, j] = basis function j at x_i, one column per free linear
        /// parameter. For example, 100 x values and 3 free parameters fill a 100×3 block.
        /// </summary>
        public virtual Matrix GetLinearAMatrix(Vector vXValues, Matrix mA)
        {
            int iNumberOfXValues = vXValues.Size;
            int iNumberOfFreeParams = mLinearParams.Size;
            for (int j = 0; j < iNumberOfFreeParams; j++)
            {
                for (int i = 0; i < iNumberOfXValues; i++)
                {
                    mA[i, j] = GetLinearBasisFunction(vXValues[i], j);
                }
            }
            return mA;
        }

        /// <summary>
        /// The base leaves vB as given; SumFunction overrides this to add terms from operands that
        /// have no linear parameters.
        /// </summary>
        public virtual Vector GetLinearOffset(Vector vXValues, Vector vB)
        {
            return vB;
        }

        public virtual double GetLinearPenalty(double fChiSquare)
        {
            return mLinearParams.GetPenalty(fChiSquare);
        }

        /// <summary>
        /// Routes the combined index. With 3 linear full-parameter slots, IDs 0–2 go to the linear
        /// set and ID 4 becomes nonlinear index 1.
        /// </summary>
        public virtual bool SetParameterLimits(int iParamID, double fLowLimit, double fHighLimit, double fPenaltyFactor)
        {
            if (iParamID >= mLinearParams.FullParameterSize)
            {
                iParamID -= mLinearParams.FullParameterSize;
                return mNonlinearParams.SetParameterLimits(iParamID, fLowLimit, fHighLimit, fPenaltyFactor);
            }
            else
            {
                return mLinearParams.SetParameterLimits(iParamID, fLowLimit, fHighLimit, fPenaltyFactor);
            }
        }

        /// <summary>
        /// Uses the same combined index as SetParameterLimits.
        /// </summary>
        public virtual bool ClearParameterLimits(int iParamID)
        {
            if (iParamID >= mLinearParams.FullParameterSize)
            {
                iParamID -= mLinearParams.FullParameterSize;
                return mNonlinearParams.ClearParameterLimits(iParamID);
            }
            else
            {
                return mLinearParams.ClearParameterLimits(iParamID);
            }
        }

        public virtual double GetNonlinearPenalty(double fChiSquare)
        {
            return mNonlinearParams.GetPenalty(fChiSquare);
        }

        /// <summary>
        /// The total penalty is the linear part plus the nonlinear part, both computed from the
        /// same chi-square.
        /// </summary>
        public virtual double GetPenalty(double fChiSquare)
        {
            return GetLinearPenalty(fChiSquare) + GetNonlinearPenalty(fChiSquare);
        }

        #endregion

        #region Accessing the errors of the nonlinear parameters

        [Category("Fit Results (Advanced)")]
        [Browsable(false)]
        [Description("The covariance matrix of the nonlinear parameters.")]
        public virtual Matrix NonlinearCovarMatrix
        {
            get { return mNonlinearParams.CovarMatrix; }
            set { mNonlinearParams.CovarMatrix = value; }
        }

        [Category("Fit Results (Advanced)")]
        [Browsable(false)]
        [Description("The correlation matrix of the nonlinear parameters.")]
        public virtual Matrix NonlinearCorrelMatrix
        {
            get { return mNonlinearParams.CorrelMatrix; }
            set { mNonlinearParams.CorrelMatrix = value; }
        }

        [Category("Fit Results (Advanced)")]
        [Browsable(false)]
        [Description("The error of the nonlinear parameters.")]
        public virtual Vector NonlinearError
        {
            get { return mNonlinearParams.Error; }
            set { mNonlinearParams.Error = value; }
        }

        #endregion

        #region Accessing the errors of the linear parameters

        [Category("Fit Results (Advanced)")]
        [Browsable(false)]
        [Description("The covariance matrix of the linear parameters.")]
        public virtual Matrix LinearCovarMatrix
        {
            get { return mLinearParams.CovarMatrix; }
            set { mLinearParams.CovarMatrix = value; }
        }

        [Category("Fit Results (Advanced)")]
        [Browsable(false)]
        [Description("The correlation matrix of the linear parameters.")]
        public virtual Matrix LinearCorrelMatrix
        {
            get { return mLinearParams.CorrelMatrix; }
            set { mLinearParams.CorrelMatrix = value; }
        }

        [Category("Fit Results (Advanced)")]
        [Browsable(false)]
        [Description("The error of the linear parameters.")]
        public virtual Vector LinearError
        {
            get { return mLinearParams.Error; }
            set { mLinearParams.Error = value; }
        }

        #endregion

        #region Parameter control funcs ( Resetting, Fixing and Releasing )

        public virtual void ResetLinearParameter()
        {
            mLinearParams.Reset();
        }

        public virtual void ResetNonlinearParameter()
        {
            mNonlinearParams.Reset();
        }

        /// <summary>
        /// The combined index is split by the linear FullParameterSize, not by the free count Size,
        /// so fixing a parameter does not shift later IDs.
        /// </summary>
        public virtual bool FixParameter(int iParamID)
        {
            if (iParamID >= mLinearParams.FullParameterSize)
            {
                iParamID -= mLinearParams.FullParameterSize;
                return mNonlinearParams.FixParameter(iParamID);
            }
            else
            {
                return mLinearParams.FixParameter(iParamID);
            }
        }

        /// <summary>
        /// Same routing, passing fValue through to the chosen set.
        /// </summary>
        public virtual bool FixParameter(int iParamID, double fValue)
        {
            if (iParamID >= mLinearParams.FullParameterSize)
            {
                iParamID -= mLinearParams.FullParameterSize;
                return mNonlinearParams.FixParameter(iParamID, fValue);
            }
            else
            {
                return mLinearParams.FixParameter(iParamID, fValue);
            }
        }

        public virtual bool ReleaseParameter(int iParamID)
        {
            if (iParamID >= mLinearParams.FullParameterSize)
            {
                iParamID -= mLinearParams.FullParameterSize;
                return mNonlinearParams.ReleaseParameter(iParamID);
            }
            else
            {
                return mLinearParams.ReleaseParameter(iParamID);
            }
        }

        public virtual bool SetParameter(int iParamID, double fValue)
        {
            if (iParamID >= mLinearParams.FullParameterSize)
            {
                iParamID -= mLinearParams.FullParameterSize;
                return mNonlinearParams.SetParameter(iParamID, fValue);
            }
            else
            {
                return mLinearParams.SetParameter(iParamID, fValue);
            }
        }

        /// <summary>
        /// Routes to SetFullParameterDefault, so the index is taken as a full index within the
        /// chosen set.
        /// </summary>
        public virtual bool SetParameterDefault(int iParamID, double fValue)
        {
            if (iParamID >= mLinearParams.FullParameterSize)
            {
                iParamID -= mLinearParams.FullParameterSize;
                return mNonlinearParams.SetFullParameterDefault(iParamID, fValue);
            }
            else
            {
                return mLinearParams.SetFullParameterDefault(iParamID, fValue);
            }
        }

        /// <summary>
        /// Both indices are combined indices. The source is split against this function's linear
        /// full size and the target against ipfTarget's, which gives four pairings, for example a
        /// nonlinear source linked to a linear target of another function.
        /// </summary>
        public virtual bool LinkParameter(int iSrcID, ParamFunction ipfTarget, int iTargetID)
        {
            if (iSrcID >= mLinearParams.FullParameterSize)
            {
                iSrcID -= mLinearParams.FullParameterSize;
                if (iTargetID >= ipfTarget.mLinearParams.FullParameterSize)
                {
                    iTargetID -= ipfTarget.mLinearParams.FullParameterSize;
                    return mNonlinearParams.LinkParameter(iSrcID, ipfTarget.mNonlinearParams, iTargetID);
                }
                else
                {
                    return mNonlinearParams.LinkParameter(iSrcID, ipfTarget.mLinearParams, iTargetID);
                }
            }
            else
            {
                if (iTargetID >= ipfTarget.mLinearParams.FullParameterSize)
                {
                    iTargetID -= ipfTarget.mLinearParams.FullParameterSize;
                    return mLinearParams.LinkParameter(iSrcID, ipfTarget.mNonlinearParams, iTargetID);
                }
                else
                {
                    return mLinearParams.LinkParameter(iSrcID, ipfTarget.mLinearParams, iTargetID);
                }
            }
        }

        /// <summary>
        /// Mirrors LinkParameter's four-way routing, so an unlink must use the same combined
        /// indices as the link it undoes.
        /// </summary>
        public virtual bool UnlinkParameter(int iSrcID, ParamFunction ipfTarget, int iTargetID)
        {
            if (iSrcID >= mLinearParams.FullParameterSize)
            {
                iSrcID -= mLinearParams.FullParameterSize;
                if (iTargetID >= ipfTarget.mLinearParams.FullParameterSize)
                {
                    iTargetID -= ipfTarget.mLinearParams.FullParameterSize;
                    return mNonlinearParams.UnlinkParameter(iSrcID, ipfTarget.mNonlinearParams, iTargetID);
                }
                else
                {
                    return mNonlinearParams.UnlinkParameter(iSrcID, ipfTarget.mLinearParams, iTargetID);
                }
            }
            else
            {
                if (iTargetID >= ipfTarget.mLinearParams.FullParameterSize)
                {
                    iTargetID -= ipfTarget.mLinearParams.FullParameterSize;
                    return mLinearParams.UnlinkParameter(iSrcID, ipfTarget.mNonlinearParams, iTargetID);
                }
                else
                {
                    return mLinearParams.UnlinkParameter(iSrcID, ipfTarget.mLinearParams, iTargetID);
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Exposes the ParameterVector object itself, so callers such as SumFunction can read
        /// sizes, index mappings and links directly.
        /// </summary>
        [Category("Fit Results (Advanced)")]
        [Browsable(false)]
        [Description("The linear parameters.")]
        public virtual ParameterVector LinearParameterVector
        {
            get { return mLinearParams; }
        }

        [Category("Fit Results (Advanced)")]
        [Browsable(false)]
        [Description("The nonlinear parameters.")]
        public virtual ParameterVector NonlinearParameterVector
        {
            get { return mNonlinearParams; }
        }

        [Category("Fit Results (Advanced)")]
        [Browsable(false)]
        [Description("The fit range used.")]
        public virtual Vector FitRange
        {
            get { return mFitRange; }
            // The setter calls Copy on the vector created with the object rather than replacing
            // the field.
            set { mFitRange.Copy(value); }
        }

        /// <summary>
        /// Its FullParameterSize marks where the nonlinear part of the combined index begins.
        /// </summary>
        protected ParameterVector mLinearParams = new ParameterVector();
        protected Vector mBackupLinearParams = new Vector();
        protected ParameterVector mNonlinearParams = new ParameterVector();
        protected Vector mBackupNonlinearParams = new Vector();
        /// <summary>
        /// Working values of the step constants; the finite-difference methods reload them from
        /// ConstDefinitions on each call.
        /// </summary>
        protected double mNearlyZero = ConstDefinitions.NearlyZero;
        protected double mDelta = ConstDefinitions.Delta;
        protected Vector mFitRange = new Vector();
        /// <summary>
        /// Tested in the finite-difference loop conditions and cleared by GetNonlinearDyDa.
        /// </summary>
        protected bool mStopAutoTune;

        #endregion




    }
}
