/* Stand-in for BTEAPIdll.dll, the Bluetooth stack's driver, built into libBTEAPIdll.so. What the
 * radio finds comes from the file named by BTE_INPUT, read at BTPInitAPI, one entry a line:
 *   local ADDRESS CLASS NAME     this device
 *   device ADDRESS CLASS NAME    a device in range
 *   service PROFILE PORT NAME    a service of the device above it (ProfileType, RFCOMMServerPort)
 * ADDRESS is six hex bytes joined by colons, add0 first; CLASS is three hex bytes, class0 first;
 * PROFILE and PORT are numbers (0x for hex); NAME is the rest of the line. A name goes
 * NUL-terminated into the caller's array, which must hold NAME_SIZE bytes. Indexes start at 0.
 * Every call but BTPInitAPI fails, or returns 0, before it. Both PINs are empty at first. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_DEVICES 32
#define MAX_SERVICES 128
#define MAX_CONNECTIONS 32
#define NAME_SIZE 248

typedef struct {
    unsigned char BD_ADDR[6], ClassOfDevice[3];
    unsigned short DeviceAttributes;
} LOCALINFO;
typedef struct {
    unsigned ConnectionID;
    unsigned char BD_ADDR[6], MajorVersion, MinorVersion;
    unsigned ProfileType, RFCOMMServerPort;
    int UseActiveSync;
    unsigned short ConnectionAttributes;
    int LocalCOMPort;
} CONNECTINFO;
typedef struct {
    unsigned PINLength;
    unsigned char PINCode[16];
} BTP_PIN;

/* devices[0] is this device; a service belongs to the device at its owner index. */
static struct { LOCALINFO info; char name[NAME_SIZE]; } devices[MAX_DEVICES + 1];
static struct { int owner; unsigned profile, port; char name[NAME_SIZE]; } services[MAX_SERVICES];
static CONNECTINFO connections[MAX_CONNECTIONS];
static int connected[MAX_CONNECTIONS];
static int deviceCount, serviceCount, connectionCount, initialised;
static int foundDevice = -1, selectedService = -1;
static unsigned nextConnectionID;
static BTP_PIN outgoingPIN, incomingPIN;

static int parseDevice(int at, const char *line)
{
    unsigned a[6], c[3];
    int used = 0;
    if (sscanf(line, "%*s %x:%x:%x:%x:%x:%x %2x%2x%2x %n", &a[0], &a[1], &a[2], &a[3], &a[4], &a[5],
               &c[0], &c[1], &c[2], &used) < 9 || !used)
        return 0;
    memset(&devices[at], 0, sizeof devices[at]);
    for (int i = 0; i < 6; i++)
        devices[at].info.BD_ADDR[i] = a[i];
    for (int i = 0; i < 3; i++)
        devices[at].info.ClassOfDevice[i] = c[i];
    snprintf(devices[at].name, NAME_SIZE, "%s", line + used);
    return 1;
}

int fnBTEAPIdll_BTPInitAPI(void)
{
    char line[512], *path = getenv("BTE_INPUT");
    FILE *input;
    if (!path || !(input = fopen(path, "r")))
        return 0;
    memset(devices, 0, sizeof devices);
    deviceCount = serviceCount = connectionCount = 0;
    foundDevice = selectedService = -1;
    nextConnectionID = 1;
    memset(&outgoingPIN, 0, sizeof outgoingPIN);
    memset(&incomingPIN, 0, sizeof incomingPIN);
    while (fgets(line, sizeof line, input)) {
        int used = 0;
        line[strcspn(line, "\r\n")] = 0;
        if (strncmp(line, "local ", 6) == 0)
            parseDevice(0, line);
        else if (strncmp(line, "device ", 7) == 0 && deviceCount < MAX_DEVICES)
            deviceCount += parseDevice(deviceCount + 1, line);
        else if (strncmp(line, "service ", 8) == 0 && deviceCount && serviceCount < MAX_SERVICES) {
            sscanf(line, "%*s %i %i %n", &services[serviceCount].profile, &services[serviceCount].port, &used);
            if (!used)
                continue;
            services[serviceCount].owner = deviceCount;
            snprintf(services[serviceCount++].name, NAME_SIZE, "%s", line + used);
        }
    }
    fclose(input);
    initialised = 1;
    return 1;
}

int fnBTEAPIdll_BTPCloseAPI(void)
{
    if (!initialised)
        return 0;
    initialised = 0;
    return 1;
}

