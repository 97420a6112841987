using System;

namespace DoasCore.Math.Fit
{
	/// <summary>
	/// provides a stastistic vector class with additional spectroscopic functions
	/// </summary>
	[Serializable]
	public class DOASVector : StatisticVector
	{
		/// <summary>
		/// constructor
		/// </summary>
		public DOASVector() : base()
		{}
	
		/// <summary>
		/// constructor
		/// </summary>
		public DOASVector(Vector vRight) : base (vRight)
		{}
		
		/// <summary>
		/// constructor
		/// </summary>
		public DOASVector(int iSize) : base(iSize)
		{}
		
		/// <summary>
		/// constructor
		/// </summary>
		public DOASVector(Vector vSecond, int iOffset, int iSize) : base(vSecond ,iOffset ,iSize)
		{}

		/// <summary>
		/// constructor
		/// </summary>
		public DOASVector(double[] fData, int iSize) : base(fData, iSize)
		{}

		/// <summary>
		/// computes the maximum differenz
		/// </summary>
		public double Delta()
		{
			return Delta(0, -1);
		}

		/// <summary>
		/// computes the maximum differenz
		/// </summary>
		public double Delta(int iOffset)
		{
			return Delta(iOffset, -1);
		}
		
		/// <summary>
		/// computes the maximum differenz
		/// </summary>
		public double Delta(int iOffset, int iSize)
		{
			// A negative size means everything from the offset to the end of the vector.
			if(iSize<0)
				iSize = Size - iOffset;

			return System.Math.Abs(Max(iOffset,iSize)-Min(iOffset,iSize));
		}

		/// <summary>
		/// computes the relative maximum differenz
		/// </summary>
		public double DeltaRel()
		{
			return DeltaRel(0, -1);
		}

		/// <summary>
		/// computes the relative maximum differenz
		/// </summary>
		public double DeltaRel(int iOffset)
		{
			return DeltaRel(iOffset, -1);
		}

		/// <summary>
		/// computes the relative maximum differenz
		/// </summary>
		public double DeltaRel(int iOffset, int iSize)
		{
			if(iSize<0)
				iSize = Size - iOffset;

			double fAvg = System.Math.Abs(Average(iOffset, iSize));
			// A zero average would divide by zero; zero is returned instead of infinity.
			if(fAvg==0)
				return 0;

			return Delta(iOffset, iSize)/fAvg;
		}

		/// <summary>
		/// computes the optical density dell( log (I_0/I) ) with offset l linear interpoliert on given supproting point
		/// </summary>
		/// <param name="iLeftIndex">left supproting point</param>
		/// <param name="iMidIndex">middle point</param>
		/// <param name="iRightIndex">right supproting point</param>
		/// <returns>returns optical density</returns>
		public double OpticalDensity(int iLeftIndex, int iMidIndex, int iRightIndex)
		{
			// Left and right at the same index give no baseline to interpolate, so the density is
			// zero.
			double fLength =  iRightIndex-iLeftIndex;
			if(fLength==0)
				return 0;
			double fOffset=0;
			// A nonpositive minimum would make the logarithm undefined; all points are lifted by
			// the same amount so the smallest becomes 1e-10.
			if (this.Min()<=0)
				fOffset=(-this.Min()+1e-10);
				
			double fLengthMid = iMidIndex - iLeftIndex;
			
			double fIleft  = this[iLeftIndex]+fOffset;
			double fIright = this[iRightIndex]+fOffset;
			// Linear baseline at the middle index, e.g. left 10 at 0, right 20 at 10, middle 4
			// gives 14.
			double fIInterpol = fIleft + fLengthMid*(fIright-fIleft)/fLength;
			double fImid  = this[iMidIndex]+fOffset;
			

			// Positive when the middle dips below the baseline, which is what the search
			// maximizes.
			return System.Math.Log( fIInterpol / fImid );
		}

		/// <summary>
		/// computes the strongest absorbtion
		/// </summary>
		public void FindStrongestAbsorption(out int iLeftIndex, out int iMidIndex, out int iRightIndex)
		{
			FindStrongestAbsorption(out iLeftIndex, out iMidIndex,out iRightIndex, 1.0, 0 ,-1);
		}
		
		/// <summary>
		/// computes the strongest absorbtion
		/// </summary>
		public void FindStrongestAbsorption(out int iLeftIndex, out int iMidIndex,out int iRightIndex, double fRange)
		{
			FindStrongestAbsorption(out iLeftIndex, out iMidIndex,out iRightIndex, fRange, 0 ,-1);
		}
	
