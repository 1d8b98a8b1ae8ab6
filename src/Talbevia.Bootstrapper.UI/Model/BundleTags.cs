using System;
using System.Collections.Generic;
using System.Linq;

namespace Talbevia.Bootstrapper.UI.Model
{
    /// <summary>
    /// A package's bundle tags name the modes it belongs to; other tags, such as "DefaultSkip", mark it.
    /// </summary>
    public class BundleTags
    {
        /// <summary>
        /// The values of <typeparamref name="T"/> that the tags name exactly; tags that name none are left out.
        /// </summary>
        public IEnumerable<T> Translate<T>(IEnumerable<string> tags)
        {
            return tags.Where(tag => Enum.IsDefined(typeof(T), tag)).Select(tag => (T)Enum.Parse(typeof(T), tag));
        }
    }
}
