/*
 * Stand-in for the JM4.dll programmer driver and its units; no device is driven. stubs/JM4.targets
 * builds it as JM4.dll.so, which .NET on Linux loads for DllImport("JM4.dll").
 */
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

enum { OK = 0, ERROR_CONNECT = 70, ERROR_PARAMETER = 71, ERROR_FILE_NOT_FOUND = 72, ERROR_JMO_FILE = 77, ERROR_JMO_DOWNLOAD = 78 };
enum { PROG_NULL = 31, PROG_WAIT_START = 33, PROG_CONNECT = 36, PROG_ERASE = 43, PROG_PROG_FLASH = 44, PROG_VERIFY = 50, PROG_FINISH = 63 };
enum { MODE_MONITOR = 80, MODE_PROGRAM = 81, bBUSY = 0x100, bOK = 0x200, bNG = 0x400, MAXJM = 16, PORTS = 2, CHS = 2, SLOTS = 8 };

/* A channel's step indexes its stage here; RUN and START put it at PROG_WAIT_START. */
static const unsigned stages[] = { PROG_NULL, PROG_WAIT_START, PROG_CONNECT, PROG_ERASE, PROG_PROG_FLASH, PROG_VERIFY, PROG_FINISH };

typedef struct
{
    unsigned mode, jmo, message, lasterror, slot[SLOTS], step[PORTS * CHS], flag[PORTS * CHS];
} UNIT;

static UNIT units[MAXJM];
static unsigned ids[MAXJM], count, listed[MAXJM], listcount, fileset;

static UNIT *unit(unsigned n) { return n < count ? &units[n] : NULL; }

/* Records a failed call on the unit, when the unit exists. */
static unsigned fail(UNIT *u, unsigned code)
{
    if (u)
        u->lasterror = code;
    return code;
}

static void clear(UNIT *u)
{
    u->jmo = u->lasterror = 0;
    u->mode = MODE_MONITOR;
    memset(u->step, 0, sizeof u->step);
    memset(u->flag, 0, sizeof u->flag);
}

unsigned JM_SCANJM(void)
{
    const char *s = getenv("JM4_UNITS");
    char *end;
    memset(units, 0, sizeof units);
    for (count = 0, s = s ? s : "1,2"; count < MAXJM; s = end + 1)
    {
        ids[count] = strtoul(s, &end, 10);
        if (end == s)
            break;
        clear(&units[count++]);
        if (*end != ',')
            break;
    }
    return count ? OK : ERROR_CONNECT;
}

unsigned JM_JMNUM(void) { return count; }

unsigned JM_JMID(unsigned n) { return unit(n) ? ids[n] : 0; }

unsigned JM_FINISH(void)
{
    count = 0;
    return OK;
}

unsigned JM_LST(void)
{
    memcpy(listed, ids, sizeof ids);
    listcount = count;
    return OK;
}

unsigned JM_LSTMATCH(void)
{
    return listcount == count && memcmp(listed, ids, count * sizeof *ids) == 0 ? OK : ERROR_CONNECT;
}

unsigned JM_RESET(unsigned n)
{
    if (!unit(n))
        return ERROR_PARAMETER;
    clear(&units[n]);
    return OK;
}

unsigned JM_MODE(unsigned n) { return unit(n) ? units[n].mode : ERROR_PARAMETER; }

unsigned JM_SETFILENAME(const char *name)
{
    fileset = access(name, F_OK) == 0;
    return fileset ? OK : ERROR_FILE_NOT_FOUND;
}

/* DOWNLOAD stores the file set by JM_SETFILENAME in a slot; DELETE empties it. */
static unsigned store(unsigned n, unsigned slot, unsigned stored)
{
    UNIT *u = unit(n);
    if (!u || slot >= SLOTS)
        return fail(u, ERROR_PARAMETER);
    if (stored && !fileset)
        return fail(u, ERROR_JMO_DOWNLOAD);
    u->slot[slot] = stored;
    return OK;
}

unsigned JM_DOWNLOAD(unsigned n, unsigned slot) { return store(n, slot, 1); }

unsigned JM_DELETE(unsigned n, unsigned slot) { return store(n, slot, 0); }

unsigned JM_OPENJMO(unsigned n, unsigned slot)
{
    UNIT *u = unit(n);
    if (!u || slot >= SLOTS)
        return fail(u, ERROR_PARAMETER);
    if (!u->slot[slot])
        return fail(u, ERROR_JMO_FILE);
    u->jmo = 1;
    return OK;
}

unsigned JM_OPENPCJMO(unsigned n, const char *name)
{
    UNIT *u = unit(n);
    if (!u)
        return ERROR_PARAMETER;
    if (access(name, F_OK) != 0)
        return fail(u, ERROR_FILE_NOT_FOUND);
    u->jmo = 1;
    return OK;
}

unsigned JM_CLOSEJMO(unsigned n)
{
    UNIT *u = unit(n);
    if (!u)
        return ERROR_PARAMETER;
    u->jmo = 0;
    for (int c = 0; c < PORTS * CHS; c++)
        if (u->flag[c] == bBUSY)
            u->flag[c] = bNG;
    return OK;
}

unsigned JM_PORTNUM(unsigned n) { return unit(n) ? PORTS : 0; }

unsigned JM_PORTID(unsigned n, unsigned port) { return unit(n) && port < PORTS ? port + 1 : 0; }

unsigned JM_CHNUM(unsigned n, unsigned port) { return unit(n) && port < PORTS ? CHS : 0; }

unsigned JM_CHID(unsigned n, unsigned port, unsigned ch) { return unit(n) && port < PORTS && ch < CHS ? port * CHS + ch + 1 : 0; }

/* RUN readies the channels of a port; START also starts them. */
static unsigned ready(unsigned n, unsigned portid, unsigned flag)
{
    UNIT *u = unit(n);
    if (!u || portid < 1 || portid > PORTS)
        return fail(u, ERROR_PARAMETER);
    if (!u->jmo)
        return fail(u, ERROR_JMO_FILE);
    u->mode = MODE_PROGRAM;
    for (unsigned c = (portid - 1) * CHS; c < portid * CHS; c++)
    {
        u->step[c] = 1;
        u->flag[c] = flag;
    }
    return OK;
}

unsigned JM_RUN(unsigned n, unsigned portid) { return ready(n, portid, 0); }

unsigned JM_START(unsigned n, unsigned portid) { return ready(n, portid, bBUSY); }

unsigned JM_STATUS(unsigned n, unsigned chid)
{
    UNIT *u = unit(n);
    if (!u || chid < 1 || chid > PORTS * CHS)
        return fail(u, ERROR_PARAMETER);
    unsigned c = chid - 1;
    if (u->flag[c] == bBUSY && stages[++u->step[c]] == PROG_FINISH)
        u->flag[c] = bOK;
    u->message = u->step[c];
    return stages[u->step[c]] | u->flag[c];
}

unsigned JM_MESSAGE(unsigned n) { return unit(n) ? stages[units[n].message] : ERROR_PARAMETER; }

unsigned JM_LASTERROR(unsigned n) { return unit(n) ? units[n].lasterror : ERROR_PARAMETER; }
