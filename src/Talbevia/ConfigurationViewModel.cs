/*
 * Drives the configuration window. It gathers every imported settings manager provider and folds
 * their Apply and Discard commands into two aggregated commands. It also re-runs validation
 * whenever any provider reports changed validation results. MEF creates one instance per view and
 * calls OnImportsSatisfied once the providers are in, and only then do the aggregated commands
 * have children, so that method also applies settings once if Apply can run. Closing asks for
 * confirmation before discarding pending changes, and command failures surface as error
 * notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Calnolin;
using Calnolin.Application;
using Calnolin.Extensions;
using Calnolin.Presentation;
using Calnolin.Windows.Input;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Talbevia
{
    /// <summary>
    /// The contract name and type pair is the one ConfigurationView's ViewModel property imports,
    /// so each view gets its own new instance as its DataContext.
    /// </summary>
    [Export("ViewModel", typeof(ConfigurationView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ConfigurationViewModel : BaseViewModel, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// <seealso cref="P:Talbevia.ConfigurationViewModel.ApplyCommand"/>
        /// </summary>
        public static readonly IProperty ApplyCommandProperty = Calnolin.Property.Register(new Property<AggregatedCommand>
        {
            Name = "ApplyCommand",
            OwnerType = typeof(ConfigurationViewModel),
            DefaultValueAction = (() => null)
        });

        /// <summary>
        /// <seealso cref="P:Talbevia.ConfigurationViewModel.CloseCommand"/>
        /// </summary>
        public static readonly IProperty CloseCommandProperty = Calnolin.Property.Register(new Property<DelegateUICommand<DependencyObject>>
        {
            Name = "CloseCommand",
            OwnerType = typeof(ConfigurationViewModel),
            DefaultValueAction = (() => null)
        });

        /// <summary>
        /// <seealso cref="P:Talbevia.ConfigurationViewModel.DiscardCommand"/>
        /// </summary>
        public static readonly IProperty DiscardCommandProperty = Calnolin.Property.Register(new Property<AggregatedCommand>
        {
            Name = "DiscardCommand",
            OwnerType = typeof(ConfigurationViewModel),
            DefaultValueAction = (() => null)
        });

        /// <summary>
        /// Filled by MEF before OnImportsSatisfied runs; with no providers exported it is empty and
        /// both aggregated commands stay without children.
        /// </summary>
        [ImportMany]
        private ISettingsManagerProvider[] _settingsManagerProviders;

        /// <summary>
        /// Gets or sets the Apply IUICommand.
        /// </summary>
        public AggregatedCommand ApplyCommand
        {
            get { return (AggregatedCommand)GetValue(ApplyCommandProperty); }
            set { SetValue(ApplyCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Close IUICommand.
        /// </summary>
        public DelegateUICommand<DependencyObject> CloseCommand
        {
            get { return (DelegateUICommand<DependencyObject>)GetValue(CloseCommandProperty); }
            set { SetValue(CloseCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Discard IUICommand.
        /// </summary>
        public AggregatedCommand DiscardCommand
        {
            get { return (AggregatedCommand)GetValue(DiscardCommandProperty); }
            set { SetValue(DiscardCommandProperty, value); }
        }

        /// <summary>
        /// The commands are created here, before composition, so they already exist when the view
        /// binds; their child commands are added only in OnImportsSatisfied, and errors raised
        /// while either aggregate executes are passed to NotifyError.
        /// </summary>
        public ConfigurationViewModel()
        {
            ApplyCommand = new AggregatedCommand
            {
                Title = "Apply",
                LogicalOperator = Calnolin.Logic.LogicalOperator.AND,
                ExecutionErrorAction = NotifyError
            };

            DiscardCommand = new AggregatedCommand
            {
                Title = "Discard",
                LogicalOperator = Calnolin.Logic.LogicalOperator.AND,
                ExecutionErrorAction = NotifyError
            };

            CloseCommand = new DelegateUICommand<DependencyObject>(OnClose)
            {
                Title = "Close"
            };
        }
        /// <summary>
        /// This view model adds no validation results of its own.
        /// </summary>
        protected override IEnumerable<ValidationResult> OnValidate(CancellationToken arg)
        {
            yield break;
        }

        public void OnImportsSatisfied()
        {
            foreach (var settingsManagerProvider in _settingsManagerProviders)
            {
                // Each provider gets its own handler, which re-validates the whole view model
                // rather than only that provider.
                settingsManagerProvider.ValidationResultsChanged += (sender, args) => Validator.Validate();

                ApplyCommand.Commands.Add(settingsManagerProvider.ApplyCommand);
                DiscardCommand.Commands.Add(settingsManagerProvider.DiscardCommand);
            }

            // Runs Apply once right after composition, but only when the aggregated command
            // reports it can execute.
            if (ApplyCommand.CanExecute())
                ApplyCommand.Execute();
        }


        private void NotifyError(Exception e)
        {
            var notification = new Notification
                {
                    Title = "Error",
                    Content = e.GetSourceException().Message
                };

            NotificationRequest.Raise(notification);
        }

        /// <summary>
        /// DiscardCommand being executable is taken to mean there are unsaved settings. Confirmed
        /// is read right after Raise, so the request handler must set it before Raise returns, as
        /// the modal Dialogs.Confirm does; if the user declines, nothing is discarded and the
        /// window stays open.
        /// </summary>
        private void OnClose(DependencyObject obj)
        {
            if(DiscardCommand.CanExecute())
            {
                var confirmation = new Confirmation
                    {
                        Title = "Close",
                        Content = "There are unsaved settings. Would you like to discard changes?"
                    };

                ConfirmationRequest.Raise(confirmation);

                if(!confirmation.Confirmed)
                    return;

                DiscardCommand.Execute();
            }

            // obj is the element the Close command was invoked with; when it is not inside a
            // Window, GetWindow returns null and nothing is closed, even if changes were already
            // discarded.
            var window = Window.GetWindow(obj);
            if(window != null)
                window.Close();
        }
    }
}
