/*
 * A WPF control that drives a WindowsServiceController through two command lists, one for install
 * and uninstall and one for start, stop and restart. The constructor creates the lists and fills
 * them with delegate commands. Each command asks the controller whether it may run, and reports
 * failures as notifications rather than throwing. Changing Controller makes every command re-query
 * its can-execute state. Installing with extended settings that ask for auto-restart then runs the
 * Windows sc tool to set the service's failure action.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using Calnolin.Extensions;
using Calnolin.Presentation;
using Calnolin.Presentation.Controls;
using Calnolin.Presentation.Resources;
using Calnolin.ServiceProcess;
using Calnolin.Windows.Input;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

// ReSharper disable once CheckNamespace
namespace Talbevia
{
    /// <summary>
    /// Command titles and notification texts are fixed English strings built here, while layout
    /// comes from the XAML style.
    /// </summary>
    public class WindowsServiceControllerEx : BaseControl
    {
        /// <summary>
        /// Its change callback refreshes the commands' enabled state.
        /// </summary>
        public static readonly DependencyProperty ControllerProperty;
        /// <summary>
        /// Filled in the constructor with Install followed by Uninstall.
        /// </summary>
        public static readonly DependencyProperty InstallationCommandsProperty;
        /// <summary>
        /// Supplied from outside, and used only to add a "See log" link to start and restart
        /// failure messages.
        /// </summary>
        public static readonly DependencyProperty OpenServiceLogCommandProperty;
        /// <summary>
        /// Filled in the constructor with Start, Stop and Restart, in that order.
        /// </summary>
        public static readonly DependencyProperty StateCommandsProperty;

        /// <summary>
        /// Compared with a Win32Exception's NativeErrorCode, which the constant's name ties to a
        /// service failing to respond in time.
        /// </summary>
        private const int ServiceFailedInTimelyFashionCode = 1053;

        /// <summary>
        /// Sets the service's recovery action so Windows restarts it after a failure.
        /// </summary>
        private static void EnableAutoRestart(string serviceName)
        {
            // The name is wrapped in double quotes on the command line, so a name that contains a
            // quote would break the arguments, and such a name is skipped without any message.
            if (serviceName != null && serviceName.IndexOf('"') >= 0)
                return;

            // Any failure here is swallowed, so a service that installed still counts as installed
            // even if this step fails.
            try
            {
                using (var p = new Process())
                {
                    var info = p.StartInfo;
                    info.FileName = "sc";
                    info.WindowStyle = ProcessWindowStyle.Hidden;
                    // sc failure with reset= 0 and actions= restart/60000 asks for a restart 60000
                    // ms (60 s) after a failure; the space after each '=' is part of sc's syntax.
                    info.Arguments = $@"failure ""{serviceName}"" reset= 0 actions= restart/60000";

                    p.Start();
                    // Blocks the calling thread until sc exits, which here is the UI thread
                    // running the install command.
                    p.WaitForExit();
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Without this callback, buttons would keep the enabled state they computed for the
        /// previous controller, or for none.
        /// </summary>
        private static void OnControllerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (WindowsServiceControllerEx) d;
            // Both lists are walked because every command's can-execute lambda reads Controller.
            control.InstallationCommands.ForEach(c => c.RaiseCanExecuteChanged());
            control.StateCommands.ForEach(c => c.RaiseCanExecuteChanged());
        }

        /// <summary>
        /// Only Controller gets a change callback, and the other three properties have null
        /// defaults.
        /// </summary>
        static WindowsServiceControllerEx()
        {
            ControllerProperty = DependencyProperty.Register("Controller", typeof(WindowsServiceController),
                typeof(WindowsServiceControllerEx), new FrameworkPropertyMetadata(OnControllerChanged));
            InstallationCommandsProperty = DependencyProperty.Register("InstallationCommands",
                typeof(ObservableCollection<IUICommand>), typeof(WindowsServiceControllerEx),
                new FrameworkPropertyMetadata(null));
            OpenServiceLogCommandProperty = DependencyProperty.Register("OpenServiceLogCommand", typeof(ICommand),
                typeof(WindowsServiceControllerEx), new FrameworkPropertyMetadata(null));
            StateCommandsProperty = DependencyProperty.Register("StateCommands",
                typeof(ObservableCollection<IUICommand>), typeof(WindowsServiceControllerEx),
                new FrameworkPropertyMetadata(null));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowsServiceControllerEx),
                new FrameworkPropertyMetadata(typeof(WindowsServiceControllerEx)));
            ResourceHelper.SetDefaultStyle(typeof(WindowsServiceControllerEx), Resource.ControlStyle);
        }

        /// <summary>
        /// Each instance gets its own collections as local values, so instances never share
        /// commands.
        /// </summary>
        public WindowsServiceControllerEx()
        {
            // Must come before the initializers, which add to these collections and would fail on
            // null.
            InstallationCommands = new ObservableCollection<IUICommand>();
            StateCommands = new ObservableCollection<IUICommand>();

            InitializeInstallationCommands();
            InitializeStateCommands();
        }

#pragma warning disable CA2243

        /// <summary>
        /// Points at a dictionary in its own subfolder, unlike the other controls.
        /// </summary>
        public class Resource : ResourceStorage<Resource>
        {
            // ReSharper disable once InconsistentNaming
            private static readonly Uri DefaultResourceDictionarySource =
                new Uri(
                    "/Talbevia;component/Controls/WindowsServiceControllerEx/WindowsServiceControllerEx.xaml",
                    UriKind.RelativeOrAbsolute);

            /// <summary>
            /// Default WindowsServiceControllerEx style
            /// </summary>
            public static ResourceDescriptor ControlStyle =>
                GetResource(id =>
                    new ResourceDescriptor
                    {
                        ID = id,
                        Description = "Default WindowsServiceControllerEx style",
                        ResourceType = typeof(Style),
                        ResourceDictionary = DefaultResourceDictionarySource
                    });

            /// <summary>
            /// Default WindowsServiceControllerEx control template
            /// </summary>
            public static ResourceDescriptor ControlTemplate =>
                GetResource(id =>
                    new ResourceDescriptor
                    {
                        ID = id,
                        Description = "Default WindowsServiceControllerEx control template",
                        ResourceType = typeof(System.Windows.Controls.ControlTemplate),
                        ResourceDictionary = DefaultResourceDictionarySource
                    });

            /// <summary>
            /// The private constructor allows only static use.
            /// </summary>
            private Resource()
            {
            }
        }
#pragma warning restore CA2243


        #region Accessors

        /// <summary>
        /// Setting it triggers OnControllerChanged, and every command reads it when it runs.
        /// </summary>
        public WindowsServiceController Controller
        {
            get => (WindowsServiceController) GetValue(ControllerProperty);
            set => SetValue(ControllerProperty, value);
        }

        public ObservableCollection<IUICommand> InstallationCommands
        {
            get => (ObservableCollection<IUICommand>) GetValue(InstallationCommandsProperty);
            set => SetValue(InstallationCommandsProperty, value);
        }

        public ICommand OpenServiceLogCommand
        {
            get => (ICommand) GetValue(OpenServiceLogCommandProperty);
            set => SetValue(OpenServiceLogCommandProperty, value);
        }

        public ObservableCollection<IUICommand> StateCommands
        {
            get => (ObservableCollection<IUICommand>) GetValue(StateCommandsProperty);
            set => SetValue(StateCommandsProperty, value);
        }

        #endregion

        /// <summary>
        /// Throws inside each action's try block, so a missing controller shows as a notification
        /// whose details read "Controller not set".
        /// </summary>
        private void CheckController()
        {
            if (Controller == null)
                throw new ArgumentNullException("Controller", "Controller not set");
        }

        /// <summary>
        /// Each action is an async lambda stored as an Action, so the command returns at the first
        /// await and errors are handled only by the lambda's own catch.
        /// </summary>
        private void InitializeInstallationCommands()
        {
            Action installAction = async () =>
            {
                try
                {
                    // Runs before any Controller member is read, so a null controller never causes
                    // a NullReferenceException here.
                    CheckController();

                    var settings = Controller.DefaultSettings;
                    var credentials = Controller.DefaultCredentials;

                    // DefaultSettings and DefaultCredentials are read once and then passed to both
                    // the install and the auto-restart check.
                    await Controller.ServiceInstall(settings, credentials);

                    // Only WindowsServiceSettingsEx carries AutoRestart, so plain settings install
                    // without a recovery action.
                    if (settings is WindowsServiceSettingsEx exSettings)
                    {
                        if (exSettings.AutoRestart)
                            EnableAutoRestart(Controller.DefaultIdentifier);
                    }
                }
                catch (Exception exc)
                {
                    // FormatText fills {0} with the message of exc.GetSourceException().
                    var text = "Service failed to install. Details: {0}".FormatText(exc.GetSourceException().Message);
                    NotificationRequest.Raise(new Notification {Title = "Service failed to install", Content = text});
                }
            };
            // Uses the same default settings and credentials as the action, so the button state
            // matches what an install would try.
            var installCanExecute = new Func<bool>(() =>
            {
                if (Controller == null)
                    return false;

                var settings = Controller.DefaultSettings;
                var credentials = Controller.DefaultCredentials;

                return Controller?.CanServiceInstall(settings, credentials) ?? false;
            });
            // DelegateUICommand pairs the action with its check, and Title is the button text.
            InstallationCommands.Add(new DelegateUICommand(installAction, installCanExecute) {Title = "Install"});

            // Uninstall needs no settings and only calls the controller.
            Action uninstallAction = async () =>
            {
                try
                {
                    CheckController();

                    await Controller.ServiceUninstall();
                }
                catch (Exception exc)
                {
                    var text = "Service failed to uninstall. Details: {0}".FormatText(exc.GetSourceException().Message);
                    NotificationRequest.Raise(new Notification
                        {Title = "Service failed to uninstall", Content = text});
                }
            };
            // With no controller this gives false, which disables the button.
            var uninstallCanExecute = new Func<bool>(() => Controller?.CanServiceUninstall() ?? false);
            InstallationCommands.Add(new DelegateUICommand(uninstallAction, uninstallCanExecute)
                {Title = "Uninstall"});
        }

        /// <summary>
        /// Builds the commands in the order Start, Stop, Restart, and the same pattern is used as
        /// for the installation commands.
        /// </summary>
        private void InitializeStateCommands()
        {
            Action startAction = async () =>
            {
                try
                {
                    CheckController();
   
                    await Controller.ServiceStart();
                }
                catch (Exception exc)
                {
                    var text = "Service failed to start. Details: {0}".FormatText(exc.GetSourceException().Message);

                    // Content becomes a list of inlines rather than a string, so a link can be
                    // appended.
                    var content = new List<Inline> {new Run(text)};

                    // The link is added only when all three hold: the inner exception is a
                    // Win32Exception, a log command exists and can run, and the native code is
                    // 1053.
                    if (exc.InnerException is Win32Exception win32Exception &&
                        (OpenServiceLogCommand?.CanExecute(null) ?? false) &&
                        win32Exception.NativeErrorCode == ServiceFailedInTimelyFashionCode)
                    {
                        content.Add(new Run(" "));
                        content.Add(new Calnolin.Presentation.Controls.Hyperlink("See log") {Command = OpenServiceLogCommand});
                        content.Add(new Run(" for more information."));
                    }

                    // With the link the text reads "Service failed to start. Details: … See log
                    // for more information.", and without it only the first sentence shows.
                    NotificationRequest.Raise(new Notification {Title = "Service failed to start", Content = content});
                }
            };
            var startCanExecute = new Func<bool>(() => Controller?.CanServiceStart() ?? false);
            StateCommands.Add(new DelegateUICommand(startAction, startCanExecute) {Title = "Start"});

            // Stop reports any failure as plain text, without the log link.
            Action stopAction = async () =>
            {
                try
                {
                    CheckController();

                    await Controller.ServiceStop();
                }
                catch (Exception exc)
                {
                    var text = "Service failed to stop. Details: {0}".FormatText(exc.GetSourceException().Message);
                    NotificationRequest.Raise(new Notification {Title = "Service failed to stop", Content = text});
                }
            };
            // Each check goes back to the controller, so refreshes after a state change come from
            // OnControllerChanged or from the command itself.
            var stopCanExecute = new Func<bool>(() => Controller?.CanServiceStop() ?? false);
            StateCommands.Add(new DelegateUICommand(stopAction, stopCanExecute) {Title = "Stop"});

            Action restartAction = async () =>
            {
                try
                {
                    CheckController();

                    // Passes a 10-second TimeSpan to ServiceRestart.
                    await Controller.ServiceRestart(TimeSpan.FromSeconds(10));
                }
                catch (Exception exc)
                {
                    var text = "Service failed to restart. Details: {0}".FormatText(exc.GetSourceException().Message);

                    var content = new List<Inline> {new Run(text)};

                    // Same check as for start, so a restart whose start step fails with code 1053
                    // also offers the log.
                    if (exc.InnerException is Win32Exception win32Exception &&
                        (OpenServiceLogCommand?.CanExecute(null) ?? false) &&
                        win32Exception.NativeErrorCode == ServiceFailedInTimelyFashionCode)
                    {
                        content.Add(new Run(" "));
                        content.Add(new Calnolin.Presentation.Controls.Hyperlink("See log") {Command = OpenServiceLogCommand});
                        content.Add(new Run(" for more information."));
                    }

                    NotificationRequest.Raise(new Notification
                        {Title = "Service failed to restart", Content = content});
                }
            };
            // Restart is enabled only when the controller's CanServiceRestart allows it.
            var restartCanExecute = new Func<bool>(() => Controller?.CanServiceRestart() ?? false);
            StateCommands.Add(new DelegateUICommand(restartAction, restartCanExecute) {Title = "Restart"});
        }
    }
}
