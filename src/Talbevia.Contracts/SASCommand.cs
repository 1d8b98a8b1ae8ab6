using System;

namespace Talbevia.Contracts
{
    /// <summary>
    /// Input command with no data beyond the base modifier keys.
    /// </summary>
    [Serializable]
    public class SASCommand : InputCommand
    {
        public SASCommand()
        {
        }
    }
}
