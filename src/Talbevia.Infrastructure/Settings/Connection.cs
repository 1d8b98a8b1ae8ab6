using System;
using Talbevia.Common.Security;
using Talbevia.Contracts;
using Calnolin;

namespace Talbevia.Infrastructure.Settings
{
    /// <summary>
    /// A host the viewer connects to, as the connections history keeps it: the name typed, the
    /// password (kept only when SavePassword is set), when it was last used, and what is asked
    /// of the host's picture and session.
    /// </summary>
    public class Connection : PropertyStorage
    {
        /// <summary>
        /// Defaults to an empty string, not null.
        /// </summary>
        public static readonly IProperty HostNameProperty = Property.Register<string>(
            new Property<string>() { Name = nameof(HostName), OwnerType = typeof(Connection), DefaultValueAction = () => string.Empty });

        /// <summary>
        /// Defaults to Password.Empty.
        /// </summary>
        public static readonly IProperty PasswordProperty = Property.Register<Password>(
            new Property<Password>() { Name = nameof(Password), OwnerType = typeof(Connection), DefaultValueAction = () => Password.Empty });

        public static readonly IProperty SavePasswordProperty = Property.Register<bool>(
            new Property<bool>() { Name = nameof(SavePassword), OwnerType = typeof(Connection), DefaultValueAction = () => false });

        /// <summary>
        /// DateTime.MinValue stands where no time was set. It compares earlier than any real time.
        /// </summary>
        public static readonly IProperty TimeProperty = Property.Register<DateTime>(
            new Property<DateTime>() { Name = nameof(Time), OwnerType = typeof(Connection), DefaultValueAction = () => DateTime.MinValue });

        /// <summary>
        /// New entries use the native pipeline unless told otherwise.
        /// </summary>
        public static readonly IProperty PipelineTypeProperty = Property.Register<PipelineType>(
            new Property<PipelineType>() { Name = nameof(PipelineType), OwnerType = typeof(Connection), DefaultValueAction = () => PipelineType.Native });

        /// <summary>
        /// Each call of the default action builds a new ConnectionVideoSettings, so entries don't
        /// share one by default. The same holds for SessionSettings.
        /// </summary>
        public static readonly IProperty VideoSettingsProperty = Property.Register<ConnectionVideoSettings>(
            new Property<ConnectionVideoSettings>() { Name = nameof(VideoSettings), OwnerType = typeof(Connection), DefaultValueAction = () => new ConnectionVideoSettings() });

        public static readonly IProperty SessionSettingsProperty = Property.Register<ConnectionSessionSettings>(
            new Property<ConnectionSessionSettings>() { Name = nameof(SessionSettings), OwnerType = typeof(Connection), DefaultValueAction = () => new ConnectionSessionSettings() });

        /// <summary>
        /// For the settings files, which make each entry empty and then read it.
        /// </summary>
        private Connection()
        {
        }

        /// <summary>
        /// Only HostName is set. Every other property keeps its registered default until assigned.
        /// </summary>
        public Connection(string hostName)
        {
            HostName = hostName;
        }

        public string HostName
        {
            get => (string)GetValue(HostNameProperty);
            set => SetValue(HostNameProperty, value);
        }

        public Password Password
        {
            get => (Password)GetValue(PasswordProperty);
            set => SetValue(PasswordProperty, value);
        }

        public bool SavePassword
        {
            get => (bool)GetValue(SavePasswordProperty);
            set => SetValue(SavePasswordProperty, value);
        }

        /// <summary>
        /// The getters unbox from object, so each stored value must be exactly the registered type.
        /// Otherwise the cast throws InvalidCastException.
        /// </summary>
        public DateTime Time
        {
            get => (DateTime)GetValue(TimeProperty);
            set => SetValue(TimeProperty, value);
        }

        public PipelineType PipelineType
        {
            get => (PipelineType)GetValue(PipelineTypeProperty);
            set => SetValue(PipelineTypeProperty, value);
        }

        public ConnectionVideoSettings VideoSettings
        {
            get => (ConnectionVideoSettings)GetValue(VideoSettingsProperty);
            set => SetValue(VideoSettingsProperty, value);
        }

        public ConnectionSessionSettings SessionSettings
        {
            get => (ConnectionSessionSettings)GetValue(SessionSettingsProperty);
            set => SetValue(SessionSettingsProperty, value);
        }
    }
}
