// Stand-in for the application framework's WPF part (Calnolin.Presentation): descriptors of resources kept in
// XAML resource dictionaries (key, type and dictionary), made once per key and kept by each storage class.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Calnolin.Presentation
{
    public class ResourceDescriptor
    {
        public string ID { get; set; }

        public string Description { get; set; }

        public Type ResourceType { get; set; }

        public Uri ResourceDictionary { get; set; }
    }

    public abstract class ResourceStorage<T>
    {
        private static readonly Dictionary<string, ResourceDescriptor> Descriptors = new Dictionary<string, ResourceDescriptor>();

        /// <summary>
        /// The descriptor kept under the key (by default the name of the calling property); the factory makes it
        /// the first time, from the key.
        /// </summary>
        protected static ResourceDescriptor GetResource(Func<string, ResourceDescriptor> factory, [CallerMemberName] string id = null)
        {
            lock (Descriptors)
            {
                if (!Descriptors.TryGetValue(id, out var descriptor))
                {
                    descriptor = factory(id);
                    Descriptors.Add(id, descriptor);
                }

                return descriptor;
            }
        }
    }
}
