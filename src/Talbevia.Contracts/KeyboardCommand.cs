using System;
using System.Collections.Generic;
using Talbevia.Interop;

namespace Talbevia.Contracts
{
    [Serializable]
    public class KeyboardCommand : InputCommand
    {
        /// <summary>
        /// Presses the three keys in order, then releases them in the same order; the order must
        /// stay as it is, so all three are held down at once.
        /// </summary>
        public static IEnumerable<KeyboardCommand> UnlockCommand()
        {
            yield return new KeyboardCommand(KeyboardHookEvent.WM_KEYDOWN, 0xA2);
            yield return new KeyboardCommand(KeyboardHookEvent.WM_KEYDOWN, 0xA4);
            yield return new KeyboardCommand(KeyboardHookEvent.WM_KEYDOWN, 0x2E);
            yield return new KeyboardCommand(KeyboardHookEvent.WM_KEYUP, 0xA2);
            yield return new KeyboardCommand(KeyboardHookEvent.WM_KEYUP, 0xA4);
            yield return new KeyboardCommand(KeyboardHookEvent.WM_KEYUP, 0x2E);
        }

        /// <summary>
        /// ScanCode is not set here and stays zero.
        /// </summary>
        public KeyboardCommand(KeyboardHookEvent keyboardEvent, uint virtualKeyCode, uint[] modKeys) : base(modKeys)
        {
            Event = keyboardEvent;
            VirtualKeyCode = virtualKeyCode;
        }

        /// <summary>
        /// Uses an empty modifier array rather than null.
        /// </summary>
        public KeyboardCommand(KeyboardHookEvent keyboardEvent, uint virtualKeyCode) : this(keyboardEvent,
            virtualKeyCode, new uint[0])
        {
        }

        public KeyboardCommand()
        {
        }

        public KeyboardHookEvent Event { get; set; }

        public uint ScanCode { get; set; }

        public uint VirtualKeyCode { get; set; }
    }
}
