using System;
using System.ComponentModel.Composition;
using Talbevia.Infrastructure.Settings;
using Talbevia.Models;
using Talbevia.Models.AggregatorEvents;
using Calnolin;
using Calnolin.Presentation;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Talbevia
{
    /// <summary>
    /// Base of the view models that show settings: told when a settings file is loaded or saved,
    /// and when settings are modified through ModifySettings.
    /// </summary>
    public abstract class SettingsObserverViewModel : BaseViewModel, IPartImportsSatisfiedNotification
    {
        [Import]
        public CommonSettingsProvider CommonSettingsProvider { get; private set; }

        [Import]
        public LocalSettingsProvider LocalSettingsProvider { get; private set; }

        [Import]
        private IEventAggregator EventAggregator { get; set; }

        public virtual void OnImportsSatisfied()
        {
            EventAggregator.GetEvent<SettingsLoadedEvent>().Subscribe(OnSettingsLoaded);
            EventAggregator.GetEvent<SettingsSavedEvent>().Subscribe(OnSettingsSaved);
            EventAggregator.GetEvent<SettingsModifiedEvent>().Subscribe(OnSettingsModified);
        }

        protected virtual void OnSettingsLoaded(RestrictedCompositeSettings settings)
        {
        }

        protected virtual void OnSettingsSaved(RestrictedCompositeSettings settings)
        {
        }

        protected virtual void OnSettingsModified(RestrictedCompositeSettings settings)
        {
        }

        /// <summary>
        /// Changes the section in the settings that keep it (the machine's or the user's), and
        /// tells every observer; the change is saved with those settings.
        /// </summary>
        protected void ModifySettings<T>(Action<T> modify)
            where T : PropertyStorage, new()
        {
            RestrictedCompositeSettings settings = CommonSettingsProvider.Settings;
            if (!settings.IsSectionAllowed<T>())
            {
                settings = LocalSettingsProvider.Settings;
            }

            modify(settings.Section<T>());
            EventAggregator.GetEvent<SettingsModifiedEvent>().Publish(settings);
        }
    }
}
