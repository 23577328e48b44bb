/*
 * A hidden Windows CE message window that turns two custom window messages into calls on the WWAN
 * object that owns it. An SMS message stores the low byte of WParam as the new message index, and
 * a call message picks the end, incoming or connected handler by that same byte. Every message is
 * then passed on to the base WndProc.
 */
using Microsoft.WindowsCE.Forms;

namespace WWANLibNet
{
    public class MCMessageWindow : MessageWindow
    {
        public const int WM_EXT_SMS_RECV = 32818;
        public const int WM_EXT_CALL_RECV = 32819;

        private WWAN parent;
        public MCMessageWindow(WWAN Parent)
        {
            parent = Parent;
        }

        protected override void WndProc(ref Message msg)
        {
            switch (msg.Msg)
            {
                case WM_EXT_SMS_RECV:
                    // Only the low byte is kept, so a WParam of 0x0105 gives index 5. The property
                    // setter on WWAN also raises its new-SMS event.
                    parent.nNewSMSIndex = (int)msg.WParam & 0xff;
                    break;
                case WM_EXT_CALL_RECV:
                    // Low-byte values other than 0, 1 and 2 fall through with no handler called.
                    switch ((int)msg.WParam & 0xff)
                    {
                        case 0x00:
                            parent.OnEndCall();
                            break;
                        case 0x01:
                            parent.OnIncommingCall();
                            break;
                        case 0x02:
                            parent.OnConnectedCall();
                            break;
                    }
                    break;
                default:
                    break;
            }
            base.WndProc(ref msg);
        }
    }
}
