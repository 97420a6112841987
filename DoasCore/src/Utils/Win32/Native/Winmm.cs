using System;
using System.Runtime.InteropServices;

namespace DoasCore.Utils.Win32.Native
{
	/// <summary>
	/// Native methods of the Windows multimedia library.
	/// </summary>
	public class Winmm
	{
		/// <summary>
		/// Flags used with the <see cref="PlaySound"/> function.
		/// </summary>
		[Flags]
		public enum PlaySoundModifiers:int
		{
			/// <summary>
			/// The sound is played synchronously.
			/// </summary> 
			SND_SYNC			= 0x0000,
			/// <summary>
			/// The sound is played asynchronously and <see cref="PlaySound"/> returns immediately
			/// after beginning the sound.
			/// </summary>
			SND_ASYNC		= 0x0001,
			/// <summary>
			/// No default sound event is used. If the sound cannot be found, PlaySound returns silently without playing the default sound.
			/// </summary>
			SND_NODEFAULT	= 0x0002,
			/// <summary>
			/// The sound parameter points to a sound loaded in memory.
			/// </summary>
			SND_MEMORY		= 0x0004,
			/// <summary>
			/// The sound plays repeatedly until PlaySound is called again with the sound parameter set to NULL. You must also specify the SND_ASYNC flag to indicate an asynchronous sound event.
			/// </summary>
			SND_LOOP		= 0x0008,
			/// <summary>
			/// A sound that is already playing is not interrupted.
			/// </summary>
			SND_NOSTOP		= 0x0010,
			/// <summary>
			/// Do not wait if the driver is busy; return immediately. If the driver is busy, do not play the sound.
			/// </summary>
			SND_NOWAIT		= 0x00002000, 
			/// <summary>
			/// The sound parameter is a system event alias in the registry or the WIN.INI file. Do not use with SND_FILENAME or SND_RESOURCE.
			/// </summary>
			SND_ALIAS		= 0x00010000,
			/// <summary>
			/// The sound parameter is a predefined sound identifier.
			/// </summary>
			SND_ALIAS_ID	= 0x00110000,
			/// <summary>
			/// The sound parameter is a file name.
			/// </summary>
			SND_FILENAME	= 0x00020000,
			/// <summary>
			/// The sound parameter is a resource identifier; hModule must identify the module that contains the resource.
			/// </summary>
			SND_RESOURCE	= 0x00040004,
			/// <summary>
			/// Purges the sounds of the calling task.
			/// </summary>
			SND_PURGE		= 0x40,
			/// <summary>
			/// The sound is played using an application-specific association.
			/// </summary>
			SND_APPLICATION = 0x80,
		}
		/// <summary>
		/// Plays a sound specified by the given file name, resource or by an entry in the Registry. For more information, see <see href="http://msdn.microsoft.com/library/en-us/multimed/htm/_win32_playsound.asp">PlaySound</see>.
		/// </summary>
		/// <param name="szSoundFile">
		/// Specifies the sound to play. If this parameter is <b>null</b>, any currently 
		/// playing waveform sound is stopped.
		/// </param>
		/// <param name="hModule">
		/// Handle of the module containing the executable resource. 
		/// If <see cref="PlaySoundModifiers.SND_RESOURCE"/> is not specified, 
		/// this parameter must be <b>null</b>.
		/// </param>
		/// <param name="fdwSound">
		/// Flags for playing the sound. One or more of the 
		/// <see cref="PlaySoundModifiers">PlaySoundModifier</see>  flags.
		/// </param>
		/// <returns>
		/// Returns <b>true</b> if it succeeds or <b>false</b> 
		/// otherwise.
		/// </returns>
		[DllImport("winmm.dll", EntryPoint="PlaySound")] 
		public static extern bool PlaySound(
			string						szSoundFile, 
			IntPtr						hModule,
			uint						fdwSound); 
	}
}
