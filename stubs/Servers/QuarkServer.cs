// Stand-in for the Quark server: TCP on 127.0.0.1, frames with a 5-byte header (little-endian
// length, flag byte) and XSalsa20-Poly1305 payloads (24-byte nonce first), JSON messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace LegionServers
{
    public sealed class QuarkServer : IDisposable
    {
        /// <summary>Error codes of the client's QuarkError that this stand-in answers with.</summary>
        public const int InvalidMessageFormat = 1, InvalidCommand = 2, Unauthorized = 3, InvalidAuthorizationToken = 4, InvalidEncryption = 6;

        private readonly Store _store;
        private readonly TcpListener _listener;
        private readonly Dictionary<string, Action<QuarkConnection, JsonObject>> _commands = new Dictionary<string, Action<QuarkConnection, JsonObject>>();

        public int Port { get; private set; }

        /// <summary>Every client connection taken so far (closed ones stay; lock it to read).</summary>
        public readonly List<QuarkConnection> Connections = new List<QuarkConnection>();

        /// <summary>Raised after a client's Auth is answered (for the pushes a sign-in brings, such as the clan and notifications).</summary>
        public event Action<QuarkConnection> Authorized;

        public QuarkServer(Store store, int port)
        {
            _store = store;
            _commands["Auth"] = Auth;
            _commands["User"] = (connection, parameters) => connection.Send("UpdateProfile", _store.Profile.DeepClone());
            // Registrations the client reports; nothing is pushed back for them.
            _commands["PushSession"] = (connection, parameters) => { };
            _commands["UserEmails"] = (connection, parameters) => { };
            ShellCommands.Register(this, store);
            ShopCommands.Register(this, store);
            ChestCommands.Register(this, store);
            SocialCommands.Register(this, store);
            RoomCommands.Register(this, store);
            BattleCommands.Register(this, store);
            ModeCommands.Register(this, store);
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Task.Run(AcceptLoop);
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                var connection = new QuarkConnection(client, this);
                lock (Connections)
                    Connections.Add(connection);
                _ = Task.Run(() => connection.Run());
            }
        }

        /// <summary>Sets the answer to a command (its parameters are the request's "params").</summary>
        public void On(string command, Action<QuarkConnection, JsonObject> handler)
        {
            _commands[command] = handler;
        }

        private void Auth(QuarkConnection connection, JsonObject parameters)
        {
            byte[] key = _store.FindSession((string)parameters?["auth_key"]);
            if (key == null)
            {
                connection.SendError(InvalidAuthorizationToken, "Unknown authorization key");
                return;
            }
            connection.CryptoKey = key;
            connection.Send("ServerTime", new JsonObject { ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
            connection.Send("UpdateProfile", _store.Profile.DeepClone());
            if (Authorized != null)
                Authorized(connection);
        }

        internal void Handle(QuarkConnection connection, string message, bool encrypted)
        {
            JsonObject request;
            try { request = JsonNode.Parse(message).AsObject(); }
            catch (Exception) { connection.SendError(InvalidMessageFormat, "Invalid message format"); return; }
            string command = (string)request["controller"];
            Console.WriteLine("[quark] " + command);
            Action<QuarkConnection, JsonObject> handler;
            if (command == null || !_commands.TryGetValue(command, out handler))
            {
                connection.SendError(InvalidCommand, "Unknown command " + command);
                return;
            }
            if (command != "Auth" && connection.CryptoKey == null)
            {
                connection.SendError(Unauthorized, "Not authorized");
                return;
            }
            if (command != "Auth" && !encrypted)
            {
                connection.SendError(InvalidEncryption, "Encryption required");
                return;
            }
            handler(connection, request["params"] as JsonObject ?? new JsonObject());
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }

    /// <summary>One client's socket: reads its frames and writes the answers.</summary>
    public sealed class QuarkConnection
    {
        private readonly TcpClient _client;
        private readonly NetworkStream _stream;
        private readonly QuarkServer _server;
        private readonly object _writeLock = new object();

        public byte[] CryptoKey { get; set; }

        /// <summary>The client's socket is closed.</summary>
        public bool Closed { get; private set; }

        public QuarkConnection(TcpClient client, QuarkServer server)
        {
            _client = client;
            _stream = client.GetStream();
            _server = server;
        }

        public void Run()
        {
            using (_client)
            {
                try
                {
                    var header = new byte[5];
                    while (ReadExactly(header))
                    {
                        var payload = new byte[BitConverter.ToUInt32(header, 0)];
                        if (!ReadExactly(payload))
                            return;
                        bool encrypted = (header[4] & 1) != 0;
                        if (payload.Length == 0)
                            continue; // a speed tick
                        byte[] plain = encrypted ? Decrypt(payload) : payload;
                        if (plain == null)
                        {
                            SendError(QuarkServer.InvalidEncryption, "Decryption failed");
                            continue;
                        }
                        string message = Encoding.UTF8.GetString(plain);
                        if (message.Length > 1)
                            _server.Handle(this, message, encrypted);
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
                finally { Closed = true; }
            }
        }

        private bool ReadExactly(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = _stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                    return false;
                read += n;
            }
            return true;
        }

        private byte[] Decrypt(byte[] payload)
        {
            if (CryptoKey == null || payload.Length < 24 + NaCl.XSalsa20Poly1305.TagLength)
                return null;
            var plain = new byte[payload.Length - 24 - NaCl.XSalsa20Poly1305.TagLength];
            using (var box = new NaCl.XSalsa20Poly1305(CryptoKey))
                return box.TryDecrypt(plain, payload.AsSpan(24), payload.AsSpan(0, 24)) ? plain : null;
        }

        /// <summary>Sends {"action": action, "data": data}, encrypted once the session key is known.</summary>
        public void Send(string action, JsonNode data)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(new JsonObject { ["action"] = action, ["data"] = data }.ToJsonString());
            bool encrypted = CryptoKey != null;
            if (encrypted)
            {
                byte[] nonce = RandomNumberGenerator.GetBytes(24);
                var framed = new byte[24 + bytes.Length + NaCl.XSalsa20Poly1305.TagLength];
                nonce.CopyTo(framed, 0);
                using (var box = new NaCl.XSalsa20Poly1305(CryptoKey))
                    box.Encrypt(framed.AsSpan(24), bytes, nonce);
                bytes = framed;
            }
            var header = new byte[5];
            BitConverter.GetBytes((uint)bytes.Length).CopyTo(header, 0);
            header[4] = (byte)(encrypted ? 1 : 0);
            lock (_writeLock)
            {
                _stream.Write(header, 0, 5);
                _stream.Write(bytes, 0, bytes.Length);
            }
        }

        public void SendError(int status, string description)
        {
            Send("error", new JsonObject { ["status"] = status, ["description"] = description });
        }
    }
}
