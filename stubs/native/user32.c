/* Plain stand-in for the hot key functions of Windows' user32.dll (built as libuser32.so, which
 * Mono loads for DllImport("user32.dll")). There is no Windows window system here: registrations
 * of (window, id) are accepted and released, and no WM_HOTKEY is ever sent. */
#define MAX_HOTKEYS 1024

static struct { void *hwnd; int id; } registered[MAX_HOTKEYS];
static int count;

static int find(void *hwnd, int id)
{
	int i;
	for (i = 0; i < count; i++)
		if (registered[i].hwnd == hwnd && registered[i].id == id)
			return i;
	return -1;
}

int RegisterHotKey(void *hwnd, int id, unsigned int modifiers, unsigned int vk)
{
	(void)modifiers; (void)vk;
	if (find(hwnd, id) >= 0 || count >= MAX_HOTKEYS)
		return 0;
	registered[count].hwnd = hwnd;
	registered[count].id = id;
	count++;
	return 1;
}

int UnregisterHotKey(void *hwnd, int id)
{
	int i = find(hwnd, id);
	if (i < 0)
		return 0;
	registered[i] = registered[--count];
	return 1;
}
