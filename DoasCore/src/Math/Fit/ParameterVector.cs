using System;

namespace DoasCore.Math.Fit
{
    /// <summary>
    /// Holds every parameter of a function ("full" indices) plus a compacted view of only the free
    /// ones ("fixed" indices, as the code names them). mIndex maps full to compacted (-1 when
    /// fixed), and mBackIndex maps compacted back to full.
    /// </summary>
    [Serializable()]
    public class ParameterVector
    {
        int[]                   mIndex      = null;
        int[]                   mBackIndex  = null;
        Vector                  mParams     = new Vector();
        /// <summary>
        /// Head of a doubly linked list of links. Each link copies a source parameter of this
        /// vector into a parameter of another vector, which is held fixed there.
        /// </summary>
        ParameterLinkItem mLink = null;

        Vector                  mParamsInternal = new Vector();
        Vector                  mParamsInternalLowLimit = new Vector();
        Vector                  mParamsInternalHighLimit = new Vector();
        Vector                  mParamsInternalFactorLimit = new Vector();
        Vector                  mDefaultParameter= new Vector();

        Vector                  mError      = new Vector();
        Vector                  mErrorInternal= new Vector();

        Matrix                  mCovar      = new Matrix();
        Matrix                  mCovarInternal= new Matrix();
        Matrix                  mCorrel     = new Matrix();
        Matrix                  mCorrelInternal = new Matrix();


        public ParameterVector()
        {
        }

        public ParameterVector(int iSize)
        {
            Size= iSize;
        }

        public int Size
        {
            // Resizing drops all links and fix states and zeroes the defaults, so it has to happen
            // before any fixing, linking or default setup.
            set
            {
                mIndex= null;
                mBackIndex= null;
                mLink= null;
                mParams.Size= value;
                mParamsInternal.Size= value;
                mParamsInternalLowLimit.Size= value;
                mParamsInternalHighLimit.Size= value;
                mParamsInternalFactorLimit.Size= value;
                mDefaultParameter.Size= value;
                mError.Size= value;
                mErrorInternal.Size= value;
                mCovar.SetSize(value, value);
                mCovarInternal.SetSize(value, value);
                mCorrel.SetSize(value, value);
                mCorrelInternal.SetSize(value, value);

                if(value > 0)
                {
                    // mParams.Size was already set to value above, so every parameter starts free
                    // with an identity mapping; for example, size 3 gives mIndex = mBackIndex =
                    // {0,1,2}.
                    int    iSize   = mParams.Size;
                    
                    mIndex= new int[value];
                    mBackIndex= new int[value];
                    mDefaultParameter.Zero();
                    
                    int i;
                    for(i= 0; i < iSize; i++)
                        mIndex[i]= mBackIndex[i]= i;
                }
            }
            get
            {
                return mParams.Size;
            }
        }

        /// <summary>
        /// fix a parameter 
        /// </summary>
        /// <param name="iParamID">must be referred to the full parameter index</param>
        public bool FixParameter(int iParamID)
        {
            // Valid ids run from 0 to FullParameterSize-1. Out-of-range ids return false and
            // change nothing.
            int iInternalSize= mParamsInternal.Size;
            if(iParamID < 0 || iParamID >= iInternalSize)
                return false;

            int iSize   = mParams.Size;
            int iIndex  = mIndex[iParamID];

            //	We found a parameter which is not fixed. So we fix it.
            if(iIndex != -1)
            {   mIndex[iParamID]= -1;

                // Every free parameter after the newly fixed one moves down one compacted slot.
                // For example, with mIndex {0,1,2}, fixing 1 gives {0,-1,1}.
                int iParamID2;
                for(iParamID2 = iInternalSize-1; iParamID2 >= (iParamID+1); iParamID2--)
                {   if(mIndex[iParamID2] != -1)
                    {   mIndex[iParamID2]--;
                        mBackIndex[mIndex[iParamID2]]= iParamID2;
                    }
                }
                // Shrinking mParams drops the last compacted slot, so the free count stays equal
                // to the number of entries in mIndex that are not -1.
                mParams.Size= iSize-1;
            }

            //	the rest is always executed
            ClearParameterLimits(iParamID);

            mErrorInternal[iParamID]= 0.0;
            //	no errors are available via covar matrix
            int i;
            // The whole covariance and correlation matrices are cleared, not just one row, because
            // they describe a fit that no longer matches the new set of free parameters.
            int iMatrixSize = Size;
            for(i= 0; i < iMatrixSize; i++)
            {	int j;
                for(j= 0; j < iMatrixSize; j++)
                {   mCovarInternal[i,j]  = 0.0;
                    mCovarInternal[j,i]  = 0.0;
                    mCorrelInternal[i,j]  = 0.0;
                    mCorrelInternal[j,i]  = 0.0;
                }
            }
            return true;
        }
        /// <summary>
        /// fix a parameter and set it to a value
        /// </summary>
        /// <param name="iParamID">must be referred to the full parameter index</param>
        public bool FixParameter(int iParamID, double fValue)
        {
            if(FixParameter(iParamID) == false)
                return false;

            // The value is written after fixing so that every link whose source is this parameter
            // pushes the new value on to its target.
            mParamsInternal[iParamID]= fValue;
            ParameterLinkItem
                        pFirst= mLink, pLink;
            for(pLink= pFirst; pLink != null; pLink= pLink.NextItem)
            {
                if(pLink.SrcID == iParamID)
                    pLink.TargetObj.FullParameter[pLink.TargetID]= mParamsInternal[pLink.SrcID];
            }

            return true;
        }

