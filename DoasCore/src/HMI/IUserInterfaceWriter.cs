namespace DoasCore.HMI
{
	/// <summary>
	/// 	<p>
	/// 		Interface describing UI commands to write text, 
	/// 		numbers etc. to an UI output field.
	/// 	</p>
	/// </summary>
	public interface IUserInterfaceWriter
	{
		#region ----------- IUserInterfaceWriter Methods -------------- 

		/// <summary>
		/// Displays a message box with a given message.
		/// </summary>
		/// <param name="szText"></param>
		void Alert(string szText);
		
        /// <summary>
        /// Gets or sets the text displayed in the status bar.
        /// </summary>
        string Status
        {
            // Holds a single line of status text, separate from the output written by Write and
            // WriteLine.
            get;set;
        }
        
        /// <summary>
		/// Prints a text line to the output field.
		/// </summary>
		/// <param name="szText">Text to print</param>
		void WriteLine(string szText);

		/// <summary>
		/// Prints a text to the output field.
		/// </summary>
		/// <param name="szText">Text to print</param>
		void Write(string szText);

		#endregion//-- IUserInterfaceWriter Methods ------------

	} // IUserInterface
}
