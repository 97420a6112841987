namespace DoasCore.IO
{
	/// <summary>
	/// Mode of grouping spectrum files.
	/// </summary>
	public enum GroupMode
	{
		/// <summary>
		/// Values start at 1, so 0 is not a valid mode.
		/// </summary>
		FileNumber = 1,
		StartDate  = 2,
		Manual     = 3
	}
}
