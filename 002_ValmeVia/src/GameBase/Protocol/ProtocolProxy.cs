/*
 * Manages the client's active server connection, choosing a login socket or a game socket by the
 * IsLoginServer flag. Connect stores the host and port, creates a SocketThread and starts a
 * coroutine that waits up to 12 seconds for it to connect. On success, a second coroutine checks
 * every 2 seconds and reconnects with the stored address. Update pumps the active socket each
 * frame, SendProtocol hands messages to it, and DisConnect stops both coroutines before destroying
 * both sockets.
 */
using System;
using System.Net.Sockets;
using UnityEngine;
using System.Diagnostics;
using ProtoBuf;
using System.Collections;

namespace GameBase.Protocol
{
    public sealed class ProtocolProxy : MonoBehaviour
    {
        public delegate void ConnectedHandler(bool connected);
        public delegate void ReConnectedComplete();

        public static ProtocolProxy Instance { get; private set; }
        private string _host;
        private int _port;
        /// <summary>
        /// Chooses which socket Update, Connected, SendProtocol and Connect act on.
        /// </summary>
        private bool _isLoginServer = true;
        private ENetStatus _eNetStatus = ENetStatus.WIFI;
        /// <summary>
        /// Counts reconnect attempts made by CheckConnStatus and is reset to 0 on each successful
        /// connect.
        /// </summary>
        private int _reConnCount = 0;                       // 重连次数
        private long _recvStreamPos;

        // socket 连接
        private SocketThread socket_login;
        private SocketThread socket_game;
        public ConnectedHandler connectedHandler;     // 连接事件回调

        public ReConnectedComplete reConnectedComplete;    // 重连完成事件回调
        
        /// <summary>
        /// When set, the next 2-second check in CheckConnStatus disconnects with disposal instead
        /// of reconnecting. A successful connect clears it.
        /// </summary>
        public bool _gameServerErr = false;
        
        /// <summary>
        /// Cached waits reused on every run of the waiting-indicator coroutine.
        /// </summary>
        private YieldInstruction _wfs0_5 = new WaitForSeconds(0.5f);
        private YieldInstruction _wfs10 = new WaitForSeconds(10f);

        public bool IsLoginServer
        {
            get { return _isLoginServer; }
            // Both branches give the shared ProtocolConf header sizes the same values, 2 and 4,
            // replacing ProtocolConf's initial 4 and 8.
            set
            {
                _isLoginServer = value;
                if(_isLoginServer)
                {
                    ProtocolConf.PACKGE_LEN = 2;
                    ProtocolConf.PROTOCOL_HEAD_LENGTH = 4;
                }
                else
                {
                    ProtocolConf.PACKGE_LEN = 2;
                    ProtocolConf.PROTOCOL_HEAD_LENGTH = 4;
                }
            }
        }

        public ENetStatus NetStatus
        {
            get { return _eNetStatus; }
            // Changing the network type drops both sockets without disposal and reconnects to the
            // last host and port.
            set
            {
                _eNetStatus = value;
                DisConnect(false);
                Reconnect();
            }
        }

        private void Awake()
        {
            if (null != Instance)
                throw new Exception(" more than one ProtocolProxy");
            Instance = this;
        }

        private void OnDestroy()
        {
            DisConnect(true);
        }

        /// <summary>
        /// Started only after a successful connect. Every 2 seconds it stops if the server reported
        /// an error, or else reconnects while disconnected. The counter is pre-incremented, so
        /// attempts 1 to 10 reconnect and the 11th failing check disposes and ends.
        /// </summary>
        IEnumerator CheckConnStatus()
        {
            YieldInstruction wfs = new WaitForSeconds(2);
            while(true)
            {
                yield return wfs;
                if(_gameServerErr)
                {
                    DisConnect(true);
                    yield break;
                }
                if(!Connected)
                {
                    if(++_reConnCount > 10)
                    {
                        DisConnect(true);
                        yield break;
                    }
                    this.Reconnect();
                }
            }
        }

        private void Update()
        {
            // Only the active socket is pumped. A socket that exists also cancels the pending
            // waiting indicator every frame.
            if (IsLoginServer)
            {
                if (socket_login != null)
                {
                    CancelDelayShowWaitingViewForSendProtocol();
                    socket_login.Update();
                }
            }
            else
            {
                if (socket_game != null)
                {
                    CancelDelayShowWaitingViewForSendProtocol();
                    socket_game.Update();
                }
            }
        }

