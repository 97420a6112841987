/*
 * Node of a doubly linked list that links a source parameter index to a parameter index in a
 * target ParameterVector. It can also serve as a pattern for matching other nodes.
 */
using System;

namespace DoasCore.Math.Fit
{
	/// <summary>
	/// Summary description for ParameterLinkItem.
	/// </summary>
	[Serializable]
	public class ParameterLinkItem
	{

		private ParameterVector				mTarget;
		private int						    mTargetID;
		private int							mSrcID;

		private ParameterLinkItem			mNext;
		private ParameterLinkItem			mPrev;

		public ParameterLinkItem( int iSrcID, ParameterVector pvTarget, int iTargetID)
		{
			mTarget = pvTarget;
			mTargetID = iTargetID;
			mSrcID = iSrcID;

			mPrev = null;
			mNext = null;
		}

		public ParameterLinkItem( int iSrcID, ParameterVector pvTarget, int iTargetID, ParameterLinkItem pPrev)
		{
			mTarget = pvTarget;
			mTargetID = iTargetID;
			mSrcID = iSrcID;

			mPrev = pPrev;
			mNext = null;
		}

		public ParameterLinkItem( int iSrcID, ParameterVector pvTarget, int iTargetID, ParameterLinkItem pPrev, ParameterLinkItem pNext)
		{
			mTarget = pvTarget;
			mTargetID = iTargetID;
			mSrcID = iSrcID;

			mPrev = pPrev;
			mNext = pNext;
		}

		public ParameterLinkItem NextItem
		{
			get { return mNext; }
			set { mNext = value; }
		}

		public ParameterLinkItem PreviousItem
		{
			get { return mPrev; }
			set { mPrev = value; }
		}

		public int SrcID
		{
			get { return mSrcID; }
			set { mSrcID = value; }
		}

		public int TargetID
		{
			get { return mTargetID; }
			set { mTargetID = value; }
		}

		public ParameterVector TargetObj
		{
			get { return mTarget; }
			set { mTarget = value; }
		}

		public bool IsEqual(ParameterLinkItem pOp)
		{
			// This node is the pattern: a source or target index of -1, or a null target, matches
			// anything, and targets are compared by reference. A node (-1, null, 3) matches every
			// node whose TargetID is 3. Wildcards on pOp are not treated as wildcards.
			if( ( mSrcID == -1 || mSrcID == pOp.SrcID ) &&
				( mTarget == null || (object)mTarget == (object)pOp.TargetObj ) &&
				( mTargetID == -1 || mTargetID == pOp.TargetID ) )
				return true;
			else
				return false;
		}

		public bool IsLinked( int iSrcID, ParameterVector pvTarget)
		{
			// Uses Equals on the target and throws when this node's target is null.
			return mSrcID==iSrcID && mTarget.Equals(pvTarget);
		}
	}
}
