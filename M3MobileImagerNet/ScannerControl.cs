using System;
using System.Runtime.InteropServices;
using M3MobileImagerNet;

namespace M3MobileImagerNet
{
    /// <summary>
    /// Turns native scan window messages into .NET events through a hidden message window it owns.
    /// </summary>
    public class ScannerControl
    {
        // Message Receiving Form
        private ScanMessageWindow msgWinCall;
        [DllImport("M3MobileImager.dll", EntryPoint = "ScanRegisterWindow")]
        extern static void _ScanRegisterWindow(IntPtr hWnd); 

        /// <summary>
        /// Must run before scanning for WM_SCAN_DATA and WM_SCAN_TIMEOUT to reach this object; the
        /// window lives as long as this instance.
        /// </summary>
        public void RegisterRecieveForm()
        {
            _ScanRegisterWindow(msgWinCall.Hwnd);
        }


        // Scanner Delegate - Event trail when see barcode data in WM_SCAN_DATA
        public event ScannerDataDelegate ScannerDataEvent;
        // Scanner Delegate - Event trail when recieve timeout WM_SCAN_TIMEOUT
        public event ScannerTimeoutDelegate ScannerTimeoutEvent;


        // Invoke event ScannerDataEvent in WM_SCAN_DATA
        public void OnScanDataMsg(int nBardata, int nBarType)
        {
            // Raw wParam and lParam are not copied into the args, so handlers must fetch the data
            // themselves, for example with GetScanResult.
            ScannerDataArgs args = new ScannerDataArgs();

            // Skipped when there are no subscribers, so a message with no handler is dropped.
            if(ScannerDataEvent != null)
            {
                ScannerDataEvent(this, args);
            }
        }

        // Invoke event ScannerTimeoutEvent in WM_SCAN_TIMEOUT
        public void OnScanTimeoutMsg()
        {
            if (ScannerTimeoutEvent != null)
            {
                ScannerTimeoutEvent(this);
            }
        }

        // ScannerControl Constructor.
        public ScannerControl()
        {
            // The window is created at once, so RegisterRecieveForm can use its handle right away.
            msgWinCall = new ScanMessageWindow(this);
        }

    }

    // ScannerDataDelegate - Notification of 
    public delegate void ScannerDataDelegate(object sender, ScannerDataArgs e);
    public class ScannerDataArgs : EventArgs
    {
    }  
}
