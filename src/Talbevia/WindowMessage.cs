using System;
using System.Windows;
using System.Windows.Forms;

namespace Talbevia
{
    /// <summary>
    /// A message that the TerminalWindow's panel received.
    /// </summary>
    public class WindowMessage
    {
        /// <summary>
        /// WParam is unsigned and LParam signed, as Win32's WPARAM and LPARAM are. Both are 64 bits
        /// wide, so they hold either platform's values.
        /// </summary>
        public WindowMessage(IntPtr hWnd, uint msg, ulong wParam, long lParam)
        {
            HWnd = hWnd;
            Msg = msg;
            WParam = wParam;
            LParam = lParam;
        }

        public IntPtr HWnd { get; }

        public uint Msg { get; }

        public ulong WParam { get; }

        public long LParam { get; }
    }

    public class WindowMessageRoutedEventArgs : RoutedEventArgs
    {
        public WindowMessageRoutedEventArgs(RoutedEvent routedEvent, object source, WindowMessage message)
            : base(routedEvent, source)
        {
            Message = message;
        }

        public WindowMessage Message { get; }
    }

    /// <summary>
    /// The message is passed by ref, so a handler's change to its Result reaches the caller.
    /// </summary>
    public delegate void WndProc(ref Message m);
}
