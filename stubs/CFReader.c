/* Stand-in for CFReader.dll, the driver of the RFID reader on a serial port, built into
 * libCFReader.so. The file named by CFREADER_INPUT holds on its first line the serial port the
 * reader is on (such as COM1:), and on each other line the UID of a tag in the reader's field; it
 * is read by RDR_DetectSerialPort and when the port is opened. Results of type byte are 1 for
 * success and 0 for failure; the reader's calls fail while the port is closed.
 * Settings start as below (DEFAULTS) and RDR_ResetReader puts them back.
 * Commands, for RDR_SendCommand and the calls beside it (their data is not used):
 *   SELECT   selects the next tag in the field, which then leaves the field, and answers its UID;
 *            "ERR NOTAG" when the field is empty
 *   VERSION  answers the reader's version
 *   LINES    answers the control lines RDR_CommExtFunction set, as "DTR=0 RTS=0"
 * Any other command answers "ERR COMMAND". While continuous receive is on, each RDR_GetData
 * answers the next tag in the field (empty when none is left) until an abort turns it off.
 * RDR_DESEncrypt and RDR_DESDecrypt: options bit 0 clear is single DES with an 8-byte key, set is
 * triple DES (encrypt-decrypt-encrypt) with a 16-byte key K1 K2, K1 again as the third key; ECB
 * over each whole 8-byte block of the data, a shorter tail copied unchanged.
 * RDR_DESFire answers the command byte in two hex digits, a space, and the UID of the tag the next
 * SELECT would take; "ERR NOTAG" when the field is empty. */
#define OPENSSL_SUPPRESS_DEPRECATED
#include <openssl/des.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define MAX_TAGS 256
#define REPLY_SIZE 514
#define DEBUG_SIZE 2048
#define VERSION "CFReader stand-in 1.0"
#define DEVICE_ID "STANDIN-0001"
#define CLRDTR 0x06
#define CLRRTS 0x04
#define SETDTR 0x05
#define SETRTS 0x03

typedef struct { int baudRate, protocol; } presetSettings;
typedef struct { int baudRate; unsigned char protocol, stationID; } readerConfig;

typedef struct {
    unsigned char protocol, contRcv, broadcast, highBaudrates, debugState, samTimeout, dtr, rts;
    int baudRate, timeout;
    readerConfig config;
} Settings;
#define DEFAULTS { .config = { .stationID = 1 } } /* station ID 1, every other setting 0 */
static Settings settings = DEFAULTS;

static char port[64], *tags[MAX_TAGS], reply[REPLY_SIZE], debugOutput[DEBUG_SIZE];
static int tagCount, nextTag, portOpen, asleep, resumed;
static unsigned char *firmware, binFlag, binProtocol;
static struct timespec timerStart;

static int readInput(void)
{
    char line[REPLY_SIZE], *path = getenv("CFREADER_INPUT");
    FILE *input;
    port[0] = 0;
    if (!path || !(input = fopen(path, "r")))
        return 0;
    for (int i = 0; i < tagCount; i++)
        free(tags[i]);
    tagCount = nextTag = 0;
    for (int first = 1; tagCount < MAX_TAGS && fgets(line, sizeof line, input); first = 0) {
        line[strcspn(line, " \r\n")] = 0;
        if (first)
            snprintf(port, sizeof port, "%.63s", line);
        else if (line[0])
            tags[tagCount++] = strdup(line);
    }
    fclose(input);
    return 1;
}

char *RDR_DetectSerialPort(char *buffer)
{
    readInput();
    return strcpy(buffer, port);
}

unsigned char RDR_OpenComm(const char *device, unsigned char autodetect, presetSettings *preset)
{
    if (!readInput() || !port[0] || strcmp(device, port) != 0)
        return 0;
    settings.baudRate = preset->baudRate;
    settings.protocol = preset->protocol;
    reply[0] = 0;
    return portOpen = 1;
}

unsigned char RDR_OpenSingle(const char *device, unsigned char autodetect, short knownReader, presetSettings *preset)
{
    return RDR_OpenComm(device, autodetect, preset);
}

void RDR_CloseComm(void)
{
    portOpen = 0;
}

void RDR_CommExtFunction(int function)
{
    if (function == CLRDTR || function == SETDTR)
        settings.dtr = function == SETDTR;
    if (function == CLRRTS || function == SETRTS)
        settings.rts = function == SETRTS;
}

void RDR_SleepComm(void)
{
    asleep = 1;
}

unsigned char RDR_WakeupComm(void)
{
    resumed = asleep;
    asleep = 0;
    return resumed;
}

unsigned char RDR_GetResumeState(void)
{
    return resumed;
}

void RDR_EmptyCommRcvBuffer(void)
{
    reply[0] = 0;
}

void RDR_AbortContinuousRead(void)
{
    settings.contRcv = 0;
}

void RDR_AbortContinuousReadExt(void)
{
    settings.contRcv = 0;
}

#define SETTING(name, field, type) \
    void RDR_Set##name(type value) { settings.field = value; } \
    type RDR_Get##name(void) { return settings.field; }

SETTING(CommProtocol, protocol, unsigned char)
SETTING(CommBaudRate, baudRate, int)
SETTING(CommContRcv, contRcv, unsigned char)
SETTING(CommTimeout, timeout, int)
SETTING(Broadcast, broadcast, unsigned char)
SETTING(HighBaudrates, highBaudrates, unsigned char)
SETTING(DebugOutputState, debugState, unsigned char)
SETTING(DESFireSAMTimeout, samTimeout, unsigned char)

void RDR_SetReaderConfig(readerConfig *config)
{
    settings.config = *config;
}

