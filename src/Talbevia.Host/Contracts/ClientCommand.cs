/*
 * Pairs a client descriptor with an add or remove instruction. The controller process queues this
 * serializable message when its set of destinations changes.
 */
using System;

namespace Talbevia.Contracts
{
    [Serializable]
    public class ClientCommand
    {
        public enum CommandType
        {
            Add,
            Remove
        }

        public static ClientCommand Add(ClientDescriptor descriptor)
        {
            return new ClientCommand(descriptor, CommandType.Add);
        }

        public static ClientCommand Remove(ClientDescriptor descriptor)
        {
            return new ClientCommand(descriptor, CommandType.Remove);
        }

        public ClientCommand(ClientDescriptor descriptor, CommandType type)
        {
            // A null descriptor is rejected here, so both factory methods also throw on null.
            Descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
            Type = type;
        }

        public ClientDescriptor Descriptor { get; }
        public CommandType Type { get; }
    }
}
