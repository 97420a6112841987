namespace DoasCore.Spectra
{
	/// <summary>
	/// 	<p>
	/// 		Enumeration defining the drawing style of a chart.
	/// 	</p>
	/// </summary>
	public enum ChartStyle
	{
        /// <summary>
        /// Line joins the points; Points draws only markers.
        /// </summary>
        Line,
		Points
    }
}
