/*
 * Wraps the native KScanbar.dll scanner driver and turns its window messages into a managed event.
 * Most public methods forward their arguments to one matching native export, so settings
 * structures go out by ref and come back by out exactly as the driver handles them. The
 * constructor creates a ScanMessageWindow, a hidden window that receives both the scan-data
 * message and WM_HOTKEY; on scan data it calls OnScanDataMsg, which fetches the strings and raises
 * ScannerDataEvent. Hot keys registered on that window through RegHotKey start a read on one
 * message and, unless m_bSyncMode is set, cancel it on the matching ending message. Dispose tears
 * the window down, after which neither messages nor events arrive.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.WindowsCE.Forms;
using QuadaVik;

namespace KScanbarNet
{
    /// <summary>
    /// Signature of ScannerDataEvent handlers; sender is the ScannerControl whose window received
    /// the scan-data message.
    /// </summary>
    public delegate void ScannerDataDelegate(object sender, ScannerDataArgs e);

    public class ScannerControl : IDisposable
    {
        /// <summary>
        /// Backing delegate for ScannerDataEvent, invoked directly by OnScanDataMsg; it is null
        /// until the first handler is added and again once all are removed.
        /// </summary>
        private ScannerDataDelegate msgDelegate;
        /// <summary>
        /// Handlers are combined into msgDelegate and run in the order added, on the thread that
        /// constructed this object, because that thread owns the ScanMessageWindow whose WndProc
        /// raises the event.
        /// </summary>
        public event ScannerDataDelegate ScannerDataEvent
        {
            add { msgDelegate += value; }
            remove { msgDelegate -= value; }
        }

        /// <summary>
        /// Native driver imports; each public wrapper below forwards its arguments unchanged, so
        /// every structure's managed layout has to match what KScanbar.dll reads and writes.
        /// </summary>
        [DllImport("KScanbar.dll")]
        private static extern bool KScanOpen(int CommNumber, bool CommDetect, int BaudRate, bool BaudDetect, int ExFlags);
        [DllImport("KScanbar.dll")]
        private static extern bool KScanClose();
        [DllImport("KScanbar.dll")]
        private static extern IntPtr KScanGetVersionInfo();
        [DllImport("KScanbar.dll")]
        private static extern bool KScanRead();
        [DllImport("KScanbar.dll")]
        private static extern bool KScanReadCancel();
        [DllImport("KScanbar.dll")]
        private static extern IntPtr KScanGetLastErrorMsg();
        [DllImport("KScanbar.dll")]
        private static extern void SetReturn(int Type, IntPtr fnCallBack);
        [DllImport("KScanbar.dll")]
        private static extern bool KScanGetScanData(StringBuilder szBarData, StringBuilder szBarType);
        [DllImport("KScanbar.dll")]
        private static extern void SetBarCodeType(ref MCBarCodeType pBCT);
        [DllImport("KScanbar.dll")]
        private static extern void SetBarCodeTypeEx(ref MCBarCodeTypeEx pBCT);
        [DllImport("KScanbar.dll")]
        private static extern void SetReadOption(ref MCReadOption pRDO);
        [DllImport("KScanbar.dll")]
        private static extern void SetModuleOption(ref MCModuleOption pMDO);
        [DllImport("KScanbar.dll")]
        private static extern void GetBarCodeType(out MCBarCodeType pBCT);
        [DllImport("KScanbar.dll")]
        private static extern void GetBarCodeTypeEx(out MCBarCodeTypeEx pBCT);
        [DllImport("KScanbar.dll")]
        private static extern void GetReadOption(out MCReadOption pRDO);
        [DllImport("KScanbar.dll")]
        private static extern void GetModuleOption(out MCModuleOption pMDO);
        [DllImport("KScanbar.dll")]
        private static extern void SetScanContinue(int nContinue, bool bForever);
        /// <summary>
        /// EntryPoint keeps the export's own name free for the public VibrateOn wrapper.
        /// </summary>
        [DllImport("KScanbar.dll", EntryPoint = "VibrateOn")]
        private static extern bool _VibrateOn(bool On);
        [DllImport("KScanbar.dll")]
        private static extern void SetBarOption_UPCA(ref MCBarOption_UPCA pUpca);
        [DllImport("KScanbar.dll")]
        private static extern void SetBarOption_UPCE(ref MCBarOption_UPCE pUpce);
        [DllImport("KScanbar.dll")]
        private static extern void SetBarOption_EAN13(ref MCBarOption_EAN13 pEan13);
        [DllImport("KScanbar.dll")]
        private static extern void SetBarOption_EAN8(ref MCBarOption_EAN8 pEan8);
        [DllImport("KScanbar.dll")]
        private static extern void SetBarOption_CODE39(ref MCBarOption_CODE39 pCode39);
        [DllImport("KScanbar.dll")]
        private static extern void SetBarOption_CODE128(ref MCBarOption_CODE128 pCode128);
        [DllImport("KScanbar.dll")]
        private static extern void SetBarOption_CODE93(ref MCBarOption_CODE93 pCode93);
        [DllImport("KScanbar.dll")]
        private static extern void SetBarOption_CODE35(ref MCBarOption_CODE35 pCode35);
        [DllImport("KScanbar.dll")]
        private static extern void SetBarOption_CODE11(ref MCBarOption_CODE11 pCode11);
        [DllImport("KScanbar.dll")]
        private static extern void SetBarOption_I2OF5(ref MCBarOption_I2OF5 pI2of5);
        [DllImport("KScanbar.dll")]
        private static extern void SetBarOption_CODABAR(ref MCBarOption_CODABAR pCodabar);
        [DllImport("KScanbar.dll")]
        private static extern void SetBarOption_MSI(ref MCBarOption_MSI pMsi);
        [DllImport("KScanbar.dll")]
        private static extern void SetBarOption_PLESSEY(ref MCBarOption_PLESSEY pPlessey);
        [DllImport("KScanbar.dll")]
        private static extern void SetBarOption_GS1(ref MCBarOption_GS1 pGs1);
        [DllImport("KScanbar.dll")]
        private static extern void SetBarOption_TELEPEN(ref MCBarOption_TELEPEN pTelepen);        
        [DllImport("KScanbar.dll")]
        private static extern void GetBarOption_UPCA(out MCBarOption_UPCA pUpca);
        [DllImport("KScanbar.dll")]
        private static extern void GetBarOption_UPCE(out MCBarOption_UPCE pUpce);
        [DllImport("KScanbar.dll")]
        private static extern void GetBarOption_EAN13(out MCBarOption_EAN13 pEan13);
        [DllImport("KScanbar.dll")]
        private static extern void GetBarOption_EAN8(out MCBarOption_EAN8 pEan8);
        [DllImport("KScanbar.dll")]
        private static extern void GetBarOption_CODE39(out MCBarOption_CODE39 pCode39);
        [DllImport("KScanbar.dll")]
        private static extern void GetBarOption_CODE128(out MCBarOption_CODE128 pCode128);
        [DllImport("KScanbar.dll")]
        private static extern void GetBarOption_CODE93(out MCBarOption_CODE93 pCode93);
        [DllImport("KScanbar.dll")]
        private static extern void GetBarOption_CODE35(out MCBarOption_CODE35 pCode35);
        [DllImport("KScanbar.dll")]
        private static extern void GetBarOption_CODE11(out MCBarOption_CODE11 pCode11);
        [DllImport("KScanbar.dll")]
        private static extern void GetBarOption_I2OF5(out MCBarOption_I2OF5 pI2of5);
        [DllImport("KScanbar.dll")]
        private static extern void GetBarOption_CODABAR(out MCBarOption_CODABAR pCodabar);
        [DllImport("KScanbar.dll")]
        private static extern void GetBarOption_MSI(out MCBarOption_MSI pMsi);
        [DllImport("KScanbar.dll")]
        private static extern void GetBarOption_PLESSEY(out MCBarOption_PLESSEY pPlessey);
        [DllImport("KScanbar.dll")]
        private static extern void GetBarOption_GS1(out MCBarOption_GS1 pGs1);
        [DllImport("KScanbar.dll")]
        private static extern void GetBarOption_TELEPEN(out MCBarOption_TELEPEN pTelepen);        
        [DllImport("KScanbar.dll")]
        private static extern void SetTransmitAimID(bool bOn);
        [DllImport("KScanbar.dll")]
        private static extern Boolean GetTransmitAimID();

        /// <summary>
        /// Windows CE core hot-key calls; both return nonzero on success, which is what RegHotKey
        /// and UnRegHotKey test.
        /// </summary>
        [DllImport("coredll.dll")]
        private static extern uint RegisterHotKey(IntPtr hWnd, Int32 id, uint fsModifiers, uint vk);
        [DllImport("coredll.dll")]
        static extern uint UnregisterHotKey(IntPtr hWnd, Int32 id);
        
        /// <summary>
        /// Hidden window that owns every hot-key registration and receives scan-data messages;
        /// created once here and released only by Dispose.
        /// </summary>
        private ScanMessageWindow msgWinCall = null;

        public ScannerControl()
        {
            // The window belongs to the calling thread, so that thread's message loop must run for
            // hot keys and ScannerDataEvent to work.
            msgWinCall = new ScanMessageWindow(this);
        }

        /// <summary>
        /// Destroys the message window; hot keys still registered on it are left to UnRegHotKey.
        /// </summary>
        public void Dispose()
        {
            // After this no message reaches the window, so ScannerDataEvent stops firing and hot
            // keys stop starting reads; the driver session from ScanOpen is ended only through
            // ScanClose.
            msgWinCall.Dispose();
        }

        public bool ScanOpen()
        {
            // Fixed arguments: comm number 6, baud rate 230400, both detect flags off, no extra
            // flags; the driver's success flag is returned as is.
            return KScanOpen(6, false, 230400, false, 0);
        }

        public bool ScanClose()
        {
            return KScanClose();
        }

        // The driver returns its version and last error in buffers of its own: they are copied
        // here, and not freed.
        public string GetVersion()
        {
            // PtrToStringAuto reads the driver's buffer in the platform's default character set,
            // Unicode on Windows CE, and yields null for a zero pointer.
            return Marshal.PtrToStringAuto(KScanGetVersionInfo());
        }

        public bool ScanRead()
        {
            return KScanRead();
        }

        public bool ScanReadCancel()
        {
            return KScanReadCancel();
        }

        public string GetLastErrorMsg()
        {
            // Same copy as GetVersion, so a zero pointer from the driver also comes back as null.
            return Marshal.PtrToStringAuto(KScanGetLastErrorMsg());
        }
        public void SetReturnMode(int Type)
        {
            // Zero is forwarded as 0 and any other value becomes 2, so SetReturnMode(1) and
            // SetReturnMode(5) both select driver mode 2; no callback pointer is ever passed.
            if (Type == 0)
                SetReturn(0, IntPtr.Zero);
            else
                SetReturn(2, IntPtr.Zero);
        }
        /// <summary>
        /// Public form of the call OnScanDataMsg makes; the caller sizes both builders, and their
        /// capacities are the buffer sizes the driver receives.
        /// </summary>
        public bool GetScanData(StringBuilder szBarData, StringBuilder szBarType)
        {
            return KScanGetScanData(szBarData, szBarType);
        }

        /// <summary>
        /// The Set and Get wrappers from here to GetModule_Option pass each structure by reference:
        /// a Set sends the caller's values, and a Get overwrites the caller's variable with the
        /// driver's current settings.
        /// </summary>
        public void SetBarCode_Type(ref MCBarCodeType pBCT)
        {
            SetBarCodeType(ref pBCT);
        }

        public void SetBarCode_TypeEx(ref MCBarCodeTypeEx pBCT)
        {
            SetBarCodeTypeEx(ref pBCT);
        }

        public void SetRead_Option(ref MCReadOption pRDO)
        {
            SetReadOption(ref pRDO);
        }

        public void SetModule_Option(ref MCModuleOption pMDO)
        {
            SetModuleOption(ref pMDO);
        }

        public void GetBarCode_Type(out MCBarCodeType pBCT)
        {
            GetBarCodeType(out pBCT);
        }

        public void GetBarCode_TypeEx(out MCBarCodeTypeEx pBCT)
        {
            GetBarCodeTypeEx(out pBCT);
        }

        public void GetRead_Option(out MCReadOption pRDO)
        {
            GetReadOption(out pRDO);
        }

        public void GetModule_Option(out MCModuleOption pMDO)
        {
            GetModuleOption(out pMDO);
        }

        public void SetScan_Continue(int nContinue, bool bForever)
        {
            SetScanContinue(nContinue, bForever);
        }

        public void OnScanDataMsg(int nBardata, int nBarType)
        {
            // Capacities of 2711 characters for data and 32 for type are the buffer sizes the
            // driver is given for this scan.
            StringBuilder szBarData = new StringBuilder(2711);
            StringBuilder szBarType = new StringBuilder(32);
            KScanGetScanData(szBarData, szBarType);
            // After the call each builder holds the text up to its first null character, so a
            // shorter code yields a shorter string.
            ScannerDataArgs e = new ScannerDataArgs(szBarData.ToString(), szBarType.ToString());
            // With no handlers attached the data is still read from the driver and then dropped.
            if (msgDelegate != null)
            {
                msgDelegate(this, e);
            }
        }

        public bool VibrateOn(bool On)
        {
            return _VibrateOn(On);
        }

        /// <summary>
        /// One Set per symbology structure, following the same ref pass-through pattern as the
        /// general settings above.
        /// </summary>
        public void SetBarOptionUPCA(ref MCBarOption_UPCA pUpca)
        {
            SetBarOption_UPCA(ref pUpca);
        }

        public void SetBarOptionUPCE(ref MCBarOption_UPCE pUpce)
        {
            SetBarOption_UPCE(ref pUpce);
        }

        public void SetBarOptionEAN13(ref MCBarOption_EAN13 pEan13)
        {
            SetBarOption_EAN13(ref pEan13);
        }

        public void SetBarOptionEAN8(ref MCBarOption_EAN8 pEan8)
        {
            SetBarOption_EAN8(ref pEan8);
        }

        public void SetBarOptionCODE39(ref MCBarOption_CODE39 pCode39)
        {
            SetBarOption_CODE39(ref pCode39);
        }

        public void SetBarOptionCODE128(ref MCBarOption_CODE128 pCode128)
        {
            SetBarOption_CODE128(ref pCode128);
        }

        public void SetBarOptionCODE93(ref MCBarOption_CODE93 pCode93)
        {
            SetBarOption_CODE93(ref pCode93);
        }

        public void SetBarOptionCODE35(ref MCBarOption_CODE35 pCode35)
        {
            SetBarOption_CODE35(ref pCode35);
        }

        public void SetBarOptionCODE11(ref MCBarOption_CODE11 pCode11)
        {
            SetBarOption_CODE11(ref pCode11);
        }

        public void SetBarOptionI2OF5(ref MCBarOption_I2OF5 pI2of5)
        {
            SetBarOption_I2OF5(ref pI2of5);
        }

        public void SetBarOptionCODABAR(ref MCBarOption_CODABAR pCodabar)
        {
            SetBarOption_CODABAR(ref pCodabar);
        }

        public void SetBarOptionMSI(ref MCBarOption_MSI pMsi)
        {
            SetBarOption_MSI(ref pMsi);
        }

        public void SetBarOptionPLESSEY(ref MCBarOption_PLESSEY pPlessey)
        {
            SetBarOption_PLESSEY(ref pPlessey);
        }

        public void SetBarOptionGS1(ref MCBarOption_GS1 pGs1)
        {
            SetBarOption_GS1(ref pGs1);
        }

        public void SetBarOptionTELEPEN(ref MCBarOption_TELEPEN pTelepen)
        {
            SetBarOption_TELEPEN(ref pTelepen);
        }

        /// <summary>
        /// Each Get fills the out structure from the driver, replacing the caller's whole variable.
        /// </summary>
        public void GetBarOptionUPCA(out MCBarOption_UPCA pUpca)
        {
            GetBarOption_UPCA(out pUpca);
        }

        public void GetBarOptionUPCE(out MCBarOption_UPCE pUpce)
        {
            GetBarOption_UPCE(out pUpce);
        }

        public void GetBarOptionEAN13(out MCBarOption_EAN13 pEan13)
        {
            GetBarOption_EAN13(out pEan13);
        }

        public void GetBarOptionEAN8(out MCBarOption_EAN8 pEan8)
        {
            GetBarOption_EAN8(out pEan8);
        }

        public void GetBarOptionCODE39(out MCBarOption_CODE39 pCode39)
        {
            GetBarOption_CODE39(out pCode39);
        }

        public void GetBarOptionCODE128(out MCBarOption_CODE128 pCode128)
        {
            GetBarOption_CODE128(out pCode128);
        }

        public void GetBarOptionCODE93(out MCBarOption_CODE93 pCode93)
        {
            GetBarOption_CODE93(out pCode93);
        }

        public void GetBarOptionCODE35(out MCBarOption_CODE35 pCode35)
        {
            GetBarOption_CODE35(out pCode35);
        }

        public void GetBarOptionCODE11(out MCBarOption_CODE11 pCode11)
        {
            GetBarOption_CODE11(out pCode11);
        }

        public void GetBarOptionI2OF5(out MCBarOption_I2OF5 pI2of5)
        {
            GetBarOption_I2OF5(out pI2of5);
        }

        public void GetBarOptionCODABAR(out MCBarOption_CODABAR pCodabar)
        {
            GetBarOption_CODABAR(out pCodabar);
        }

        public void GetBarOptionMSI(out MCBarOption_MSI pMsi)
        {
            GetBarOption_MSI(out pMsi);
        }

        public void GetBarOptionPLESSEY(out MCBarOption_PLESSEY pPlessey)
        {
            GetBarOption_PLESSEY(out pPlessey);
        }

        public void GetBarOptionGS1(out MCBarOption_GS1 pGs1)
        {
            GetBarOption_GS1(out pGs1);
        }

        public void GetBarOptionTELEPEN(out MCBarOption_TELEPEN pTelepen)
        {
            GetBarOption_TELEPEN(out pTelepen);
        }

        /// <summary>
        /// Forwards the switch to the driver; Get_TransmitAimID reports whatever the driver
        /// currently holds.
        /// </summary>
        public void Set_TransmitAimID(bool bOn)
        {
            SetTransmitAimID(bOn);
        }

        public bool Get_TransmitAimID()
        {
            return GetTransmitAimID();
        }
        /// <summary>
        /// One flag shared by every hot key: the last successful RegHotKey sets it and any
        /// successful UnRegHotKey clears it; while true, WndProc skips the cancel. Example:
        /// RegHotKey(1, a, true) then RegHotKey(2, b, false) leaves it false for both keys.
        /// </summary>
        public bool m_bSyncMode;

        public bool RegHotKey(int id, uint vk, bool SyncMode)
        {
            bool fRetVal;

            // Registered on the hidden window's handle so WM_HOTKEY reaches
            // ScanMessageWindow.WndProc, which starts a read when the modifier word is 0 and ends
            // one when it equals this same 0x1000.
            if (RegisterHotKey(msgWinCall.Hwnd, id, 0x1000, vk) != 0)
            {
                // Only a successful registration changes the mode; on failure the previous value
                // is kept.
                m_bSyncMode = SyncMode;
                fRetVal = true;
            }
            else
            {
                fRetVal = false;
            }
            return fRetVal;
        }

        public bool UnRegHotKey(int id)
        {
            bool fRetVal;

            if (UnregisterHotKey(msgWinCall.Hwnd, id) != 0)
            {
                // Cleared even if other ids are still registered, so their ending messages cancel
                // reads again.
                m_bSyncMode = false;
                fRetVal = true;
            }
            else
            {
                fRetVal = false;
            }
            return fRetVal;
        }
    }


    /// <summary>
    /// Handles the scan-data message and WM_HOTKEY on behalf of the ScannerControl that created it,
    /// calling back into that container.
    /// </summary>
    class ScanMessageWindow : MessageWindow
    {
        /// <summary>
        /// Message number treated as scan-data arrival; its parameters are handed to OnScanDataMsg
        /// as ints.
        /// </summary>
        private const int WM_SCANDATA=0x815E;
        public const int WM_HOTKEY = 0x0312;

        /// <summary>
        /// True while no hot-key read is in progress; it makes start and end alternate, so a
        /// repeated start or an unmatched end is ignored.
        /// </summary>
        private bool bKeyFlag=true;
        private ScannerControl container;
        private int nModifiers;
        public ScanMessageWindow(ScannerControl container)
        {
            this.container = container;
        }
        protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message msg)
        {
            switch(msg.Msg)
            {
                case WM_HOTKEY:
                    // For WM_HOTKEY the low word of lParam carries the modifier flags matched
                    // below.
                    nModifiers=LoWord((int)msg.LParam);
                    // Trace: modifier word 0 with flag true calls ScanRead and clears the flag; a
                    // later 4096 (0x1000) with flag false cancels unless in sync mode, then sets
                    // the flag. The hot-key id in WParam is not checked, so every registered id
                    // acts alike.
                    if ((nModifiers==0)&&bKeyFlag==true)
                    {
                        container.ScanRead();
                        bKeyFlag=false;
                    }
                    if ((nModifiers==4096)&&bKeyFlag==false)
                    {
                        // In sync mode the read started by the first message keeps running after
                        // the ending message.
                        if (!container.m_bSyncMode)
                            container.ScanReadCancel();
                        bKeyFlag=true;
                    }
                    break;
                case WM_SCANDATA:
                    container.OnScanDataMsg((int)msg.WParam, (int)msg.LParam);
                    break;

                default:
                    break;
            }
            // Runs after the cases above for every message, handled or not, so default processing
            // always happens.
            base.WndProc(ref msg);
        }

        /// <summary>
        /// Keeps the low 16 bits: 0x00421000 gives 0x1000, which is 4096.
        /// </summary>
        private static int LoWord(int number)
        {
            return (number&0xFFFF);
        }
    }
}
