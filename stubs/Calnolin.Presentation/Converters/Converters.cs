// Stand-in for the application framework's WPF part (Calnolin.Presentation.Converters): value converters made
// from delegates, and classes that keep their converters, each made once under its name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Data;

namespace Calnolin.Presentation.Converters
{
    public class AtomConverterBuilder
    {
        public string Description { get; set; }

        public Func<object, Type, CultureInfo, object> Convert { get; set; }
    }

    /// <summary>
    /// Converts one way, with the builder's Convert.
    /// </summary>
    public class AtomConverter : IValueConverter
    {
        private readonly AtomConverterBuilder _builder;

        public AtomConverter(AtomConverterBuilder builder)
        {
            _builder = builder ?? throw new ArgumentNullException(nameof(builder));
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return _builder.Convert(value, targetType, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException(_builder.Description);
        }
    }

    public abstract class UnifiedConverter<T>
    {
        private static readonly Dictionary<string, AtomConverter> Cache = new Dictionary<string, AtomConverter>();

        /// <summary>
        /// The converter kept under the key (by default the name of the calling property), built the first time.
        /// </summary>
        protected static AtomConverter FromCache(Func<AtomConverterBuilder> builder, [CallerMemberName] string key = null)
        {
            lock (Cache)
            {
                if (!Cache.TryGetValue(key, out var converter))
                {
                    converter = new AtomConverter(builder());
                    Cache.Add(key, converter);
                }

                return converter;
            }
        }
    }

    public class DelegateValueConverter : IValueConverter
    {
        private readonly Func<object, Type, object, CultureInfo, object> _convert;
        private readonly Func<object, Type, object, CultureInfo, object> _convertBack;

        public DelegateValueConverter(Func<object, Type, object, CultureInfo, object> convert, Func<object, Type, object, CultureInfo, object> convertBack)
        {
            _convert = convert;
            _convertBack = convertBack;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return _convert(value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return _convertBack(value, targetType, parameter, culture);
        }
    }
}
