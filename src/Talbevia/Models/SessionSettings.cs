/*
 * Declares six settings as registered static property descriptors and exposes each one through a
 * typed instance property that reads and writes via the inherited GetValue and SetValue. Each
 * descriptor carries its name, the owning type and a lambda that produces its default, and each
 * getter casts the stored object back to the declared type.
 */
namespace Talbevia.Models
{
    using System.Collections.Generic;
    using System.Linq;
    using Calnolin;
    using Calnolin.Extensions;
    using Common;
    using Common.DeviceEnumerators;
    using Infrastructure;
    using Infrastructure.Settings;

    /// <summary>
    /// Per-user session values; each property falls back to its DefaultValueAction when unset.
    /// </summary>
    public class SessionSettings : PropertyStorage
    {
        /// <summary>
        /// Upper bound on the number of entries intended for ConnectionsHistory.
        /// </summary>
        public const int ConnectionsHistoryLimit = 10;

        /// <summary>
        /// Defaults to the Dark theme; the Name comes from nameof, so it follows the wrapper
        /// property's name if that property is renamed.
        /// </summary>
        public static readonly IProperty ColorThemeProperty = Property.Register(new Property<ColorTheme>()
        {
            Name = nameof(ColorTheme),
            OwnerType = typeof(SessionSettings),
            DefaultValueAction = () => ColorTheme.Dark
        });

        /// <summary>
        /// The default lambda builds a new empty list each time it runs, so no single list object
        /// is shared between evaluations of the default.
        /// </summary>
        public static readonly IProperty ConnectionsHistoryProperty = Property.Register(new Property<List<Connection>>()
        {
            Name = nameof(ConnectionsHistory),
            OwnerType = typeof(SessionSettings),
            DefaultValueAction = () => new List<Connection>()
        });

        /// <summary>
        /// The default is computed when the lambda runs: it enumerates the graphics devices present
        /// and collects their IDs, so the result depends on the hardware found at that moment
        /// rather than on a fixed list.
        /// </summary>
        public static readonly IProperty GraphicDeviceIDsProperty = Property.Register(new Property<ManagedList<ulong>>()
        {
            Name = nameof(GraphicDeviceIDs),
            OwnerType = typeof(SessionSettings),
            DefaultValueAction = () => AccDeviceEnumerator.Enumerate().Select(d => d.ID).ToManagedList()
        });

        public static readonly IProperty HostEnabledProperty = Property.Register(new Property<bool>()
        {
            Name = nameof(HostEnabled),
            OwnerType = typeof(SessionSettings),
            DefaultValueAction = () => false
        });

        public static readonly IProperty PromptUACProperty = Property.Register(new Property<bool>()
        {
            Name = nameof(PromptUAC),
            OwnerType = typeof(SessionSettings),
            DefaultValueAction = () => false
        });

        /// <summary>
        /// Unlike HostEnabled and PromptUAC, which default to false, version notifications are on
        /// by default.
        /// </summary>
        public static readonly IProperty ShowVersionNotificationsProperty = Property.Register(new Property<bool>()
        {
            Name = nameof(ShowVersionNotifications),
            OwnerType = typeof(SessionSettings),
            DefaultValueAction = () => true
        });

        public ColorTheme ColorTheme
        {
            // The cast must match the registered Property<ColorTheme> type; a stored value of
            // another type throws InvalidCastException here.
            get => (ColorTheme)GetValue(ColorThemeProperty);
            set => SetValue(ColorThemeProperty, value);
        }

        public List<Connection> ConnectionsHistory
        {
            get => ((List<Connection>)GetValue(ConnectionsHistoryProperty));
            set => SetValue(ConnectionsHistoryProperty, value);
        }

        public ManagedList<ulong> GraphicDeviceIDs
        {
            get => (ManagedList<ulong>)GetValue(GraphicDeviceIDsProperty);
            set => SetValue(GraphicDeviceIDsProperty, value);
        }

        public bool HostEnabled
        {
            get => (bool)GetValue(HostEnabledProperty);
            set => SetValue(HostEnabledProperty, value);
        }

        public bool PromptUAC
        {
            get => (bool)GetValue(PromptUACProperty);
            set => SetValue(PromptUACProperty, value);
        }

        public bool ShowVersionNotifications
        {
            get => (bool)GetValue(ShowVersionNotificationsProperty);
            set => SetValue(ShowVersionNotificationsProperty, value);
        }
    }
}
