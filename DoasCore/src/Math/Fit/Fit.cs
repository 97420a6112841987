using System;

namespace DoasCore.Math.Fit
{
	/// <summary>
	/// Alternates two minimizers. The linear one is run to convergence after every nonlinear step,
	/// so the linear parameters always stay optimal for the current nonlinear ones.
	/// </summary>
	[Serializable()]
	public class Fit : Minimizer
	{
		protected Minimizer	mMinimizer= null;
		protected Minimizer mLinearMinimizer= null;
		
		public Fit()
		{}

		/// <param name="pfModel">a parameter function</param>
		public Fit(ParamFunction pfModel) : base(pfModel)
		{}

		/// <param name="mLinear">a minimizer to use for linear parameters</param>
		/// <param name="mNonlinear">a minimizer to use for nonlinear parameters</param>
		public Fit(Minimizer mLinear, Minimizer mNonlinear)
		{
			mMinimizer= mNonlinear;
			mLinearMinimizer= mLinear;
		}

		/// <param name="pfModel">a parameter function</param>
		/// <param name="mLinear">a minimizer to use for linear parameters</param>
		/// <param name="mNonlinear">a minimizer to use for nonlinear parameters</param>
		public Fit(ParamFunction pfModel, Minimizer mLinear, Minimizer mNonlinear) : base(pfModel)
		{
			mMinimizer= mNonlinear;
			mLinearMinimizer= mLinear;
		}

		public override bool PrepareMinimize()
		{
			// An empty fit range leaves nothing to fit, so it throws instead of returning false.
			if(mFitRange.Size <= 0)
				throw new NoFitRangeException();
			return true;
		}
		
		public override bool FinishMinimize()
		{
			if(base.FinishMinimize() == false)
				return false;
			
			mFitSteps= mMinimizer.FitSteps;
			mSolutionFitSteps= mMinimizer.SolutionFitSteps;
			
			return true;
		}
		
		/// <summary>
		/// runs the minimization of the linear and nonlinear parameters
		/// </summary>
		public override bool Minimize()
		{	
			DateTime	dtMinimizeStart = DateTime.Now;

            // first: fit the linear parameters: 
            if (mLinearMinimizer.PrepareMinimize() == false)
                return false;
            while (mLinearMinimizer.Minimize() == true) ;

            if (mMinimizer.PrepareMinimize() == false)
                return false;

            DoasCore.HMI.ProgressBar ProgBar = null;

			while(mMinimizer.Minimize() == true)
            {
                while (mLinearMinimizer.Minimize() == true);

				// The progress bar only appears after 100 steps and is then updated every 32
				// steps, so short fits show no window.
				if(mMinimizer.FitSteps > 100 && mMinimizer.FitSteps%32 == 0)
				{	if(ProgBar == null)
					{   ProgBar= new DoasCore.HMI.ProgressBar();
						ProgBar.Text= "Fitting...";
						ProgBar.Maximum= MaxFitSteps;
						ProgBar.Minimum= 0;
					}
					ProgBar.CurrentValue= mMinimizer.FitSteps;
					// Cancelling stops the fit without calling FinishMinimize, so results and
					// errors are not finalized.
					if(ProgBar.CancelPressed == true)
					{	ProgBar.Dispose();
						return false;
					}
				}
            }

			if(ProgBar != null)
				ProgBar.Dispose();

			if(mMinimizer.FinishMinimize() == false)
				return false;
			
			if(mLinearMinimizer.FinishMinimize() == false)
				return false;

            tsEval = DateTime.Now - dtMinimizeStart;

			return true;
		}

		/// <summary>
		/// (key) sets the non-linear minimizer
		/// </summary>
		public virtual Minimizer NonlinearMinimizer
		{
			set
			{
				mMinimizer= value;
			}
			get
			{
				return mMinimizer;
			}
		}

		/// <summary>
		/// (key) sets the linear minimizer
		/// </summary>
		public virtual Minimizer LinearMinimizer
		{
			set
			{
				mLinearMinimizer= value;
			}
			get
			{
				return mLinearMinimizer;
			}
		}
        
		/// <summary>
		/// sets the fitting range value
		/// </summary>
		public override Vector FitRange
		{
			set
			{
				// Both minimizers and the model are given the same range, so they all work on the
				// same points.
				mFitRange.Copy(value);
				mModel.FitRange= value;
				mLinearMinimizer.FitRange= value;
				mMinimizer.FitRange= value;
			}
			get
			{
				return mFitRange;
			}
		}
        
		/// <summary>
		/// sets  the max. no. of fitsteps value
		/// </summary>
		public override int MaxFitSteps
		{
			set
			{
				mMaxFitSteps= value;
				mMinimizer.MaxFitSteps= value;
				mLinearMinimizer.MaxFitSteps= value;
			}
			get
			{
				return mMaxFitSteps;
			}
		}

		/// <summary>
		/// sets the delta rel chi square value
		/// </summary>
		public override double DeltaRelChiSquare
		{
			set
			{
				mDeltaRelChiSquare= value;
				mMinimizer.DeltaRelChiSquare= value;
				mLinearMinimizer.DeltaRelChiSquare= value;
			}
			get
			{
				return mDeltaRelChiSquare;
			}
		}
	}
}
