/*
 * Holds the connection screen's state and commands, using the connections history as the source of
 * stored passwords and save flags. Assigning HostName looks the host up in history and copies its
 * password and flag into the view model. Assigning SavePassword writes the flag back to the
 * matching history entry. Connecting builds or reuses a Connection and hands it to the imported
 * propagator, while editing works on a clone confirmed through interaction requests. Each MEF
 * import gets its own instance, and HostName is set from history once at construction and again
 * whenever the history raises Loaded.
 */
using System.ComponentModel.Composition;
using System.Linq;

using Calnolin;
using Calnolin.Application;
using Calnolin.Extensions;
using Calnolin.Presentation;
using Calnolin.Windows.Input;

using Talbevia.Common.Security;
using Talbevia.Infrastructure.Settings;
using Talbevia.Models;

using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

// ReSharper disable once CheckNamespace
namespace Talbevia
{
    /// <summary>
    /// Connection screen state: host name, password and the save flag, kept in step with the
    /// connections history.
    /// </summary>
    [Export("ViewModel", typeof(ClientView))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class ClientViewModel : SettingsObserverViewModel
    {
        /// <summary>
        /// The default is null, and the constructor replaces it with a real command before the
        /// first HostName change. That change's handler calls UpdateCommands, which dereferences
        /// this command.
        /// </summary>
        public static readonly IProperty ConnectCommandProperty = Property.Register(new Property<DelegateUICommand>
                                                                                    {
                                                                                        Name = "ConnectCommand",
                                                                                        OwnerType =
                                                                                            typeof(ClientViewModel),
                                                                                        DefaultValueAction =
                                                                                            () => null
                                                                                    });

        public static readonly IProperty EditConnectionCommandProperty =
            Property.Register(new Property<DelegateUICommand<Connection>>
                              {
                                  Name = "EditConnectionCommand",
                                  OwnerType = typeof(ClientViewModel),
                                  DefaultValueAction = () => null
                              });

        public static readonly IProperty EditConnectionRequestProperty =
            Property.Register(new Property<InteractionRequest<IConfirmation>>
                              {
                                  Name = "EditConnectionRequest",
                                  OwnerType = typeof(ClientViewModel),
                                  DefaultValueAction = () => null
                              });

        /// <summary>
        /// Any null assigned is coerced to an empty string, which OnCanConnect treats as no host.
        /// </summary>
        public static readonly IProperty HostNameProperty =
            Property.Register(new Property<string>
                              {
                                  Name = "HostName",
                                  OwnerType = typeof(ClientViewModel),
                                  CoerceValueAction = args => args.Value = args.Value ?? string.Empty,
                                  PropertyChangedAction = args =>
                                                          {
                                                              var viewModel = (ClientViewModel)args.Owner;
                                                              Connection connection;
                                                              // Picking a known host fills in its stored password
                                                              // and save flag; an unknown host clears both. The
                                                              // Connect command is then re-evaluated.
                                                              if (viewModel.HistoryProvider.TryGet(
                                                                  args.NewValue,
                                                                  out connection))
                                                              {
                                                                  // Password is assigned before SavePassword for a
                                                                  // reason. If the flag changes, the SavePassword
                                                                  // handler writes viewModel.Password back into this
                                                                  // same host's entry, and by then it already holds
                                                                  // the stored password rather than the previous
                                                                  // host's.
                                                                  viewModel.Password = connection.Password;
                                                                  viewModel.SavePassword = connection.SavePassword;
                                                              }
                                                              else
                                                              {
                                                                  // For an unknown host the SavePassword handler finds
                                                                  // no entry, so clearing the flag here changes
                                                                  // nothing in history.
                                                                  viewModel.Password = Password.Empty;
                                                                  viewModel.SavePassword = false;
                                                              }

                                                              viewModel.UpdateCommands();
                                                          }
                              });

        /// <summary>
        /// Starts as Password.Empty, the same value the HostName handler assigns for an unknown
        /// host.
        /// </summary>
        public static readonly IProperty PasswordProperty =
            Property.Register(new Property<Password>
                              {
                                  Name = "Password",
                                  OwnerType = typeof(ClientViewModel),
                                  DefaultValueAction = () => Password.Empty
                              });

        public static readonly IProperty RemoveConnectionCommandProperty =
            Property.Register(new Property<DelegateUICommand<Connection>>
                              {
                                  Name = "RemoveConnectionCommand",
                                  OwnerType = typeof(ClientViewModel),
                                  DefaultValueAction = () => null
                              });

        /// <summary>
        /// Toggling the flag on a host already in history updates that entry right away. Turning it
        /// off also wipes the stored password. Hosts not in history are left alone until a connect
        /// happens.
        /// </summary>
        public static readonly IProperty SavePasswordProperty = Property.Register(new Property<bool>
                                                                                  {
                                                                                      Name = "SavePassword",
                                                                                      OwnerType = typeof(ClientViewModel),
                                                                                      DefaultValueAction = () => false,
                                                                                      PropertyChangedAction =
                                                                                          args =>
                                                                                          {
                                                                                              var viewModel =
                                                                                                  (ClientViewModel)
                                                                                                  args.Owner;
                                                                                              var provider =
                                                                                                  viewModel
                                                                                                      .HistoryProvider;
                                                                                              Connection connection;
                                                                                              // The lookup uses the current HostName, so the flag
                                                                                              // is always written to the entry of the host the
                                                                                              // screen shows.
                                                                                              if (provider.TryGet(
                                                                                                  viewModel.HostName,
                                                                                                  out connection))
                                                                                              {
                                                                                                  connection
                                                                                                      .SavePassword = args.NewValue;
                                                                                                  // Only a true value copies the typed password into
                                                                                                  // the entry. Switching from true to false stores
                                                                                                  // Password.Empty, even though the Password property
                                                                                                  // itself keeps what was typed.
                                                                                                  connection
                                                                                                      .Password = args
                                                                                                                 .NewValue
                                                                                                      ? viewModel
                                                                                                          .Password
                                                                                                      : Password.Empty;
                                                                                                  provider.AddOrUpdate(
                                                                                                      connection, false);
                                                                                              }
                                                                                          }
                                                                                  });

        [ImportingConstructor]
        public ClientViewModel(ConnectionsHistoryProvider historyProvider)
        {
            // The commands are created before HistoryProvider and LoadHistory, because the first
            // HostName assignment runs UpdateCommands, which needs ConnectCommand to exist.
            // Connect stays disabled while HostName is empty.
            ConnectCommand = new DelegateUICommand(OnConnect, OnCanConnect) { Title = "CONNECT" };
            EditConnectionRequest = new InteractionRequest<IConfirmation>();

            RemoveConnectionCommand = new DelegateUICommand<Connection>(OnRemoveConnection);
            EditConnectionCommand = new DelegateUICommand<Connection>(OnEditConnection);
            // HistoryProvider must be set before LoadHistory and before anything assigns HostName
            // or SavePassword, since both change handlers read it.
            HistoryProvider = historyProvider;
            // The history can reload later, so the host selection is refreshed each time it does.
            HistoryProvider.Loaded += LoadHistory;

            LoadHistory();
        }

        /// <summary>
        /// MEF fills this property after the importing constructor returns, so it cannot be used in
        /// the constructor. Only the connect and edit handlers read it.
        /// </summary>
        [Import]
        private IConnectionPropagator ConnectionPropagator { get; set; }

        public DelegateUICommand ConnectCommand
        {
            get
            {
                return (DelegateUICommand)GetValue(ConnectCommandProperty);
            }

            set
            {
                SetValue(ConnectCommandProperty, value);
            }
        }

        public DelegateUICommand<Connection> EditConnectionCommand
        {
            get
            {
                return (DelegateUICommand<Connection>)GetValue(EditConnectionCommandProperty);
            }

            set
            {
                SetValue(EditConnectionCommandProperty, value);
            }
        }

        public InteractionRequest<IConfirmation> EditConnectionRequest
        {
            get
            {
                return (InteractionRequest<IConfirmation>)GetValue(EditConnectionRequestProperty);
            }

            set
            {
                SetValue(EditConnectionRequestProperty, value);
            }
        }

        public ConnectionsHistoryProvider HistoryProvider { get; }

        public string HostName
        {
            get
            {
                return (string)GetValue(HostNameProperty);
            }

            set
            {
                SetValue(HostNameProperty, value);
            }
        }

        public Password Password
        {
            get
            {
                return (Password)GetValue(PasswordProperty);
            }

            set
            {
                SetValue(PasswordProperty, value);
            }
        }

        public DelegateUICommand<Connection> RemoveConnectionCommand
        {
            get
            {
                return (DelegateUICommand<Connection>)GetValue(RemoveConnectionCommandProperty);
            }

            set
            {
                SetValue(RemoveConnectionCommandProperty, value);
            }
        }

        /// <summary>
        ///     Сохранение пароля в истории подключений.
        /// </summary>
        public bool SavePassword
        {
            get
            {
                return (bool)GetValue(SavePasswordProperty);
            }

            set
            {
                SetValue(SavePasswordProperty, value);
            }
        }

        /// <summary>
        /// Preselects the most recently used host; an empty or null history leaves the host name
        /// empty.
        /// </summary>
        private void LoadHistory()
        {
            // With two entries, the one with the later Time wins. Its HostName is assigned, which
            // in turn loads its password and flag through the HostName handler.
            var connections = HistoryProvider.Connections;
            HostName = connections != null && connections.Any()
                           ? connections.MaxBy(c => c.Time).HostName
                           : string.Empty;
        }

        private bool OnCanConnect()
        {
            // A host name made only of spaces counts as non-empty and enables Connect.
            return !string.IsNullOrEmpty(HostName);
        }

        /// <summary>
        /// A host not in history gets a new connection whose display device comes from the local
        /// client side settings. In every case the entered password and flag override the stored ones.
        /// </summary>
        private void OnConnect()
        {
            Connection connection;
            // For a host in history, the Connection returned by TryGet is the one modified and
            // propagated. This method writes nothing to history itself.
            if (!HistoryProvider.TryGet(HostName, out connection))
            {
                // A new connection takes its display device from the local client side settings
                // section, read at connect time.
                var settings = CommonSettingsProvider.Settings.Section<ClientSideSettings>();

                connection = new Connection(HostName);
                connection.VideoSettings.DisplayDevice = settings.VideoDecoderDevice;
            }

            // The password is set even when SavePassword is false, so the propagated connection
            // still carries what was typed.
            connection.Password = Password;
            connection.SavePassword = SavePassword;

            ConnectionPropagator.Propagate(connection, false);
        }

        /// <summary>
        /// Edits are made on a clone, so cancelling the dialog leaves the stored connection
        /// untouched.
        /// </summary>
        private void OnEditConnection(Connection connection)
        {
            var clone = connection.Clone<Connection>();

            var editConfirmation = new Confirmation
            {
                Title = "Edit",
                Content = clone
            };
            // Confirmed is read right after Raise, so only a handler that answers during the call
            // counts. A dialog answered later would be seen as cancelled.
            EditConnectionRequest.Raise(editConfirmation);

            if (!editConfirmation.Confirmed)
            {
                return;
            }

            // The edited clone is saved before asking whether to reapply it to an active
            // connection, so declining still keeps the changes.
            HistoryProvider.AddOrUpdate(clone, false);

            // Only connections reported as propagated get the second question. Only a yes there
            // propagates the clone again, passing true as the second argument rather than the
            // false used by OnConnect.
            if (ConnectionPropagator.IsPropagated(clone))
            {
                var applyNewChangesConfirmation = new Confirmation
                {
                    Title = "Apply new changes",
                    Content = "The connection is active. Would you like to apply the new settings?"
                };

                // This question goes through ConfirmationRequest, not EditConnectionRequest, so
                // the edit dialog's request is not reused for it.
                ConfirmationRequest.Raise(applyNewChangesConfirmation);
                if (applyNewChangesConfirmation.Confirmed)
                {
                    ConnectionPropagator.Propagate(clone, true);
                }
            }
        }

        /// <summary>
        /// Removes the entry from history only; an active connection is left as it is.
        /// </summary>
        private void OnRemoveConnection(Connection connection)
        {
            HistoryProvider.Remove(connection);
        }

        private void UpdateCommands()
        {
            // Only Connect has a can-execute check. The edit and remove commands are built without
            // one, so nothing else needs refreshing.
            ConnectCommand.RaiseCanExecuteChanged();
        }
    }
}
