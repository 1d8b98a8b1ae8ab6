namespace Talbevia.Models
{
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Calnolin;

    /// <summary>
    /// The app's colour theme, the user's choice kept in the session settings.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ThemeProvider : PropertyStorage
    {
        /// <summary>
        /// Every change of ColorTheme is written through to the session settings, which is where
        /// the choice is kept.
        /// </summary>
        public static readonly IProperty ColorThemeProperty = Property.Register(new Property<ColorTheme>
        {
            Name = nameof(ColorTheme),
            OwnerType = typeof(ThemeProvider),
            DefaultValueAction = () => ColorTheme.Dark,
            PropertyChangedAction = args => ((ThemeProvider)args.Owner).Session.ColorTheme = args.NewValue
        });

        private readonly LocalSettingsProvider _settingsProvider;

        [ImportingConstructor]
        public ThemeProvider(LocalSettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
            // Reloaded settings bring their theme back. The change action then writes that same
            // value to the session settings.
            _settingsProvider.Loaded += (sender, args) => ColorTheme = Session.ColorTheme;
            ColorTheme = Session.ColorTheme;
        }

        /// <summary>
        /// All themes in enum value order, for a picker to list.
        /// </summary>
        public ColorTheme[] ColorThemes { get; } = Enum.GetValues(typeof(ColorTheme)).Cast<ColorTheme>().ToArray();

        public ColorTheme ColorTheme
        {
            get => (ColorTheme)GetValue(ColorThemeProperty);
            set => SetValue(ColorThemeProperty, value);
        }

        /// <summary>
        /// Looked up on every access rather than kept.
        /// </summary>
        private SessionSettings Session => _settingsProvider.Settings.Section<SessionSettings>();
    }
}
