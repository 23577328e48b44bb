/* Stand-in for M3MobileImager.dll, the 2D imager's and camera's driver, built into
 * libM3MobileImager.so. What the imager sees comes from the file named by M3IMAGER_INPUT, read at
 * Connect(true): one symbol a line, "SYMID DATA" (SYMID a member name of the SYMID enum such as
 * ID_QR, DATA the rest of the line), in the order they come before the imager. Every call but
 * ScanRegisterWindow fails while not connected. Each symbology keeps its flags and lengths; it is
 * enabled when its nFlags holds SYM_ENABLE. Defaults, set at Connect(true): nFlags SYM_ENABLE and
 * lengths 0; OCR disabled, left to right, empty strings; decode centering window off and empty;
 * every other setting 0. Capture writes a blank 24-bit BMP of the cropped size, or of the
 * nResolution size when the crop is empty. */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define WM_SCAN_DATA 15558
#define WM_SCAN_TIMEOUT 15560
#define SYM_ENABLE 0x00000001
#define ID_OCR 15
#define ID_ALL 100
#define SETUP_DEFAULT 0
#define BARCODE_EVENT 0
#define MAX_SYMBOLS 1024
#define VERSION "M3MobileImager stand-in 1.0"

int PostMessageW(intptr_t hWnd, unsigned msg, intptr_t wParam, intptr_t lParam);

/* The SYMID enum, in its order. */
static const char *symNames[] = {
    "ID_AZTEC", "ID_MESA", "ID_CODABAR", "ID_CODE11", "ID_CODE128", "ID_CODE39", "ID_CODE49",
    "ID_CODE93", "ID_COMPOSITE", "ID_DATAMATRIX", "ID_EAN8", "ID_EAN13", "ID_INT25", "ID_MAXICODE",
    "ID_MICROPDF", "ID_OCR", "ID_PDF417", "ID_POSTNET", "ID_QR", "ID_RSS", "ID_UPCA", "ID_UPCE0",
    "ID_UPCE1", "ID_ISBT", "ID_BPO", "ID_CANPOST", "ID_AUSPOST", "ID_IATA25", "ID_CODABLOCK",
    "ID_JAPOST", "ID_PLANET", "ID_DUTCHPOST", "ID_MSI", "ID_TLCODE39", "ID_TRIOPTIC", "ID_CODE32",
    "ID_STRT25", "ID_MATRIX25", "ID_PLESSEY", "ID_CHINAPOST", "ID_KOREAPOST", "ID_TELEPEN",
    "ID_CODE16K", "ID_POSICODE", "ID_COUPONCODE", "ID_USPS4CB", "ID_IDTAG", "ID_GS1_128",
    "ID_GEN_CODE128"
};
#define SYM_COUNT (int)(sizeof symNames / sizeof *symNames)

typedef struct { int nFlags; } SymFlagsOnly;
typedef struct { int nFlags, nMinLen, nMaxLen; } SymFlagsRange;
typedef struct {
    int ocrMode, ocrDirection;
    char tcTemplate[256], tcGroupG[256], tcGroupH[256], tcCheckChar[64];
} SymCodeOCR;
typedef struct { int left, top, right, bottom; } RECT;
typedef struct {
    int dwStructSize;
    char pchMessage[4096];
    unsigned short chCodeID, chSymLetter, chSymModifier;
    int nLength;
} DECODE_MSG;
typedef struct {
    char tcAPIRev[128], tcDecoderRev[128], tcScanDriverRev[128], tcEtcInfo[1000];
    int dwFirmwareVersion, dwFirmwareCksum, dwEngineId;
} IMAGER_VERSION_INFO;
typedef struct {
    int nTop, nLeft, nRight, nBottom;
    short nSaveFormat;
    int nJpegQuality, nWhiteValue, nResolution, bInvert;
} CAM_OPTION;

static const SymFlagsRange defaultSymbol = { SYM_ENABLE, 0, 0 };
static const SymCodeOCR defaultOCR;
static SymFlagsRange symbols[SYM_COUNT];
static SymCodeOCR ocr;

static int inputIds[MAX_SYMBOLS], inputCount, nextInput;
static char *inputDatas[MAX_SYMBOLS];
static DECODE_MSG lastMsg;
static int hasLast, lastEvent;
static intptr_t scanWindow;
static int connected, aimer, lights, lightsMode, vibrate, scanLed, multiDecode;
static int centering, camInitialised, previewing;
static const RECT noWindow;
static RECT centeringWindow;
static CAM_OPTION camOption;
static int waiting, cancelled;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t cancel = PTHREAD_COND_INITIALIZER;