        /// <summary>
        /// releases a parameter
        /// </summary>
        /// <param name="iParamID">must be referred to the full parameter index</param>
        public bool ReleaseParameter(int iParamID)
        {
            int iInternalSize= mParamsInternal.Size;
            if(iParamID < 0 || iParamID >= iInternalSize)
                return false;

            // Releasing a parameter that is already free succeeds and changes nothing.
            int iIndex  = mIndex[iParamID];

            //	We found a parameter which is already free
            if(iIndex != -1)  return true;

            // Free parameters after iParamID move up one slot. The released parameter takes the
            // lowest slot that was freed up, or the end of the list when none follow it; for
            // example, mIndex {0,-1,1} becomes {0,1,2}.
            int iMaxIndex= mParams.Size, i;
            for(i= iInternalSize-1; i >= (iParamID+1); i--)
            {   if(mIndex[i] != -1)
                {   iMaxIndex= mIndex[i]++;
                    mBackIndex[mIndex[i]]= i;
                }
            }

            mIndex[iParamID]      = iMaxIndex;
            mBackIndex[iMaxIndex] = iParamID;
            mParams.Size++;

            return true;
        }

        /// <summary>
        /// fixed check the availability of a parameter
        /// </summary>
        /// <param name="iParamID">must be referred to the full parameter index</param>
        /// <returns>true if the parameter is fixed</returns>
        public bool IsParamFixed(int iParamID)
        {
            // There is no range check, so an id outside 0..FullParameterSize-1 throws.
            return (mIndex[iParamID] == -1);
        }

        /// <summary>
        /// translates from a fixed internal parameter index
        /// to the index of a full parameter.
        /// </summary>
        /// <returns>the index of the translated parameter</returns>
        public int GetFixed2FullParameterIndex(int iParamID)
        {
            return mBackIndex[iParamID];
        }

        /// <summary>
        /// translates from a full internal parameter index
        /// to the index of a fixed parameter.
        /// if the parameter is fixed -1 is returned
        /// </summary>
        /// <returns>the index of the translated parameter</returns>
        public int GetFullParameter2FixedIndex(int iParamID)
        {
            return mIndex[iParamID];
        }

       /// <summary>
       /// all the parameter values
       /// </summary>
        public Vector FullParameter
        {
            get
            {
                // The live internal vector is returned, not a copy. Writing to it bypasses link
                // propagation.
                return mParamsInternal;
            }
            set
            {
                mParamsInternal.Copy(value);
            }
        }

        /// <summary>
        /// sets the default parameter. During Reset() these values are set. The default value
        /// has to be referenced via an index of a fixed parameter.
        /// Use this one only during creation of an object
        /// and never as a function because it is too slow
        /// </summary>
        public Vector FullParameterDefault
        {
            get
            {
                return mDefaultParameter;
            }
            // Setting this copies the values and then calls Reset, which writes every free
            // parameter and triggers link propagation.
            set
            {
                mDefaultParameter.Copy(value);
                Reset();
            }
        }

