namespace DoasCore.HMI
{
	/// <summary>
	/// 	<p>
	/// 		(Graphical)interface for a progress bar for tasks performed
	/// 		by classes implementing this interface.
	/// 	</p>
	/// </summary>
	public interface IProgressBar
	{
		#region -------------- IMessageDisplay Properties -------------- 
        
        /// <summary>
		/// The window caption.
		/// </summary>
		string Caption
		{
			// Minimum and Maximum bound CurrentValue. PerformStep adds Step to it.
			get;
            set;
		}

		/// <summary>
		/// The text displayed inside the window.
		/// </summary>
		string Text
		{
			get;
			set;
		}

		/// <summary>
		/// Get/set minimal value for progress display
		/// </summary>
		int Minimum
		{
			get;
			set;
		}

		/// <summary>
		/// Get/set maximum value for progress display
		/// </summary>
		int Maximum
		{
			get;
			set;
		}

		/// <summary>
		/// Current position within the minimum/maximum range
		/// </summary>
		int CurrentValue
		{
			get;
			set;
		}
		
		/// <summary>
		/// Step for PerformStep() function
		/// </summary>
		int Step
		{
			get;
			set;
		}

		/// <summary>
		/// Current progress state in percent
		/// </summary>
		double Percent
		{
			get;
			set;
		}
                
        /// <summary>
        /// Gets a flag indicating whether cacel button has been pressed
        /// </summary>
        bool CancelPressed
        {
            // Set by the UI and polled by long-running work, which must check it and stop on its
            // own.
            get;
            set;
        }
		#endregion//-- IProgressBar Properties ------------

		#region ----------- IProgressBar Methods -------------- 
		/// <summary>
		/// Performs one step for progress display
		/// </summary>
		void PerformStep();
        
        /// <summary>
		/// Move progress slider to some distance from current location.
		/// </summary>
		/// <param name="iIncrementStep">New distance from current location.</param>
		void Increment(int iIncrementStep);
                       
		/// <summary>
		/// Reset clock and the details text.
		/// </summary>
		void Reset();
        
        /// <summary>
        /// Hides the progress bar and releases all resources.
        /// </summary>
        void Dispose();

		#endregion//-- IProgressBar Methods ------------

	} // IProgressBar
}