        /// <summary>
        /// Checks once per frame. The 12-second limit uses real time, so it is unaffected by
        /// Time.timeScale. Each Connect restarts this coroutine, which resets startTime.
        /// </summary>
        IEnumerator CheckConnectedHandler()
        {
            var startTime = Time.realtimeSinceStartup;
            while(true)
            {
                yield return 1;
                if (Connected)
                {
                    _reConnCount = 0;
                    _gameServerErr = false;
                    // Restarted by name so only one status checker runs. Unity's string
                    // StopCoroutine stops only coroutines started by that same name.
                    base.StopCoroutine("CheckConnStatus");
                    base.StartCoroutine("CheckConnStatus");
                    if(connectedHandler != null)
                        connectedHandler(true);

                    yield break;
                }

                if(Time.realtimeSinceStartup - startTime > 12)
                {
                    // A timeout also stops CheckConnStatus through DisConnect, so automatic
                    // reconnecting ends here.
                    DisConnect(true);
                    if (connectedHandler != null)
                        connectedHandler(false);

                    yield break;
                }
            }
        }

        /// <summary>
        /// Reports only the socket chosen by IsLoginServer. A missing socket counts as not
        /// connected.
        /// </summary>
        public bool Connected
        {
            get
            {
                if(_isLoginServer)
                {
                    if(socket_login != null)
                        return socket_login.Connected;
                    return false;
                }
                if(socket_game != null)
                    return socket_game.Connected;
                return false;
            }
        }

        // 取消延迟显示协议等待圈圈
        void CancelDelayShowWaitingViewForSendProtocol()
        {
            base.StopCoroutine("DelayShowWaitingViewForSendProtocolCoroutine");
        }

        // 延迟显示协议等待圈圈
        void DelayShowWaitingViewForSendProtocol()
        {
            base.StopCoroutine("DelayShowWaitingViewForSendProtocolCoroutine");
            base.StartCoroutine("DelayShowWaitingViewForSendProtocolCoroutine");
        }

        // 延迟显示协议等待圈圈
        IEnumerator DelayShowWaitingViewForSendProtocolCoroutine()
        {
            yield return _wfs0_5;
            yield return _wfs10;
            yield return _wfs10;
            yield return _wfs10;
        }
        
        // 客户端发协议包
        public void SendProtocol(IExtensible iProtocol)
        {
            if(_isLoginServer)
            {
                if(socket_login != null)
                    socket_login.SendProtocol(iProtocol);
            }
            else
            {
                if(socket_game != null)
                    socket_game.SendProtocol(iProtocol);
            }
        }

        /// <summary>
        /// Destroys only one socket and leaves the monitoring coroutines running, unlike
        /// DisConnect.
        /// </summary>
        public void DisConnectSocket(bool isLogin, bool dispose)
        {
            if(isLogin)
            {
                if (socket_login != null)
                    socket_login.Destroy(dispose);
            }
            else
            {
                if (socket_game != null)
                    socket_game.Destroy(dispose);
            }
        }
        
        /// <summary>
        /// 断开socket
        /// </summary>
        /// <param name="dispose">是否释放资源</param>
        public void DisConnect(bool dispose)
        {
            // The coroutines are stopped first so they cannot start a reconnect while the sockets
            // are being destroyed.
            base.StopCoroutine("CheckConnStatus");
            base.StopCoroutine("CheckConnectedHandler");
            if (socket_login != null)
                socket_login.Destroy(dispose);
            if (socket_game != null)
                socket_game.Destroy(dispose);
        }

        // 重连成功
        public void ReConnLoginSucc()
        {
            if(null != reConnectedComplete)
                reConnectedComplete();
        }

        // 连接指定的服务器
        public void Reconnect()
        {
            Connect(_host, _port);
        }

        /// <summary>
        /// 连接服务器
        /// </summary>
        public void Connect(string host, int port)
        {
            if(_host != host)
                _host = host;
            if(_port != port)
                _port = port;

            try
            {
                // Each call creates a fresh SocketThread and replaces the stored reference for the
                // active mode.
                if(IsLoginServer)
                {
                    socket_login = new SocketThread();
                    socket_login.ConnThread(_host, _port);
                }
                else
                {
                    socket_game = new SocketThread();
                    socket_game.ConnThread(_host, _port);
                }

                // Skipped when ConnThread throws; the exception is only logged, so no connect
                // timeout runs and connectedHandler is not called.
                base.StopCoroutine("CheckConnectedHandler");
                base.StartCoroutine("CheckConnectedHandler");
            }
            catch(Exception ex)
            {
                  UnityEngine.Debug.Log(ex.ToString());
            }
        }
    }
}
