namespace Talbevia.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Calnolin;
    using Calnolin.Application;
    using Calnolin.Application.Settings.Serializers;
    using Calnolin.Application.Settings.Vaults;
    using Calnolin.Extensions;
    using Infrastructure.Settings;

    /// <summary>
    /// Settings kept in an XML file by the framework's provider; tells when they are loaded and
    /// saved, and whether its sections differ from what was last loaded or saved.
    /// </summary>
    public abstract class ObservableSettingsProvider<T> : ApplicationSettingsProvider<T>
        where T : RestrictedCompositeSettings, new()
    {
        private readonly XMLSerializer _serializer;
        private readonly Func<T, PropertyStorage>[] _sections;
        private T _stored;

        /// <summary>
        /// Every section is made at once, so reading one for the first time later is no change.
        /// </summary>
        protected ObservableSettingsProvider(string filePattern, params Func<T, PropertyStorage>[] sections)
            : this(new XMLSerializer(), filePattern, sections)
        {
        }

        private ObservableSettingsProvider(XMLSerializer serializer, string filePattern, Func<T, PropertyStorage>[] sections)
            : base(serializer, new FileVault(filePattern))
        {
            _serializer = serializer;
            _sections = sections;
            Sections = sections.Select(section => section(Settings)).ToList();
        }

        public event EventHandler Loaded;

        public event EventHandler Saved;

        public bool IsSettingsLoaded { get; private set; }

        /// <summary>
        /// Compared value by value with a copy read back from what was stored: a password's text
        /// is written encrypted, differently each time.
        /// </summary>
        public bool IsModified => _stored != null && _sections.Any(section => section(Settings).Compare(section(_stored)).Differences.Any());

        protected IReadOnlyList<PropertyStorage> Sections { get; }

        public override void Load()
        {
            base.Load();
            Store();
            IsSettingsLoaded = true;
            Loaded?.Invoke(this, EventArgs.Empty);
        }

        public override void Save()
        {
            base.Save();
            Store();
            Saved?.Invoke(this, EventArgs.Empty);
        }

        private void Store()
        {
            var stored = new T();
            _serializer.Deserialize(_serializer.Serialize(Settings), stored);
            _stored = stored;
        }
    }
}
