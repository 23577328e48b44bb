// Stand-in for the .NET Compact Framework's Microsoft.WindowsCE.Forms host assembly, which no
// registry serves: only the MessageWindow and Message members this project calls. Each window is
// entered in the window table of the coredll stand-in (stubs/coredll.c); what is posted to its
// handle there reaches WndProc through the SynchronizationContext the window was created under,
// or at once when there was none; after Dispose, it reaches nothing.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace Microsoft.WindowsCE.Forms
{
    public struct Message
    {
        public int Msg;
        public IntPtr WParam;
        public IntPtr LParam;
    }

    public class MessageWindow : IDisposable
    {
        private delegate void WndProcCallback(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("coredll.dll")]
        private static extern IntPtr RegisterMessageWindow(WndProcCallback wndProc);

        private static readonly WndProcCallback callback = Dispatch;
        private static readonly Dictionary<IntPtr, MessageWindow> windows = new Dictionary<IntPtr, MessageWindow>();

        private readonly SynchronizationContext context;
        private readonly IntPtr hwnd;

        public MessageWindow()
        {
            context = SynchronizationContext.Current;
            lock (windows)
            {
                hwnd = RegisterMessageWindow(callback);
                windows.Add(hwnd, this);
            }
        }

        public IntPtr Hwnd
        {
            get { return hwnd; }
        }

        private static void Dispatch(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            MessageWindow window;
            lock (windows)
            {
                if (!windows.TryGetValue(hWnd, out window))
                    return;
            }
            Message m = new Message { Msg = msg, WParam = wParam, LParam = lParam };
            if (window.context == null)
                window.WndProc(ref m);
            else
                window.context.Post(state => window.WndProc(ref m), null);
        }

        public void Dispose()
        {
            lock (windows)
            {
                windows.Remove(hwnd);
            }
        }

        protected virtual void WndProc(ref Message m)
        {
        }
    }
}
