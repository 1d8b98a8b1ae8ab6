/*
 * Holds the general application settings: listening port, activity display flags, the ICE server
 * list and the signaling server URL and credentials. Each value is a property registered once in a
 * static field with a default, and Port and IceServers also get a coercion rule. The instance
 * accessors only cast what GetValue returns and pass assignments to SetValue, so defaults and
 * coercion come from the registrations. IceServer is itself a PropertyStorage, so each list entry
 * stores its Url, Username and Password the same way.
 */
using System.Security.Cryptography.X509Certificates;
using Talbevia.Common.Security;
using Calnolin;
using Calnolin.Application;
using Calnolin.Serialization;

namespace Talbevia.Infrastructure.Settings
{
    public class GeneralSettings : PropertyStorage
    {
        /// <summary>
        /// One ICE server entry. Url, Username and Password all default to null.
        /// </summary>
        public class IceServer : PropertyStorage
        {
            public static readonly IProperty PasswordProperty = Property.Register<string>(
                new Property<string>() { Name = nameof(Password), OwnerType = typeof(IceServer), DefaultValueAction = () => null });

            public static readonly IProperty UrlProperty = Property.Register<string>(
                new Property<string>() { Name = nameof(Url), OwnerType = typeof(IceServer), DefaultValueAction = () => null });

            public static readonly IProperty UsernameProperty = Property.Register<string>(
                new Property<string>() { Name = nameof(Username), OwnerType = typeof(IceServer), DefaultValueAction = () => null });

            /// <summary>
            /// Assigns through the Url property setter, so the value goes into the property store;
            /// Username and Password keep their null defaults. The IceServers default list is built
            /// with this constructor.
            /// </summary>
            public IceServer(string url)
            {
                Url = url;
            }

            /// <summary>
            /// Leaves all three properties at their null defaults, so ToString on such an entry
            /// returns "empty" until Url is set.
            /// </summary>
            public IceServer()
            { }

            public string Password
            {
                get => (string)GetValue(PasswordProperty);
                set => SetValue(PasswordProperty, value);
            }

            public string Url
            {
                get => (string)GetValue(UrlProperty);
                set => SetValue(UrlProperty, value);
            }

            public string Username
            {
                get => (string)GetValue(UsernameProperty);
                set => SetValue(UsernameProperty, value);
            }

            /// <summary>
            /// Gives a display text for lists. A null or empty Url shows as "empty" rather than a
            /// blank entry.
            /// </summary>
            public override string ToString()
            {
                // IsNullOrEmpty covers both an unset (null) Url and an assigned empty string; a
                // whitespace-only Url is not treated as empty and is returned as it is.
                if (!string.IsNullOrEmpty(Url))
                    return Url;
                else
                    return "empty";
            }
        }

        /// <summary>
        /// Used both as the default and as the coercion target, so an unset port and a rejected one
        /// read back as the same number: setting -5 or 0 yields 51140, while 8080 stays 8080.
        /// </summary>
        private const int DefaultPort = 51140;

        /// <summary>
        /// Zero or negative values fall back to 51140. Any positive value is kept unchanged.
        /// </summary>
        public static readonly IProperty PortProperty = Property.Register<int>(
            new Property<int>() { Name = nameof(Port), OwnerType = typeof(GeneralSettings), DefaultValueAction = () => DefaultPort, CoerceValueAction = args => args.Value = args.Value <= 0 ? DefaultPort : args.Value });

        public int Port
        {
            get => (int)GetValue(PortProperty);
            set => SetValue(PortProperty, value);
        }

        public static readonly IProperty DisplayActivityNotificationsProperty = Property.Register<bool>(
            new Property<bool>() { Name = nameof(DisplayActivityNotifications), OwnerType = typeof(GeneralSettings), DefaultValueAction = () => false });

