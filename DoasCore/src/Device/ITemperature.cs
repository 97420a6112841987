namespace DoasCore.Device
{
	/// <summary>
	/// <p>
	/// Base interface for temperature sensors.
	/// </p>
	/// </summary>
	public interface ITemperature
	{
	    /// <summary>
	    /// The unit is not fixed by this interface.
	    /// </summary>
	    double Temperature { get; set; }
	}
}
