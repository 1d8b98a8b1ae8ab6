using System;

namespace Talbevia.Contracts
{
    /// <summary>
    /// Asks for input state of the given type to be reset.
    /// </summary>
    [Serializable]
    public class ResetInputCommand : InputCommand
    {
        public ResetInputCommand(InputType inputType)
        {
            InputType = inputType;
        }

        public ResetInputCommand()
        {
        }

        public InputType InputType { get; set; }
    }
}
