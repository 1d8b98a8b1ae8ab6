using System.Windows;
using System.Windows.Controls;
using Talbevia.Common.Security;

namespace Talbevia.Editors
{
    /// <summary>
    /// Edits a password. Only a password's hash is kept, so the box starts empty; what is typed
    /// becomes the password, and an empty box leaves it as it was.
    /// </summary>
    public class PasswordEditor : ContentControl
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register(nameof(Password), typeof(Password), typeof(PasswordEditor),
            new FrameworkPropertyMetadata(Password.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public PasswordEditor()
        {
            var box = new PasswordBox();
            box.PasswordChanged += delegate
            {
                if (box.Password.Length > 0)
                {
                    Password = Password.Create(box.Password);
                }
            };
            Content = box;
        }

        public Password Password
        {
            get => (Password)GetValue(PasswordProperty);
            set => SetValue(PasswordProperty, value);
        }
    }
}
