/*
 * Tests the CF RFID reader wrapper and its demo form against a script naming one serial port and
 * two tag UIDs. Most calls need the port open. Each SELECT returns the next tag in script order
 * and ERR NOTAG once both are used, and reopening the port starts the tags over. Text results come
 * back through the shared text field, which is passed by ref to every call that returns a string.
 * Command sends one command and returns its reply, and Dispose closes the port after every test.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using CFReaderDLLWrapper;
using Xunit;

public class RfidTests : IDisposable
{
    private const string Tag1 = "04A1B2C3D4", Tag2 = "04E5F60718";
    private readonly SYLARIA_CFReader reader = new SYLARIA_CFReader();
    /// <summary>
    /// The baud rate and protocol given when opening, which the GetComm calls read back.
    /// </summary>
    private readonly SYLARIA_CFReader.presetSettings preset = new SYLARIA_CFReader.presetSettings { baudRate = 115200, protocol = 2 };
    private string text = "";

    public RfidTests()
    {
        // The first value is the port that detection reports; the rest are the tags in read order.
        Input.Write("CFREADER_INPUT", "COM1:", Tag1, Tag2);
    }

    public void Dispose()
    {
        reader.RDR_CloseComm();
    }

    private string Command(string command)
    {
        // Sends with an empty second argument. The reply lands in text, or an empty string when
        // the port is closed.
        reader.RDR_SendCommandGetData(command, "", ref text);
        return text;
    }

    [Fact]
    public void DemoOpensTheDetectedPortReadsEachTagAndCloses()
    {
        FormsThread.Run(() =>
        {
            SynchronizationContext.SetSynchronizationContext(null);
            using (Form form = new RF_ID_Demo_Net.Form1())
            {
                form.Show();
                // Showing the form fills CB_PORT from port detection.
                Control port = form.Controls["CB_PORT"], uid = form.Controls["ST_UID"], status = form.Controls["ST_STATUS"];
                Assert.Equal("COM1:", port.Text);
                FormsThread.Click(form, "BTN_OPEN");
                Assert.Equal("Opened COM1:", status.Text);
                Assert.Equal("CFReader stand-in", form.Controls["ST_TYPE"].Text);
                FormsThread.Click(form, "BTN_READ");
                Assert.Equal(Tag1, uid.Text);
                FormsThread.Click(form, "BTN_READ");
                Assert.Equal(Tag2, uid.Text);
                FormsThread.Click(form, "BTN_READ");
                Assert.Equal("none", uid.Text);
                FormsThread.Click(form, "BTN_CLOSE");
                Assert.Equal("Closed", status.Text);
                // After Close, commands get an empty reply.
                Assert.Equal("", Command("VERSION"));
                port.Text = "COM9:";
                // A port the script doesn't name fails with Error-Open and the port's name.
                FormsThread.Click(form, "BTN_OPEN");
                Assert.Equal("Error-Open COM9:", status.Text);
                port.Text = "COM1:";
                FormsThread.Click(form, "BTN_OPEN");
                // Closing the form with the port open closes the port too.
                form.Close();
                Assert.Equal("", Command("VERSION"));
            }
        });
    }

    [Fact]
    public void PortIsDetectedOpenedAndClosedAndAWrongPortFails()
    {
        reader.RDR_DetectSerialPort(ref text);
        Assert.Equal("COM1:", text);
        // OpenComm and OpenSingle return 1 on success and 0 for an unknown port. DetectReader
        // gives 1 only while a port is open.
        Assert.Equal(0, reader.RDR_OpenComm("COM2:", 0, preset));
        Assert.Equal(1, reader.RDR_OpenComm("COM1:", 0, preset));
        Assert.Equal(115200, reader.RDR_GetCommBaudRate());
        Assert.Equal(2, reader.RDR_GetCommProtocol());
        reader.RDR_CloseComm();
        Assert.Equal(0, reader.RDR_DetectReader());
        Assert.Equal(0, reader.RDR_OpenSingle("COM2:", 0, 0, preset));
        Assert.Equal(1, reader.RDR_OpenSingle("COM1:", 0, 0, preset));
        Assert.Equal(1, reader.RDR_DetectReader());
        reader.RDR_CloseComm();
        // A missing CFREADER_INPUT path makes even COM1: fail.
        Environment.SetEnvironmentVariable("CFREADER_INPUT", "/nonexistent");
        Assert.Equal(0, reader.RDR_OpenComm("COM1:", 0, preset));
    }

    [Fact]
    public void ReaderIdentityWhileThePortIsOpenOnly()
    {
        // Reader type, version and station ID are empty or 0 until a port is open, and OpenReader
        // needs an open port too.
        reader.RDR_GetReaderType(ref text);
        Assert.Equal("", text);
        reader.RDR_GetDLLVersionStr(ref text);
        Assert.Equal("", text);
        Assert.Equal(0, reader.RDR_GetStationID());
        Assert.Equal(0, reader.RDR_OpenReader(1, 0));
        reader.RDR_OpenComm("COM1:", 0, preset);
        Assert.Equal(1, reader.RDR_DetectReader());
        Assert.Equal(1, reader.RDR_OpenReader(1, 0));
        reader.RDR_GetReaderType(ref text);
        Assert.Equal("CFReader stand-in", text);
        reader.RDR_GetDeviceID(ref text);
        Assert.Equal("STANDIN-0001", text);
        reader.RDR_GetDLLVersionStr(ref text);
        Assert.Equal("CFReader stand-in 1.0", text);
        Assert.Equal(1, reader.RDR_GetStationID());
        // ResetReader and CloseReader leave the port open, so the device ID still answers.
        reader.RDR_ResetReader();
        reader.RDR_CloseReader();
        reader.RDR_GetDeviceID(ref text);
        Assert.Equal("STANDIN-0001", text);
    }

    [Fact]
    public void CommandsAnswerAndContinuousReadRunsUntilAbort()
    {
        reader.RDR_OpenComm("COM1:", 0, preset);
        // Only known commands are available; an unknown one answers ERR COMMAND.
        Assert.Equal(1, reader.RDR_IsCommandAvailable("SELECT"));
        Assert.Equal(0, reader.RDR_IsCommandAvailable("FORMAT"));
        Assert.Equal("ERR COMMAND", Command("FORMAT"));
        // SendCommand queues the reply that GetData collects. With nothing queued, GetDataTimeout
        // gives an empty string.
        reader.RDR_SendCommand("VERSION", "");
        reader.RDR_GetData(ref text);
        Assert.Equal("CFReader stand-in 1.0", text);
        reader.RDR_GetDataTimeout(ref text, 100);
        Assert.Equal("", text);
        reader.RDR_SendCommandGetDataTimeout("SELECT", "", ref text, 100);
        Assert.Equal(Tag1, text);

        // Reopening restarts the tags at Tag1. In continuous receive, each GetData delivers the
        // next tag, and an empty string once both are read.
        reader.RDR_OpenComm("COM1:", 0, preset);
        reader.RDR_SetCommContRcv(1);
        reader.RDR_GetData(ref text);
        Assert.Equal(Tag1, text);
        reader.RDR_GetData(ref text);
        Assert.Equal(Tag2, text);
        reader.RDR_GetData(ref text);
        Assert.Equal("", text);
        // Either abort clears continuous receive. With both tags used, SELECT answers ERR NOTAG.
        reader.RDR_AbortContinuousRead();
        Assert.Equal(0, reader.RDR_GetCommContRcv());
        Assert.Equal("ERR NOTAG", Command("SELECT"));
        reader.RDR_SetCommContRcv(1);
        reader.RDR_AbortContinuousReadExt();
        Assert.Equal(0, reader.RDR_GetCommContRcv());
    }

    [Fact]
    public void SettingsReadBackAndResetRestoresTheDefaults()
    {
        reader.RDR_OpenComm("COM1:", 0, preset);
        reader.RDR_SetCommProtocol(3);
        reader.RDR_SetCommBaudRate(38400);
        reader.RDR_SetCommContRcv(1);
        reader.RDR_SetCommTimeout(250);
        reader.RDR_SetBroadcast(1);
        reader.RDR_SetHighBaudrates(1);
        // readerConfig is stored whole, and its stationID becomes the station ID.
        SYLARIA_CFReader.readerConfig config = new SYLARIA_CFReader.readerConfig { baudRate = 57600, protocol = 4, stationID = 7 };
        reader.RDR_SetReaderConfig(ref config);
        Assert.Equal(3, reader.RDR_GetCommProtocol());
        Assert.Equal(38400, reader.RDR_GetCommBaudRate());
        Assert.Equal(1, reader.RDR_GetCommContRcv());
        Assert.Equal(250, reader.RDR_GetCommTimeout());
        Assert.Equal(1, reader.RDR_GetBroadcast());
        Assert.Equal(1, reader.RDR_GetHighBaudrates());
        Assert.Equal(config, reader.RDR_GetReaderConfig());
        Assert.Equal(7, reader.RDR_GetStationID());
        reader.RDR_SetCommContRcv(0);

        // LINES reports the DTR and RTS levels set by the CommExtFunction codes, with one line
        // changing per call.
        reader.RDR_CommExtFunction(reader.SETDTR);
        reader.RDR_CommExtFunction(reader.SETRTS);
        Assert.Equal("DTR=1 RTS=1", Command("LINES"));
        reader.RDR_CommExtFunction(reader.CLRRTS);
        Assert.Equal("DTR=1 RTS=0", Command("LINES"));
        reader.RDR_CommExtFunction(reader.CLRDTR);
        Assert.Equal("DTR=0 RTS=0", Command("LINES"));

        // WakeupComm returns 0 while awake and 1 after SleepComm, matching GetResumeState.
        Assert.Equal('\0', reader.RDR_WakeupComm());
        Assert.Equal(0, reader.RDR_GetResumeState());
        reader.RDR_SleepComm();
        Assert.Equal('\u0001', reader.RDR_WakeupComm());
        Assert.Equal(1, reader.RDR_GetResumeState());
        reader.RDR_SendCommand("VERSION", "");
        // Emptying the receive buffer drops the queued VERSION reply.
        reader.RDR_EmptyCommRcvBuffer();
        reader.RDR_GetData(ref text);
        Assert.Equal("", text);

        // ResetReader zeroes every comm setting and leaves a config whose only nonzero field is
        // stationID 1.
        reader.RDR_ResetReader();
        Assert.Equal(0, reader.RDR_GetCommProtocol());
        Assert.Equal(0, reader.RDR_GetCommBaudRate());
        Assert.Equal(0, reader.RDR_GetCommTimeout());
        Assert.Equal(0, reader.RDR_GetBroadcast());
        Assert.Equal(0, reader.RDR_GetHighBaudrates());
        Assert.Equal(new SYLARIA_CFReader.readerConfig { stationID = 1 }, reader.RDR_GetReaderConfig());
    }

    [Fact]
    public void DebugOutputRecordsCommandsAndTimingCountsMilliseconds()
    {
        reader.RDR_OpenComm("COM1:", 0, preset);
        // While debug output is on, each command and its reply are logged as > command then <
        // reply, one per line. Reading the log empties it, and nothing is logged once debug output
        // is off.
        reader.RDR_SetDebugOutputState(1);
        Assert.Equal(1, reader.RDR_GetDebugOutputState());
        Command("SELECT");
        reader.RDR_GetDebugOutput(ref text);
        Assert.Equal("> SELECT\n< " + Tag1 + "\n", text);
        reader.RDR_GetDebugOutput(ref text);
        Assert.Equal("", text);
        reader.RDR_SetDebugOutputState(0);
        Command("SELECT");
        reader.RDR_GetDebugOutput(ref text);
        Assert.Equal("", text);

        // GetTiming gives milliseconds since StartTimer, so a 60 ms sleep yields at least 60.
        reader.RDR_StartTimer();
        Thread.Sleep(60);
        Assert.InRange(reader.RDR_GetTiming(), 60f, 5000f);
    }

    [Fact]
    public void FirmwareIsLoadedThenUpdatedAndUpdateWithoutOneFails()
    {
        // UpdateFirmware fails until firmware is loaded and initialised. LoadFirmware returns 5
        // for the 5-byte image, sets the bin flag and keeps protocol 2. A successful update clears
        // the flag, so a second update fails.
        Assert.Equal(0, reader.RDR_UpdateFirmware());
        Assert.Equal(5, reader.RDR_LoadFirmware("IMAGE", 5, "secret", 2));
        Assert.Equal(1, reader.RDR_GetBinFlag());
        Assert.Equal(2, reader.RDR_GetBinProtocol());
        reader.RDR_InitUpdateFirmware();
        Assert.Equal(1, reader.RDR_UpdateFirmware());
        Assert.Equal(0, reader.RDR_GetBinFlag());
        Assert.Equal(0, reader.RDR_UpdateFirmware());
    }

    [Fact]
    public void DesMatchesTheKnownVectorAndDesfireAnswersFromTheTag()
    {
        const string key = "\u0001\u0023\u0045\u0067\u0089\u00AB\u00CD\u00EF";
        const string cipher = "\u003F\u00A4\u000E\u008A\u0098\u004D\u0048\u0015";
        // Mode 0 is single DES with an 8-byte key. Encryption must give the fixed block, and
        // decryption must return the plaintext.
        reader.RDR_DESEncrypt(0, key, "Now is t", 8, ref text);
        Assert.Equal(cipher, text);
        reader.RDR_DESDecrypt(0, key, cipher, 8, ref text);
        Assert.Equal("Now is t", text);
        // Mode 1 takes a 16-byte key and acts like two-key triple DES. Equal halves give the
        // single-DES block and different halves give a different one. Decryption restores both
        // 8-byte blocks.
        reader.RDR_DESEncrypt(1, key + key, "Now is t", 8, ref text);
        Assert.Equal(cipher, text);
        reader.RDR_DESEncrypt(1, key + "ABCDEFGH", "Now is the time!", 16, ref text);
        Assert.NotEqual(cipher, text.Substring(0, 8));
        reader.RDR_DESDecrypt(1, key + "ABCDEFGH", text, 16, ref text);
        Assert.Equal("Now is the time!", text);
        // A second fixed key, block and plaintext are checked the same way.
        const string zeroKey = "\u003D\u007A\u0091\u00C4\u0058\u00E2\u000F\u00B6";
        const string zeroCipher = "\u007C\u00B6\u00FB\u0035\u0000\u00B5\u009D\u0048";
        reader.RDR_DESEncrypt(0, zeroKey, "TAG00011", 8, ref text);
        Assert.Equal(zeroCipher, text);
        reader.RDR_DESDecrypt(0, zeroKey, zeroCipher, 8, ref text);
        Assert.Equal("TAG00011", text);

        // DESFire answers with the command byte in hex and the current tag's UID. Once SELECT has
        // used up the tags, it answers ERR NOTAG.
        reader.RDR_OpenComm("COM1:", 0, preset);
        reader.RDR_DESFire(0x60, "", ref text);
        Assert.Equal("60 " + Tag1, text);
        Command("SELECT");
        Command("SELECT");
        reader.RDR_DESFire(0x60, "", ref text);
        Assert.Equal("ERR NOTAG", text);
        // The SAM timeout reads back as set.
        reader.RDR_SetDESFireSAMTimeout(9);
        Assert.Equal(9, reader.RDR_GetDESFireSAMTimeout());
    }
}
