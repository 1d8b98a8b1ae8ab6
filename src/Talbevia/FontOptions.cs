/*
 * Fixed font sizes exposed as static read-only properties, from 10 for XS through 13 by default up
 * to 24 for XXXL. Each getter returns a constant, so none of these values changes at run time.
 */
namespace Talbevia
{
    public class FontOptions
    {
        public static double FontSize
        {
            get { return 13; }
        }

        public static double FontSizeL
        {
            get { return 14; }
        }

        public static double FontSizeS
        {
            get { return 11; }
        }

        public static double FontSizeXL
        {
            get { return 16; }
        }

        public static double FontSizeXS
        {
            get { return 10; }
        }

        public static double FontSizeXXL
        {
            get { return 19; }
        }

        public static double FontSizeXXXL
        {
            get { return 24; }
        }
    }
}
