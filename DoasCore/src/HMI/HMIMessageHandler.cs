using System;


namespace DoasCore.HMI
{
	/// <summary>
	/// Delegate for functions receiving a message from a user interface object.
	/// </summary>
	public delegate void HMIMessageHandler(object objSender, string szMessage);
}
