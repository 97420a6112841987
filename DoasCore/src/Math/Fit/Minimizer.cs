using System;
using DoasCore.Math;

namespace DoasCore.Math.Fit 
{
    /// <summary>
    /// Base class of all minimizers fitting a model to data.
    /// </summary>
    [Serializable]
    public abstract class Minimizer 
    {
        /// <summary>
        /// The Chi of square of the given solution.
        /// </summary>
        protected double mChiSquare = -1.0;

        /// <summary>
        /// The numbers of interations from start.
        /// </summary>
        protected int  mFitSteps;

        /// <summary>
        /// The count of interations from the last minimization run. This value is 0 if minimization failed (max steps or xi square did not change).
        /// </summary>
        protected int  mSolutionFitSteps;

        /// <summary>
        /// The maximum number of iterations.
        /// </summary>
        protected int mMaxFitSteps=10000;

        /// <summary>
        /// The actual model.
        /// </summary>
        protected ParamFunction mModel;

        /// <summary>
        /// The residual.
        /// </summary>
        protected DOASVector mDiff = new DOASVector();

        /// <summary>
        /// The fit range.
        /// </summary>
        protected Vector mFitRange = new Vector();

        /// <summary>
        /// The relative Chi square change..
        /// </summary>
        protected double mDeltaRelChiSquare;

        /// <summary>
        /// The fit evaluation time.
        /// </summary>
        protected TimeSpan tsEval = TimeSpan.Zero;

        /// <summary>
        /// Constructor.
        /// </summary>
        protected Minimizer() {}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ipfModel">The model this minimize shal use.</param>
        protected Minimizer(ParamFunction ipfModel) : this()
        {
            // A minimizer built without a model must get one through ModelFunction before FitRange
            // is set or FinishMinimize runs.
            mModel = ipfModel;
        }

        /// <summary>
        /// Prepares minimization. This method is called once per spectrum (resp. minimization call).
        /// Since it is called only once it can be heavy without
        /// causing speed iseus. After calling this method the actual model has to have valid parameters
        /// and the fit range has to be set.
        /// </summary>
        /// <returns>true if preparation was successful and
        /// the minimizer class is ready to call Minimize to perform the 
        /// minimization.</returns>
        public abstract bool PrepareMinimize();

        /// <summary>
        /// Tries to minimize the given model data error to the given reference spectrum.
        /// </summary>
        /// <returns>true if minimization was successful and the 
        /// resulting parameters are stored in the model.</returns>
        public abstract bool Minimize();

        /// <summary>
        /// Finishes minimization. This routine is called after minimization has stopped. It should calculate fit
        /// errors and and stuff like that.
        /// </summary>
        /// <returns></returns>
        public virtual bool FinishMinimize() 
        {
            // The residual is resized to the fit range first so GetValues fills exactly one value
            // per fit-range sample.
            mDiff.Size = mFitRange.Size;
            // The model's values over the fit range are written into mDiff, which Residual then
            // exposes.
            mModel.GetValues(mFitRange, mDiff);
            Vector vError = new Vector(mFitRange.Size);
            // One error per fit-range sample, used to weight each squared residual.
            mModel.GetFunctionErrors(mFitRange, vError);

            // Chi square is the error-weighted sum of squares of the residual.
            mChiSquare = mDiff.SquareSumErrorWeighted(vError);

            // The penalty is computed from the unpenalised chi square and added to it, so
            // ChiSquare includes any penalty.
            mChiSquare += mModel.GetPenalty(mChiSquare);

            return true;
        }

        /// <summary>
        /// Gets the numbers of interations from start.
        /// </summary>
        public virtual int FitSteps 
        {
            get { return mFitSteps; }
        }

        /// <summary>
        /// Gets the count of interations of the last minimization run. This value is 0 if minimization failed (max steps
        /// or xi square did not change).
        /// </summary>
        public virtual int SolutionFitSteps
        {
            get { return mSolutionFitSteps; }
        }

        /// <summary>
        /// Gets the Chi of square of the given solution.
        /// </summary>
        public virtual double ChiSquare 
        {
            get { return mChiSquare; }
        }

        /// <summary>
        /// Gets or sets the maximum number of iterations allowed.
        /// </summary>
        public virtual int MaxFitSteps 
        {
            get { return this.mMaxFitSteps; }
            set { this.mMaxFitSteps = value; }
        }

        /// <summary>
        /// Gets or sets the relative Chi square change. If the delta chi square
        /// devided by the chi square is smaller than this value the iteration process
        /// is stopped.
        /// </summary>
        public virtual double DeltaRelChiSquare 
        {
            get { return this.mDeltaRelChiSquare; }
            set { this.mDeltaRelChiSquare = value; }
        }

        /// <summary>
        /// Gets the reference to the residual vector of the solution.
        /// </summary>
        public virtual DOASVector Residual 
        {
            get { return this.mDiff; }
        }

        /// <summary>
        /// Gets or sets the fit range.
        /// </summary>
        public virtual Vector FitRange 
        {
            get { return this.mFitRange; }
            set 
            {
                // The values are copied into the minimizer's own vector, while the model is handed
                // the caller's vector.
                mFitRange.Copy(value);
                // Needs a model; setting the fit range before ModelFunction is set throws.
                mModel.FitRange = value;
            }
        }

        /// <summary>
        /// Gets or sets a reference to the actual model.
        /// </summary>
        public virtual ParamFunction ModelFunction 
        {
            get { return this.mModel; }
            set { this.mModel = value; }
        }

        /// <summary>
        /// Gets the evaluation time (time spent in fit routines) since last call to Minimize.
        /// </summary>
        public virtual TimeSpan EvaluationTime 
        {
            get { return tsEval; }
        }

    }
}
