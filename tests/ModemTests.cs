/*
 * Tests the WWAN wrapper and the WWAN demo form against a script giving the own number, one
 * incoming call and one incoming SMS. The constructor logs every notification in order into
 * notices, which the tests compare whole. Initialize delivers the scripted call and SMS straight
 * away. Dispose hangs up any call and dial-up link and deinitialises, so no session outlives a
 * test. The form test runs Form1 on a forms thread and pumps messages until the status text
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using WWANLibNet;
using Xunit;

public class ModemTests : IDisposable
{
    private const string Own = "01012345678";
    private readonly WWAN radio;
    private readonly List<string> notices = new List<string>();

    public ModemTests()
    {
        // Runs with no synchronization context, and the assertions expect notices to be filled as
        // soon as each call returns.
        SynchronizationContext.SetSynchronizationContext(null);
        Input.Write("WWAN_INPUT", "number " + Own, "call 0109999", "sms 0107777 Hello there");
        radio = new WWAN();
        radio.IncommingCallNoti += () => notices.Add("incoming");
        radio.ConnectedCallNoti += () => notices.Add("connected");
        radio.EndCallNoti += () => notices.Add("ended");
        radio.NewSMSNoti += index => notices.Add("sms " + index);
    }

    public void Dispose()
    {
        radio.HangupCall();
        radio.HangUpRas();
        radio.Deinitialize();
    }

    [Fact]
    public void InitializeGivesTheOwnNumberAndFailsWithoutOne()
    {
        Assert.Equal(WWAN.RESULT_OK, radio.Initialize());
        StringBuilder number = new StringBuilder(50);
        Assert.Equal(WWAN.RESULT_OK, radio.GetPhoneNumber(number));
        Assert.Equal(Own, number.ToString());
        Assert.Equal(WWAN.RESULT_OK, radio.Deinitialize());
        // Without a number line, Initialize fails.
        Input.Write("WWAN_INPUT", "call 0109999");
        Assert.Equal(WWAN.RESULT_ERROR, radio.Initialize());
    }

    [Fact]
    public void VoiceCallsAreMadeAnsweredAndHungUp()
    {
        radio.Initialize();
        // The scripted call and SMS index 0 are reported during Initialize.
        Assert.Equal(new[] { "incoming", "sms 0" }, notices);
        // A new call is busy while one rings. Once that call is hung up, answering or hanging up
        // fails because there is no call.
        Assert.Equal(WWAN.RESULT_BUSY, radio.MakeupCall("0105555"));
        Assert.Equal(WWAN.RESULT_OK, radio.AnswerCall());
        Assert.Equal(WWAN.RESULT_OK, radio.HangupCall());
        Assert.Equal(WWAN.RESULT_ERROR, radio.AnswerCall());
        Assert.Equal(WWAN.RESULT_ERROR, radio.HangupCall());
        // An empty number is an error and the own number is busy. Any other number connects,
        // raising connected and then ended on hang-up.
        Assert.Equal(WWAN.RESULT_ERROR, radio.MakeupCall(""));
        Assert.Equal(WWAN.RESULT_BUSY, radio.MakeupCall(Own));
        Assert.Equal(WWAN.RESULT_OK, radio.MakeupCall("0105555"));
        Assert.Equal(WWAN.RESULT_OK, radio.HangupCall());
        Assert.Equal(new[] { "incoming", "sms 0", "connected", "ended", "connected", "ended" }, notices);
    }

    [Fact]
    public void IncomingSmsIsReadByItsIndex()
    {
        radio.Initialize();
        WWANRECVSMS sms = new WWANRECVSMS();
        Assert.Equal(WWAN.RESULT_OK, radio.ReadMessage(0, ref sms));
        Assert.Equal("0107777", sms.szNumber);
        Assert.Equal("Hello there", sms.szMessage);
        // szDateTime begins with the receive date as yyyy/MM/dd, which is compared here with
        // today's date.
        Assert.Equal(DateTime.Now.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), sms.szDateTime.Substring(0, 10));
        // Only a message to the own number is received. It becomes index 1, is stored in
        // nNewSMSIndex and is announced as sms 1.
        Assert.Equal(WWAN.RESULT_OK, radio.SendMessage("0105555", Own, "elsewhere"));
        Assert.Equal(WWAN.RESULT_OK, radio.SendMessage(Own, Own, "to me"));
        Assert.Equal("sms 1", notices.Last());
        Assert.Equal(WWAN.RESULT_OK, radio.ReadMessage(radio.nNewSMSIndex, ref sms));
        Assert.Equal(Own, sms.szNumber);
        Assert.Equal("to me", sms.szMessage);
        // An empty destination fails, and index 2 holds no message.
        Assert.Equal(WWAN.RESULT_ERROR, radio.SendMessage("", Own, "nowhere"));
        Assert.Equal(WWAN.RESULT_ERROR, radio.ReadMessage(2, ref sms));
    }

    [Fact]
    public void RasDialsUpReportsItsStateAndHangsUp()
    {
        // DialUp returns 0 on success. It fails before Initialize and with an empty number.
        Assert.NotEqual(0u, radio.DialUp(IntPtr.Zero, "*98#", "", "", ""));
        radio.Initialize();
        Assert.NotEqual(0u, radio.DialUp(IntPtr.Zero, "", "", "", ""));
        Assert.Equal(0u, radio.DialUp(IntPtr.Zero, "*98#", "", "", ""));
        // HandleRasEvent names 0x2000 Connected and 0x2001 Disconnected. A second hang-up fails.
        Assert.Equal(0x2000u, radio.GetRasState());
        Assert.True(radio.HangUpRas());
        Assert.Equal(0x2001u, radio.GetRasState());
        Assert.False(radio.HangUpRas());
        StringBuilder text = new StringBuilder(128);
        Assert.Equal(0x2000u, radio.HandleRasEvent(0x2000, 0, text));
        Assert.Equal("Connected", text.ToString());
        radio.HandleRasEvent(0x2001, 0, text);
        Assert.Equal("Disconnected", text.ToString());
        // A state it doesn't name is written as its decimal number.
        radio.HandleRasEvent(5, 0, text);
        Assert.Equal("5", text.ToString());
    }

    /// <summary>
    /// Pumps messages until the text matches, then asserts, so a wait that ends without a match
    /// reports the actual text.
    /// </summary>
    private static void AssertBecomes(string expected, Control status)
    {
        FormsThread.PumpUntil(() => status.Text == expected);
        Assert.Equal(expected, status.Text);
    }

    [Fact]
    public void DemoCallsSendsSmsDialsRasAndClosesWithoutASimNumber()
    {
        FormsThread.Run(() =>
        {
            SynchronizationContext.SetSynchronizationContext(null);
            List<Form> boxes = new List<Form>();
            using (Form form = new WWANLibNetDemo.Form1())
            {
                Control status = form.Controls["ST_STATUS"], destination = form.Controls["TB_DEST_NUM"];
                // Every 50 ms this closes and records each open form other than the demo. The
                // message boxes the demo shows therefore can't block the test and can be counted.
                System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 50 };
                closer.Tick += (sender, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                    {
                        boxes.Add(box);
                        box.Close();
                    }
                };
                closer.Start();
                form.Show();
                // Showing the form initialises the radio, so the scripted call sets the status and
                // one message box appears.
                AssertBecomes("Incomming Voice Call", status);
                FormsThread.PumpUntil(() => boxes.Count == 1);
                Assert.Single(boxes);
                FormsThread.Click(form, "BTN_ANSWER");
                Assert.Equal("Success AnswerCall()", status.Text);
                AssertBecomes("Connected Voice Call", status);
                FormsThread.Click(form, "BTN_HANGUP");
                AssertBecomes("Ended Voice Call", status);

                FormsThread.Click(form, "BTN_MYNUM");
                Assert.Equal(Own, form.Controls["ST_MYNUM"].Text);
                // With no destination, MakeupCall fails and the status shows error code 3.
                FormsThread.Click(form, "BTN_MAKEUP");
                Assert.Equal("Error-3", status.Text);
                destination.Text = "0105555";
                FormsThread.Click(form, "BTN_MAKEUP");
                Assert.Equal("Success MakeupCall()", status.Text);
                AssertBecomes("Connected Voice Call", status);
                FormsThread.Click(form, "BTN_HANGUP");

                form.Controls["TB_DATA"].Text = "to me";
                FormsThread.Click(form, "BTN_SEND_SMS");
                Assert.Equal("Success SendMessage()", status.Text);
                // Sending to the own number delivers an SMS, which brings a second message box.
                destination.Text = Own;
                FormsThread.Click(form, "BTN_SEND_SMS");
                FormsThread.PumpUntil(() => boxes.Count == 2);
                Assert.Equal(2, boxes.Count);

                FormsThread.Click(form, "BTN_RAS_CONNECT");
                // The status shows Ras Connecting at once and Connected when the RAS event
                // arrives.
                Assert.Equal("Ras Connecting", status.Text);
                AssertBecomes("Connected", status);
                FormsThread.Click(form, "BTN_RAS_STATE");
                Assert.Equal("Ras Connected", status.Text);
                FormsThread.Click(form, "BTN_RAS_HANGUP");
                Assert.Equal("Disconnected", status.Text);
                FormsThread.Click(form, "BTN_RAS_STATE");
                Assert.Equal("Ras Disconnected", status.Text);
            }

            // Without a number line, Form1 closes itself while being shown, so it ends up
            // disposed.
            Input.Write("WWAN_INPUT", "call 0109999");
            Form withoutSim = new WWANLibNetDemo.Form1();
            withoutSim.Show();
            Assert.True(withoutSim.IsDisposed);
        });
    }
}
