// Stand-in for the application framework (Calnolin): an object that keeps the values of its registered properties,
// with defaults, coercion, validation results and change notification, and the dispatcher of the thread that made it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Windows.Threading;

namespace Calnolin
{
    public class PropertyStorage : INotifyPropertyChanged, INotifyDataErrorInfo, ICloneable
    {
        private readonly object _locker = new object();
        private readonly Dictionary<IProperty, object> _values = new Dictionary<IProperty, object>();
        private readonly HashSet<IProperty> _locked = new HashSet<IProperty>();
        private readonly Dictionary<string, List<ValidationResult>> _errors = new Dictionary<string, List<ValidationResult>>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The dispatcher of the thread that made the object; null when that thread has none (not a UI thread).
        /// </summary>
        public Dispatcher Dispatcher { get; } = Dispatcher.FromThread(Thread.CurrentThread);

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors
        {
            get
            {
                lock (_locker)
                {
                    return _errors.Count > 0;
                }
            }
        }

        public IEnumerable GetErrors(string propertyName)
        {
            lock (_locker)
            {
                return _errors.TryGetValue(propertyName ?? string.Empty, out var results) ? results.ToList() : new List<ValidationResult>();
            }
        }

        /// <summary>
        /// The stored value; a property never set gets its default, made once and kept.
        /// </summary>
        public object GetValue(IProperty property)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));

            lock (_locker)
            {
                if (!_values.TryGetValue(property, out var value))
                {
                    value = ((IPropertyBehavior)property).GetDefaultValue();
                    _values[property] = value;
                }

                return value;
            }
        }

        /// <summary>
        /// Coerces and stores the value, then validates it and tells of the change. Equal values and locked
        /// properties are left as they are.
        /// </summary>
        public void SetValue(IProperty property, object value)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));

            var behavior = (IPropertyBehavior)property;
            value = behavior.CoerceValue(this, behavior.CheckValue(value));

            object oldValue;
            lock (_locker)
            {
                if (_locked.Contains(property))
                {
                    return;
                }

                oldValue = GetValue(property);
                if (Equals(oldValue, value))
                {
                    return;
                }

                _values[property] = value;
            }

            SetErrors(property.Name, behavior.Validate(this, value));
            behavior.OnChanged(this, oldValue, value);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property.Name));
        }

        /// <summary>
        /// Stores the value and keeps it: later sets (and settings loads) leave the property unchanged.
        /// </summary>
        protected void LockProperty(IProperty property, object value)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));

            value = ((IPropertyBehavior)property).CheckValue(value);
            lock (_locker)
            {
                _values[property] = value;
                _locked.Add(property);
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property.Name));
        }

        /// <summary>
        /// A new instance of the same type with copies of the values (values that can be cloned are cloned).
        /// </summary>
        public virtual object Clone()
        {
            var clone = (PropertyStorage)Activator.CreateInstance(GetType(), true);
            foreach (var property in Property.GetProperties(GetType()))
            {
                var value = GetValue(property);
                clone.SetValue(property, value is ICloneable cloneable ? cloneable.Clone() : value);
            }

            return clone;
        }

        private void SetErrors(string propertyName, List<ValidationResult> results)
        {
            lock (_locker)
            {
                var had = _errors.ContainsKey(propertyName);
                if (results.Count == 0 && !had)
                {
                    return;
                }

                if (results.Count == 0)
                {
                    _errors.Remove(propertyName);
                }
                else
                {
                    _errors[propertyName] = results;
                }
            }

            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
    }
}
