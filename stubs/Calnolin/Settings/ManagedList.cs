// Stand-in for the application framework (Calnolin): a list kept in settings that tells of its changes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Calnolin
{
    public class ManagedList<T> : ObservableCollection<T>, ICloneable
    {
        public ManagedList()
        {
        }

        public ManagedList(IEnumerable<T> items)
            : base(items)
        {
        }

        public object Clone()
        {
            return new ManagedList<T>(this.Select(item => item is ICloneable cloneable ? (T)cloneable.Clone() : item));
        }
    }
}
