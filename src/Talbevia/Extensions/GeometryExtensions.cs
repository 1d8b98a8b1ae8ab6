/*
 * Extension checks for WPF geometry: a size counts as zero when either dimension is zero, and a
 * double or point fails when any value is NaN or infinite.
 */
namespace Talbevia.Extensions
{
    using System.Windows;

    public static class GeometryExtensions
    {

        public static bool IsZero(this Size size)
        {
            return size.Width == 0 || size.Height == 0;
        }

        public static bool IsNanOrInfinity(this double value)
        {
            return double.IsNaN(value) || double.IsInfinity(value);
        }

        public static bool IsNanOrInfinity(this Point point)
        {
            return point.X.IsNanOrInfinity() || point.Y.IsNanOrInfinity();
        }
    }
}
