using Microsoft.WindowsCE.Forms;

namespace M3MobileImagerNet
{
    /// <summary>
    /// Hidden window that takes the driver's scan messages and passes them to its ScannerControl.
    /// </summary>
    public class ScanMessageWindow:MessageWindow
    {
        public const int WM_USER        = 0x0400;
        /// <summary>
        /// Literal ids, not WM_USER offsets; they must match the values the driver posts.
        /// </summary>
        public const int WM_SCAN_DATA   = 15558;             //    when PRITANEX Mobile Scanner detected Barcode 
        public const int WM_SCAN_TIMEOUT = 15560;             //    when PRITANEX Mobile Scanner detected Timeout

        ScannerControl container;

        // Override WndProc message processing function
        // Message window call scanner data or timeout events in here
        protected override void WndProc(ref Message msg)
        {
            // Runs on the thread that created the window, so event handlers run there too and can
            // touch UI made on that thread.
            switch (msg.Msg)
            {
                // when scanner detects a barcode
                // Take and display barcode data and barcode type
                case WM_SCAN_DATA:
                    container.OnScanDataMsg((int)msg.WParam, (int)msg.LParam);
                    break;

                // when scanner detects a timeout
                // Temporarilly disable Timeout While Reading Barcode
                case WM_SCAN_TIMEOUT:
                    container.OnScanTimeoutMsg();
                    break;
            }
            // Every message, handled or not, still goes on to the base handler.
            base.WndProc(ref msg);
        }

        public ScanMessageWindow(ScannerControl container)
        {
            this.container = container;
        }

        /// <summary>
        /// Leaves container null, so a scan message reaching this instance would throw.
        /// </summary>
        public ScanMessageWindow()
        {
        }
    }

    // ScannerTimeoutDelegate - timeout notification
    public delegate void ScannerTimeoutDelegate(object sender);
}