static int symId(const char *name)
{
    for (int i = 0; i < SYM_COUNT; i++)
        if (strcmp(symNames[i], name) == 0)
            return i;
    return -1;
}

int Connect(int on)
{
    char line[4200], *path = getenv("M3IMAGER_INPUT");
    FILE *input;
    connected = 0;
    if (!on)
        return 1;
    if (!path || !(input = fopen(path, "r")))
        return 0;
    for (int i = 0; i < inputCount; i++)
        free(inputDatas[i]);
    inputCount = nextInput = hasLast = 0;
    while (inputCount < MAX_SYMBOLS && fgets(line, sizeof line, input)) {
        char *name = strtok(line, " \r\n"), *data = strtok(NULL, "\r\n");
        if (!name || symId(name) < 0)
            continue;
        inputIds[inputCount] = symId(name);
        inputDatas[inputCount++] = strndup(data ? data : "", sizeof lastMsg.pchMessage - 1);
    }
    fclose(input);
    for (int i = 0; i < SYM_COUNT; i++)
        symbols[i] = defaultSymbol;
    ocr = defaultOCR;
    aimer = lights = lightsMode = vibrate = scanLed = multiDecode = centering = 0;
    camInitialised = previewing = 0;
    centeringWindow = noWindow;
    memset(&camOption, 0, sizeof camOption);
    connected = 1;
    return 1;
}

int GetInfo(IMAGER_VERSION_INFO *info)
{
    if (!connected)
        return 0;
    memset(info, 0, sizeof *info);
    strcpy(info->tcAPIRev, VERSION);
    strcpy(info->tcDecoderRev, VERSION);
    strcpy(info->tcScanDriverRev, VERSION);
    return 1;
}

#define STORE(function, variable) \
    int function(int value) { if (!connected) return 0; variable = value; return 1; }

STORE(AimerOn, aimer)
STORE(LightsOn, lights)
STORE(SetScanningLightsMode, lightsMode)
STORE(VibrateOn, vibrate)
STORE(ScanLed, scanLed)
STORE(MultiDecodeModeEnable, multiDecode)

void ScanRegisterWindow(intptr_t hWnd)
{
    scanWindow = hWnd;
}

int ScanRead(int dwTimeout, DECODE_MSG *msg)
{
    struct timespec until;
    if (!connected)
        return 0;
    while (nextInput < inputCount && !(symbols[inputIds[nextInput]].nFlags & SYM_ENABLE))
        nextInput++;
    if (nextInput < inputCount) {
        memset(msg, 0, sizeof *msg);
        msg->dwStructSize = sizeof *msg;
        strcpy(msg->pchMessage, inputDatas[nextInput]);
        msg->nLength = strlen(msg->pchMessage);
        msg->chCodeID = inputIds[nextInput++];
        lastMsg = *msg;
        lastEvent = BARCODE_EVENT;
        hasLast = 1;
        PostMessageW(scanWindow, WM_SCAN_DATA, 0, 0);
        return 1;
    }
    clock_gettime(CLOCK_REALTIME, &until);
    until.tv_sec += dwTimeout / 1000;
    until.tv_nsec += (long)(dwTimeout % 1000) * 1000000;
    if (until.tv_nsec >= 1000000000) {
        until.tv_sec++;
        until.tv_nsec -= 1000000000;
    }
    pthread_mutex_lock(&lock);
    waiting = 1;
    cancelled = 0;
    while (!cancelled && pthread_cond_timedwait(&cancel, &lock, &until) != ETIMEDOUT)
        ;
    waiting = 0;
    pthread_mutex_unlock(&lock);
    PostMessageW(scanWindow, WM_SCAN_TIMEOUT, 0, 0);
    return 0;
}

int CancelIO(void)
{
    int wasWaiting;
    pthread_mutex_lock(&lock);
    wasWaiting = waiting;
    cancelled = 1;
    pthread_cond_signal(&cancel);
    pthread_mutex_unlock(&lock);
    return wasWaiting;
}

int GetScanResultNet(int *eventType, DECODE_MSG *msg)
{
    if (!connected || !hasLast)
        return 0;
    *eventType = lastEvent;
    *msg = lastMsg;
    return 1;
}

static int validId(int id)
{
    return connected && id >= 0 && id < SYM_COUNT;
}

int DefaultSymbology(int id)
{
    if (connected && id == ID_ALL) {
        for (int i = 0; i < SYM_COUNT; i++)
            DefaultSymbology(i);
        return 1;
    }
    if (!validId(id))
        return 0;
    symbols[id] = defaultSymbol;
    if (id == ID_OCR)
        ocr = defaultOCR;
    return 1;
}

