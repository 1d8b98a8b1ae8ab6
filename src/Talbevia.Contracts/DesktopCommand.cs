using System;

namespace Talbevia.Contracts
{
    /// <summary>
    /// Names a desktop to switch to; it may be null.
    /// </summary>
    [Serializable]
    public class DesktopCommand : ICommand
    {
        public DesktopCommand(string desktop)
        {
            Desktop = desktop;
        }

        public DesktopCommand()
        {
        }

        public string Desktop { get; set; }
    }
}
