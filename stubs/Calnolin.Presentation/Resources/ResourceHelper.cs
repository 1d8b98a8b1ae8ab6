// Stand-in for the application framework's WPF part (Calnolin.Presentation.Resources): finds a described
// resource in its dictionary (each dictionary loaded once), and makes a described style the one that every
// control of a type gets unless it sets its own.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Calnolin.Presentation.Resources
{
    public static class ResourceHelper
    {
        private static readonly Dictionary<Uri, ResourceDictionary> Dictionaries = new Dictionary<Uri, ResourceDictionary>();

        public static T GetResource<T>(ResourceDescriptor descriptor)
        {
            ResourceDictionary dictionary;
            lock (Dictionaries)
            {
                if (!Dictionaries.TryGetValue(descriptor.ResourceDictionary, out dictionary))
                {
                    dictionary = new ResourceDictionary { Source = descriptor.ResourceDictionary };
                    Dictionaries.Add(descriptor.ResourceDictionary, dictionary);
                }
            }

            if (!dictionary.Contains(descriptor.ID))
            {
                throw new KeyNotFoundException($"Resource '{descriptor.ID}' ({descriptor.Description}) is not in {descriptor.ResourceDictionary}.");
            }

            return (T)dictionary[descriptor.ID];
        }

        /// <summary>
        /// The style goes into the application's resources under the control's type, as the implicit style of
        /// that type.
        /// </summary>
        public static void SetDefaultStyle(Type type, ResourceDescriptor descriptor)
        {
            System.Windows.Application.Current.Resources[type] = GetResource<Style>(descriptor);
        }
    }
}