        /// <summary>
        /// sets a default value of a parameter. The index must be related to a fixed parameter
        /// if the parameter is fixed false is returned
        /// </summary>
        public bool SetFullParameterDefault(int iParamID, double fDefValue)
        {
            // Defaults can only be set on free parameters; for fixed ones this returns false.
            if(IsParamFixed(iParamID) == true)
                return false;
            mDefaultParameter[iParamID]= fDefValue;
            Reset();
            return true;
        }

        /// <summary>
        /// gets a default value of a parameter. The index must be related to a fixed parameter
        /// </summary>
        /// <returns>the default value</returns>
        public double GetFullParameterDefault(int iParamID)
        {
            return mDefaultParameter[iParamID];
        }

       /// <summary>
       /// all the parameter errors
       /// </summary>
        public Vector FullParameterError
        {
            get
            {
                return mErrorInternal;
            }
            set
            {
                mErrorInternal.Copy(value);
            }
        }

        /// <summary>
        /// all values of the covariance matrix
        /// </summary>
        public Matrix FullParameterCovarMatrix
        {
            get
            {
                return mCovarInternal;
            }
            set
            {
                mCovarInternal.Copy(value);
            }
        }

        /// <summary>
        /// all values of the correlation matrix
        /// </summary>
        public Matrix FullParameterCorrelMatrix
        {
            get
            {
                return mCorrelInternal;
            }
            set
            {
                mCorrelInternal.Copy(value);
            }
        }

        /// <summary>
        /// sets a single parameter
        /// </summary>
        /// <param name="iParamID">must be referred to the full parameter index</param>
        public bool SetParameter(int iParamID, double fValue)
        {
            // A fixed parameter is left alone and false is returned. Its value can only be changed
            // through FixParameter(id, value) or a link.
            if(IsParamFixed(iParamID) == true)
                return false;

            int iIndex= GetFullParameter2FixedIndex(iParamID);

            // Both views are updated so they stay in step without a full rebuild through the
            // Parameter getter.
            mParams[iIndex]= fValue;
            mParamsInternal[iParamID]= fValue;
            ParameterLinkItem
                        pFirst= mLink, pLink;
            for(pLink= pFirst; pLink != null; pLink= pLink.NextItem)
            {
                if(pLink.SrcID == iParamID)
                    pLink.TargetObj.FullParameter[pLink.TargetID]= mParamsInternal[pLink.SrcID];
            }

            return true;
        }

        /// <summary>
        /// all values of the fixed parameters
        /// </summary>
        public Vector Parameter
        {
            // The compacted vector is rebuilt from the full one on every read. When no parameter
            // is fixed the sizes match and the mapping is the identity, so a plain copy is enough.
            get
            {
                int iSize=mParams.Size;
                if(mParamsInternal.Size != iSize)
                {
                    int i;
                    for(i=0; i < iSize; i++)
                        mParams[i]= mParamsInternal[mBackIndex[i]];
                }
                else
                    mParams.Copy(mParamsInternal);
                return mParams;
            }
            // The incoming vector must have one value per free parameter. Every link is then
            // pushed again, whatever parameter it comes from.
            set
            {
                mParams.Copy(value);
                int iSize=mParams.Size;
                if(mParamsInternal.Size != iSize)
                {
                    int i;
                    for(i=0; i < iSize; i++)
                        mParamsInternal[mBackIndex[i]]= mParams[i];
                }
                else
                    mParamsInternal.Copy(mParams);

                ParameterLinkItem
                            pFirst= mLink, pLink;
                for(pLink= pFirst; pLink != null; pLink= pLink.NextItem)
                {
                    pLink.TargetObj.FullParameter[pLink.TargetID]= mParamsInternal[pLink.SrcID];
                }
            }
        }

        /// <summary>
        /// sets a single error
        /// </summary>
        /// <param name="iParamID">must be referred to the full parameter index</param>
        public bool SetError(int iParamID, double fValue)
        {
            if(IsParamFixed(iParamID) == true)
                return false;

            int iIndex= GetFullParameter2FixedIndex(iParamID);

            mError[iIndex]= fValue;
            mErrorInternal[iParamID]= fValue;
            ParameterLinkItem
                        pFirst= mLink, pLink;
            for(pLink= pFirst; pLink != null; pLink= pLink.NextItem)
            {
                if(pLink.SrcID == iParamID)
                    pLink.TargetObj.FullParameterError[pLink.TargetID]= mErrorInternal[pLink.SrcID];
            }

            return true;
        }

