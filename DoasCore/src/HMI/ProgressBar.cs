namespace DoasCore.HMI
{
	/// <summary>
	/// Progress of a long core operation. The core holds no view: every change is reported
	/// through the static events, and a view (e.g. the UI's progress panel) answers the
	/// cancel check by setting CancelPressed.
	/// </summary>
	public class ProgressBar : IProgressBar
	{
		public static event ProgressBarEventHandler ProgressBarCreatedEvent;
		public static event ProgressBarEventHandler ProgressBarChangedEvent;
		public static event ProgressBarEventHandler ProgressBarDisposedEvent;
		public static event ProgressBarEventHandler ProgressBarCheckCancelEvent;

		private string szCaption = "";
		private string szText = "";
		private int iMinimum = 0;
		private int iMaximum = 100;
		private int iCurrentValue = 0;
		private int iStep = 1;
		private bool bCancelPressed = false;

		public ProgressBar()
		{
			if (ProgressBarCreatedEvent != null)
				ProgressBarCreatedEvent(this);
		}

		private void Changed()
		{
			if (ProgressBarChangedEvent != null)
				ProgressBarChangedEvent(this);
		}

		public string Caption
		{
			get { return szCaption; }
			set { szCaption = value; Changed(); }
		}

		public string Text
		{
			get { return szText; }
			set { szText = value; Changed(); }
		}

		public int Minimum
		{
			get { return iMinimum; }
			set { iMinimum = value; iCurrentValue = System.Math.Max(iMinimum, iCurrentValue); Changed(); }
		}

		public int Maximum
		{
			get { return iMaximum; }
			set { iMaximum = value; Changed(); }
		}

		public int CurrentValue
		{
			get { return iCurrentValue; }
			set { iCurrentValue = System.Math.Max(iMinimum, System.Math.Min(iMaximum, value)); Changed(); }
		}

		public int Step
		{
			get { return iStep; }
			set { iStep = value; }
		}

		public double Percent
		{
			get { return iMaximum == iMinimum ? 0.0 : 100.0 * (iCurrentValue - iMinimum) / (iMaximum - iMinimum); }
			set { CurrentValue = iMinimum + (int)(value * (iMaximum - iMinimum) / 100.0); }
		}

		/// <summary>
		/// Reading asks the view through ProgressBarCheckCancelEvent, which answers by setting it.
		/// </summary>
		public bool CancelPressed
		{
			get
			{
				if (ProgressBarCheckCancelEvent != null)
					ProgressBarCheckCancelEvent(this);
				return bCancelPressed;
			}
			set { bCancelPressed = value; }
		}

		public void PerformStep()
		{
			CurrentValue = iCurrentValue + iStep;
		}

		public void Increment(int iIncrementStep)
		{
			CurrentValue = iCurrentValue + iIncrementStep;
		}

		public void Reset()
		{
			iCurrentValue = iMinimum;
			Text = "";
		}

		public void Dispose()
		{
			if (ProgressBarDisposedEvent != null)
				ProgressBarDisposedEvent(this);
		}
	}
}
