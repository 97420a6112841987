namespace DoasCore.HMI
{
	#region ----------- Event delegates -------------- 
	/// <summary>
    /// ProgressBarEventHandler
    /// </summary>
    public delegate void ProgressBarEventHandler(IProgressBar pbSender);

	#endregion//-- Event delegates ------------
}
