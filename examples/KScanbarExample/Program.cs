/*
 * Drives the laser scanner through ScannerControl, which reports each decoded barcode only through
 * ScannerDataEvent. The handler is attached before ScanOpen and prints the bar type and data.
 * Symbologies and the read option are set before any read, and the hotkey is unregistered before
 * ScanClose.
 */
using System;
using System.Runtime.InteropServices;
using KScanbarNet;
using QuadaVik;

namespace KScanbarExample
{
    /// <summary>
    /// Opens the laser scanner, sets the symbologies and a read option, reads the barcodes in front
    /// of it (KSCANBAR_INPUT), then reads with the trigger key, and closes.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The hotkey id and its virtual-key code. KEYEVENTF_KEYUP flags a key release for
        /// keybd_event.
        /// </summary>
        const int TriggerKeyId = 1;
        const byte TriggerKey = 0x77;
        const uint KEYEVENTF_KEYUP = 2;

        [DllImport("coredll.dll")]
        static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        static int Main()
        {
            ScannerControl scanner = new ScannerControl();
            scanner.ScannerDataEvent += (sender, e) => Console.WriteLine(e.BarType + ": " + e.BarData);
            if (!scanner.ScanOpen())
            {
                Console.WriteLine("ScanOpen failed: " + scanner.GetLastErrorMsg());
                return 1;
            }
            Console.WriteLine(scanner.GetVersion());

            MCBarCodeType types = new MCBarCodeType { bMC_UPCA = true, bMC_EAN13 = true, bMC_EAN8 = true, bMC_CODE39 = true, bMC_CODE128 = true };
            scanner.SetBarCode_Type(ref types);
            MCReadOption option = new MCReadOption(true, false, true, false);
            scanner.SetRead_Option(ref option);

            Console.WriteLine("ScanRead:");
            scanner.ScanRead();
            Console.WriteLine("ScanRead, two at a time:");
            scanner.SetScan_Continue(2, false);
            scanner.ScanRead();

            Console.WriteLine("Trigger key pressed and released:");
            scanner.RegHotKey(TriggerKeyId, TriggerKey, false);
            // Sends a press and then a release of that key, so the registered hotkey starts a read
            // with no physical button.
            keybd_event(TriggerKey, 0, 0, UIntPtr.Zero);
            keybd_event(TriggerKey, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
            scanner.UnRegHotKey(TriggerKeyId);

            scanner.ScanClose();
            return 0;
        }
    }
}
