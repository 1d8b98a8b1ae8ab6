// Stand-in for the application framework (Calnolin): loads and saves an application's settings through a
// serializer (the text format) and a vault (where the text is kept).
using System;
using Calnolin.Application.Settings.Serializers;
using Calnolin.Application.Settings.Vaults;

namespace Calnolin.Application
{
    public class ApplicationSettingsProvider<T>
        where T : ApplicationSettingsComposite, new()
    {
        private readonly object _locker = new object();
        private readonly ISettingsSerializer _serializer;
        private readonly ISettingsVault _vault;

        public ApplicationSettingsProvider(ISettingsSerializer serializer, ISettingsVault vault)
        {
            _serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            _vault = vault ?? throw new ArgumentNullException(nameof(vault));
            Settings = new T();
        }

        public T Settings { get; }

        /// <summary>
        /// Reads the stored settings into Settings; with nothing stored yet, Settings keeps its defaults and they
        /// are stored.
        /// </summary>
        public virtual void Load()
        {
            lock (_locker)
            {
                var content = _vault.Read(typeof(T).Name);
                if (content != null)
                {
                    _serializer.Deserialize(content, Settings);
                }
                else
                {
                    _vault.Write(typeof(T).Name, _serializer.Serialize(Settings));
                }
            }
        }

        public virtual void Save()
        {
            lock (_locker)
            {
                _vault.Write(typeof(T).Name, _serializer.Serialize(Settings));
            }
        }
    }
}
