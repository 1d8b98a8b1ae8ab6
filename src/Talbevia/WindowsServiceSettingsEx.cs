/*
 * Extends WindowsServiceSettings with an AutoRestart flag that the service control reads after
 * installing.
 */
using Calnolin.ServiceProcess;

namespace Talbevia
{
    public class WindowsServiceSettingsEx : WindowsServiceSettings
    {
        /// <summary>
        /// Registered with a default of false, so auto-restart stays off unless it is set.
        /// </summary>
        public static readonly Calnolin.IProperty AutoRestartProperty =
            Calnolin.Property.Register(new Calnolin.Property<bool>
            {
                Name = nameof(AutoRestart),
                OwnerType = typeof(WindowsServiceSettingsEx),
                DefaultValueAction = () => false
            });

        public bool AutoRestart
        {
            get => (bool) GetValue(AutoRestartProperty);
            set => SetValue(AutoRestartProperty, value);
        }
    }
}
