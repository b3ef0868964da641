// Stand-in for the game's login and game (town) servers: the two listeners and the wire frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ProtoBuf;

namespace GameServer
{
    /// <summary>
    /// Listens on 127.0.0.1 at the login port and the town port; both answer every request. A frame
    /// is [ushort body length][ushort message id][protobuf body], little-endian, as SocketThread
    /// reads and writes it. Message ids are taken from the class names ("_0x3001").
    /// </summary>
    public class Server
    {
        private TcpListener _login;
        private TcpListener _town;
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private readonly Game _game;
        private readonly Dictionary<uint, Type> _requests = new Dictionary<uint, Type>();

        /// <summary>Port 0 picks a free port; LoginPort and TownPort give the real ones after Start.</summary>
        public int LoginPort { get; private set; }
        public int TownPort { get; private set; }

        /// <summary>The version the 0x203 reply names (the client compares it with Application.version).</summary>
        public string Version = "1.0.0";

        /// <summary>Whether an update to Version is forced (needUpdate 1), and where the 0x203 reply says to get it.</summary>
        public bool ForceUpdate;
        public string UpdateAddress = "http://updates.example/knife/android/";

        /// <summary>
        /// Activities (Activity table ids) a new account starts with claimed, as its 0x3008 would claim them:
        /// 1 is the guide match's, 2 the first sign-in day.
        /// </summary>
        public List<uint> Claimed = new List<uint>();

        /// <summary>When above 0, every write is sent in two parts: its first SplitAt bytes, then the rest 100 ms later.</summary>
        public int SplitAt;

        /// <summary>The players are kept in playersFile, read here and written after each request that changes them; with none, only in memory.</summary>
        public Server(int loginPort = 6666, int townPort = 6667, string configDir = null, string playersFile = null)
        {
            LoginPort = loginPort;
            TownPort = townPort;
            _game = new Game(this, new Tables(configDir ?? Path.Combine(AppContext.BaseDirectory, "ConfigFile")), playersFile);
            foreach (Type type in typeof(KnifeClientProto.CSLoginTown_0x3000).Assembly.GetTypes())
            {
                if ((type.Namespace == "KnifeLogin" || type.Namespace == "KnifeClientProto") && type.Name.StartsWith("CS"))
                    _requests[IdOf(type)] = type;
            }
        }

        public void Start()
        {
            _login = new TcpListener(IPAddress.Loopback, LoginPort);
            _login.Start();
            LoginPort = ((IPEndPoint)_login.LocalEndpoint).Port;
            _town = new TcpListener(IPAddress.Loopback, TownPort);
            _town.Start();
            TownPort = ((IPEndPoint)_town.LocalEndpoint).Port;
            _ = Accept(_login);
            _ = Accept(_town);
        }

        public void Stop()
        {
            _login?.Stop();
            _town?.Stop();
            lock (_clients)
            {
                foreach (TcpClient client in _clients)
                    client.Close();
                _clients.Clear();
            }
        }

        private async Task Accept(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                lock (_clients)
                    _clients.Add(client);
                _ = Serve(client);
            }
        }

        private async Task Serve(TcpClient client)
        {
            client.NoDelay = true;
            NetworkStream net = client.GetStream();
            Session session = new Session();
            byte[] buffer = new byte[8192];
            List<byte> data = new List<byte>();
            try
            {
                while (true)
                {
                    int count = await net.ReadAsync(buffer, 0, buffer.Length);
                    if (count <= 0)
                        break;
                    data.AddRange(new ArraySegment<byte>(buffer, 0, count));

                    while (data.Count >= 4)
                    {
                        int bodyLen = data[0] | data[1] << 8;
                        uint id = (uint)(data[2] | data[3] << 8);
                        if (data.Count < 4 + bodyLen)
                            break;
                        byte[] body = data.GetRange(4, bodyLen).ToArray();
                        data.RemoveRange(0, 4 + bodyLen);

                        Type type;
                        if (!_requests.TryGetValue(id, out type))
                            continue;
                        IExtensible request = (IExtensible)Serializer.NonGeneric.Deserialize(type, new MemoryStream(body));
                        byte[] reply;
                        lock (_game)
                        {
                            reply = Frames(_game.Handle(session, request));
                            _game.Save();
                        }
                        await Write(net, reply);
                    }
                }
            }
            catch (Exception)
            {
                // The client went away or Stop closed it.
            }
            lock (_clients)
                _clients.Remove(client);
            client.Close();
        }

        // All answers to one request go out in one write.
        private static byte[] Frames(List<IExtensible> messages)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            foreach (IExtensible message in messages)
            {
                MemoryStream body = new MemoryStream();
                Serializer.NonGeneric.Serialize(body, message);
                writer.Write((ushort)body.Length);
                writer.Write((ushort)IdOf(message.GetType()));
                writer.Write(body.ToArray());
            }
            writer.Flush();
            return stream.ToArray();
        }

        private async Task Write(NetworkStream net, byte[] bytes)
        {
            if (bytes.Length == 0)
                return;
            int split = SplitAt;
            if (split > 0 && split < bytes.Length)
            {
                await net.WriteAsync(bytes, 0, split);
                await Task.Delay(100);
                await net.WriteAsync(bytes, split, bytes.Length - split);
            }
            else
            {
                await net.WriteAsync(bytes, 0, bytes.Length);
            }
        }

        private static uint IdOf(Type type)
        {
            return uint.Parse(type.Name.Substring(type.Name.LastIndexOf("_0x") + 3), NumberStyles.HexNumber);
        }
    }
}
