/*
 * Routes window messages to the demo form: RAS dial events go to Form1.OnRasEvent, and all other
 * messages get the base window's default handling.
 */
namespace WWANLibNetDemo
{
    using Microsoft.WindowsCE.Forms;

    public class CDMAMsgWnd : MessageWindow
    {
        private Form1 m_pForm1;

        public CDMAMsgWnd(Form1 pForm1)
        {
            m_pForm1 = pForm1;
        }

        protected override void WndProc(ref Message m)
        {
            switch(m.Msg)
            {
                // RAS로 전화걸기
                case 0xCCCD: // WM_RASDIALEVENT
                    // Both message parameters are passed as plain ints, in their original order.
                    m_pForm1.OnRasEvent( m.WParam.ToInt32(),  m.LParam.ToInt32() );
                    break;

                default:
                    // Unhandled messages must reach the base handler, or the window's default
                    // processing is skipped.
                    base.WndProc (ref m);
                    break;
            }
        }
    }
}
