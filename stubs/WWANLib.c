/* Stand-in for WWANLib.dll, the cellular modem's driver, built into libWWANLib.so. The file named
 * by WWAN_INPUT, read at initialisation, holds a line "number N" (this SIM's own number), then
 * what the network brings once the modem starts, in order: "call N" (a call from N rings) and
 * "sms N TEXT" (an SMS from N). Call notices go to the window given to WWAN_InitializeNet as
 * WM_EXT_CALL_RECV (wParam 0 ended, 1 ringing, 2 connected), and each SMS, kept at the next index
 * from 0, as WM_EXT_SMS_RECV with that index. The RAS link's notices go to the window given to
 * CallDialUp as WM_RASDIALEVENT with wParam the RAS state. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define RESULT_OK 1
#define RESULT_ERROR 3
#define RESULT_BUSY 5
#define WM_EXT_SMS_RECV 32818
#define WM_EXT_CALL_RECV 32819
#define WM_RASDIALEVENT 0xCCCD
#define RASCS_CONNECTED 0x2000
#define RASCS_DISCONNECTED 0x2001
#define DIALUP_ERROR 1
#define MAX_SMS 256
#define CALL_ENDED 0
#define CALL_RINGING 1
#define CALL_CONNECTED 2

int PostMessageW(intptr_t hWnd, unsigned msg, intptr_t wParam, intptr_t lParam);

typedef struct { char szNumber[32], szDateTime[32], szMessage[100]; } WWANRECVSMS;

static char ownNumber[32];
static WWANRECVSMS messages[MAX_SMS];
static int messageCount, initialised, callState, rasConnected;
static intptr_t window, rasWindow;

static void setCallState(int state)
{
    callState = state;
    PostMessageW(window, WM_EXT_CALL_RECV, state, 0);
}

static void receiveSMS(const char *number, const char *text)
{
    time_t now = time(NULL);
    if (messageCount == MAX_SMS)
        return;
    snprintf(messages[messageCount].szNumber, 32, "%s", number);
    strftime(messages[messageCount].szDateTime, 32, "%Y/%m/%d %H:%M:%S", localtime(&now));
    snprintf(messages[messageCount].szMessage, 100, "%s", text);
    messageCount++;
    PostMessageW(window, WM_EXT_SMS_RECV, messageCount - 1, 0);
}

int WWAN_InitializeNet(intptr_t hWnd)
{
    char line[256], number[32], *path = getenv("WWAN_INPUT");
    int used;
    FILE *input;
    if (!path || !(input = fopen(path, "r")))
        return RESULT_ERROR;
    if (!fgets(line, sizeof line, input) || sscanf(line, "number %31s", ownNumber) != 1) {
        fclose(input);
        return RESULT_ERROR;
    }
    window = hWnd;
    initialised = 1;
    messageCount = callState = 0;
    while (fgets(line, sizeof line, input)) {
        line[strcspn(line, "\r\n")] = 0;
        used = 0;
        if (sscanf(line, "call %31s", number) == 1)
            setCallState(CALL_RINGING);
        else if (sscanf(line, "sms %31s %n", number, &used) == 1 && used)
            receiveSMS(number, line + used);
    }
    fclose(input);
    return RESULT_OK;
}

int WWAN_Initialize(void)
{
    return WWAN_InitializeNet(0);
}

int WWAN_Deinitialize(void)
{
    initialised = callState = 0;
    return RESULT_OK;
}

int WWAN_GetPhoneNumber(char *number)
{
    strcpy(number, ownNumber);
    return RESULT_OK;
}

int WWAN_MakeupCall(const char *number)
{
    if (!number[0])
        return RESULT_ERROR;
    if (strcmp(number, ownNumber) == 0 || callState != CALL_ENDED)
        return RESULT_BUSY;
    setCallState(CALL_CONNECTED);
    return RESULT_OK;
}

int WWAN_AnswerCall(void)
{
    if (callState != CALL_RINGING)
        return RESULT_ERROR;
    setCallState(CALL_CONNECTED);
    return RESULT_OK;
}

int WWAN_HangupCall(void)
{
    if (callState == CALL_ENDED)
        return RESULT_ERROR;
    setCallState(CALL_ENDED);
    return RESULT_OK;
}

int WWAN_SendMessage(const char *destNumber, const char *myNumber, const char *message)
{
    if (!destNumber[0])
        return RESULT_ERROR;
    if (strcmp(destNumber, ownNumber) == 0)
        receiveSMS(ownNumber, message);
    return RESULT_OK;
}

int WWAN_ReadMessage(int index, WWANRECVSMS *sms)
{
    if (index < 0 || index >= messageCount)
        return RESULT_ERROR;
    *sms = messages[index];
    return RESULT_OK;
}

unsigned CallDialUp(intptr_t hWnd, const char *phoneNumber, const char *userName, const char *password,
                    const char *entryName)
{
    if (!initialised || !phoneNumber[0])
        return DIALUP_ERROR;
    rasWindow = hWnd;
    rasConnected = 1;
    PostMessageW(rasWindow, WM_RASDIALEVENT, RASCS_CONNECTED, 0);
    return 0;
}

unsigned CallGetRasState(void)
{
    return rasConnected ? RASCS_CONNECTED : RASCS_DISCONNECTED;
}

int CallHangUpRas(void)
{
    if (!rasConnected)
        return 0;
    rasConnected = 0;
    PostMessageW(rasWindow, WM_RASDIALEVENT, RASCS_DISCONNECTED, 0);
    return 1;
}

unsigned CallHandleRasEvent(int wParam, int lParam, char *text)
{
    if (wParam == RASCS_CONNECTED)
        strcpy(text, "Connected");
    else if (wParam == RASCS_DISCONNECTED)
        strcpy(text, "Disconnected");
    else
        sprintf(text, "%d", wParam);
    return wParam;
}
