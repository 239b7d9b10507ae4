/*
 * Stand-in for the Windows DLLs that Imaging.SQL imports, so that it runs under Mono on Linux:
 *   doldpdat.dll  GetSecDate, GetDays (the database credentials)
 *   wtsapi32.dll  WTSQuerySessionInformation, WTSFreeMemory (the client machine name)
 *   mpr.dll       WNetGetConnection (the share behind a mapped drive)
 * It decodes nothing: the credential calls give an empty string, the session query fails and
 * no drive is connected. Mono reaches it through Imaging.SQL.dll.config beside the library.
 */
#include <stdint.h>

#define ERROR_NOT_CONNECTED 2250

static int empty_credential(const char *key, char *out, int size)
{
    (void)key;
    if (out && size > 0)
        out[0] = '\0';
    return 0;
}

/* The linker reads "@@" as a symbol version, so the decorated entry points that the library
 * names ("?GetSecDate@@YAHPAD0H@Z") are mapped to these plain names in the dllmap. */
int GetSecDate(const char *key, char *out, int size) { return empty_credential(key, out, size); }
int GetDays(const char *key, char *out, int size) { return empty_credential(key, out, size); }

int WTSQuerySessionInformation(void *server, int session, int infoClass, void **buffer, uint32_t *bytes)
{
    (void)server; (void)session; (void)infoClass;
    *buffer = 0;
    *bytes = 0;
    return 0;
}

void WTSFreeMemory(void *memory)
{
    (void)memory;
}

int WNetGetConnection(const uint16_t *localName, uint16_t *remoteName, int *length)
{
    (void)localName; (void)remoteName; (void)length;
    return ERROR_NOT_CONNECTED;
}
