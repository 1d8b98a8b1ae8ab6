/*
 * WPF element that hosts a Windows Forms panel as a native drawing surface and relays that panel's
 * window messages. OnLoaded captures the device-to-WPF transform and creates the panel,
 * OnChildChanged rewires the message hook and exposes the panel's handle as Handler, and
 * OnUnloaded disposes the panel. Each message goes first to the registered IWindowProcCallback
 * objects, then out as a bubbling WindowMessage routed event. SetSize and GetScaleMode let native
 * code drive the element's size and read the scale chosen through the Scale property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using Talbevia.Interop.Extensions;
using Talbevia.Core.Interop;
using Calnolin.Extensions;
using Calnolin.Presentation.Controls;

namespace Talbevia
{
    public class TerminalWindow : WindowsFormsHostEx, IDisplayWindow
    {
        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scale",
                                        typeof(TerminalScale),
                                        typeof(TerminalWindow),
                                        new UIPropertyMetadata(OnScaleChanged));
        public static readonly RoutedEvent WindowMessageEvent =
            EventManager.RegisterRoutedEvent(
                "WindowMessage", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TerminalWindow));
        /// <summary>
        /// Guarded by _locker, and read only as a snapshot in OnWinProc.
        /// </summary>
        private readonly IList<IWindowProcCallback> _callbacks;
        private readonly object _locker;
        /// <summary>
        /// Written only by OnScaleChanged, together with _scaleMode, and read back by GetScaleMode.
        /// </summary>
        private float _scaleFactor;
        private SCALE_MODE _scaleMode;
        /// <summary>
        /// Last size given to SetSize, in device pixels; a repeat of the same size is ignored.
        /// </summary>
        private Size _size;

        public TerminalWindow()
        {
            _callbacks = new List<IWindowProcCallback>();
            _locker = new object();
            Scale = TerminalScale.Uniform;

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            GotFocus += OnGotFocus;
            ChildChanged += OnChildChanged;
        }

        /// <summary>
        /// Window handle of the current child panel, or IntPtr.Zero when there is none.
        /// </summary>
        public IntPtr Handler { get; private set; }

        public TerminalScale Scale
        {
            get { return (TerminalScale)GetValue(ScaleProperty); }

            set { SetValue(ScaleProperty, value); }
        }

        /// <summary>
        /// Device-to-WPF transform captured on load; it converts pixel sizes from SetSize into
        /// device-independent units.
        /// </summary>
        private Matrix FromDeviceTransform { get; set; }

        public event RoutedEventHandler WindowMessage
        {
            add { AddHandler(WindowMessageEvent, value); }
            remove { RemoveHandler(WindowMessageEvent, value); }
        }

        public void SetSize(tagSIZE size)
        {
            Size managed = size.ToManaged();

            if (managed.Equals(_size))
            {
                return;
            }

            _size = managed;

            // The lambda reads _size when it runs, not when it is queued, so if SetSize is called
            // again first, the newest size is applied.
            Dispatcher.SafeCall(
                () =>
                {
                    if (!_size.IsEmpty)
                    {
                        // At 144 DPI the transform scales by 96/144, so a 300x200 pixel size
                        // becomes Width 200 and Height about 133.3.
                        Vector vector = FromDeviceTransform.Transform((Vector)_size);
                        Width = vector.X;
                        Height = vector.Y;
                    }
                    else
                    {
                        // NaN restores automatic sizing when the native side reports an empty
                        // size.
                        Width = double.NaN;
                        Height = double.NaN;
                    }
                });
        }

        public void AddCallback(IWindowProcCallback pCallback)
        {
            lock (_locker)
            {
                _callbacks.Add(pCallback);
            }
        }

        public void RemoveCallback(IWindowProcCallback pCallback)
        {
            lock (_locker)
            {
                _callbacks.Remove(pCallback);
            }
        }

        public void GetScaleMode(out SCALE_MODE mode, out float scale)
        {
            mode = _scaleMode;
            scale = _scaleFactor;
        }

        private void OnChildChanged(object sender, ChildChangedEventArgs args)
        {
            var previousTerminalPanel = args.PreviousChild as TerminalPanel;
            if (previousTerminalPanel != null)
            {
                // Unhooking the old panel keeps a replaced or disposed panel from still forwarding
                // messages.
                previousTerminalPanel.WindowProc -= OnWinProc;
            }

            var terminalPanel = Child as TerminalPanel;
            if (terminalPanel != null)
            {
                terminalPanel.WindowProc += OnWinProc;
            }

            Handler = Child?.Handle ?? IntPtr.Zero;
        }

        private static void OnScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var terminalWindow = (TerminalWindow)d;
            // Maps the WPF scale to the native pair; for example, Original50 gives SM_ORIGINAL
            // with factor 0.5. Values outside the four cases throw.
            switch ((TerminalScale)e.NewValue)
            {
                case TerminalScale.Uniform:
                    terminalWindow._scaleMode = SCALE_MODE.SM_UNIFORM;
                    terminalWindow._scaleFactor = 1;
                    break;
                case TerminalScale.Original50:
                    terminalWindow._scaleMode = SCALE_MODE.SM_ORIGINAL;
                    terminalWindow._scaleFactor = 0.5f;
                    break;
                case TerminalScale.Original100:
                    terminalWindow._scaleMode = SCALE_MODE.SM_ORIGINAL;
                    terminalWindow._scaleFactor = 1;
                    break;
                case TerminalScale.Original200:
                    terminalWindow._scaleMode = SCALE_MODE.SM_ORIGINAL;
                    terminalWindow._scaleFactor = 2;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OnGotFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            // Passes WPF keyboard focus on to the hosted Windows Forms panel.
            Child?.Focus();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            PresentationSource source = PresentationSource.FromVisual(this);

            CompositionTarget target = source?.CompositionTarget;

            if (target == null)
            {
                // Sizes cannot be converted without the transform, so loading outside a
                // presentation source fails outright.
                throw new InvalidOperationException("No composition target");
            }

            FromDeviceTransform = target.TransformFromDevice;

            // Setting Child raises ChildChanged, which hooks the panel's messages and updates
            // Handler.
            Child = new TerminalPanel
                {
                    Dock = System.Windows.Forms.DockStyle.Fill,
                };
        }

        /// <summary>
        /// The panel is disposed when unloaded, so a later Load builds a fresh one; the host itself
        /// stays usable.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            var panel = Child;

            // Clearing Child first runs OnChildChanged, which unhooks the panel and resets Handler
            // to zero before the panel is disposed.
            Child = null;
            panel?.Dispose();
        }

        private void OnWinProc(ref Message m)
        {
            IList<IWindowProcCallback> callbacks;
            lock (_locker)
            {
                // Copies the list under the lock, so callbacks can add or remove themselves during
                // dispatch and the lock is not held while they run.
                callbacks = _callbacks.ToList();
            }

            foreach (IWindowProcCallback callback in callbacks)
            {
                // WParam is widened through Int64 and reinterpreted as unsigned, so a negative
                // value wraps to a large ulong.
                callback.OnWndProc(m.HWnd, (uint)m.Msg, (ulong)m.WParam.ToInt64(), m.LParam.ToInt64());
            }

            RaiseWindowMessageEvent(new WindowMessage(m.HWnd, (uint)(m.Msg), (ulong)m.WParam.ToInt64(), m.LParam.ToInt64()));
        }

        protected virtual void RaiseWindowMessageEvent(WindowMessage message)
        {
            if (message == null) throw new ArgumentNullException("message");
            RaiseEvent(new WindowMessageRoutedEventArgs(WindowMessageEvent, this, message));
        }

        private sealed class TerminalPanel : Panel
        {
            /// <summary>
            /// After the begin message the panel skips background painting, and it resumes painting
            /// after the end message.
            /// </summary>
            private const uint WM_D3D_BEGIN_RENDER = 0x0402;
            private const uint WM_D3D_END_RENDER = 0x0403;
            private bool _drawBackground;
            public TerminalPanel()
            {
                _drawBackground = true;

                BackColor = System.Drawing.Color.Black;
                TabStop = true;

                SetStyle(ControlStyles.Selectable, true);
            }

            public event WndProc WindowProc;

            protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
            {
                // Treats every key, including arrows and Tab, as input for the panel rather than
                // for focus navigation.
                e.IsInputKey = true;
            }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                // Takes focus on click; the base method is not called, so MouseDown handlers on
                // the panel are not raised.
                Focus();
            }

            protected override void OnPaintBackground(PaintEventArgs e)
            {
                if (_drawBackground)
                {
                    base.OnPaintBackground(e);
                }
            }

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == WM_D3D_BEGIN_RENDER)
                {
                    _drawBackground = false;
                }

                if (m.Msg == WM_D3D_END_RENDER)
                {
                    _drawBackground = true;
                }

                // Listeners see every message after the paint flag is updated and before default
                // processing.
                OnWindowProc(ref m);

                if (m.Msg == /*WM_SETCURSOR*/
                    0x0020)
                {
                    // WM_SETCURSOR skips the base handler, so the panel does not set its own
                    // cursor; listeners have already seen the message.
                    return;
                }

                base.WndProc(ref m);
            }

            private void OnWindowProc(ref Message m)
            {
                WindowProc?.Invoke(ref m);
            }
        }
    }
}
