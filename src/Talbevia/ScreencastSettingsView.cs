using Talbevia.Common.DeviceEnumerators;
using Talbevia.Contracts;
using Talbevia.Infrastructure.Settings;
using Talbevia.Models;
using Talbevia.Networking;
using Calnolin;
using Calnolin.Extensions;
using Calnolin.Presentation;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Talbevia
{

    [Export(typeof(ScreencastSettingsView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ScreencastSettingsView : IHeaderedItem
    {
        /// <summary>
        /// These two members implement IHeaderedItem for this page.
        /// </summary>
        public string Header => "Screencast";
        public string Description => "Screencast settings";
        public ScreencastSettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The contract name "ViewModel" with ScreencastSettingsView as the type matches the Export
        /// on ScreencastSettingsViewModel below, so MEF injects a new view model here, and it
        /// becomes the DataContext.
        /// </summary>
        [Import("ViewModel", typeof(ScreencastSettingsView))]
        public ScreencastSettingsViewModel ViewModel
        {
            // Yields null whenever the DataContext is not a ScreencastSettingsViewModel.
            get { return DataContext as ScreencastSettingsViewModel; }
            set { DataContext = value; }
        }
    }

    [Export("ViewModel", typeof(ScreencastSettingsView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ScreencastSettingsViewModel : SettingsObserverViewModel
    {
        /// <summary>
        /// Every property here defaults to null; the lists are filled in the constructor, but
        /// Settings stays null until OnImportsSatisfied runs.
        /// </summary>
        public static readonly Calnolin.IProperty AudioEncoderTypesProperty = Calnolin.Property.Register<ManagedList<AudioEncoderType>>(new Calnolin.Property<ManagedList<AudioEncoderType>>
        {
            Name = "AudioEncoderTypes",
            OwnerType = typeof(ScreencastSettingsViewModel),
            DefaultValueAction = () => null
        });

        public static readonly Calnolin.IProperty DisplayDevicesProperty = Calnolin.Property.Register<ManagedList<Device>>(new Calnolin.Property<ManagedList<Device>>
        {
            Name = "DisplayDevices",
            OwnerType = typeof(ScreencastSettingsViewModel),
            DefaultValueAction = () => null
        });

        public static readonly Calnolin.IProperty MulticastAddressesProperty = Calnolin.Property.Register<ManagedList<string>>(new Calnolin.Property<ManagedList<string>>
        {
            Name = "MulticastAddresses",
            OwnerType = typeof(ScreencastSettingsViewModel),
            DefaultValueAction = () => null
        });

        public static readonly Calnolin.IProperty SettingsProperty = Calnolin.Property.Register<HostSideSettings>(new Calnolin.Property<HostSideSettings>
        {
            Name = "Settings",
            OwnerType = typeof(ScreencastSettingsViewModel),
            DefaultValueAction = () => null
        });

        public static readonly Calnolin.IProperty VideoEncoderTypesProperty = Calnolin.Property.Register<ManagedList<VideoEncoderType>>(new Calnolin.Property<ManagedList<VideoEncoderType>>
        {
            Name = "VideoEncoderTypes",
            OwnerType = typeof(ScreencastSettingsViewModel),
            DefaultValueAction = () => null
        });

        #region Public methods
        public ManagedList<AudioEncoderType> AudioEncoderTypes { get { return (ManagedList<AudioEncoderType>)GetValue(AudioEncoderTypesProperty); } set { SetValue(AudioEncoderTypesProperty, value); } }

        public ManagedList<Device> DisplayDevices { get { return (ManagedList<Device>)GetValue(DisplayDevicesProperty); } set { SetValue(DisplayDevicesProperty, value); } }

        public ManagedList<string> MulticastAddresses { get { return (ManagedList<string>)GetValue(MulticastAddressesProperty); } set { SetValue(MulticastAddressesProperty, value); } }

        public HostSideSettings Settings { get { return (HostSideSettings)GetValue(SettingsProperty); } set { SetValue(SettingsProperty, value); } }

        public ManagedList<VideoEncoderType> VideoEncoderTypes { get { return (ManagedList<VideoEncoderType>)GetValue(VideoEncoderTypesProperty); } set { SetValue(VideoEncoderTypesProperty, value); } }

        /// <summary>
        /// Default constructor
        /// </summary>
        public ScreencastSettingsViewModel()
        {
            // The order here is the order the encoders are offered in the list.
            VideoEncoderTypes = new ManagedList<VideoEncoderType>
			{
				VideoEncoderType.DesktopDuplication,
				VideoEncoderType.Bitmap,
				VideoEncoderType.GraphicsInterface
			};

            // A single audio encoder is offered.
            AudioEncoderTypes = new ManagedList<AudioEncoderType>
			{
                AudioEncoderType.DesktopAudioDirect
			};

            // Both lists are filled once at construction. Interfaces or displays added later do
            // not appear until a new view model is created, since the view is NonShared.
            MulticastAddresses = new ManagedList<string>();
            MulticastAddresses.Set(GetInterfaceAddresses().Select(a => a.ToString()));
            DisplayDevices = new ManagedList<Device>();
            DisplayDevices.Set(GetDisplayDevices());
        }
        #endregion

        #region Overrides of SettingsObserverViewModel

        /// <summary>
        /// Invoked when settings have been modified.
        /// </summary>
        protected override void OnSettingsModified(Infrastructure.Settings.RestrictedCompositeSettings settings)
        {
            // Settings is reassigned here rather than edited in place.
            UpdateSettings();
        }

        /// <summary>
        /// Invoked when imports have been satisfied.
        /// </summary>
        public override void OnImportsSatisfied()
        {
            // The base call runs before UpdateSettings, which reads from the imported
            // CommonSettingsProvider.
            base.OnImportsSatisfied();
            UpdateSettings();
        }
        #endregion

        #region Private methods
        private static IEnumerable<IPAddress> GetInterfaceAddresses()
        {
            foreach (var networkInterface in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                // Interfaces in any status other than Up contribute no addresses.
                if (networkInterface.OperationalStatus != System.Net.NetworkInformation.OperationalStatus.Up)
                {
                    continue;
                }

                var properties = networkInterface.GetIPProperties();

                foreach (var unicastAddress in properties.UnicastAddresses)
                {
                    var ip = unicastAddress.Address;

                    if (ip.AddressFamily != AddressFamily.InterNetwork || ip.Equals(IPAddress.Loopback))
                    {
                        continue;
                    }

                    // This is a lazy iterator, so interfaces are queried only when the
                    // constructor's Set call walks the sequence.
                    yield return ip;
                }
            }

            // The any-address is added after the loop, so the list holds at least this one entry
            // even when no interface is up.
            yield return IPAddress.Any;
        }

        /// <summary>
        /// Index 0 labelled "Primary" always comes first, ahead of the enumerated displays, so a
        /// choice is available even when enumeration returns nothing.
        /// </summary>
        private static IEnumerable<Device> GetDisplayDevices()
        {
            yield return new Device(0, "Primary");

            // Enumerate is called only once the Primary entry has been consumed, and its devices
            // follow in the order it returns them.
            var displayDevices = DisplayDeviceEnumerator.Enumerate();

            foreach (var displayDevice in displayDevices)
            {
                yield return displayDevice;
            }
        }

        /// <summary>
        /// Each modification replaces Settings with the current section, so bindings follow the
        /// latest edit.
        /// </summary>
        private void UpdateSettings()
        {
            Settings = CommonSettingsProvider.Settings.Section<HostSideSettings>();
        }
        #endregion
    }
}
