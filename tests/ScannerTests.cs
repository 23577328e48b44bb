/*
 * Tests ScannerControl from KScanbarNet against three barcode lines that each test's constructor
 * writes through Input.Write under the KSCANBAR_INPUT name, and records every ScannerDataEvent as
 * "type data" in a shared list. The tests cover opening and closing, error messages, single and
 * continuous reads, cancelling, hot-key triggering through synthesized key presses, reads under a
 * Windows Forms message loop, and settings round trips. Dispose puts back the scanner settings
 * that the tests change.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using KScanbarNet;
using QuadaVik;
using Xunit;

public class ScannerTests : IDisposable
{
    /// <summary>
    /// The same id is used for every registration, so Dispose can unregister whatever a test left
    /// registered.
    /// </summary>
    private const int HotKeyId = 1;
    private const byte TriggerKey = 0x77;
    private const uint KEYEVENTF_KEYUP = 2;

    /// <summary>
    /// Synthesizes key presses from the platform library so the trigger-key test can drive the
    /// registered hot key.
    /// </summary>
    [DllImport("coredll.dll")]
    private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

    /// <summary>
    /// The ref and out shapes let the scanner's setter and getter method groups convert directly,
    /// so one helper can cover every option type.
    /// </summary>
    private delegate void Set<T>(ref T value);
    private delegate void Get<T>(out T value);

    private readonly ScannerControl scanner;
    private readonly List<string> scans = new List<string>();

    public ScannerTests()
    {
        // With no synchronization context, these tests expect each ScannerDataEvent to have been
        // raised by the time ScanRead returns; the forms test shows that with a forms context the
        // events arrive only once messages are pumped.
        SynchronizationContext.SetSynchronizationContext(null);
        // Supplies three barcodes, each as a type and data separated by a space; the tests expect
        // them back in this order.
        Input.Write("KSCANBAR_INPUT", "EAN13 4006381333931", "CODE128 HELLO WORLD", "QR x");
        scanner = new ScannerControl();
        scanner.ScannerDataEvent += (sender, e) => scans.Add(e.BarType + " " + e.BarData);
    }

    public void Dispose()
    {
        // Closing an already closed scanner returns false, and Dispose ignores the result, so this
        // is harmless after tests that never opened or already closed it.
        scanner.ScanClose();
        scanner.SetScan_Continue(0, false);
        scanner.SetReturnMode(1);
        scanner.UnRegHotKey(HotKeyId);
        scanner.Dispose();
    }

    private static void Press(uint flags)
    {
        keybd_event(TriggerKey, 0, flags, UIntPtr.Zero);
    }

    [Fact]
    public void RegHotKeySetsSyncModeOnceAndUnRegHotKeyClearsIt()
    {
        Assert.True(scanner.RegHotKey(HotKeyId, TriggerKey, true));
        Assert.True(scanner.m_bSyncMode);
        // A second registration under an id that is already taken fails and leaves sync mode as
        // the first call set it.
        Assert.False(scanner.RegHotKey(HotKeyId, TriggerKey + 1, false));
        Assert.True(scanner.m_bSyncMode);
        Assert.True(scanner.UnRegHotKey(HotKeyId));
        Assert.False(scanner.m_bSyncMode);
        Assert.False(scanner.UnRegHotKey(HotKeyId));
    }

    [Fact]
    public void OpenCloseVersionAndLastError()
    {
        // A read before ScanOpen fails and sets the last error message that GetLastErrorMsg
        // returns.
        Assert.False(scanner.ScanRead());
        Assert.Equal("The scanner is not open", scanner.GetLastErrorMsg());
        Assert.True(scanner.ScanOpen());
        Assert.Equal("KScanbar stand-in 1.0", scanner.GetVersion());
        Assert.False(scanner.ScanOpen());
        Assert.Equal("The scanner is already open", scanner.GetLastErrorMsg());
        Assert.True(scanner.ScanClose());
        Assert.False(scanner.ScanClose());
        // Pointing the input at a missing path makes ScanOpen fail with a message that names the
        // variable.
        Environment.SetEnvironmentVariable("KSCANBAR_INPUT", "/nonexistent");
        Assert.False(scanner.ScanOpen());
        Assert.Contains("KSCANBAR_INPUT", scanner.GetLastErrorMsg());
    }

    [Fact]
    public void ReadRaisesTheBarcodesInInputOrderAndContinuousModeSeveralAtOnce()
    {
        Assert.True(scanner.ScanOpen());
        // Without continuous mode, one read raises one barcode, the first line.
        Assert.True(scanner.ScanRead());
        Assert.Equal(new[] { "EAN13 4006381333931" }, scans);
        // With a count of 2, the next read raises the following two lines, giving three in total.
        scanner.SetScan_Continue(2, false);
        Assert.True(scanner.ScanRead());
        Assert.Equal(new[] { "EAN13 4006381333931", "CODE128 HELLO WORLD", "QR x" }, scans);
    }

    [Fact]
    public void CancelEndsAPendingReadOnly()
    {
        Assert.True(scanner.ScanOpen());
        // No read is pending yet, so there is nothing to cancel.
        Assert.False(scanner.ScanReadCancel());
        // A count of 0 with true reads all three lines and still leaves the read pending, which is
        // why the first cancel succeeds and the second does not.
        scanner.SetScan_Continue(0, true);
        Assert.True(scanner.ScanRead());
        Assert.Equal(3, scans.Count);
        Assert.True(scanner.ScanReadCancel());
        Assert.False(scanner.ScanReadCancel());
    }

    [Fact]
    public void TriggerKeyReadsAndItsReleaseCancelsButNotInSyncMode()
    {
        Assert.True(scanner.ScanOpen());
        Assert.True(scanner.RegHotKey(HotKeyId, TriggerKey, false));
        // A press and release without sync mode raises exactly one barcode.
        Press(0);
        Press(KEYEVENTF_KEYUP);
        Assert.Equal(new[] { "EAN13 4006381333931" }, scans);
        scanner.SetScan_Continue(2, false);
        // Two key-down events before one release still leave three barcodes in total.
        Press(0);
        Press(0);
        Press(KEYEVENTF_KEYUP);
        Assert.Equal(3, scans.Count);
        Press(0);
        Press(KEYEVENTF_KEYUP);
        // Outside sync mode the release has already ended the read, so no read remains to cancel.
        Assert.False(scanner.ScanReadCancel());

        Assert.True(scanner.UnRegHotKey(HotKeyId));
        Assert.True(scanner.RegHotKey(HotKeyId, TriggerKey, true));
        // In sync mode the release does not cancel, so a read is still pending afterwards.
        Press(0);
        Press(KEYEVENTF_KEYUP);
        Assert.True(scanner.ScanReadCancel());
    }

    [Fact]
    public void ContinuousReadUnderAFormsLoopRaisesEachBarcodeOnceInOrder()
    {
        FormsThread.Run(() =>
        {
            scanner.Dispose();
            // The forms context is installed before the new control is created and opened.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            ScannerControl control = new ScannerControl();
            control.ScannerDataEvent += (sender, e) => scans.Add(e.BarType + " " + e.BarData);
            Assert.True(control.ScanOpen());
            control.SetScan_Continue(2, false);
            Assert.True(control.ScanRead());
            // Under the forms context, ScanRead returns before any event is delivered.
            Assert.Empty(scans);
            // Pumps messages until both barcodes from the count of 2 have arrived; the exact
            // comparison below also proves that neither was raised twice.
            FormsThread.PumpUntil(() => scans.Count == 2);
            control.Dispose();
            Assert.Equal(new[] { "EAN13 4006381333931", "CODE128 HELLO WORLD" }, scans);
        });
    }

    private static void AssertStored<T>(Set<T> set, Get<T> get, T value)
    {
        // The setter takes value by ref, so the comparison uses value as it stands after the
        // setter returns.
        T read;
        set(ref value);
        get(out read);
        Assert.Equal(value, read);
    }

    [Fact]
    public void SettingsAreStoredAndReturnModeZeroRaisesNoEvent()
    {
        AssertStored<MCBarCodeType>(scanner.SetBarCode_Type, scanner.GetBarCode_Type,
            new MCBarCodeType { bMC_UPCA = true, bMC_EAN13 = true, bMC_GS1_EXPANDED = true });
        AssertStored<MCBarCodeTypeEx>(scanner.SetBarCode_TypeEx, scanner.GetBarCode_TypeEx,
            new MCBarCodeTypeEx { bMC_CODE39 = true, bMC_GS1_EXPANDED = true, bMC_TELEPEN = true });
        AssertStored<MCReadOption>(scanner.SetRead_Option, scanner.GetRead_Option, new MCReadOption(true, false, true, true));
        AssertStored<MCModuleOption>(scanner.SetModule_Option, scanner.GetModule_Option, new MCModuleOption(3, 4, 5));
        AssertStored<MCBarOption_UPCA>(scanner.SetBarOptionUPCA, scanner.GetBarOptionUPCA, new MCBarOption_UPCA(true, false, true, false, true));
        AssertStored<MCBarOption_UPCE>(scanner.SetBarOptionUPCE, scanner.GetBarOptionUPCE, new MCBarOption_UPCE(true, false, true, 2));
        AssertStored<MCBarOption_EAN13>(scanner.SetBarOptionEAN13, scanner.GetBarOptionEAN13, new MCBarOption_EAN13(true, false, false, true));
        AssertStored<MCBarOption_EAN8>(scanner.SetBarOptionEAN8, scanner.GetBarOptionEAN8, new MCBarOption_EAN8(false, true, true));
        AssertStored<MCBarOption_CODE39>(scanner.SetBarOptionCODE39, scanner.GetBarOptionCODE39, new MCBarOption_CODE39(true, false, true, false, true, true, 4, 30));
        AssertStored<MCBarOption_CODE128>(scanner.SetBarOptionCODE128, scanner.GetBarOptionCODE128, new MCBarOption_CODE128(true, true, 2, 40));
        AssertStored<MCBarOption_CODE93>(scanner.SetBarOptionCODE93, scanner.GetBarOptionCODE93, new MCBarOption_CODE93(true, 3, 33));
        AssertStored<MCBarOption_CODE35>(scanner.SetBarOptionCODE35, scanner.GetBarOptionCODE35, new MCBarOption_CODE35(true));
        AssertStored<MCBarOption_CODE11>(scanner.SetBarOptionCODE11, scanner.GetBarOptionCODE11, new MCBarOption_CODE11(true, true, 2, 5, 25));
        AssertStored<MCBarOption_I2OF5>(scanner.SetBarOptionI2OF5, scanner.GetBarOptionI2OF5, new MCBarOption_I2OF5(true, false, true, false, true, false, true, true, 6, 14));
        AssertStored<MCBarOption_CODABAR>(scanner.SetBarOptionCODABAR, scanner.GetBarOptionCODABAR, new MCBarOption_CODABAR(true, true, 5, 20));
        AssertStored<MCBarOption_MSI>(scanner.SetBarOptionMSI, scanner.GetBarOptionMSI, new MCBarOption_MSI(true, false, true, 4, 15));
        AssertStored<MCBarOption_PLESSEY>(scanner.SetBarOptionPLESSEY, scanner.GetBarOptionPLESSEY, new MCBarOption_PLESSEY(false, true, true, 4, 16));
        AssertStored<MCBarOption_GS1>(scanner.SetBarOptionGS1, scanner.GetBarOptionGS1, new MCBarOption_GS1(true, false, true));
        AssertStored<MCBarOption_TELEPEN>(scanner.SetBarOptionTELEPEN, scanner.GetBarOptionTELEPEN, new MCBarOption_TELEPEN(true, true));
        // Aim ID transmission and vibration are checked through their own calls, since they are
        // not read back through the ref and out pair.
        scanner.Set_TransmitAimID(true);
        Assert.True(scanner.Get_TransmitAimID());
        Assert.True(scanner.VibrateOn(true));

        Assert.True(scanner.ScanOpen());
        // Return mode 0 raises no event on a read, so the barcode has to be fetched with
        // GetScanData.
        scanner.SetReturnMode(0);
        Assert.True(scanner.ScanRead());
        Assert.Empty(scans);
        // The caller supplies the buffers: data receives the barcode text and type receives the
        // barcode type name.
        StringBuilder data = new StringBuilder(2711), type = new StringBuilder(32);
        Assert.True(scanner.GetScanData(data, type));
        Assert.Equal("EAN13 4006381333931", type + " " + data);
    }
}
