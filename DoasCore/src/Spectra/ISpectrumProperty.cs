namespace DoasCore.Spectra
{
	/// <summary>
	/// This methods is called when property changed.
	/// </summary>
	/// <param name="spSender">The property.</param>
	public delegate void SpectrumPropertyDataChanged(ISpectrumProperty spSender);

	/// <summary>
	/// Interface stores a spectrum proerty, which is normally similar to a user attribute.
	/// </summary>
	public interface ISpectrumProperty
	{
		/// <summary>
		/// This event is called when the property has been changed.
		/// </summary>
		event SpectrumPropertyDataChanged SpectrumPropertyDataChangedEvent;

		/// <summary>
		/// Gets or sets the name of the property.
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// Gets or sets the data this attribute stores.
		/// </summary>
		object Data { get; set; }

		/// <summary>
		/// Returns the properties data as string.
		/// </summary>
		/// <returns>Data as string</returns>
		string ToString();
	}
}