readerConfig RDR_GetReaderConfig(void)
{
    return settings.config;
}

unsigned char RDR_DetectReader(void)
{
    return portOpen;
}

unsigned char RDR_OpenReader(unsigned char id, short knownReader)
{
    return portOpen;
}

void RDR_CloseReader(void)
{
}

void RDR_ResetReader(void)
{
    if (portOpen)
        settings = (Settings)DEFAULTS;
}

static char *identity(char *buffer, const char *text)
{
    return strcpy(buffer, portOpen ? text : "");
}

char *RDR_GetReaderType(char *buffer)
{
    return identity(buffer, "CFReader stand-in");
}

char *RDR_GetDeviceID(char *buffer)
{
    return identity(buffer, DEVICE_ID);
}

char *RDR_GetDLLVersionStr(char *buffer)
{
    return identity(buffer, VERSION);
}

unsigned char RDR_GetStationID(void)
{
    return portOpen ? settings.config.stationID : 0;
}

static const char *commands[] = { "SELECT", "VERSION", "LINES" };

unsigned char RDR_IsCommandAvailable(const char *command)
{
    for (int i = 0; i < 3; i++)
        if (strcmp(command, commands[i]) == 0)
            return 1;
    return 0;
}

int RDR_SendCommand(const char *command, const char *data)
{
    if (!portOpen)
        return 0;
    if (strcmp(command, "SELECT") == 0)
        snprintf(reply, sizeof reply, "%s", nextTag < tagCount ? tags[nextTag++] : "ERR NOTAG");
    else if (strcmp(command, "VERSION") == 0)
        strcpy(reply, VERSION);
    else if (strcmp(command, "LINES") == 0)
        sprintf(reply, "DTR=%d RTS=%d", settings.dtr, settings.rts);
    else
        strcpy(reply, "ERR COMMAND");
    if (settings.debugState) {
        size_t used = strlen(debugOutput);
        snprintf(debugOutput + used, sizeof debugOutput - used, "> %s\n< %s\n", command, reply);
    }
    return 1;
}

char *RDR_GetData(char *buffer)
{
    if (portOpen && settings.contRcv)
        return strcpy(buffer, nextTag < tagCount ? tags[nextTag++] : "");
    strcpy(buffer, reply);
    reply[0] = 0;
    return buffer;
}

char *RDR_GetDataTimeout(char *buffer, int timeout)
{
    return RDR_GetData(buffer);
}

char *RDR_SendCommandGetData(const char *command, const char *data, char *buffer)
{
    RDR_SendCommand(command, data);
    return RDR_GetData(buffer);
}

char *RDR_SendCommandGetDataTimeout(const char *command, const char *data, char *buffer, int timeout)
{
    return RDR_SendCommandGetData(command, data, buffer);
}

char *RDR_GetDebugOutput(char *buffer)
{
    strcpy(buffer, debugOutput);
    debugOutput[0] = 0;
    return buffer;
}

void RDR_StartTimer(void)
{
    clock_gettime(CLOCK_MONOTONIC, &timerStart);
}

int RDR_GetTiming(void)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    return (now.tv_sec - timerStart.tv_sec) * 1000 + (now.tv_nsec - timerStart.tv_nsec) / 1000000;
}

void RDR_IntToFloat(float *dest, int src)
{
    *dest = (float)src;
}

/* binFlag: 1 while a loaded image waits to be applied; binProtocol: the option it was loaded with. */
unsigned char RDR_GetBinFlag(void)
{
    return binFlag;
}

unsigned char RDR_GetBinProtocol(void)
{
    return binProtocol;
}

int RDR_LoadFirmware(const char *data, int length, const char *password, unsigned char option)
{
    int kept = strnlen(data, length);
    free(firmware);
    firmware = malloc(kept + 1);
    memcpy(firmware, data, kept);
    binFlag = 1;
    binProtocol = option;
    return kept;
}

void RDR_InitUpdateFirmware(void)
{
}

unsigned char RDR_UpdateFirmware(void)
{
    if (!binFlag)
        return 0;
    binFlag = 0;
    return 1;
}

static char *des(unsigned char options, const unsigned char *key, const unsigned char *data, int length,
                 unsigned char *output, int encrypt)
{
    DES_cblock k1, k2;
    DES_key_schedule s1, s2;
    memcpy(k1, key, 8);
    DES_set_key_unchecked(&k1, &s1);
    if (options & 1) {
        memcpy(k2, key + 8, 8);
        DES_set_key_unchecked(&k2, &s2);
    }
    for (int i = 0; i + 8 <= length; i += 8)
        if (options & 1)
            DES_ecb3_encrypt((const_DES_cblock *)(data + i), (DES_cblock *)(output + i), &s1, &s2, &s1, encrypt);
        else
            DES_ecb_encrypt((const_DES_cblock *)(data + i), (DES_cblock *)(output + i), &s1, encrypt);
    memcpy(output + length / 8 * 8, data + length / 8 * 8, length % 8);
    return (char *)output;
}

char *RDR_DESEncrypt(unsigned char options, const unsigned char *key, const unsigned char *data, int length, unsigned char *output)
{
    return des(options, key, data, length, output, DES_ENCRYPT);
}

char *RDR_DESDecrypt(unsigned char options, const unsigned char *key, const unsigned char *data, int length, unsigned char *output)
{
    return des(options, key, data, length, output, DES_DECRYPT);
}

char *RDR_DESFire(unsigned char command, const char *data, char *output)
{
    if (!portOpen)
        output[0] = 0;
    else if (nextTag < tagCount)
        sprintf(output, "%02X %s", command, tags[nextTag]);
    else
        strcpy(output, "ERR NOTAG");
    return output;
}