        /// <summary>
        /// all error values of the fixed parameters
        /// </summary>
        public Vector Error
        {
            // The compacted error view has the same layout as Parameter and is rebuilt the same
            // way.
            get
            {
                int iSize= mError.Size;
                if(mErrorInternal.Size != iSize)
                {
                    int i;
                    for(i=0; i < iSize; i++)
                        mError[i]= mErrorInternal[mBackIndex[i]];
                }
                else
                    mError.Copy(mErrorInternal);
                return mError;
            }
            set
            {
                mError.Copy(value);
                int iSize= mError.Size;
                if(mErrorInternal.Size != iSize)
                {
                    int i;
                    for(i=0; i < iSize; i++)
                        mErrorInternal[mBackIndex[i]]= mError[i];
                }
                else
                    mErrorInternal.Copy(mError);

                ParameterLinkItem
                            pFirst= mLink, pLink;
                for(pLink= pFirst; pLink != null; pLink= pLink.NextItem)
                {
                    pLink.TargetObj.FullParameterError[pLink.TargetID]= mErrorInternal[pLink.SrcID];
                }
            }
        }

        /// <summary>
        /// all values of the correlation matrix of the fixed parameters
        /// </summary>
        public Matrix CorrelMatrix
        {
            get
            {
                // Rows and columns are gathered through mBackIndex, which produces the covariance
                // restricted to the free parameters.
                if(mCorrelInternal.NoRows != mCorrel.NoRows)
                {
                    int i, j;
                    for(i= 0; i < mCorrel.NoRows; i++)
                    {	for(j= 0; j < mCorrel.NoCols; j++)
                        {   mCorrel[i,j]=
                            mCorrelInternal[mBackIndex[i],mBackIndex[j]];
                            mCorrel[j,i]=
                            mCorrelInternal[mBackIndex[j],mBackIndex[i]];
                        }
                    }
                }
                else
                    mCorrel.Copy(mCorrelInternal);
                return mCorrel;
            }
            set
            {
                mCorrel.Copy(value);
                if(mCorrelInternal.NoRows != mCorrel.NoRows)
                {
                    int i, j;
                    for(i= 0; i < mCorrel.NoRows; i++)
                    {	for(j= 0; j < mCorrel.NoCols; j++)
                        {   mCorrelInternal[mBackIndex[i],mBackIndex[j]] =
                            mCorrel[i,j];
                            mCorrelInternal[mBackIndex[j],mBackIndex[i]] =
                            mCorrel[j,i];
                        }
                    }
                }
                else
                    mCorrelInternal.Copy(mCorrel);
            }
        }

        /// <summary>
        /// all values of the covariance matrix of the fixed parameters
        /// </summary>
        public Matrix CovarMatrix
        {
            get
            {
                // Same gather as CorrelMatrix, but applied to the covariance.
                if(mCovarInternal.NoRows != mCovar.NoRows)
                {
                    int i, j;
                    for(i= 0; i < mCovar.NoRows; i++)
                    {	for(j= 0; j < mCovar.NoCols; j++)
                        {   mCovar[i,j]=
                            mCovarInternal[mBackIndex[i],mBackIndex[j]];
                            mCovar[j,i]=
                            mCovarInternal[mBackIndex[j],mBackIndex[i]];
                        }
                    }
                }
                else
                    mCovar.Copy(mCovarInternal);
                return mCovar;
            }
            set
            {
                mCovar.Copy(value);
                if(mCovarInternal.NoRows != mCovar.NoRows)
                {
                    int i, j;
                    for(i= 0; i < mCovar.NoRows; i++)
                    {	for(j= 0; j < mCovar.NoCols; j++)
                        {   mCovarInternal[mBackIndex[i],mBackIndex[j]] =
                            mCovar[i,j];
                            mCovarInternal[mBackIndex[j],mBackIndex[i]] =
                            mCovar[j,i];
                        }
                    }
                }
                else
                    mCovarInternal.Copy(mCovar);
            }
        }

        /// <summary>
        /// returns the total number of possible parameters (also fixed ones)
        /// </summary>
        public int FullParameterSize
        {
            get
            {
                return mParamsInternal.Size;
            }
        }

