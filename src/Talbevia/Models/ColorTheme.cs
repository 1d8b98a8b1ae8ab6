namespace Talbevia.Models
{
    /// <summary>
    /// Dark is ThemeProvider's default, and this order is the order of ThemeProvider.ColorThemes.
    /// </summary>
    public enum ColorTheme
    {
        Dark,
        Light
    }
}
