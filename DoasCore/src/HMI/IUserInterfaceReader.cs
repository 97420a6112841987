using System;


namespace DoasCore.HMI
{
	/// <summary>
	/// 	<p>
	/// 		Interface describing UI commands to read 
	/// 		user input.
	/// 	</p>
	/// </summary>
	public interface IUserInterfaceReader
	{            
        /// <summary>
		/// Read a complete line.
		/// </summary>
		/// <returns>
		/// null, if no input is available. Otherwise a String  
		/// containing the next line from the input (without newline).
		/// </returns>
        string ReadLine();

		/// <summary>
		/// Read the next character.
		/// </summary>
		int Read();

		/// <summary>
		/// Peek at the next character. Will not remove the character from the queue.
		/// </summary>
		/// <returns></returns>
		int Peek();

	} // IUserInterface
}
