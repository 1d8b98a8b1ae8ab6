using System.Windows;
using System.Windows.Controls;
using Calnolin.Application;

namespace Talbevia.Editors
{
    /// <summary>
    /// Lists settings presets (its items) and applies the one picked to the settings.
    /// </summary>
    public class SettingsPresetsEditor : ComboBox
    {
        /// <summary>
        /// No default value is registered, so it stays null until set or bound.
        /// </summary>
        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register(nameof(Settings), typeof(ApplicationSettingsComposite), typeof(SettingsPresetsEditor));

        public SettingsPresetsEditor()
        {
            // Items are shown by their Title.
            DisplayMemberPath = nameof(SettingsPreset.Title);
        }

        public ApplicationSettingsComposite Settings
        {
            get => (ApplicationSettingsComposite)GetValue(SettingsProperty);
            set => SetValue(SettingsProperty, value);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // The base raises SelectionChanged first, so its handlers run before the preset is
            // applied.
            base.OnSelectionChanged(e);

            // Nothing is applied when the selection is cleared or while Settings is null. Picking
            // a preset again applies it again.
            if (SelectedItem is SettingsPreset preset && Settings != null)
            {
                preset.Apply(Settings);
            }
        }
    }
}
