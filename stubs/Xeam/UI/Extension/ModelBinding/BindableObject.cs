// Stand-in for the installer host's model binding (Xeam.UI.Extension.ModelBinding): properties kept by
// name, read and written through an expression that names the property, with change notification.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Xeam.UI.Extension.ModelBinding
{
    public abstract class BindableObject : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected T GetValue<T>(Expression<Func<T>> property) => values.TryGetValue(NameOf(property), out var value) ? (T)value : default(T);

        protected void SetValue<T>(Expression<Func<T>> property, T value)
        {
            var name = NameOf(property);
            if (values.TryGetValue(name, out var old) && Equals(old, value))
            {
                return;
            }

            values[name] = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private static string NameOf<T>(Expression<Func<T>> property) => ((MemberExpression)property.Body).Member.Name;
    }
}
