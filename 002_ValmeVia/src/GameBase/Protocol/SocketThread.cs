using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using ProtoBuf;
using Observers;

namespace GameBase.Protocol
{
    public enum ENetStatus
    {
        WIFI,
    }

    /// <summary>
    /// One TCP connection to a server. The socket is read on a background thread; complete frames
    /// wait in a queue until Update hands them to the Facade on the main thread.
    /// Frame: [body length][message id][protobuf body], both header fields little-endian and sized by
    /// ProtocolConf (login: LOGIN_PACK_LEN / LOGIN_HEAD_LEN, game: PACKGE_LEN / PROTOCOL_HEAD_LENGTH,
    /// that is 2 + 2 bytes); the length counts the body only.
    /// </summary>
    public class SocketThread
    {
        private Socket _socket;
        private volatile bool _connected;
        private volatile bool _destroyed;

        private int _packLen;
        private int _headLen;

        private MBinaryWriter _writer = new MBinaryWriter();
        private readonly object _recvLock = new object();
        private Queue<KeyValuePair<uint, byte[]>> _recvFrames = new Queue<KeyValuePair<uint, byte[]>>();

        public SocketThread()
        {
            // The header sizes are taken once: a socket made while talking to the login server
            // keeps the login sizes.
            bool isLogin = ProtocolProxy.Instance == null || ProtocolProxy.Instance.IsLoginServer;
            _packLen = isLogin ? ProtocolConf.LOGIN_PACK_LEN : ProtocolConf.PACKGE_LEN;
            _headLen = isLogin ? ProtocolConf.LOGIN_HEAD_LEN : ProtocolConf.PROTOCOL_HEAD_LENGTH;
        }

        public bool Connected
        {
            get { return _connected; }
        }

        // Starts the connect and returns at once; Connected turns true when it completes.
        public void ConnThread(string host, int port)
        {
            _socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            _socket.NoDelay = true;
            _socket.BeginConnect(host, port, OnConnect, _socket);
        }

        private void OnConnect(IAsyncResult ar)
        {
            Socket socket = (Socket)ar.AsyncState;
            try
            {
                socket.EndConnect(ar);
            }
            catch (Exception ex)
            {
                // Connected stays false; ProtocolProxy gives up after its timeout.
                if (!_destroyed)
                    UnityEngine.Debug.Log("connect failed: " + ex.Message);
                return;
            }
            _connected = true;
            if (_destroyed)
            {
                _connected = false;
                socket.Close();
                return;
            }

            Thread thread = new Thread(ReceiveLoop);
            thread.IsBackground = true;
            thread.Start(socket);
        }

        // Background thread: reads the socket and cuts what arrives into whole frames.
        private void ReceiveLoop(object state)
        {
            Socket socket = (Socket)state;
            byte[] buffer = new byte[8192];
            MemoryStream stream = new MemoryStream();
            MBinaryReader reader = new MBinaryReader(stream);
            try
            {
                while (true)
                {
                    int count = socket.Receive(buffer);
                    if (count <= 0)
                        break;

                    // Appends at the end, then reads whole frames from the front.
                    stream.Position = stream.Length;
                    stream.Write(buffer, 0, count);
                    stream.Position = 0;
                    while (stream.Length - stream.Position >= _headLen)
                    {
                        long start = stream.Position;
                        uint bodyLen = ReadField(reader, _packLen);
                        uint id = ReadField(reader, _headLen - _packLen);
                        if (stream.Length - stream.Position < bodyLen)
                        {
                            stream.Position = start;
                            break;
                        }
                        byte[] body = reader.ReadBytes((int)bodyLen);
                        lock (_recvLock)
                            _recvFrames.Enqueue(new KeyValuePair<uint, byte[]>(id, body));
                    }

                    // Keeps only the unread part of a frame.
                    byte[] rest = new byte[stream.Length - stream.Position];
                    stream.Read(rest, 0, rest.Length);
                    stream.SetLength(0);
                    stream.Write(rest, 0, rest.Length);
                }
            }
            catch (Exception)
            {
                // The socket was closed or broke; Connected turns false below.
            }
            _connected = false;
        }

        /// <summary>
        /// Main thread, once a frame: each received frame becomes the message its id names and goes
        /// to the observers of that id's name. Ids with no S2C type are dropped.
        /// </summary>
        public void Update()
        {
            KeyValuePair<uint, byte[]>[] frames;
            lock (_recvLock)
            {
                if (_recvFrames.Count == 0)
                    return;
                frames = _recvFrames.ToArray();
                _recvFrames.Clear();
            }

            for (int i = 0; i < frames.Length; i++)
            {
                Type type = ProtocolConf.GetTypeByIDS2C(frames[i].Key);
                if (type == null)
                    continue;
                object msg = Serializer.NonGeneric.Deserialize(type, new MemoryStream(frames[i].Value));
                // Login ids have no MessageID member, so they give their decimal number ("513").
                Facade.Instance.SendNotification(((KnifeClientProto.MessageID)frames[i].Key).ToString(), msg);
            }
        }

        // Sends one message as one frame; nothing is sent while not connected.
        public void SendProtocol(IExtensible msg)
        {
            if (!_connected)
                return;

            uint id = ProtocolConf.GetServerIdByTypeC2S(msg.GetType());
            if (id == 0)
            {
                UnityEngine.Debug.Log("unregistered protocol " + msg.GetType().Name);
                return;
            }

            MemoryStream body = new MemoryStream();
            Serializer.NonGeneric.Serialize(body, msg);

            _writer.Clear();
            WriteField(_writer, _packLen, (uint)body.Length);
            WriteField(_writer, _headLen - _packLen, id);
            _writer.Write(body.ToArray());
            _writer.Flush();

            try
            {
                _socket.Send(_writer.ToArray());
            }
            catch (Exception)
            {
                _connected = false;
            }
        }

        /// <summary>
        /// Closes the connection. With dispose, frames not yet delivered are dropped as well.
        /// </summary>
        public void Destroy(bool dispose)
        {
            _destroyed = true;
            _connected = false;
            if (_socket != null)
            {
                try
                {
                    _socket.Shutdown(SocketShutdown.Both);
                }
                catch (Exception)
                {
                }
                _socket.Close();
            }
            if (dispose)
            {
                lock (_recvLock)
                    _recvFrames.Clear();
            }
        }

        private static uint ReadField(MBinaryReader reader, int size)
        {
            return size == 2 ? reader.ReadUInt16() : reader.ReadUInt32();
        }

        private static void WriteField(MBinaryWriter writer, int size, uint value)
        {
            if (size == 2)
                writer.Write((ushort)value);
            else
                writer.Write(value);
        }
    }
}
