namespace Talbevia.Models
{
    using System;
    using System.Collections.Generic;
    using Infrastructure.Settings;

    /// <summary>
    /// The user's own settings.
    /// </summary>
    public class LocalSettings : RestrictedCompositeSettings
    {
        /// <summary>
        /// Only SessionSettings sections are allowed; ThemeProvider keeps its ColorTheme there.
        /// </summary>
        public override IEnumerable<Type> GetSupportedSections()
        {
            yield return typeof(SessionSettings);
        }
    }
}
