/* Stand-in for the kernel32 atom calls MiveRia makes (built as libkernel32.so, which Mono loads for
 * DllImport("kernel32")). Atoms are counted in memory; the first is 0xC000, as on Windows. */
#include <stdlib.h>
#include <string.h>

#define MAX_ATOMS 256
static char *names[MAX_ATOMS];
static int refs[MAX_ATOMS];

short GlobalAddAtom(const char *name)
{
    int free_slot = -1;
    for (int i = 0; i < MAX_ATOMS; i++) {
        if (refs[i] > 0 && strcmp(names[i], name) == 0) { refs[i]++; return (short)(0xC000 + i); }
        if (refs[i] == 0 && free_slot < 0) free_slot = i;
    }
    if (free_slot < 0) return 0;
    free(names[free_slot]);
    names[free_slot] = strdup(name);
    refs[free_slot] = 1;
    return (short)(0xC000 + free_slot);
}

short GlobalDeleteAtom(short atom)
{
    int i = (unsigned short)atom - 0xC000;
    if (i >= 0 && i < MAX_ATOMS && refs[i] > 0) refs[i]--;
    return 0;
}
