// Stand-in for the WebRTC signaling server. It keeps the registered ids (a name and the token that owns it) and the
// ids that peer accepters are bound to, and joins a peer that connects to a bound id with that accepter: from then
// on it relays the bytes between the two connections. One request per connection: a message is a count of strings
// and the strings (BinaryWriter); the reply is "OK" and its fields, or "ERROR" and the reason.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Signaling
{
    public class Server : IDisposable
    {
        // An accepter that does not join a connecting peer within this time fails the connect.
        private static readonly TimeSpan JoinTimeout = TimeSpan.FromSeconds(30);

        private readonly Dictionary<string, Connection> _bound = new Dictionary<string, Connection>();
        private readonly TcpListener _listener;
        private readonly Dictionary<string, string> _registered = new Dictionary<string, string>();
        private readonly Dictionary<string, TaskCompletionSource<Connection>> _sessions = new Dictionary<string, TaskCompletionSource<Connection>>();

        public Server(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public string Url => "ws://127.0.0.1:" + Port;

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = await _listener.AcceptTcpClientAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    new Thread(() => Serve(new Connection(client))) { IsBackground = true }.Start();
                }
            });
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private void Serve(Connection connection)
        {
            var keep = false;
            try
            {
                var request = connection.Receive();
                switch (request[0])
                {
                    case "REGISTER":
                        connection.Send(Register(request[1], request[2]));
                        break;
                    case "CHECK":
                        connection.Send(Check(request[1], request[2]));
                        break;
                    case "RESOLVE":
                        connection.Send(Resolve(request[1]));
                        break;
                    case "BIND":
                        keep = Bind(connection, request[1], request[2]);
                        break;
                    case "PEER":
                        connection.Send("OK");
                        request = connection.Receive();
                        keep = request[0] == "CONNECT" && Connect(connection, request[1]);
                        break;
                    case "JOIN":
                        keep = Join(connection, request[1]);
                        break;
                }
            }
            catch (Refusal refusal)
            {
                connection.Send("ERROR", refusal.Message);
            }
            catch (Exception)
            {
                // The client went away.
            }

            if (!keep)
            {
                connection.Close();
            }
        }

        private string[] Register(string name, string token)
        {
            lock (_registered)
            {
                // An empty name or token is given a new one.
                name = name.Length == 0 ? Guid.NewGuid().ToString("N") : name;
                if (_registered.TryGetValue(name, out var owner) && owner != token)
                {
                    throw new Refusal($"Id {name} is registered with another token");
                }

                _registered[name] = token.Length == 0 ? Guid.NewGuid().ToString("N") : token;
                return new[] { "OK", name, _registered[name] };
            }
        }

        private string[] Check(string name, string token)
        {
            lock (_registered)
            {
                if (!_registered.TryGetValue(name, out var owner))
                {
                    throw new Refusal($"Id {name} is unknown");
                }

                if (owner != token)
                {
                    throw new Refusal($"Id {name} is registered with another token");
                }

                return new[] { "OK", name, token };
            }
        }

        /// <summary>
        /// An id is known when it is registered or an accepter is bound to it; its token stays with its owner.
        /// </summary>
        private string[] Resolve(string name)
        {
            lock (_registered)
            {
                if (!_registered.ContainsKey(name) && !_bound.ContainsKey(name))
                {
                    throw new Refusal($"Id {name} is unknown");
                }

                return new[] { "OK", name, string.Empty };
            }
        }

        /// <summary>
        /// Binds an accepter to the id while its connection lasts; a registered id needs its token.
        /// </summary>
        private bool Bind(Connection connection, string name, string token)
        {
            lock (_registered)
            {
                name = name.Length == 0 ? Guid.NewGuid().ToString("N") : name;
                if (_registered.TryGetValue(name, out var owner) && owner != token)
                {
                    throw new Refusal($"Id {name} is registered with another token");
                }

                if (_bound.ContainsKey(name))
                {
                    throw new Refusal($"Id {name} is already bound");
                }

                _bound[name] = connection;
            }

            try
            {
                connection.Send("OK", name, token);
                while (true)
                {
                    connection.Receive();
                }
            }
            catch (Exception)
            {
                // The accepter closed.
            }

            lock (_registered)
            {
                _bound.Remove(name);
            }

            return false;
        }

        /// <summary>
        /// Asks the accepter bound to the id to join, then relays between the two connections until either closes.
        /// </summary>
        private bool Connect(Connection connection, string name)
        {
            var session = Guid.NewGuid().ToString("N");
            var joined = new TaskCompletionSource<Connection>();
            Connection accepter;
            lock (_registered)
            {
                if (!_bound.TryGetValue(name, out accepter))
                {
                    throw new Refusal($"Id {name} is unknown");
                }

                _sessions[session] = joined;
            }

            accepter.Send("INCOMING", session);
            var answered = joined.Task.Wait(JoinTimeout);
            lock (_registered)
            {
                _sessions.Remove(session);
            }

            if (!answered)
            {
                throw new Refusal($"Id {name} does not answer");
            }

            var other = joined.Task.Result;
            try
            {
                other.Send("OK");
                connection.Send("OK");
                Task.WaitAny(connection.Stream.CopyToAsync(other.Stream), other.Stream.CopyToAsync(connection.Stream));
            }
            finally
            {
                other.Close();
            }

            return false;
        }

        private bool Join(Connection connection, string session)
        {
            lock (_registered)
            {
                if (!_sessions.TryGetValue(session, out var joined) || !joined.TrySetResult(connection))
                {
                    throw new Refusal("The connecting peer has gone");
                }
            }

            // The connecting peer's request relays this connection and closes it.
            return true;
        }

        private class Refusal : Exception
        {
            public Refusal(string message) : base(message)
            {
            }
        }

        private class Connection
        {
            private readonly TcpClient _client;
            private readonly BinaryReader _reader;
            private readonly BinaryWriter _writer;

            public Connection(TcpClient client)
            {
                _client = client;
                Stream = client.GetStream();
                _reader = new BinaryReader(Stream);
                _writer = new BinaryWriter(Stream);
            }

            public NetworkStream Stream { get; }

            public string[] Receive()
            {
                var fields = new string[_reader.ReadInt32()];
                for (var i = 0; i < fields.Length; i++)
                {
                    fields[i] = _reader.ReadString();
                }

                return fields;
            }

            public void Send(params string[] fields)
            {
                lock (_writer)
                {
                    _writer.Write(fields.Length);
                    foreach (var field in fields)
                    {
                        _writer.Write(field);
                    }

                    _writer.Flush();
                }
            }

            public void Close()
            {
                _client.Close();
            }
        }
    }
}
