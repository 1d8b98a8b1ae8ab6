/*
 * Limits an application settings composite to the section types a subclass returns from
 * GetSupportedSections; the generic overload forwards typeof(T).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calnolin;
using Calnolin.Application;

namespace Talbevia.Infrastructure.Settings
{
    public abstract class RestrictedCompositeSettings : ApplicationSettingsComposite
    {
        public override bool IsSectionAllowed(Type sectionType, string key = null)
        {
            // Matches the exact type and ignores key, so a derived section type is refused.
            return GetSupportedSections().Any(t => t == sectionType);
        }

        public bool IsSectionAllowed<T>() where T : PropertyStorage
        {
            return IsSectionAllowed(typeof(T));
        }

        public abstract IEnumerable<Type> GetSupportedSections();
    }
}
