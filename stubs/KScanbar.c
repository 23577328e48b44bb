/* Stand-in for KScanbar.dll, the laser scanner's driver, built into libKScanbar.so. What the
 * scanner sees comes from the file named by KSCANBAR_INPUT, read at KScanOpen: one barcode a line,
 * "TYPE DATA" (TYPE one word such as EAN13, DATA the rest of the line), in the order they come
 * before the scanner. A read takes the next barcodes and, unless SetReturn chose mode 0, posts
 * WM_SCANDATA for each to every window through the coredll stand-in. KScanGetScanData hands out
 * each barcode read once, oldest first; when all are fetched, it gives the last one again. The
 * settings are stored and read back; all are zeros at first. The version and the last error
 * message are returned in the driver's own buffers, which the caller reads and does not free. */
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define WM_SCANDATA 0x815E
#define HWND_BROADCAST 0xFFFF
#define MAX_BARCODES 1024
#define DATA_SIZE 2711
#define TYPE_SIZE 32
#define VERSION "KScanbar stand-in 1.0"

int PostMessageW(intptr_t hWnd, unsigned msg, intptr_t wParam, intptr_t lParam);

static char *barTypes[MAX_BARCODES], *barDatas[MAX_BARCODES];
static int barCount, nextBar, fetched;
static int isOpen, pending, returnMode = 2, continueCount, continueForever, vibrate, aimID;
static char lastError[256];

#define SETTING(name, ints) \
    static int name[ints]; \
    void Set##name(const int *p) { memcpy(name, p, sizeof name); } \
    void Get##name(int *p) { memcpy(p, name, sizeof name); }

SETTING(BarCodeType, 28)
SETTING(BarCodeTypeEx, 29)
SETTING(ReadOption, 4)
SETTING(ModuleOption, 3)
SETTING(BarOption_UPCA, 5)
SETTING(BarOption_UPCE, 4)
SETTING(BarOption_EAN13, 4)
SETTING(BarOption_EAN8, 3)
SETTING(BarOption_CODE39, 8)
SETTING(BarOption_CODE128, 4)
SETTING(BarOption_CODE93, 3)
SETTING(BarOption_CODE35, 1)
SETTING(BarOption_CODE11, 5)
SETTING(BarOption_I2OF5, 10)
SETTING(BarOption_CODABAR, 4)
SETTING(BarOption_MSI, 5)
SETTING(BarOption_PLESSEY, 5)
SETTING(BarOption_GS1, 3)
SETTING(BarOption_TELEPEN, 2)

static int fail(const char *message)
{
    snprintf(lastError, sizeof lastError, "%s", message);
    return 0;
}

int KScanOpen(int commNumber, int commDetect, int baudRate, int baudDetect, int exFlags)
{
    char line[DATA_SIZE + TYPE_SIZE + 2], *path = getenv("KSCANBAR_INPUT");
    FILE *input;
    if (isOpen)
        return fail("The scanner is already open");
    if (!path || !(input = fopen(path, "r")))
        return fail("The scanner input can't be read (KSCANBAR_INPUT)");
    for (int i = 0; i < barCount; i++) {
        free(barTypes[i]);
        free(barDatas[i]);
    }
    barCount = nextBar = fetched = pending = 0;
    while (barCount < MAX_BARCODES && fgets(line, sizeof line, input)) {
        char *type = strtok(line, " \r\n"), *data = strtok(NULL, "\r\n");
        if (!type)
            continue;
        barTypes[barCount] = strndup(type, TYPE_SIZE - 1);
        barDatas[barCount++] = strndup(data ? data : "", DATA_SIZE - 1);
    }
    fclose(input);
    isOpen = 1;
    return 1;
}

int KScanClose(void)
{
    if (!isOpen)
        return fail("The scanner is not open");
    isOpen = pending = 0;
    return 1;
}

const char *KScanGetVersionInfo(void)
{
    return VERSION;
}

const char *KScanGetLastErrorMsg(void)
{
    return lastError;
}

void SetScanContinue(int nContinue, int bForever)
{
    continueCount = nContinue;
    continueForever = bForever;
}

void SetReturn(int type, void *fnCallBack)
{
    returnMode = type;
}

int KScanRead(void)
{
    int wanted = continueForever ? INT_MAX : continueCount > 1 ? continueCount : 1, delivered = 0;
    if (!isOpen)
        return fail("The scanner is not open");
    while (delivered < wanted && nextBar < barCount) {
        nextBar++;
        delivered++;
        if (returnMode != 0)
            PostMessageW(HWND_BROADCAST, WM_SCANDATA, 0, 0);
    }
    pending = delivered < wanted;
    return 1;
}

int KScanReadCancel(void)
{
    if (!pending)
        return fail("No read is pending");
    pending = 0;
    return 1;
}

int KScanGetScanData(char *barData, char *barType)
{
    int bar = fetched < nextBar ? fetched++ : nextBar - 1;
    if (bar < 0)
        return fail("No scan data");
    strcpy(barData, barDatas[bar]);
    strcpy(barType, barTypes[bar]);
    return 1;
}

int VibrateOn(int on)
{
    vibrate = on;
    return 1;
}

void SetTransmitAimID(int on)
{
    aimID = on;
}

int GetTransmitAimID(void)
{
    return aimID;
}
