// Stand-in for MaterialDesignThemes.Wpf: the cache mode that an element's drop shadows are drawn with; it is
// inherited by the element's children, and null leaves the shadows uncached.
using System.Windows;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public static class ShadowAssist
    {
        public static readonly DependencyProperty CacheModeProperty = DependencyProperty.RegisterAttached("CacheMode",
            typeof(CacheMode), typeof(ShadowAssist), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static void SetCacheMode(DependencyObject element, CacheMode value)
        {
            element.SetValue(CacheModeProperty, value);
        }

        public static CacheMode GetCacheMode(DependencyObject element)
        {
            return (CacheMode)element.GetValue(CacheModeProperty);
        }
    }
}