static void device(int at, LOCALINFO *info, char *name)
{
    *info = devices[at].info;
    strcpy(name, devices[at].name);
}

void fnBTEAPIdll_BTPFindLocalDevice(LOCALINFO *info, char *name)
{
    if (initialised)
        device(0, info, name);
}

unsigned fnBTEAPIdll_BTPFindDevice(void)
{
    return initialised ? deviceCount : 0;
}

void fnBTEAPIdll_BTPGetFindDevice(unsigned n, LOCALINFO *info, char *name)
{
    if (initialised && n < (unsigned)deviceCount)
        device(n + 1, info, name);
}

/* The n-th service of the device that BTPFindService looked at, or -1. */
static int service(unsigned n)
{
    for (int i = 0; i < serviceCount; i++)
        if (services[i].owner == foundDevice && n-- == 0)
            return i;
    return -1;
}

unsigned fnBTEAPIdll_BTPFindService(LOCALINFO *info)
{
    unsigned count = 0;
    foundDevice = -1;
    for (int i = 1; initialised && i <= deviceCount; i++)
        if (memcmp(devices[i].info.BD_ADDR, info->BD_ADDR, 6) == 0)
            foundDevice = i;
    while (foundDevice > 0 && service(count) >= 0)
        count++;
    return count;
}

void fnBTEAPIdll_BTPGetFindService(unsigned n, CONNECTINFO *info, char *name)
{
    int i = initialised ? service(n) : -1;
    if (i < 0)
        return;
    memset(info, 0, sizeof *info);
    memcpy(info->BD_ADDR, devices[foundDevice].info.BD_ADDR, 6);
    info->ProfileType = services[i].profile;
    info->RFCOMMServerPort = services[i].port;
    strcpy(name, services[i].name);
    selectedService = i;
}

int fnBTEAPIdll_BTPCreatConnection(CONNECTINFO *info)
{
    CONNECTINFO *made = &connections[connectionCount];
    if (!initialised || selectedService < 0 || connectionCount == MAX_CONNECTIONS)
        return 0;
    memset(made, 0, sizeof *made);
    made->ConnectionID = nextConnectionID++;
    memcpy(made->BD_ADDR, devices[services[selectedService].owner].info.BD_ADDR, 6);
    made->ProfileType = services[selectedService].profile;
    made->RFCOMMServerPort = services[selectedService].port;
    connected[connectionCount++] = 0;
    *info = *made;
    return 1;
}

unsigned fnBTEAPIdll_BTPFindConnection(void)
{
    return initialised ? connectionCount : 0;
}

void fnBTEAPIdll_BTPGetFindConnection(unsigned n, CONNECTINFO *info)
{
    if (initialised && n < (unsigned)connectionCount)
        *info = connections[n];
}

static int connection(unsigned id)
{
    for (int i = 0; initialised && i < connectionCount; i++)
        if (connections[i].ConnectionID == id)
            return i;
    return -1;
}

int fnBTEAPIdll_BTPDeleteConnection(unsigned id)
{
    int i = connection(id);
    if (i < 0)
        return 0;
    connectionCount--;
    memmove(&connections[i], &connections[i + 1], (connectionCount - i) * sizeof *connections);
    memmove(&connected[i], &connected[i + 1], (connectionCount - i) * sizeof *connected);
    return 1;
}

int fnBTEAPIdll_BTPConnect(unsigned id)
{
    int i = connection(id);
    if (i < 0 || connected[i])
        return 0;
    return connected[i] = 1;
}

int fnBTEAPIdll_BTPDisconnect(unsigned id)
{
    int i = connection(id);
    if (i < 0 || !connected[i])
        return 0;
    connected[i] = 0;
    return 1;
}

static int setPIN(BTP_PIN *current, const BTP_PIN *newPIN, const BTP_PIN *oldPIN)
{
    if (!initialised || oldPIN->PINLength != current->PINLength || oldPIN->PINLength > 16
        || memcmp(oldPIN->PINCode, current->PINCode, oldPIN->PINLength) != 0)
        return 0;
    *current = *newPIN;
    return 1;
}

int fnBTEAPIdll_BTPSetOutgoingPIN(BTP_PIN *newPIN, BTP_PIN *oldPIN)
{
    return setPIN(&outgoingPIN, newPIN, oldPIN);
}

int fnBTEAPIdll_BTPSetIncomingPIN(BTP_PIN *newPIN, BTP_PIN *oldPIN)
{
    return setPIN(&incomingPIN, newPIN, oldPIN);
}
