// Stand-in for the application framework's WPF part (Calnolin.Presentation.Utils): an icon in the taskbar's
// notification area (over Windows Forms' NotifyIcon) with a WPF image, a WPF context menu opened by a right
// click, a double-click event and balloon tips.
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Forms = System.Windows.Forms;

namespace Calnolin.Presentation.Utils
{
    public enum NotifyBalloonIcon
    {
        Info = Forms.ToolTipIcon.Info
    }

    public class NotifyIcon
    {
        private readonly Forms.NotifyIcon _notifyIcon;
        private ImageSource _icon;

        public NotifyIcon(Guid id)
        {
            Id = id;
            _notifyIcon = new Forms.NotifyIcon();
            _notifyIcon.DoubleClick += (sender, args) => DoubleClick?.Invoke(this, args);
            _notifyIcon.MouseUp += (sender, args) =>
            {
                if (args.Button == Forms.MouseButtons.Right && ContextMenu != null)
                {
                    ContextMenu.Placement = PlacementMode.MousePoint;
                    ContextMenu.IsOpen = true;
                }
            };
        }

        public event EventHandler DoubleClick;

        public Guid Id { get; }

        public string Text
        {
            get { return _notifyIcon.Text; }
            set { _notifyIcon.Text = value; }
        }

        public ImageSource Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                _notifyIcon.Icon = ToIcon((BitmapSource)value);
            }
        }

        public ContextMenu ContextMenu { get; set; }

        public void Show()
        {
            _notifyIcon.Visible = true;
        }

        public void ShowBalloonTip(int timeout, string title, string text, NotifyBalloonIcon icon)
        {
            _notifyIcon.ShowBalloonTip(timeout, title, text, (Forms.ToolTipIcon)icon);
        }

        private static System.Drawing.Icon ToIcon(BitmapSource source)
        {
            if (source == null)
            {
                return null;
            }

            using (var stream = new MemoryStream())
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(source));
                encoder.Save(stream);
                stream.Position = 0;

                using (var bitmap = new System.Drawing.Bitmap(stream))
                {
                    return System.Drawing.Icon.FromHandle(bitmap.GetHicon());
                }
            }
        }
    }
}