        /// <summary>
        /// link a parameter of one parameter vector to another one
        /// </summary>
        /// <param name="iSrcID">the source link</param>
        /// <param name="pvTarget">the target parameter vector</param>
        /// <param name="iTargetID">the target parameter id, the parameter can not
        /// already be linked</param>
        public bool LinkParameter(int iSrcID, ParameterVector pvTarget, int iTargetID)
        {
            // errors
            if(iSrcID < 0 || iSrcID >= mParamsInternal.Size)
                return false;
            // The target must exist and still be free, so a parameter is linked at most once.
            // Linking then fixes the target at the source's current value.
            if(iTargetID < 0 || iTargetID >= pvTarget.FullParameterSize)
                return false;
            if(pvTarget.IsParamFixed(iTargetID) == true)
                return false;

            //if some parameters are fixed during a link
            //the fixing is not removed. For now this is uncritical
            ParameterLinkItem pLink= new ParameterLinkItem(iSrcID, pvTarget, iTargetID, null, mLink);
            if(mLink != null)
                mLink.PreviousItem= pLink;
            mLink= pLink;
            pvTarget.FixParameter(iTargetID, mParamsInternal[iSrcID]);

            return true;
        }

        /// <summary>
        /// unlink a parameter of one parameter vector to another one. Giving a negative ote parameter
        /// as iTargetID will result in a deleting al links of the source parameter.
        /// </summary>
        /// <param name="iSrcID">the source link</param>
        /// <param name="pvTarget">the target parameter vector</param>
        /// <param name="iTargetID">the target parameter id</param>
        public bool UnlinkParameter(int iSrcID, ParameterVector pvTarget, int iTargetID)
        {
            // errors
            if(iSrcID < 0 || iSrcID >= mParamsInternal.Size)
                return false;
            // When iTargetID is -1 or pvTarget is null, the test item is used as a wildcard, so
            // every link of iSrcID matches.
            if(iTargetID != -1 && pvTarget != null)
                if(iTargetID < 0 || iTargetID >= pvTarget.FullParameterSize)
                    return false;

            ParameterLinkItem pTest= new ParameterLinkItem(iSrcID, pvTarget, iTargetID);
            ParameterLinkItem pLink;
            // Each matching link is removed from the list and its target parameter is released
            // again. This depends on how ParameterLinkItem.IsEqual treats the wildcard.
            for(pLink= mLink; pLink != null; pLink= pLink.NextItem)
                if(pTest.IsEqual(pLink))
                {
                    ParameterLinkItem pLink2=
                    pLink.PreviousItem;
                    if(pLink2 != null)
                    {   pLink2.NextItem= pLink.NextItem;
                        if(pLink2.NextItem != null)
                            pLink2.NextItem.PreviousItem= pLink2;
                    }
                    else
                    {   mLink= pLink.NextItem;
                        if(mLink != null)
                            mLink.PreviousItem= null;
                    }
                    pLink.TargetObj.ReleaseParameter(pLink.TargetID);
                }

            // The loop only stops once pLink is null, so this always returns true after valid ids.
            if(pLink != null)
                return false;
            return true;
        }

        /// <summary>
        /// Loops over compacted slots. Each slot is translated to its full index, which is used
        /// both to read the default and to set the parameter.
        /// </summary>
        public void Reset()
        {
            int i;
            for(i= 0; i < Size; i++)
                SetParameter(GetFixed2FullParameterIndex(i), mDefaultParameter[GetFixed2FullParameterIndex(i)]);
        }

        /// <summary>
        /// unfix all Parameters
        /// </summary>
        public void UnfixAllParameters()
        {
            int i;
            for(i = 0; i < FullParameterSize; i++)
                ReleaseParameter(i);
        }

        /// <summary>
        /// unlink all Parameters
        /// </summary>
        public void UnlinkAllParameters()
        {
            int i;
            for(i= 0; i < FullParameterSize; i++)
                UnlinkParameter(i, null, -1);
        }

        /// <summary>
        /// resets all parameter limits to low=high=0 fMin=1
        /// </summary>
        public void ClearAllParameterLimits()
        {
            int i;
            for(i= 0; i < FullParameterSize; i++)
                ClearParameterLimits(i);
        }

