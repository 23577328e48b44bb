/*
 * Uses one Scanner for decoding and a ScannerControl for notification. Once RegisterRecieveForm
 * has run, each ScanRead also raises ScannerDataEvent, or ScannerTimeoutEvent when nothing is
 * decoded. The camera runs its own Init, SetOption, Capture and Uninit cycle before Connect(false)
 * disconnects.
 */
using System;
using M3MobileImagerNet;

namespace M3MobileImagerExample
{
    /// <summary>
    /// Connects the imager, turns Code 39 off, decodes the symbols in front of it (M3IMAGER_INPUT)
    /// until a read times out, captures a picture with the camera, and disconnects.
    /// </summary>
    static class Program
    {
        static int Main()
        {
            Scanner scanner = new Scanner();
            if (!scanner.Connect(true))
            {
                Console.WriteLine("Connect failed");
                return 1;
            }
            Imager.IMAGER_VERSION_INFO info = new Imager.IMAGER_VERSION_INFO();
            scanner.GetInfo(ref info);
            Console.WriteLine("API " + info.tcAPIRev + ", decoder " + info.tcDecoderRev);
            scanner.SetEnableDisableSymbology(SYMID.ID_CODE39, false);

            ScannerControl control = new ScannerControl();
            control.ScannerDataEvent += (sender, e) =>
            {
                Scanner.EVENT_TYPE type = Scanner.EVENT_TYPE.BARCODE_EVENT;
                Scanner.DECODE_MSG result = new Scanner.DECODE_MSG();
                // Fetches the last decode from the scanner and overwrites type with the event
                // kind.
                scanner.GetScanResult(ref type, ref result);
                Console.WriteLine("ScannerDataEvent: " + (SYMID)result.chCodeID + " " + result.pchMessage);
            };
            control.ScannerTimeoutEvent += sender => Console.WriteLine("ScannerTimeoutEvent");
            control.RegisterRecieveForm();

            Scanner.DECODE_MSG msg = new Scanner.DECODE_MSG();
            // Each read waits up to 500 ms. The first read that decodes nothing ends the loop and
            // raises one timeout event.
            while (scanner.ScanRead(500, ref msg))
            {
            }

            Camera camera = new Camera();
            camera.Init(IntPtr.Zero, IntPtr.Zero);
            // nResolution 1 with no crop rectangle captures a 640 by 480 picture.
            camera.SetOption(new Camera.CAM_OPTION { nResolution = 1 });
            Console.WriteLine(camera.Capture("capture.bmp") ? "Captured capture.bmp" : "Capture failed");
            camera.Uninit();
            scanner.Connect(false);
            return 0;
        }
    }
}
