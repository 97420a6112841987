/* Plain stand-in for PlaySound of Windows' winmm.dll (built as libwinmm.so, which Mono loads for
 * DllImport("winmm.dll")). There is no sound device here: it answers as PlaySound does for the
 * file it is given - a readable file "plays" and succeeds, a missing one fails. */
#include <stdio.h>

#define SND_FILENAME 0x00020000

int PlaySound(const char *sound, void *module, unsigned int flags)
{
	FILE *file;
	(void)module;
	if (sound == NULL)
		return 1; /* stops any sound */
	if (!(flags & SND_FILENAME))
		return 0;
	file = fopen(sound, "rb");
	if (file == NULL)
		return 0;
	fclose(file);
	return 1;
}
