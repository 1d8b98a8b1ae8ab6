/*
 * Named settings preset whose Title and Editable values live in PropertyStorage under registered
 * properties, defaulting to null and false. The base Apply does nothing and IsApplied reports
 * false. Both are virtual, so any effect on an ApplicationSettingsComposite comes from overrides.
 */
using Calnolin;
using Calnolin.Application;

namespace Talbevia
{
    public class SettingsPreset : PropertyStorage
    {
        public static readonly IProperty EditableProperty = Property.Register(new Property<bool>
        {
            Name = "Editable",
            OwnerType = typeof(SettingsPreset),
            DefaultValueAction = () => false
        });

        public static readonly IProperty TitleProperty = Property.Register(new Property<string>
        {
            Name = "Title",
            OwnerType = typeof(SettingsPreset),
            DefaultValueAction = () => null
        });

        public SettingsPreset()
        {
        }

        public SettingsPreset(string title, bool editable)
            : this()
        {
            Title = title;
            Editable = editable;
        }

        public bool Editable
        {
            get { return (bool)GetValue(EditableProperty); }

            set { SetValue(EditableProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }

            set { SetValue(TitleProperty, value); }
        }

        public virtual void Apply(ApplicationSettingsComposite compositeSettings)
        {
        }

        /// <summary>
        /// Returning false means a plain preset is never reported as applied.
        /// </summary>
        public virtual bool IsApplied(ApplicationSettingsComposite compositeSettings)
        {
            return false;
        }
    }
}
