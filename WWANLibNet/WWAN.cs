/*
 * Wraps the native WWANLib.dll through P/Invoke for voice calls, SMS and RAS dial-up. The instance
 * methods pass their arguments straight through and return the native result unchanged. The
 * constructor creates an MCMessageWindow bound to this object. Initialize hands that window's
 * handle to the native library, and the window then converts incoming call and SMS messages into
 * the four events declared here. Those events only fire for messages that reach that window's
 * handle.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace WWANLibNet
{
    public delegate void IncommingCallDelegate();
    public delegate void EndCallDelegate();
    public delegate void ConnectedCallDelegate();
    public delegate void NewSMSDelegate(int nIndex);

    /// <summary>
    /// Each string is marshaled as a fixed inline character array of 32, 32 and 100 characters.
    /// This gives the struct a fixed size, and ReadMessage fills it by reference.
    /// </summary>
    public struct WWANRECVSMS
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szNumber;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szDateTime;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string szMessage;
    }

    public class WWAN
    {
        /// <summary>
        /// These are named result values for the int returns. The wrappers below pass results
        /// through without comparing them, so callers do any checks.
        /// </summary>
        public const int NCLASS_FUNCRESULT = 0;
        public const int RESULT_OK = 1;
        public const int RESULT_NOCARRIER = 2;
        public const int RESULT_ERROR = 3;
        public const int RESULT_NODIALTONE = 4;
        public const int RESULT_BUSY = 5;
        public const int RESULT_NOANSWER = 6;
        public const int RESULT_CALLABORTED = 7;
        public const int RESULT_CALLDROPPED = 8;
        public const int RESULT_RADIOOFF = 9;

        [DllImport("WWANLib.dll")]
        public extern static int WWAN_Initialize();

        [DllImport("WWANLib.dll")]
        public extern static int WWAN_InitializeNet(IntPtr hWnd);

        [DllImport("WWANLib.dll")]
        public extern static int WWAN_Deinitialize();

        /// <summary>
        /// The caller must give the StringBuilder enough capacity first, because the native side
        /// writes into its buffer.
        /// </summary>
        [DllImport("WWANLib.dll")]
        public extern static int WWAN_GetPhoneNumber(StringBuilder szPhoneNumber);

        [DllImport("WWANLib.dll")]
        public extern static int WWAN_MakeupCall(string szPhoneNumber);

        [DllImport("WWANLib.dll")]
        public extern static int WWAN_HangupCall();

        [DllImport("WWANLib.dll")]
        public extern static int WWAN_AnswerCall();

        [DllImport("WWANLib.dll")]
        public extern static int WWAN_SendMessage(string szDestNumber, string szMyNumber, string szMessage);

        [DllImport("WWANLib.dll")]
        public static extern int WWAN_ReadMessage(int nIndex, ref WWANRECVSMS newSMS);

        /// <summary>
        /// This takes its own window handle rather than msgWnd's, and MCMessageWindow does not
        /// handle RAS messages. The caller forwards those through HandleRasEvent instead.
        /// </summary>
        [DllImport("WWANLib.dll")]
        public extern static uint CallDialUp(IntPtr hwnd,
                                                string szPhoneNum, 
                                                string szUserName, 
                                                string szPassword,
                                                string szEntryName);

        [DllImport("WWANLib.dll")]
        public extern static uint CallGetRasState();

        [DllImport("WWANLib.dll")]
        public extern static bool CallHangUpRas();

        [DllImport("WWANLib.dll")]
        public extern static uint CallHandleRasEvent(int wParam,
                                                    int lParam,
                                                    StringBuilder NotiString);
        /// <summary>
        /// The message window exists from construction, but it receives nothing useful until
        /// Initialize passes its handle to the native library.
        /// </summary>
        public WWAN()
        {
            msgWnd = new MCMessageWindow(this);
        }

        private MCMessageWindow msgWnd;

        public event IncommingCallDelegate IncommingCallNoti;
        /// <summary>
        /// This is public so MCMessageWindow can call it. With no subscribers it does nothing.
        /// </summary>
        public void OnIncommingCall()
        {
            if (IncommingCallNoti != null)
            {
                IncommingCallNoti();
            }
        }

        public event EndCallDelegate EndCallNoti;
        public void OnEndCall()
        {
            if (EndCallNoti != null)
            {
                EndCallNoti();
            }
        }

        public event ConnectedCallDelegate ConnectedCallNoti;
        public void OnConnectedCall()
        {
            if (ConnectedCallNoti != null)
            {
                ConnectedCallNoti();
            }
        }

        public event NewSMSDelegate NewSMSNoti;
        /// <summary>
        /// This is raised from the nNewSMSIndex setter. Subclasses can override it to react before
        /// or instead of the event.
        /// </summary>
        protected virtual void OnNewSMS(int nIndex)
        {
            if (NewSMSNoti != null)
            {
                NewSMSNoti(nIndex);
            }
        }

        private int nSMSIndex;
        /// <summary>
        /// Every assignment raises NewSMSNoti, even when the value repeats and even when the
        /// assignment comes from outside MCMessageWindow.
        /// </summary>
        public int nNewSMSIndex
        {
            set
            {
                nSMSIndex = value;
                OnNewSMS(value);
            }
            get
            {
                return nSMSIndex;
            }
        }

        /// <summary>
        /// This uses WWAN_InitializeNet with the message window's handle. That is how call and SMS
        /// notifications get routed to this object.
        /// </summary>
        public int Initialize()
        {
            return WWAN_InitializeNet(msgWnd.Hwnd);
        }

        public int Deinitialize()
        {
            return WWAN_Deinitialize();
        }

        public int GetPhoneNumber(StringBuilder szPhoneNumber)
        {
            return WWAN_GetPhoneNumber(szPhoneNumber);
        }
        
        public int MakeupCall(string szPhoneNumber)
        {
            return WWAN_MakeupCall(szPhoneNumber);
        }

        public int HangupCall()
        {
            return WWAN_HangupCall();
        }

        public int AnswerCall()
        {
            return WWAN_AnswerCall();
        }

        public int SendMessage(string szDestNumber, string szMyNumber, string szMessage)
        {
            return WWAN_SendMessage(szDestNumber, szMyNumber, szMessage);
        }

        /// <summary>
        /// nIndex is normally the value delivered by NewSMSNoti. The native call fills newSMS in
        /// place.
        /// </summary>
        public int ReadMessage(int nIndex, ref WWANRECVSMS newSMS)
        {
            return WWAN_ReadMessage(nIndex, ref newSMS);
        }

        public uint DialUp(IntPtr hwnd,
                           string szPhoneNum,
                           string szUserName,
                           string szPassword,
                           string szEntryName)
        {
            return CallDialUp(hwnd, szPhoneNum, szUserName, szPassword, szEntryName);
        }
        public uint GetRasState()
        {
            return CallGetRasState();
        }

        public bool HangUpRas()
        {
            return CallHangUpRas();
        }
        /// <summary>
        /// The caller passes in the wParam and lParam from the RAS window message it received.
        /// NotiString needs preset capacity for the native text.
        /// </summary>
        public uint HandleRasEvent(int wParam,
                                           int lParam,
                                           StringBuilder NotiString)
        {
            return CallHandleRasEvent(wParam, lParam, NotiString);
        }
    }
}
