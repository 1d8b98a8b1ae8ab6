// Stand-in for the application framework (Calnolin): an application's settings, made of sections (PropertyStorage
// objects), one per section type and key.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calnolin.Application
{
    public class ApplicationSettingsComposite
    {
        private readonly List<SettingsSection> _sections = new List<SettingsSection>();

        /// <summary>
        /// The section of the type under the key, made with its defaults on first use if the type is allowed.
        /// </summary>
        public T Section<T>(string key = null)
            where T : PropertyStorage, new()
        {
            return (T)Section(typeof(T), key);
        }

        public virtual bool IsSectionAllowed(Type sectionType, string key = null)
        {
            return true;
        }

        internal PropertyStorage Section(Type sectionType, string key)
        {
            lock (_sections)
            {
                var section = _sections.FirstOrDefault(s => s.Type == sectionType && s.Key == key);
                if (section == null)
                {
                    if (!IsSectionAllowed(sectionType, key))
                    {
                        throw new InvalidOperationException($"Settings section {sectionType.Name} is not allowed in {GetType().Name}.");
                    }

                    section = new SettingsSection(sectionType, key, (PropertyStorage)Activator.CreateInstance(sectionType, true));
                    _sections.Add(section);
                }

                return section.Value;
            }
        }

        internal IReadOnlyList<SettingsSection> GetSections()
        {
            lock (_sections)
            {
                return _sections.ToList();
            }
        }

        internal sealed class SettingsSection
        {
            public SettingsSection(Type type, string key, PropertyStorage value)
            {
                Type = type;
                Key = key;
                Value = value;
            }

            public Type Type { get; }

            public string Key { get; }

            public PropertyStorage Value { get; }
        }
    }
}