        public bool DisplayActivityNotifications
        {
            get => (bool)GetValue(DisplayActivityNotificationsProperty);
            set => SetValue(DisplayActivityNotificationsProperty, value);
        }

        /// <summary>
        /// Defaults to true while DisplayActivityNotifications defaults to false, so a fresh
        /// instance shows the overlay but no notifications.
        /// </summary>
        public static readonly IProperty DisplayActivityOverlayProperty = Property.Register<bool>(
            new Property<bool>() { Name = nameof(DisplayActivityOverlay), OwnerType = typeof(GeneralSettings), DefaultValueAction = () => true });

        public bool DisplayActivityOverlay
        {
            get => (bool)GetValue(DisplayActivityOverlayProperty);
            set => SetValue(DisplayActivityOverlayProperty, value);
        }

        /// <summary>
        /// Each evaluation of the default builds a new list of four public STUN servers, so
        /// instances never share one list.
        /// </summary>
        public static readonly IProperty IceServersProperty = Property.Register<ManagedList<IceServer>>(
            new Property<ManagedList<IceServer>>()
            {
                Name = nameof(IceServers),
                OwnerType = typeof(GeneralSettings),
                DefaultValueAction = () =>
                {
                    // Each entry is built from a Url alone, so every default server has null
                    // Username and Password.
                    return new ManagedList<IceServer>
                    {
                        new IceServer("stun:stun.l.google.com:19302"),
                        new IceServer("stun:stun1.l.google.com:19302"),
                        new IceServer("stun:stun2.l.google.com:19302"),
                        new IceServer("stun:stun3.l.google.com:19302"),
                    };
                },
                CoerceValueAction = args => args.Value = args.Value ?? new ManagedList<IceServer>()
            });

        /// <summary>
        /// The registered coercion replaces a null value with a new empty list, so assigning null
        /// leaves an empty list behind rather than null or the four default servers.
        /// </summary>
        public ManagedList<IceServer> IceServers
        {
            get => (ManagedList<IceServer>)GetValue(IceServersProperty);
            set => SetValue(IceServersProperty, value);
        }

        /// <summary>
        /// Defaults to default(Password), not Password.Empty as the host-side password does.
        /// </summary>
        public static readonly IProperty SignalingServerPasswordProperty = Property.Register<Password>(
            new Property<Password>() { Name = nameof(SignalingServerPassword), OwnerType = typeof(GeneralSettings), DefaultValueAction = () => default(Password) });

        public Password SignalingServerPassword
        {
            // No encryption attribute is declared for this property, unlike the Password in
            // HostSideSettings, which carries SerializerEncryptAESAttribute.
            get => (Password)GetValue(SignalingServerPasswordProperty);
            set => SetValue(SignalingServerPasswordProperty, value);
        }

        public static readonly IProperty SignalingServerUrlProperty = Property.Register<string>(
            new Property<string>() { Name = nameof(SignalingServerUrl), OwnerType = typeof(GeneralSettings), DefaultValueAction = () => "https://signaling.example" });

        /// <summary>
        /// There is no coercion on this property, so any string, including null or empty, is stored
        /// as given and replaces the default.
        /// </summary>
        public string SignalingServerUrl
        {
            get => (string)GetValue(SignalingServerUrlProperty);
            set => SetValue(SignalingServerUrlProperty, value);
        }

        /// <summary>
        /// Null by default, as are the ICE server credentials.
        /// </summary>
        public static readonly IProperty SignalingServerUsernameProperty = Property.Register<string>(
            new Property<string>() { Name = nameof(SignalingServerUsername), OwnerType = typeof(GeneralSettings), DefaultValueAction = () => null });

        /// <summary>
        /// Like SignalingServerUrl, this has no coercion, so an empty string and null stay distinct
        /// values.
        /// </summary>
        public string SignalingServerUsername
        {
            get => (string)GetValue(SignalingServerUsernameProperty);
            set => SetValue(SignalingServerUsernameProperty, value);
        }
    }
}