		/// <summary>
		/// computes the strongest absorbtion
		/// </summary>
		public void FindStrongestAbsorption(out int iLeftIndex, out int iMidIndex,out int iRightIndex, double fRange, int iOffset)
		{
			FindStrongestAbsorption(out iLeftIndex, out iMidIndex,out iRightIndex, fRange, iOffset ,-1);
		}
	
		/// <summary>
		/// computes the strongest absorbtion
		/// </summary>
		public void FindStrongestAbsorption(out int iLeftIndex, out int iMidIndex,out int iRightIndex, double fRange, int iOffset, int iSize)
		{
			if(iSize<0)
				iSize = Size - iOffset;

			// All three indices start equal, so the starting density is ln(1) = 0 and only a real
			// dip replaces the result.
			iLeftIndex = iMidIndex = iRightIndex = iOffset;
			int iEnd = iOffset+iSize;

			// fRange is a percent of the whole vector, not of iSize: 1.0 on 2048 points looks 20
			// points ahead.
			int iMinRange = (int)((double)this.Size*fRange/100.0);

			double I0 = this[iLeftIndex];

			int iLeftMax	= iLeftIndex;
			int iMiddleMin	= iMidIndex;
			int iRightMax	= iRightIndex;
			double fMax  = OpticalDensity(iLeftMax, iMiddleMin, iRightMax);

			bool bReset;

			while(iRightMax<iEnd)
			{
				// find left maximum
				do
				{
					bReset = false;
					
					// Climbs while the next point inside the window is higher.
					while(iLeftMax+1<iEnd && this[iLeftMax+1]>I0)
					{
						iLeftMax ++;
						if(iLeftMax>=iEnd)
							return;
						I0 = this[iLeftMax];
					}

					// Look ahead up to iMinRange points so small noise bumps do not end the climb;
					// any higher point restarts the search from there.
					for(int i=0; i<iMinRange && iLeftMax+i<iEnd; i++)
						if(this[iLeftMax+i]>I0)
						{
							iLeftMax   = iLeftMax+i;
							I0		  = this[iLeftMax];
							bReset    = true;
						}
				}
				while(bReset);

				if(iLeftMax>=iEnd)
					return;

				// find middle minimum
				iMiddleMin = iLeftMax;
				I0 = this[iMiddleMin];

				do
				{
					bReset = false;

					// Same scheme as the left side, descending to the bottom of the dip.
					while(iMiddleMin+1<iEnd && this[iMiddleMin+1]<I0)
					{
						iMiddleMin ++;			
						if(iMiddleMin>=iEnd)
							return;
						I0 = this[iMiddleMin];
					}

					for(int i=0; i<iMinRange && iMiddleMin+i<iEnd; i++)
						if(this[iMiddleMin+i]<I0)
						{
							iMiddleMin    = iMiddleMin+i;
							I0		    = this[iMiddleMin];
							bReset      = true;
						}
				}
				while(bReset);

				if(iMiddleMin>=iEnd)
					return;
				
				// find right maximum
				iRightMax = iMiddleMin;
				I0 = this[iRightMax];

				do
				{
					bReset = false;

					while(iRightMax+1<iEnd && this[iRightMax+1]>I0)
					{
						iRightMax ++;			
						if(iRightMax>=iEnd)
							return;
						I0 = this[iRightMax];
					}

					for(int i=0; i<iMinRange && iRightMax+i<iEnd; i++)
						if(this[iRightMax+i]>I0)
						{
							iRightMax    = iRightMax+i;
							I0		    = this[iRightMax];
							bReset      = true;
						}
				}
				while(bReset);

				// Clamped so OpticalDensity never reads past the searched window.
				if(iRightMax>=iEnd)
					iRightMax = iEnd-1;

				// optical density
				double d = OpticalDensity(iLeftMax, iMiddleMin, iRightMax);
				if(d>fMax)
				{
					iLeftIndex	= iLeftMax;
					iMidIndex	= iMiddleMin;
					iRightIndex = iRightMax;
					fMax		= d;
				}
				// No progress in any of the three searches would loop forever, so the scan stops.
				if(iLeftMax==iMiddleMin && iMiddleMin==iRightMax)
					return;

				// The right maximum of one band becomes the left maximum of the next, so bands are
				// scanned back to back.
				iLeftMax = iRightMax;
			}
		}

		/// <summary>
		/// log function
		/// </summary>
		public void Log()
		{
			// Nonpositive values map to 0 instead of NaN or negative infinity.
			for(int i=0; i<Size; i++)
                this[i]=this[i]<=0?0:System.Math.Log(this[i]);
		}

		/// <summary>
		/// exp function
		/// </summary>
		public void Exp()
		{
			for(int i=0; i<Size; i++)
				this[i]=System.Math.Exp(this[i]);
		}
	}
}
