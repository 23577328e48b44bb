/*
 * Tests Scanner, ScannerControl and Camera against three scripted symbols, a QR code, an EAN-13
 * and a Code 39, delivered in that order. Scanner calls fail until Connect(true) and again after
 * Connect(false). When the script is used up, ScanRead waits out its timeout and fails, and it
 * skips disabled symbologies. Each test gets a fresh Scanner and msg, and Dispose disconnects.
 * Read formats the next result, or gives none on a failed read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using M3MobileImagerNet;
using Xunit;

public class ImagerTests : IDisposable
{
    private readonly Scanner scanner = new Scanner();
    private Scanner.DECODE_MSG msg = new Scanner.DECODE_MSG();

    public ImagerTests()
    {
        Input.Write("M3IMAGER_INPUT", "ID_QR hello imager", "ID_EAN13 4006381333931", "ID_CODE39 ABC");
    }

    public void Dispose()
    {
        scanner.Connect(false);
    }

    private string Read()
    {
        // Casting chCodeID to SYMID prints the symbology name, e.g. ID_QR hello imager. Each read
        // waits at most 100 ms.
        return scanner.ScanRead(100, ref msg) ? (SYMID)msg.chCodeID + " " + msg.pchMessage : "none";
    }

    [Fact]
    public void ConnectInfoLightsAndVibrateFailWhileNotConnected()
    {
        Imager.IMAGER_VERSION_INFO info = new Imager.IMAGER_VERSION_INFO();
        // Info, aimer, lights, vibration and LED all fail while disconnected and succeed once
        // connected.
        Assert.False(scanner.GetInfo(ref info));
        Assert.False(scanner.AimerOn(true));
        Assert.False(scanner.LightsOn(true));
        Assert.False(scanner.SetScanningLightsMode(ScanIlluminat.SCAN_ILLUM_AIMER_ON));
        Assert.False(scanner.VibrateOn(true));
        Assert.False(scanner.ScanLed(true));
        Assert.True(scanner.Connect(true));
        Assert.True(scanner.GetInfo(ref info));
        Assert.Equal("M3MobileImager stand-in 1.0", info.tcAPIRev);
        Assert.True(scanner.AimerOn(true));
        Assert.True(scanner.LightsOn(false));
        Assert.True(scanner.SetScanningLightsMode(ScanIlluminat.SCAN_AIMER_ONLY_ON));
        Assert.True(scanner.VibrateOn(true));
        Assert.True(scanner.ScanLed(true));
        // After Connect(false) they fail again, and a missing M3IMAGER_INPUT path makes Connect
        // fail.
        Assert.True(scanner.Connect(false));
        Assert.False(scanner.AimerOn(true));
        Environment.SetEnvironmentVariable("M3IMAGER_INPUT", "/nonexistent");
        Assert.False(scanner.Connect(true));
    }

    [Fact]
    public async Task ScanReadDecodesInOrderTimesOutAndCancels()
    {
        // ScanRead fails while disconnected.
        Assert.False(scanner.ScanRead(0, ref msg));
        Assert.True(scanner.Connect(true));
        Assert.Equal("ID_QR hello imager", Read());
        // nLength counts the message characters: hello imager is 12.
        Assert.Equal(12, msg.nLength);
        Assert.Equal("ID_EAN13 4006381333931", Read());
        Assert.Equal("ID_CODE39 ABC", Read());
        // type starts as TRIGGER_EVENT, so the check proves GetScanResult overwrites it. The last
        // result is still the Code 39 read.
        Scanner.EVENT_TYPE type = Scanner.EVENT_TYPE.TRIGGER_EVENT;
        Scanner.DECODE_MSG last = new Scanner.DECODE_MSG();
        Assert.True(scanner.GetScanResult(ref type, ref last));
        Assert.Equal(Scanner.EVENT_TYPE.BARCODE_EVENT, type);
        Assert.Equal("ABC", last.pchMessage);

        // With the script used up, Read waits out its 100 ms timeout before failing, so at least
        // 90 ms pass. The 2000 ms bound allows for a slow machine.
        Stopwatch watch = Stopwatch.StartNew();
        Assert.Equal("none", Read());
        Assert.InRange(watch.ElapsedMilliseconds, 90, 2000);
        // CancelIO returns false when no read is pending.
        Assert.False(scanner.CancelIO());
        watch.Restart();
        // Starts a 20-second read on another thread and retries CancelIO until it reports a
        // pending read cancelled. That read must then return false well within its timeout.
        Task<bool> waiting = Task.Run(() => { Scanner.DECODE_MSG m = new Scanner.DECODE_MSG(); return scanner.ScanRead(20000, ref m); });
        while (!scanner.CancelIO())
            Thread.Sleep(10);
        Assert.False(await waiting);
        Assert.InRange(watch.ElapsedMilliseconds, 0, 10000);
    }

    [Fact]
    public void ScannerControlRaisesDataAndTimeoutEvents()
    {
        // Runs with no synchronization context, and the counts are expected to be current as soon
        // as each Read returns.
        SynchronizationContext.SetSynchronizationContext(null);
        ScannerControl control = new ScannerControl();
        int decoded = 0, timeouts = 0;
        control.ScannerDataEvent += (sender, e) => decoded++;
        control.ScannerTimeoutEvent += sender => timeouts++;
        control.RegisterRecieveForm();
        Assert.True(scanner.Connect(true));
        // The QR and EAN-13 reads raise two data events and no timeout.
        Read();
        Read();
        Assert.Equal(2, decoded);
        Assert.Equal(0, timeouts);
        // The Code 39 read adds a data event. The fourth read, with nothing left, adds one timeout
        // event.
        Read();
        Read();
        Assert.Equal(3, decoded);
        Assert.Equal(1, timeouts);
    }

    [Fact]
    public void SymbologyConfigurationIsWrittenReadBackAndReset()
    {
        Assert.True(scanner.Connect(true));
        bool enabled = true;
        // Disabling EAN-13 changes only the current setup. SETUP_DEFAULT still reports it enabled,
        // and Read skips the EAN-13 symbol.
        Assert.True(scanner.SetEnableDisableSymbology(SYMID.ID_EAN13, false));
        Assert.True(scanner.GetEnableDisableSymbology(SetupType.SETUP_CURRENT, SYMID.ID_EAN13, ref enabled));
        Assert.False(enabled);
        Assert.True(scanner.GetEnableDisableSymbology(SetupType.SETUP_DEFAULT, SYMID.ID_EAN13, ref enabled));
        Assert.True(enabled);
        Assert.Equal("ID_QR hello imager", Read());
        Assert.Equal("ID_CODE39 ABC", Read());

        // Plain flags, a length range and OCR settings each round-trip through their own Write and
        // Read pair, while the defaults stay as they were. For example, Code 39 keeps SYM_ENABLE
        // alone as its default.
        Scanner.SymFlagsOnly flags = new Scanner.SymFlagsOnly { nFlags = Scanner.SYM_ENABLE | Scanner.SYM_CHECK_ENABLE };
        Assert.True(scanner.WriteSymbologyConfig(SYMID.ID_CODE39, flags));
        Scanner.SymFlagsOnly readFlags = new Scanner.SymFlagsOnly();
        Assert.True(scanner.ReadSymbologyConfig(SetupType.SETUP_CURRENT, SYMID.ID_CODE39, ref readFlags));
        Assert.Equal(flags, readFlags);
        Assert.True(scanner.ReadSymbologyConfig(SetupType.SETUP_DEFAULT, SYMID.ID_CODE39, ref readFlags));
        Assert.Equal(Scanner.SYM_ENABLE, readFlags.nFlags);

        Scanner.SymFlagsRange range = new Scanner.SymFlagsRange { nFlags = Scanner.SYM_ENABLE, nMinLen = 4, nMaxLen = 48 };
        Assert.True(scanner.WriteSymbologyConfig(SYMID.ID_CODE128, range));
        Scanner.SymFlagsRange readRange = new Scanner.SymFlagsRange();
        Assert.True(scanner.ReadSymbologyConfig(SetupType.SETUP_CURRENT, SYMID.ID_CODE128, ref readRange));
        Assert.Equal(range, readRange);

        // OCR is configured without a SYMID. Its default is OCR_MODE_DISABLED with an empty
        // template.
        Scanner.SymCodeOCR ocr = new Scanner.SymCodeOCR
        {
            ocrMode = OCRMode.OCR_MODE_B, ocrDirection = OCRDirection.OCR_DIRECTION_RightToLeft,
            tcTemplate = "dddd", tcGroupG = "G", tcGroupH = "H", tcCheckChar = "c"
        };
        Assert.True(scanner.WriteSymbologyConfig(ocr));
        Scanner.SymCodeOCR readOcr = new Scanner.SymCodeOCR();
        Assert.True(scanner.ReadSymbologyConfig(SetupType.SETUP_CURRENT, ref readOcr));
        Assert.Equal(ocr, readOcr);
        Assert.True(scanner.ReadSymbologyConfig(SetupType.SETUP_DEFAULT, ref readOcr));
        Assert.Equal(OCRMode.OCR_MODE_DISABLED, readOcr.ocrMode);
        Assert.Equal("", readOcr.tcTemplate);

        // Resetting Code 128 returns its nMaxLen to 0 but leaves the Code 39 flags as written.
        // ID_ALL then resets every symbology, which re-enables EAN-13 and disables OCR.
        Assert.True(scanner.DefaultSymbology(SYMID.ID_CODE128));
        Assert.True(scanner.ReadSymbologyConfig(SetupType.SETUP_CURRENT, SYMID.ID_CODE128, ref readRange));
        Assert.Equal(0, readRange.nMaxLen);
        Assert.True(scanner.ReadSymbologyConfig(SetupType.SETUP_CURRENT, SYMID.ID_CODE39, ref readFlags));
        Assert.Equal(flags, readFlags);
        Assert.True(scanner.DefaultSymbology(SYMID.ID_ALL));
        Assert.True(scanner.ReadSymbologyConfig(SetupType.SETUP_CURRENT, SYMID.ID_CODE39, ref readFlags));
        Assert.Equal(Scanner.SYM_ENABLE, readFlags.nFlags);
        Assert.True(scanner.GetEnableDisableSymbology(SetupType.SETUP_CURRENT, SYMID.ID_EAN13, ref enabled));
        Assert.True(enabled);
        Assert.True(scanner.ReadSymbologyConfig(SetupType.SETUP_CURRENT, ref readOcr));
        Assert.Equal(OCRMode.OCR_MODE_DISABLED, readOcr.ocrMode);

        // With every symbology disabled, Read finds nothing.
        Assert.True(scanner.SetEnableDisableSymbology(SYMID.ID_ALL, false));
        Assert.Equal("none", Read());
    }

    [Fact]
    public void DecodeCenteringWindowAndMultiDecodeMode()
    {
        Scanner.RECT window = new Scanner.RECT { left = 10, top = 20, right = 110, bottom = 220 };
        // The centering window and multi-decode mode also need a connection.
        Assert.False(scanner.SetDecodeCenteringWindow(true, ref window));
        Assert.False(scanner.MultiDecodeModeEnable(true));
        Assert.True(scanner.Connect(true));
        Assert.True(scanner.SetDecodeCenteringWindow(true, ref window));
        bool enabled = false;
        Scanner.RECT read = new Scanner.RECT();
        Assert.True(scanner.GetDecodeCenteringWindow(SetupType.SETUP_CURRENT, ref enabled, ref read));
        Assert.True(enabled);
        Assert.Equal(window, read);
        // The default window is disabled and empty.
        Assert.True(scanner.GetDecodeCenteringWindow(SetupType.SETUP_DEFAULT, ref enabled, ref read));
        Assert.False(enabled);
        Assert.Equal(new Scanner.RECT(), read);
        Assert.True(scanner.MultiDecodeModeEnable(true));
    }

    /// <summary>
    /// Reads width and height from the BMP header at offsets 18 and 22. It then checks the file
    /// size for 24-bit rows padded to 4 bytes after 54 header bytes. For 101 by 50, a 303-byte row
    /// pads to 304, so the file is 54 + 304 * 50 = 15254 bytes.
    /// </summary>
    private static int[] BitmapSize(string path)
    {
        byte[] bytes = File.ReadAllBytes(path);
        int width = BitConverter.ToInt32(bytes, 18), height = BitConverter.ToInt32(bytes, 22);
        Assert.Equal(54 + (width * 3 + 3) / 4 * 4 * height, bytes.Length);
        return new[] { width, height };
    }

    [Fact]
    public void CameraCapturesAPictureOfTheCroppedOrResolutionSize()
    {
        Camera camera = new Camera();
        string path = Path.Combine(Path.GetTempPath(), "capture.bmp");
        Assert.True(camera.Connect(true));
        // Connect alone doesn't allow Capture or preview; Init must come first.
        Assert.False(camera.Capture(path));
        Assert.False(camera.PreviewStart());
        Assert.True(camera.Init(IntPtr.Zero, IntPtr.Zero));
        Assert.True(camera.PreviewStart());
        Assert.True(camera.PreviewStop());

        // The picture size follows the crop rectangle: 121 - 20 = 101 wide and 60 - 10 = 50 high.
        Camera.CAM_OPTION option = new Camera.CAM_OPTION
        {
            nTop = 10, nLeft = 20, nRight = 121, nBottom = 60, nSaveFormat = 1, nJpegQuality = 80, bInvert = true
        };
        Assert.True(camera.SetOption(option));
        Camera.CAM_OPTION read = new Camera.CAM_OPTION();
        Assert.True(camera.GetOption(ref read));
        Assert.Equal(option, read);
        Assert.True(camera.Capture(path));
        Assert.Equal(new[] { 101, 50 }, BitmapSize(path));

        Assert.True(camera.SetOption(new Camera.CAM_OPTION { nResolution = 1 }));
        Assert.True(camera.Capture(path));
        Assert.Equal(new[] { 640, 480 }, BitmapSize(path));
        // Capture fails when the target folder doesn't exist, and again after Uninit.
        Assert.False(camera.Capture("/nonexistent/capture.bmp"));
        Assert.True(camera.Uninit());
        Assert.False(camera.Capture(path));
        camera.Connect(false);
    }
}