        /// <summary>
        /// gets the target parameter id of a linked parameter. if the parameter has got more than
        /// one link the first one is returned. A returned negative value means there are
        /// no links at all.
        /// </summary>
        public int GetLinkTargetParamID(int iSrcID, ParameterVector pvTarget)
        {
            return GetLinkTargetParamID(iSrcID, pvTarget,  -1);
        }
        /// <summary>
        /// gets the target parameter id of a linked parameter.
        /// </summary>
        /// <param name="iSrcID">Source ID whose links should be queried</param>
        /// <param name="pvTarget">Pointer to target parameter vector</param>
        /// <param name="iLastTargetID">Last known target parameter ID</param>
        public int GetLinkTargetParamID(int iSrcID, ParameterVector pvTarget, int iLastTargetID)
        {
            // normaly starts the link-search with the first link, if
            // iLastTargetID < 0. Otherwise after finding -if necessary- the iLastTargetID
            // the next link with equal Src and Target is returned
            bool bOK= false;
            // A negative iLastTargetID returns the first matching link. Otherwise the link after
            // the one whose target is iLastTargetID is returned. Callers step through links by
            // feeding back the previous result until -1 comes back.
            if(iLastTargetID < 0)
                bOK= true;

            ParameterLinkItem pLink;
            for(pLink= mLink; pLink != null; pLink= pLink.NextItem)
            {

                if(pLink.IsLinked(iSrcID, pvTarget))
                {
                    if(bOK)
                        return pLink.TargetID;
                    else
                        if(iLastTargetID == pLink.TargetID)
                            bOK= true;
                }
            }

            return -1;
        }

        /// <summary>
        /// calculates a penalty for a chi square if some parameter limits are exceeded
        /// </summary>
        public double GetPenalty(double fChiSquare)
        {
            int		i;
            double	fExpTerm= 0.0, fValue, fAbsDx;
            double	fLowLimit, fHighLimit, fPenaltyFactor;

            //	Parameter penalty
            for(i= 0; i < mParamsInternal.Size; i++)
            {   //  test for low limits
                fLowLimit  = mParamsInternalLowLimit[i];
                fHighLimit = mParamsInternalHighLimit[i];
                //	if low high limits are equal dont do anything
                if(fLowLimit != fHighLimit)
                {   fValue= mParamsInternal[i];
                    fPenaltyFactor= mParamsInternalFactorLimit[i];
                    if(fValue < fLowLimit)
                    {   if(fPenaltyFactor == 0.0)
                            return System.Double.PositiveInfinity;

                        fAbsDx= System.Math.Abs(fLowLimit-fValue) *
                                fPenaltyFactor;
                        fExpTerm+= fChiSquare * System.Math.Exp(fAbsDx);
                    }
                    else if(fValue > fHighLimit)
                    {   if(fPenaltyFactor == 0.0)
                            return System.Double.PositiveInfinity;

                        fAbsDx= System.Math.Abs(fValue-fHighLimit)
                                * fPenaltyFactor;
                        fExpTerm+= fChiSquare * System.Math.Exp(fAbsDx);
                    }
                }
            }

            return fExpTerm;
        }

        /// <summary>
        /// sets the parameter limits
        /// </summary>
        public bool SetParameterLimits(int iParamID, double fLowLimit, double fHighLimit, double fPenaltyFactor)
        {
            // Limits only apply to free parameters. Fixing a parameter clears its limits again.
            if(IsParamFixed(iParamID) == true)
                return false;

            mParamsInternalLowLimit[iParamID]  = fLowLimit;
            mParamsInternalHighLimit[iParamID] = fHighLimit;
            mParamsInternalFactorLimit[iParamID]= fPenaltyFactor;
            return true;
        }

        /// <summary>
        /// clears parameter limits. -note- this call will be internally to a parameter.
        /// while changing a fixed/unlinked status of a parameter parameter limits are automatically cleared.
        /// </summary>
        public bool ClearParameterLimits(int iParamID)
        {
            mParamsInternalLowLimit[iParamID]  = 0;
            mParamsInternalHighLimit[iParamID] = 0;
            // The cleared state is low = high = 0 with a factor of 1, which GetPenalty reads as no
            // limit.
            mParamsInternalFactorLimit[iParamID]= 1.0;

            return true;
        }
    }
}
