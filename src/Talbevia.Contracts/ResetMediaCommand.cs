using System;

namespace Talbevia.Contracts
{
    /// <summary>
    /// Asks for media to be reset; Message may be null.
    /// </summary>
    [Serializable]
    public class ResetMediaCommand : ICommand
    {
        public ResetMediaCommand()
        {
        }

        public ResetMediaCommand(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
    }
}
