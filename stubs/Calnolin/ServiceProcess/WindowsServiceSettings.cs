// Stand-in for the application framework (Calnolin.ServiceProcess): how a Windows service is installed.
using System.ServiceProcess;

namespace Calnolin.ServiceProcess
{
    public class WindowsServiceSettings : PropertyStorage
    {
        public static readonly IProperty StartTypeProperty = Property.Register(new Property<ServiceStartMode> { Name = nameof(StartType), OwnerType = typeof(WindowsServiceSettings), DefaultValueAction = () => ServiceStartMode.Manual });

        public static readonly IProperty DescriptionProperty = Property.Register(new Property<string> { Name = nameof(Description), OwnerType = typeof(WindowsServiceSettings) });

        public static readonly IProperty DisplayNameProperty = Property.Register(new Property<string> { Name = nameof(DisplayName), OwnerType = typeof(WindowsServiceSettings) });

        public static readonly IProperty ServiceExecutablePathProperty = Property.Register(new Property<string> { Name = nameof(ServiceExecutablePath), OwnerType = typeof(WindowsServiceSettings) });

        public static readonly IProperty DelayedAutoStartProperty = Property.Register(new Property<bool> { Name = nameof(DelayedAutoStart), OwnerType = typeof(WindowsServiceSettings) });

        public ServiceStartMode StartType
        {
            get => (ServiceStartMode)GetValue(StartTypeProperty);
            set => SetValue(StartTypeProperty, value);
        }

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public string DisplayName
        {
            get => (string)GetValue(DisplayNameProperty);
            set => SetValue(DisplayNameProperty, value);
        }

        public string ServiceExecutablePath
        {
            get => (string)GetValue(ServiceExecutablePathProperty);
            set => SetValue(ServiceExecutablePathProperty, value);
        }

        public bool DelayedAutoStart
        {
            get => (bool)GetValue(DelayedAutoStartProperty);
            set => SetValue(DelayedAutoStartProperty, value);
        }
    }
}
