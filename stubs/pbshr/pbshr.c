/*
 * Stand-in for the host runtime's PBSHR library: only its export DBI_GetSecurityConnectPropValue,
 * which DBDriverBase.GetSecurityConnectPropValue calls through DllImport("PBSHR.DLL").
 * The host's own library unpacks a secured connect string; this stand-in decodes nothing. It takes
 * a plain string of entries "Name=value;" with the names DBMS, Database, DBParm, DBPass, Lock,
 * LogId, LogPass, ServerName and UserId (a value holding ';' is written in double quotes), and
 * fills the caller's UTF-16 buffers: 7680 characters for DBParm, 256 for the others, and LogPass
 * into the 256 bytes the caller allocated, and returns the number of entries it read, as the 64-bit
 * value its caller declares. Built with gcc into the output folder as PBSHR.DLL.
 */
#include <stdint.h>
#include <string.h>

typedef uint16_t wchar16;

static const char *names[] = { "DBMS", "Database", "DBParm", "DBPass", "Lock", "LogId", "LogPass", "ServerName", "UserId" };

static size_t wlen(const wchar16 *s)
{
    size_t n = 0;
    while (s[n]) n++;
    return n;
}

static int name_is(const wchar16 *s, size_t len, const char *name)
{
    size_t i;
    if (strlen(name) != len) return 0;
    for (i = 0; i < len; i++) {
        wchar16 a = s[i], b = (unsigned char)name[i];
        if (a >= 'A' && a <= 'Z') a += 32;
        if (b >= 'A' && b <= 'Z') b += 32;
        if (a != b) return 0;
    }
    return 1;
}

/* Copies at most capacity - 1 characters and always ends the buffer with a zero. */
static void put(wchar16 *dest, size_t capacity, const wchar16 *value, size_t len)
{
    if (!dest || capacity == 0) return;
    if (len > capacity - 1) len = capacity - 1;
    memcpy(dest, value, len * sizeof(wchar16));
    dest[len] = 0;
}

int64_t DBI_GetSecurityConnectPropValue(const wchar16 *connect, wchar16 *dbms, wchar16 *database, wchar16 *dbparm,
    wchar16 *dbpass, wchar16 *lock, wchar16 *logid, wchar16 *logpass, wchar16 *server, wchar16 *userid)
{
    wchar16 *slots[] = { dbms, database, dbparm, dbpass, lock, logid, logpass, server, userid };
    size_t capacities[] = { 256, 256, 7680, 256, 256, 256, 128, 256, 256 };
    size_t i, pos = 0, len;
    int64_t found = 0;
    static const wchar16 empty[] = { 0 };

    for (i = 0; i < 9; i++) put(slots[i], capacities[i], empty, 0);
    if (!connect) return 0;
    len = wlen(connect);
    while (pos < len) {
        size_t nameStart, nameEnd, valueStart, valueEnd;
        while (pos < len && (connect[pos] == ' ' || connect[pos] == ';')) pos++;
        nameStart = pos;
        while (pos < len && connect[pos] != '=' && connect[pos] != ';') pos++;
        nameEnd = pos;
        while (nameEnd > nameStart && connect[nameEnd - 1] == ' ') nameEnd--;
        if (pos >= len || connect[pos] != '=') continue;
        pos++;
        if (pos < len && connect[pos] == '"') {
            valueStart = ++pos;
            while (pos < len && connect[pos] != '"') pos++;
            valueEnd = pos;
            if (pos < len) pos++;
        } else {
            valueStart = pos;
            while (pos < len && connect[pos] != ';') pos++;
            valueEnd = pos;
        }
        for (i = 0; i < 9; i++) {
            if (name_is(connect + nameStart, nameEnd - nameStart, names[i])) {
                put(slots[i], capacities[i], connect + valueStart, valueEnd - valueStart);
                found++;
            }
        }
    }
    return found;
}
