namespace DoasCore.Device
{
	/// <summary>
	/// <p>
	/// Base interface for analogue to digital converters.
	/// </p>
	/// <p>
	/// Note: Ensure that number of channels, channel names and channel units 
	/// stay the same for the lifetime of an analogue to digital converter!
	/// Otherwise anything might happend, including crashing your program 
	/// with illegal address access exceptions!
	/// </p>
	/// </summary>
	public interface IADC
	{
		#region -------------- IADC Properties -------------- 
		/// <summary>
		/// Gets the number of ADC channels.
		/// </summary>
		int NumADCChannels { get; }

		/// <summary>
		/// Gets an list of adc channel names.
		/// </summary>
		string[] ADCChannelNames { get; }

		/// <summary>
		/// Gets an list of adc channel units.
		/// </summary>
		string[] ADCChannelUnits { get; }
		#endregion//-- IADC Properties ------------

		/// <summary>
		/// Read accumulated ADC-Channels
		/// </summary>
		/// <returns></returns>
		double GetADCChannel(int iADCChannelID);
	}
}
