using System;

namespace Talbevia.Contracts
{
    /// <summary>
    /// Represents a base for engine input commands.
    /// </summary>
    [Serializable]
    public class InputCommand : ICommand
    {
        /// <summary>
        /// ModKeys are stored as given and may be null.
        /// </summary>
        public InputCommand(uint[] modKeys)
        {
            ModKeys = modKeys;
        }

        public InputCommand()
        {
        }

        public uint[] ModKeys { get; set; }
    }
}