int SetEnableDisableSymbology(int id, int enable)
{
    if (connected && id == ID_ALL) {
        for (int i = 0; i < SYM_COUNT; i++)
            SetEnableDisableSymbology(i, enable);
        return 1;
    }
    if (!validId(id))
        return 0;
    symbols[id].nFlags = enable ? symbols[id].nFlags | SYM_ENABLE : symbols[id].nFlags & ~SYM_ENABLE;
    return 1;
}

static const SymFlagsRange *symbolSetup(int st, int id)
{
    return st == SETUP_DEFAULT ? &defaultSymbol : &symbols[id];
}

int GetEnableDisableSymbology(int st, int id, int *enable)
{
    if (!validId(id))
        return 0;
    *enable = (symbolSetup(st, id)->nFlags & SYM_ENABLE) != 0;
    return 1;
}

int ReadSymbologyFlagsOnlyConfig(int st, int id, SymFlagsOnly *config)
{
    if (!validId(id))
        return 0;
    config->nFlags = symbolSetup(st, id)->nFlags;
    return 1;
}

int ReadSymbologyFlagsRangeConfig(int st, int id, SymFlagsRange *config)
{
    if (!validId(id))
        return 0;
    *config = *symbolSetup(st, id);
    return 1;
}

int ReadSymbologyOCRConfig(int st, SymCodeOCR *config)
{
    if (!connected)
        return 0;
    *config = st == SETUP_DEFAULT ? defaultOCR : ocr;
    return 1;
}

int WriteSymbologyFlagsOnlyConfig(int id, SymFlagsOnly config)
{
    if (!validId(id))
        return 0;
    symbols[id].nFlags = config.nFlags;
    return 1;
}

int WriteSymbologyFlagsRangeConfig(int id, SymFlagsRange config)
{
    if (!validId(id))
        return 0;
    symbols[id] = config;
    return 1;
}

int WriteSymbologyOCRConfig(SymCodeOCR config)
{
    if (!connected)
        return 0;
    ocr = config;
    return 1;
}

int SetDecodeCenteringWindow(int enable, RECT *window)
{
    if (!connected)
        return 0;
    centering = enable;
    centeringWindow = *window;
    return 1;
}

int GetDecodeCenteringWindow(int st, int *enable, RECT *window)
{
    if (!connected)
        return 0;
    *enable = st == SETUP_DEFAULT ? 0 : centering;
    *window = st == SETUP_DEFAULT ? noWindow : centeringWindow;
    return 1;
}

int CamInit(intptr_t hMainWnd, intptr_t hPictureWnd)
{
    return camInitialised = connected;
}

int CamUninit(void)
{
    if (!connected || !camInitialised)
        return 0;
    camInitialised = previewing = 0;
    return 1;
}

int PreviewStart(void)
{
    return previewing = connected && camInitialised;
}

int PreviewStop(void)
{
    if (!connected || !camInitialised)
        return 0;
    previewing = 0;
    return 1;
}

int CamGetOption(CAM_OPTION *option)
{
    if (!connected)
        return 0;
    *option = camOption;
    return 1;
}

int CamSetOption(CAM_OPTION option)
{
    if (!connected)
        return 0;
    camOption = option;
    return 1;
}

static void put(unsigned char *at, unsigned value, int bytes)
{
    for (int i = 0; i < bytes; i++)
        at[i] = value >> (8 * i);
}

int Capture(const char *path)
{
    int width = camOption.nRight - camOption.nLeft, height = camOption.nBottom - camOption.nTop;
    unsigned char header[54] = { 'B', 'M' }, *row;
    FILE *file;
    if (!connected || !camInitialised || !(file = fopen(path, "wb")))
        return 0;
    if (width <= 0 || height <= 0) {
        width = camOption.nResolution == 1 ? 640 : 1500;
        height = camOption.nResolution == 1 ? 480 : 1125;
    }
    int rowSize = (width * 3 + 3) & ~3;
    put(header + 2, 54 + rowSize * height, 4);
    put(header + 10, 54, 4);
    put(header + 14, 40, 4);
    put(header + 18, width, 4);
    put(header + 22, height, 4);
    put(header + 26, 1, 2);
    put(header + 28, 24, 2);
    put(header + 34, rowSize * height, 4);
    fwrite(header, 1, sizeof header, file);
    row = calloc(1, rowSize);
    for (int y = 0; y < height; y++)
        fwrite(row, 1, rowSize, file);
    free(row);
    return fclose(file) == 0;
}
