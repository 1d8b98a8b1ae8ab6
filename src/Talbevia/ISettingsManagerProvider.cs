using System;
using Calnolin.Windows.Input;

namespace Talbevia
{
    /// <summary>
    /// Settings that the settings dialog applies and discards.
    /// </summary>
    public interface ISettingsManagerProvider
    {
        event EventHandler ValidationResultsChanged;

        IUICommand ApplyCommand { get; }

        IUICommand DiscardCommand { get; }
    }
}
