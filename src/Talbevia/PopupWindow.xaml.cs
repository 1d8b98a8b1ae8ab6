using System.Windows;
using System.Windows.Input;
using Calnolin.Windows.Input;

namespace Talbevia
{
    /// <summary>
    /// The app's dialog: its content above the dialog buttons; the confirm button closes it with
    /// a true result, the cancel button with a false one.
    /// </summary>
    public partial class PopupWindow
    {
        public static readonly DependencyProperty ConfirmButtonVisibilityProperty =
            DependencyProperty.Register(nameof(ConfirmButtonVisibility), typeof(Visibility), typeof(PopupWindow), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty PopupContentProperty =
            DependencyProperty.Register(nameof(PopupContent), typeof(object), typeof(PopupWindow));

        public PopupWindow()
        {
            ConfirmCommand = new DelegateUICommand(() => DialogResult = true);
            CancelCommand = new DelegateUICommand(() => DialogResult = false);

            InitializeComponent();
        }

        public ICommand ConfirmCommand { get; }

        public ICommand CancelCommand { get; }

        public Visibility ConfirmButtonVisibility
        {
            get => (Visibility)GetValue(ConfirmButtonVisibilityProperty);
            set => SetValue(ConfirmButtonVisibilityProperty, value);
        }

        public object PopupContent
        {
            get => GetValue(PopupContentProperty);
            set => SetValue(PopupContentProperty, value);
        }
    }
}
