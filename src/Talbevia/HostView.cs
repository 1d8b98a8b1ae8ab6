/*
 * Provides the hosting page and its view model, which mirror and control the imported
 * HostingProvider. The provider's HostFailed and PropertyChanged events drive HostEnabled, the
 * displayed host name and host start/stop, and both handlers are detached when the provider raises
 * Disposing. HostEnabled is a registered property: its coercion can ask the user to confirm
 * stopping a started host, and its change handler stores the value in session settings and then
 * starts or stops the host. When common settings are saved, the new sections are compared with
 * snapshots of the previous ones; this can re-register the public alias and offer a host restart.
 * A non-null BusyState marks the time that start and stop calls are awaited.
 */
using AutoMapper;
using Talbevia.Constants;
using Talbevia.Contracts;
using Talbevia.Infrastructure;
using Talbevia.Infrastructure.Settings;
using Talbevia.Models;
using Talbevia.Networking.WebRtc;
using Calnolin.Application;
using Calnolin.Extensions;
using Calnolin.Presentation;
using Calnolin.Presentation.Converters;
using Calnolin.Windows.Input;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace Talbevia
{
    [Export(typeof(HostView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class HostView
    {
        public HostView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The import assigns the data context; the getter returns null if the data context is not
        /// a HostViewModel.
        /// </summary>
        [Import("ViewModel", typeof(HostView))]
        public HostViewModel ViewModel
        {
            get { return DataContext as HostViewModel; }
            set { DataContext = value; }
        }
    }

    [Export("ViewModel", typeof(HostView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class HostViewModel : SettingsObserverViewModel
    {
        public class Converters : UnifiedConverter<Converters>
        {
            public static AtomConverter HostNotFailed
            {
                get
                {
                    // The bound value must be a HostState, or the cast throws; every state except
                    // Failed converts to true.
                    return FromCache(() => new AtomConverterBuilder
                    {
                        Description = "True unless the host state is Failed",
                        Convert = (value, type, culture) => (HostState)value != HostState.Failed
                    }, "HostNotFailed");
                }
            }
        }

        #region Public methods
        public static readonly Calnolin.IProperty CopyToClipboardCommandProperty = Calnolin.Property.Register<DelegateUICommand<string>>(new Calnolin.Property<DelegateUICommand<string>>
        {
            Name = "CopyToClipboardCommand",
            OwnerType = typeof(HostViewModel),
            DefaultValueAction = () => null
        });

        /// <summary>
        /// Coercion runs on each assignment and can turn a requested false back into true when the
        /// user declines to stop the host. The changed action then persists and applies only the
        /// coerced value.
        /// </summary>
        public static readonly Calnolin.IProperty HostEnabledProperty = Calnolin.Property.Register<bool>(new Calnolin.Property<bool>
        {
            Name = "HostEnabled",
            OwnerType = typeof(HostViewModel),
            DefaultValueAction = () => false,
            CoerceValueAction = args => args.Value = HostEnabledCoerce((HostViewModel)args.Owner, args.Value),
            PropertyChangedAction = args => HostEnabledChanged((HostViewModel)args.Owner, args.NewValue)
        });

        public static readonly Calnolin.IProperty BusyStateProperty = Calnolin.Property.Register<BusyState>(new Calnolin.Property<BusyState>
        {
            Name = "BusyState",
            OwnerType = typeof(HostViewModel),
            DefaultValueAction = () => null
        });

        public static readonly Calnolin.IProperty HostingProviderProperty = Calnolin.Property.Register<HostingProvider>(new Calnolin.Property<HostingProvider>
        {
            Name = "HostingProvider",
            OwnerType = typeof(HostViewModel),
            DefaultValueAction = () => null
        });

        public static readonly Calnolin.IProperty HostNameProperty = Calnolin.Property.Register<string>(new Calnolin.Property<string>
        {
            Name = "HostName",
            OwnerType = typeof(HostViewModel)
        });

        /// <summary>
        /// Clones of the general and host sections from the previous save. Both are null until
        /// CheckHostSettings first finishes, and they serve as the baseline for the next
        /// comparison.
        /// </summary>
        private GeneralSettings _generalSettings;
        private HostSideSettings _hostSettings;

        public DelegateUICommand<string> CopyToClipboardCommand { get { return (DelegateUICommand<string>)GetValue(CopyToClipboardCommandProperty); } set { SetValue(CopyToClipboardCommandProperty, value); } }

        /// <summary>
        /// Gets or sets the value indicating if host is enabled.
        /// </summary>
        public bool HostEnabled { get { return (bool)GetValue(HostEnabledProperty); } set { SetValue(HostEnabledProperty, value); } }

        /// <summary>
        /// Gets or sets the value indicating the busy state of the view.
        /// </summary>
        public BusyState BusyState { get { return (BusyState)GetValue(BusyStateProperty); } set { SetValue(BusyStateProperty, value); } }

        /// <summary>
        /// Gets the host provider.
        /// </summary>
        [Import]
        public HostingProvider HostingProvider { get { return (HostingProvider)GetValue(HostingProviderProperty); } set { SetValue(HostingProviderProperty, value); } }

        /// <summary>
        /// Gets or sets the host name.
        /// </summary>
        public string HostName { get { return (string)GetValue(HostNameProperty); } set { SetValue(HostNameProperty, value); } }

        /// <summary>
        /// Gets the theme provider.
        /// </summary>
        [Import]
        public ThemeProvider ThemeProvider { get; private set; }

        /// <summary>
        /// Invoked when imports have been satisfied.
        /// </summary>
        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();
            CopyToClipboardCommand = new DelegateUICommand<string>(OnCopyToClipboard);
            // Both handlers are detached in the Disposing lambda below. That lambda reads the
            // HostingProvider property when it runs, not when it is subscribed.
            HostingProvider.HostFailed += OnHostFailed;
            HostingProvider.PropertyChanged += OnHostPropertyChanged;
            HostingProvider.Disposing += (sender, args) =>
            {
                HostingProvider.HostFailed -= OnHostFailed;
                HostingProvider.PropertyChanged -= OnHostPropertyChanged;
            };
            // Setting HostEnabled from session settings runs coercion and the change handler. That
            // handler writes the value back to the session and starts or stops the host before the
            // explicit state and name refresh below.
            LoadSettings();
            UpdateHostState();
            UpdateHostName();
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Invoked when common settings have been loaded successfully.
        /// </summary>
        /// <param name="settings">Common settings being loaded.</param>
        protected override void OnSettingsLoaded(RestrictedCompositeSettings settings)
        {
            LoadSettings();
        }

        protected override void OnSettingsSaved(RestrictedCompositeSettings settings)
        {
            // CheckHostSettings is async void, so this returns at its first await and any prompts
            // appear afterwards.
            CheckHostSettings();
        }
        #endregion

        #region Private methods
        private static void OnCopyToClipboard(string str)
        {
            try
            {
                // Clipboard failures are swallowed, so a failed copy produces no message.
                Clipboard.SetText(str);
            }
            catch
            {
            }
        }

        private void OnHostFailed(object sender, HostErrorEventArgs args)
        {
            var error = args.Error;
            // With no exception attached, the message shows "- Unknown error" under the heading
            // line.
            var errorMessage = error != null ? error.ExtractExceptionMessages() : "- Unknown error";
            var message = new StringBuilder();

            message.AppendLine("Unable to start host:");
            message.AppendLine(" " + errorMessage);
            message.AppendLine();
            message.AppendLine("The input connections cannot be applied!");

            // The property change and the notification are posted to the view model's dispatcher
            // instead of running on the raising thread. Setting HostEnabled to false still goes
            // through coercion.
            Dispatcher.InvokeAsync(() =>
            {
                HostEnabled = false;
                RaiseNotification("Host error", message.ToString());
            });
        }

        private void OnHostPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two provider properties matter; every other name is ignored.
            if (e.PropertyName == "IsServiceRunning")
            {
                UpdateHostState();
                return;
            }

            if (e.PropertyName == "HostEndPoints")
            {
                UpdateHostName();
            }
        }

        private async void CheckHostSettings()
        {
            // On the first call both snapshots are null, so each new section is compared with
            // itself.
            var newHostSettings = CommonSettingsProvider.Settings.Section<HostSideSettings>();
            var newGeneralSettings = CommonSettingsProvider.Settings.Section<GeneralSettings>();
            var actualHostSettings = _hostSettings ?? newHostSettings;
            var actualGeneralSettings = _generalSettings ?? newGeneralSettings;

            try
            {
                var hostSettingsDiffs = newHostSettings.Compare(actualHostSettings).Differences;
                var generalSettingsDiffs = newGeneralSettings.Compare(actualGeneralSettings).Differences;

                var needToRestartHost = false;

                // The alias is re-registered only when the public endpoint or the signaling URL
                // changed. The registered endpoint replaces PublicHostEndPoint in the new host
                // section, and a restart is requested only if public hosting is enabled.
                if (hostSettingsDiffs.Contains(HostSideSettings.PublicHostEndPointProperty) || generalSettingsDiffs.Contains(GeneralSettings.SignalingServerUrlProperty))
                {
                    try
                    {
                        var webRtcSignalingSettings = Mapper.Map<Contracts.WebRtcSignalingSettings>(newGeneralSettings);
                        var identifierManager = new WebRtcIdentifierManager(webRtcSignalingSettings.SignalingServer);

                        newHostSettings.PublicHostEndPoint = await identifierManager.RegisterAsync(newHostSettings.PublicHostEndPoint);
                        needToRestartHost = newHostSettings.PublicHostEnabled;
                    }
                    catch (Exception exception)
                    {
                        // A registration failure is reported but does not abort the method, and
                        // needToRestartHost stays false.
                        RaiseNotification("Signaling error", $"Unable to update public alias:\n {exception.ExtractExceptionMessages()}");
                    }
                }

                // Leaves when no restart was requested and every host difference is the public
                // endpoint. For example, if only SignalingServerUrl changed and public hosting is
                // off, the host difference list is empty and All returns true. The finally block
                // still updates the snapshots.
                if (!needToRestartHost && hostSettingsDiffs.All(d => d == HostSideSettings.PublicHostEndPointProperty))
                {
                    return;
                }

                var restartConfirmed = false;

                // While the service owns the host, nothing is restarted from here. The restart is
                // offered only when the host is started, and a host in any other state is left alone.
                if (HostingProvider.IsServiceRunning)
                {
                    RaiseNotification("Host", "Service is running. The new settings will be applied after service restart");
                }
                else if (HostingProvider.HostState == HostState.Started)
                {
                    restartConfirmed = RaiseStopConfirmation("Restart host to apply new settings?");
                }

                if (restartConfirmed)
                {
                    try
                    {
                        // Start or stop failures during the restart are swallowed; the finally
                        // block clears the busy state either way.
                        BusyState = new BusyState();
                        await HostingProvider.StopHostAsync();
                        await HostingProvider.StartHostAsync();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        BusyState = null;
                    }
                }
            }
            finally
            {
                // Runs on every path, including the early return, so each save is compared against
                // the previous save.
                _hostSettings = newHostSettings.Clone<HostSideSettings>();
                _generalSettings = newGeneralSettings.Clone<GeneralSettings>();
            }
        }

        private void LoadSettings()
        {
            // Before local settings are loaded, HostEnabled keeps its current value, which
            // defaults to false.
            if (!LocalSettingsProvider.IsSettingsLoaded)
            {
                return;
            }

            HostEnabled = LocalSettingsProvider.Settings.Section<SessionSettings>().HostEnabled;
        }

        private void RaiseNotification(string title, object content)
        {
            NotificationRequest.Raise(new Microsoft.Practices.Prism.Interactivity.InteractionRequest.Notification
            {
                Title = title,
                Content = content
            });
        }

        private bool RaiseStopConfirmation(string message)
        {
            var confirmation = new Confirmation
            {
                Title = "Host",
                Content = message + " All active connections will be aborted."
            };

            // Confirmed is read as soon as Raise returns, so it reflects only what the interaction
            // handler set before returning.
            ConfirmationRequest.Raise(confirmation);
            return confirmation.Confirmed;
        }

        /// <summary>
        /// Does nothing while the service is running. Otherwise Start is called unless the host is
        /// already Started, and Stop is called unless it is already Stopped, so repeated calls with
        /// the same value are harmless.
        /// </summary>
        private async Task SyncHostStateAsync(bool enabled)
        {
            if (HostingProvider.IsServiceRunning)
            {
                return;
            }

            // The busy state is set only after the service check, so no busy indicator appears
            // while the service owns the host. Exceptions from start or stop reach the caller
            // after the finally block clears it.
            BusyState = new BusyState();

            try
            {
                if (enabled)
                {
                    if (HostingProvider.HostState != HostState.Started)
                    {
                        await HostingProvider.StartHostAsync();
                    }
                }
                else
                {
                    if (HostingProvider.HostState != HostState.Stopped)
                    {
                        await HostingProvider.StopHostAsync();
                    }
                }
            }
            finally
            {
                BusyState = null;
            }
        }

        /// <summary>
        /// Picks the display name by priority: WebRTC id, then DNS host, then IP address. For
        /// example, endpoints holding a DnsEndPoint for "box" and an IPEndPoint give "box". A null
        /// or empty list gives an empty string.
        /// </summary>
        private void UpdateHostName()
        {
            var hostEndPoints = HostingProvider.HostEndPoints ?? new EndPoint[0];
            var webRtcEndPoint = hostEndPoints.OfType<WebRtcEndPoint>().FirstOrDefault();

            if (webRtcEndPoint != null)
            {
                // The WebRTC id is followed by the constant public postfix.
                HostName = $"{webRtcEndPoint.Id}{HostNameConstants.PublicPostfix}";
                return;
            }

            var dnsEndPoint = hostEndPoints.OfType<DnsEndPoint>().FirstOrDefault();

            if (dnsEndPoint != null)
            {
                HostName = dnsEndPoint.Host;
                return;
            }

            var ipEndPoint = hostEndPoints.OfType<IPEndPoint>().FirstOrDefault();

            if (ipEndPoint != null)
            {
                HostName = ipEndPoint.Address.ToString();
                return;
            }

            HostName = string.Empty;
        }

        /// <summary>
        /// Fire-and-forget call that matches the host to HostEnabled. It is skipped while the
        /// service runs, and any failure is swallowed.
        /// </summary>
        private async void UpdateHostState()
        {
            try
            {
                if (!HostingProvider.IsServiceRunning)
                {
                    await SyncHostStateAsync(HostEnabled);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Static because the property registration calls it with the owning instance. The session
        /// value is stored before the host is synced, so it persists even if the start or stop
        /// throws, and that exception is swallowed here.
        /// </summary>
        private static async void HostEnabledChanged(HostViewModel owner, bool enabled)
        {
            try
            {
                // Store enabled property in session
                owner.ModifySettings<SessionSettings>(s => s.HostEnabled = enabled);

                // Start or stop host
                await owner.SyncHostStateAsync(enabled);
            }
            catch
            {
            }
        }

        private static bool HostEnabledCoerce(HostViewModel owner, bool value)
        {
            var hostProvider = owner.HostingProvider;

            // If host is not enabled and not running ask to confirm this operation
            // because this will stop all session if any is going.
            if (!value && !hostProvider.IsServiceRunning && hostProvider.HostState == HostState.Started)
            {
                return !owner.RaiseStopConfirmation("Do you really want to stop host?");
            }

            return value;
        }
        #endregion
    }
}
