namespace Talbevia.Extensions
{
    using System.Drawing;
    using System.IO;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public static class IconExtensions
    {
        /// <summary>
        /// The icon is serialised to memory and decoded back as a WPF image; only the first frame
        /// is used.
        /// </summary>
        public static ImageSource ToImageSource(this Icon icon)
        {
            using (var stream = new MemoryStream())
            {
                icon.Save(stream);
                stream.Position = 0;
                // With the OnLoad cache the frame is decoded now, before the using block disposes
                // the stream.
                return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }
    }
}
