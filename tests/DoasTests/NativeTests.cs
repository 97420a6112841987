/*
 * Tests Julian dates, solar zenith and azimuth angles from a time and a place, playing a sound
 * file, and that quick-script assignments survive a new QuickScripts instance.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DoasCore.HMI;
using DoasCore.Math;
using DoasUI.Docking;
using Xunit;

namespace DoasTests
{
	public class NativeTests : ScratchFolders
	{
		[Fact]
		public void J7_SolarZenithAngle()
		{
			Assert.Equal(2440588.75, new JulianDateTime(1970, 1, 1, 0, 0, 0).Value, 6);
			Assert.Equal(2451546.25, new JulianDateTime(new DateTime(2000, 1, 1, 12, 0, 0)).Value, 6);

			// near local noon at the solstice: 90 - (90 - latitude + declination)
			ScanGeometry noon = new ScanGeometry(new DateTime(2000, 6, 21, 13, 25, 0), TimeSpan.FromHours(2), 49.41, 8.71);
			// At the solstice the declination is about 23.44°, so the noon zenith angle is about
			// 49.41 − 23.44 ≈ 25.97°. The azimuth near 180° puts the sun in the south.
			Assert.InRange(noon.SZA, 25.6, 26.3);
			Assert.InRange(noon.SAZ, 170.0, 190.0);

			// the same place six hours later: the sun is in the west and lower
			ScanGeometry evening = new ScanGeometry(new DateTime(2000, 6, 21, 19, 25, 0), TimeSpan.FromHours(2), 49.41, 8.71);
			// By evening the sun has sunk, with a zenith angle of 70–80°, and moved round to the
			// west, with an azimuth of 270–300°.
			Assert.InRange(evening.SZA, 70.0, 80.0);
			Assert.InRange(evening.SAZ, 270.0, 300.0);
		}

		[Fact]
		public void J30_SoundPlay()
		{
			string sound = Path.Combine(Scratch("sound"), "ding.wav");
			File.WriteAllBytes(sound, new byte[44]);
			// SoundPlay returns true for a file that exists and false for a path that does not.
			Assert.True(new OldUI().SoundPlay(sound));
			Assert.False(new OldUI().SoundPlay(sound + ".missing"));
		}

		[Fact]
		public void J31_QuickScriptAssignmentsAreKept()
		{
			string script = Path.Combine(Scratch("quick"), "quick.js");
			QuickScripts quick = new QuickScripts();
			UiTests.Field<ListView>(quick, "listViewScripts").Items[0].SubItems[1].Text = script;
			// Disposing the panel stores the assignment, and the new instance reads it back.
			quick.Dispose();

			QuickScripts again = new QuickScripts();
			Assert.Equal(script, UiTests.Field<ListView>(again, "listViewScripts").Items[0].SubItems[1].Text);
			// Clearing the entry again lets the next run start without the scratch script.
			UiTests.Field<ListView>(again, "listViewScripts").Items[0].SubItems[1].Text = "";
			again.Dispose();
		}
	}
}
