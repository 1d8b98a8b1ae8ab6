/*
 * Owns the system-tray icon and keeps its image, menu and balloon messages in step with the
 * hosting provider's connected clients. The constructor takes the tray mutex and starts
 * InitializeAsync, and every later icon or balloon update awaits that task, so updates made early
 * wait for the icon. After MEF sets the imports, each HostClients change goes to UpdateClients,
 * which replaces the shared list under _hostClientsLocker, announces new clients when
 * notifications are on, and refreshes the icon.
 */
namespace Talbevia.Models
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using AggregatorEvents;
    using Calnolin;
    using Calnolin.Extensions;
    using Calnolin.Logging;
    using Calnolin.Presentation.Utils;
    using Calnolin.Windows.Input;
    using Common.Logging;
    using Infrastructure;
    using Infrastructure.Common;
    using Infrastructure.Settings;
    using JetBrains.Annotations;
    using MaterialDesignThemes.Wpf;
    using Microsoft.Practices.Prism.PubSubEvents;
    using CommonServiceLocator;

    /// <summary>
    /// The shared policy gives one instance per MEF container, so every importer registers commands
    /// on the same tray icon.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class TrayIconProvider : IPartImportsSatisfiedNotification
    {
        private readonly BitmapImage _activeIcon;
        /// <summary>
        /// Every read and write of this list in the class holds _hostClientsLocker, including the
        /// menu and icon code on the dispatcher.
        /// </summary>
        private readonly List<HostClient> _hostClients;
        private readonly object _hostClientsLocker;
        private readonly BitmapImage _normalIcon;
        /// <summary>
        /// Created once in the constructor; awaiting it yields the shown icon or rethrows the
        /// failure from InitializeAsync.
        /// </summary>
        private readonly Task<NotifyIcon> _trayIconTask;
        private readonly CancellationTokenSource _trayIconTokenSource; 
        /// <summary>
        /// Stays false until a settings event supplies an allowed GeneralSettings section, so no
        /// client balloons appear before then.
        /// </summary>
        private bool _displayActivityNotifications;

        [ImportingConstructor]
        public TrayIconProvider([NotNull] IEventAggregator eventAggregator)
        {
            eventAggregator.GetEvent<SettingsLoadedEvent>().Subscribe(OnSettingsChanged);
            eventAggregator.GetEvent<SettingsSavedEvent>().Subscribe(OnSettingsChanged);

            // The mutex is requested with no timeout, and the Exit handler frees it at shutdown.
            var trayMutex = Product.AcquireGlobalLock(MutexId.SystemTray, Timeout.InfiniteTimeSpan);
            Application.Current.Exit += (sender, args) => trayMutex.Free();

            Commands = new List<IUICommand>();
            _hostClients = new List<HostClient>();
            _hostClientsLocker = new object();
            _normalIcon = IconHelper.LoadBitmapFromResource("pack://application:,,,/Talbevia;component/Resources/talbevia_transparent.ico");
            _activeIcon = IconHelper.LoadBitmapFromResource("pack://application:,,,/Talbevia;component/Resources/talbevia_transparent.ico");

            _trayIconTokenSource = new CancellationTokenSource();
            // Cancelling on exit stops InitializeAsync from retrying during shutdown.
            Application.Current.Exit += (sender, args) => _trayIconTokenSource.Cancel();

            _trayIconTask = InitializeAsync();
        }

        private List<IUICommand> Commands { get; }

        /// <summary>
        /// MEF calls this after the imports are set, so _hostingProvider can be used here but not
        /// in the constructor.
        /// </summary>
        public void OnImportsSatisfied()
        {
            _hostingProvider.PropertyChanged += delegate(object sender, System.ComponentModel.PropertyChangedEventArgs args)
            {
                if (args.PropertyName == nameof(HostingProvider.HostClients))
                    UpdateClients(_hostingProvider.HostClients.ToList());
            };

            // Takes an initial snapshot, since the handler above reacts only to later changes.
            UpdateClients(_hostingProvider.HostClients.ToList());
        }

        public void RegisterCommand(IUICommand command)
        {
            Commands.Add(command);
        }

        /// <summary>
        /// Failures, including an icon that never initialized, are caught and logged here rather
        /// than reaching the caller.
        /// </summary>
        public async void ShowBalloonTip(string text)
        {
            try
            {
                var trayIcon = await _trayIconTask;
                if (trayIcon != null)
                    Application.Current.Dispatcher.SafeCall(() => trayIcon.ShowBalloonTip(5000, "Talbevia", text, NotifyBalloonIcon.Info));
            }
            catch (Exception ex)
            {
                _logger.Error($"Unable to show balloon tip. Reason: {ex.ExtractExceptionMessages()}");
            }
        }

        private ContextMenu CreateMenu()
        {
            var contextMenu = new ContextMenu();
            ShadowAssist.SetCacheMode(contextMenu, null);
            // Items are rebuilt on every Loaded, so the menu shows the clients and commands
            // current when it opens.
            contextMenu.Loaded += delegate
            {
                contextMenu.Items.Clear();

                lock (_hostClientsLocker)
                {
                    if (_hostClients.Any())
                    {
                        var menuItem = new MenuItem { Header = "Connected clients" };
                        foreach (var client in _hostClients)
                            menuItem.Items.Add(new MenuItem { Header = $"{client.HostName} ({client.Address})" });
                        contextMenu.Items.Add(menuItem);
                        contextMenu.Items.Add(new Separator());
                    }
                }

                // Sorted by Order, then by Title: orders 2, 1, 1 titled C, B, A show as A, B, C.
                foreach (var command in Commands.OrderBy(c => c.Order).ThenBy(c => c.Title))
                    contextMenu.Items.Add(new MenuItem { Header = command.Title, Command = command });

                contextMenu.Items.Add(new Separator());
                contextMenu.Items.Add(new MenuItem { Header = "Exit", Command = new DelegateUICommand(ExitApplication) });
            };
            return contextMenu;
        }

        private void ExitApplication()
        {
            ServiceLocator.Current.GetInstance<ShellView>().ShutdownApp();
        }

        private async Task<NotifyIcon> InitializeAsync()
        {
            var token = _trayIconTokenSource.Token;
            var attempt = 0;
            // Tries up to six times, 200 ms apart: the first attempt plus five retries before
            // attempt reaches past 5.
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // The icon is built on the dispatcher thread, and .Task lets an exception
                    // thrown there reach the catch below.
                    return await Application.Current.Dispatcher.InvokeAsync(delegate
                    {
                        var trayIcon = new NotifyIcon(TrayHelper.SystemTrayId)
                        {
                            Text = "Talbevia"
                        };
                        bool anyClients;
                        lock (_hostClientsLocker)
                            anyClients = _hostClients.Any();

                        trayIcon.Icon = anyClients ? _activeIcon : _normalIcon;
                        trayIcon.ContextMenu = CreateMenu();
                        trayIcon.DoubleClick += (sender, args) => ShellView.ShowWindow();
                        trayIcon.Show();
                        return trayIcon;
                    }).Task;
                }
                catch (Exception)
                {
                    // Post-increment: the check sees 0 through 5 before giving up on the sixth
                    // failure.
                    if (attempt++ >= 5)
                        break;
                    // If exit cancels the token during this wait, Task.Delay throws and the task
                    // ends cancelled without reaching the log below.
                    await Task.Delay(200, token);
                }
            }
            // Reached after the sixth failure, or when cancellation is seen before an attempt; the
            // faulted task is then logged by its awaiters.
            _logger.Error("Unable to initialize the TrayIcon");
            throw new InvalidOperationException("Unable to initialize the TrayIcon");
        }

        private void OnSettingsChanged([NotNull] RestrictedCompositeSettings settings)
        {
            // A disallowed section leaves the previous flag value in place.
            if (settings.IsSectionAllowed<GeneralSettings>())
                _displayActivityNotifications = settings.Section<GeneralSettings>().DisplayActivityNotifications;
        }

        private void UpdateClients(List<HostClient> hostClients)
        {
            var newClients = new List<HostClient>();
            lock (_hostClientsLocker)
            {
                // Only clients that Compare reports as present in the incoming list alone are
                // announced; the incoming list then becomes the stored one.
                newClients.AddRange(_hostClients.Compare(hostClients).PresentInSecondOnly);
                _hostClients.Set(hostClients);
            }
            // A change with no new client, such as a disconnect, shows no balloon but still
            // refreshes the icon.
            if (newClients.Any() && _displayActivityNotifications)
                ShowBalloonTip(TrayHelper.GetNewClientMessage(newClients));

            UpdateIcon();
        }

        private async void UpdateIcon()
        {
            try
            {
                bool isActive;
                // The state is captured under the lock before the await, so the icon shows the
                // client list as it stood when this call ran.
                lock (_hostClientsLocker)
                    isActive = _hostClients.Any();

                var trayIcon = await _trayIconTask;
                if (trayIcon != null)
                    Application.Current.Dispatcher.SafeCall(() => trayIcon.Icon = isActive ? _activeIcon : _normalIcon);
            }
            catch (Exception ex)
            {
                _logger.Error($"Unable to update tray icon. Reason: {ex.ExtractExceptionMessages()}");
            }
        }

        [Import]
        private HostingProvider _hostingProvider;
        [Import]
        private ILogger _logger;
    }
}
