namespace DoasCore.Spectra
{
	/// <summary>
	/// 	<p>
	/// 		Enumeration defining the willing to change the X-Axis Scale
	/// 	</p>
	/// </summary>
	public enum ChartAxisMode
	{
		/// <summary>
		/// Auto rescales the axis to the data. Fixed keeps the set range.
		/// </summary>
		Auto,
		Fixed
	}
}
