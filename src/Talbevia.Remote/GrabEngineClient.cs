using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Talbevia.Communication;
using Talbevia.Contracts;
using Talbevia.Contracts.Extensions;
using Talbevia.Core.Interop;
using Talbevia.Networking;
using DotNetty.Transport.Channels;

namespace Talbevia.Remote
{
    /// <summary>
    /// Connects back to the host's ControllerProcess; adds and removes each viewer stream's video
    /// and audio entries on the grab engine as the host's ClientCommands say.
    /// </summary>
    internal class GrabEngineClient : RemoteProcessClient
    {
        private readonly IGrabEngine _engine;

        /// <summary>
        /// The entries handed to the engine, by the managed entry they came from: Remove must give
        /// the engine the same native entry that Add gave it.
        /// </summary>
        private readonly Dictionary<MediaNetworkEntry, INetworkEntry> _entries;

        public GrabEngineClient(int port) : base(port)
        {
            _engine = Interop.Core.CreateGrabEngine();
            _entries = new Dictionary<MediaNetworkEntry, INetworkEntry>();
        }

        protected override IEnumerable<Func<IChannelHandler>> GetHandlers()
        {
            yield return () => new DataCallbackDelegateHandler<GrabberSettings>(OnGrabberSettingsAsync);
            yield return () => new DataCallbackDelegateHandler<ClientCommand>(OnClientCommandAsync);
        }

        protected override Task OnConnectedAsync(IChannelHandlerContext context)
        {
            ((IEngine)_engine).Start();
            return Task.CompletedTask;
        }

        protected override Task OnDisconnectedAsync(IChannelHandlerContext context)
        {
            ((IEngine)_engine).Stop();
            return Task.CompletedTask;
        }

        private Task OnGrabberSettingsAsync(IChannelHandlerContext context, GrabberSettings settings)
        {
            ((IEngine)_engine).Settings = settings;
            Logger.Info($"Grabber settings: video encoder device {settings.VideoEncoderDevice}");
            return Task.CompletedTask;
        }

        private Task OnClientCommandAsync(IChannelHandlerContext context, ClientCommand command)
        {
            foreach (var stream in command.Descriptor.Streams)
            {
                var connection = stream.MediaConnectionSettings;

                if (command.Type == ClientCommand.CommandType.Add)
                {
                    // Set for each stream before its entries. When one Add command holds several
                    // streams, the last stream's display device is what remains.
                    _engine.DisplayDeviceID = stream.MediaSettings.VideoDisplayDevice;
                    _engine.AddVideoEntry(Add(connection.VideoEntry));
                    _engine.AddAudioEntry(Add(connection.AudioEntry));
                }
                else
                {
                    _engine.RemoveVideoEntry(Remove(connection.VideoEntry));
                    _engine.RemoveAudioEntry(Remove(connection.AudioEntry));
                }
            }

            // The count covers video and audio entries alike, so one added stream makes it 2. The
            // engine stays active while any entry remains.
            _engine.SetActive(_entries.Count > 0);
            Logger.Info($"{command.Type}: {_engine}");
            return Task.CompletedTask;
        }

        private INetworkEntry Add(MediaNetworkEntry entry)
        {
            // Adding an entry already present replaces its stored native entry, so a later Remove
            // returns the newer one.
            return _entries[entry] = entry.ToNative();
        }

        /// <summary>
        /// An entry that was never added gives null, and that null is what goes to the engine.
        /// </summary>
        private INetworkEntry Remove(MediaNetworkEntry entry)
        {
            _entries.TryGetValue(entry, out var native);
            _entries.Remove(entry);
            return native;
        }
    }
}
