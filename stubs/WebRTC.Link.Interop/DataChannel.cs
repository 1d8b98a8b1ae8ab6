// Stand-in for the native WebRTC library (WebRTC.Link.Interop): a data channel. Its messages travel as frames over
// the peer's connection, which the signaling server stand-in relays to the other peer.
using System;
using System.Runtime.InteropServices;

namespace WebRTC.Link.Interop
{
    public enum DataChannelState
    {
        Connecting,
        Open,
        Closed
    }

    public class DataChannelConfig
    {
        public string Label { get; set; }

        public bool Ordered { get; set; }

        public bool Reliable { get; set; }
    }

    public interface IDataChannel : IDisposable
    {
        event Action<IntPtr, int> DataReceived;

        event Action<DataChannelState> StateChanged;

        DataChannelState State { get; }

        void SendData(IntPtr data, int size);

        void Close();
    }

    internal class DataChannel : IDataChannel
    {
        private readonly Peer _peer;

        public DataChannel(Peer peer, string label)
        {
            _peer = peer;
            Label = label;
        }

        public event Action<IntPtr, int> DataReceived;

        public event Action<DataChannelState> StateChanged;

        public string Label { get; }

        public DataChannelState State { get; private set; }

        public void SendData(IntPtr data, int size)
        {
            if (State != DataChannelState.Open)
            {
                throw new InvalidOperationException("Data channel is not open");
            }

            var bytes = new byte[size];
            Marshal.Copy(data, bytes, 0, size);
            _peer.SendFrame(Peer.DataFrame, bytes);
        }

        public void Close()
        {
            SetState(DataChannelState.Closed);
        }

        public void Dispose()
        {
            Close();
        }

        internal void SetState(DataChannelState state)
        {
            if (State == state || State == DataChannelState.Closed)
            {
                return;
            }

            State = state;
            StateChanged?.Invoke(state);
        }

        internal void OnData(byte[] data)
        {
            // The pointer is valid only during the callback, as with the native library.
            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                DataReceived?.Invoke(handle.AddrOfPinnedObject(), data.Length);
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
