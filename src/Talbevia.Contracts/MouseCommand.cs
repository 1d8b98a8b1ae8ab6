using System;
using System.Windows;
using Talbevia.Interop;

namespace Talbevia.Contracts
{
    [Serializable]
    public class MouseCommand : InputCommand
    {
        /// <summary>
        /// MousePoint and WheelDelta keep their defaults here.
        /// </summary>
        public MouseCommand(MouseHookEvent mouseEvent, uint[] modKeys) : base(modKeys)
        {
            Event = mouseEvent;
        }

        public MouseCommand(MouseHookEvent mouseEvent, Point mousePoint, uint[] modKeys) : this(mouseEvent, modKeys)
        {
            MousePoint = mousePoint;
        }

        public MouseCommand()
        {
        }

        public MouseHookEvent Event { get; set; }

        public Point MousePoint { get; set; }

        /// <summary>
        /// Signed wheel movement; its sign gives the direction.
        /// </summary>
        public short WheelDelta { get; set; }
    }
}
