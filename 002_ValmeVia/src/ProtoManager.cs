/*
 * Acts as the client's network front: request methods build a message, store a one-shot reply
 * callback, send it through ProtocolProxy, and usually show a loading box and start the CheckTimer
 * coroutine. Init maps notification names to the res handlers. Most handlers stop the timer,
 * remove the box, call the stored callback once and clear it. Login runs in order: ConnectGame
 * sends a version request, Send201 gets a user id that res201 turns into a server-info request,
 * and LoginGame reconnects to the game server, where connectedHandlerGame sends the login.
 * Timeouts lengthen through the timeOut table: the first retries silently, and later ones ask the
 * user first.
 */
using System;
using System.Collections;
using GameBase.Protocol;
using Observers;
using Debugger;
using Observers.Interfaces;
using UnityEngine;

using KnifeClientProto;
using KnifeLogin;

/// <summary>
/// A MonoBehaviour that has to sit on a scene object: Awake records it, and StartCoroutine,
/// StopCoroutine and DontDestroyOnLoad all act on that component.
/// </summary>
public class ProtoManager : MonoBehaviour
{
    /// <summary>
    /// Filled by Awake with the scene component; the Instance getter hands this back to callers.
    /// </summary>
    private static ProtoManager _instance;

    /// <summary>
    /// When true, ConnectGame ignores the ip argument and connects to a fixed address instead.
    /// </summary>
    public bool isNetIn = false;    //是否是内网

    /// <summary>
    /// Public callbacks for messages the server can push at any time (3004, 3007, 3009, 3011,
    /// 3015). Their handlers call them without clearing them, so a subscriber stays attached across
    /// messages.
    /// </summary>
    public Action<SCAddItemAndRole_0x3004> onResult3004;
    public Action<SCNotifyKeyValues_0x3007> onResult3007;
    public Action<SCResetActivity_0x3009> onResult3009;
    public Action<SCNotifyAddRole_0x3011> onResult3011;
    public Action<SCHeartBeat_0x3015> onResult3015;
    /// <summary>
    /// Set by Reconnect and consumed once by res3000, after onResult3000 has run.
    /// </summary>
    public Action<SCLoginTown_0x3000> onReconnectSuccess;

    /// <summary>
    /// One-shot reply slots. Each Send call overwrites its slot, so only the latest caller of a
    /// request type is told of the reply. For most slots, the matching res handler nulls the slot
    /// after invoking it.
    /// </summary>
    private Action<SCGetTownServerInfo_0x0202> onResult202;
    private Action<SCGetClinetVersion_0x203> onResult203;
    private Action<SCLoginTown_0x3000> onResult3000;
    private Action<SCRoleLevelUp_0x3001> onResult3001;
    private Action<SCBattleEnd_0x3002> onResult3002;
    private Action<SCSetRoleGroup_0x3003> onResult3003;
    private Action<SCGetBattleGift_0x3005> onResult3005;
    private Action<SCSetActivity_0x3008> onResult3008;
    private Action<SCGetActivityReward_0x3010> onResult3010;
    private Action<SCAddCountDownTaskRandReward_0x3013> onResult3013;
    private Action<SCAddActivityReward_0x3014> onResult3014;
    private Action<SCGetGoldByAdve_0x3018> onResult3018;
    private Action<SCDeleteDeviceBindPlayer_0x3019> onResult3019;
    private Action<SCClientSetKeyValue_0x3020> onResult3020;
    private Action<SCGetKillPlayerTaskReward_0x3021> onResult3021;
    private Action<SCGetSpecailModeGift_0x3022> onResult3022;
    private Action<SCGetSpecailModeReward_0x3023> onResult3023;
    private Action<SCGetSpecailModeDoubleReward_0x3024> onResult3024;
    private Action<SCGetClientGameConfig_0x3025> onResult3025;



    /// <summary>
    /// Seconds CheckTimer waits, picked by timeOutIndex. The first wait is 5 s. After a timeout the
    /// index becomes 1, giving 8 s, then 2, giving 10 s. Clamping then keeps every later wait at 10
    /// s.
    /// </summary>
    private int[] timeOut = { 5, 8, 10 };
    /// <summary>
    /// Reset to 0 only inside the reconnect-success callbacks that CheckTimer builds.
    /// </summary>
    private int timeOutIndex = 0;

    /// <summary>
    /// Called after a timeout-driven reconnect has logged in again and RecordDatas has taken the
    /// login result.
    /// </summary>
    public Action onTimeOut;

    /// <summary>
    /// Set in Send201 from the stored device id and sent again in the login request.
    /// </summary>
    private String account;

    /// <summary>
    /// Comes from the res201 reply, so that reply has to arrive before connectedHandlerGame builds
    /// the login request.
    /// </summary>
    private uint userid;

    /// <summary>
    /// Only stored and read back; no network method here looks at it.
    /// </summary>
    private bool isSingleGame = false;

    /// <summary>
    /// At most one box exists: CreateLoadingBox reuses a live one, and DestroyLoadingBox clears the
    /// field so the next create makes a new box.
    /// </summary>
    private LoadingBox currentLoadingBox;


    /// <summary>
    /// Callers reach the manager through this getter; it returns the component that Awake
    /// registered.
    /// </summary>
    public static ProtoManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ProtoManager();
            }
            return ProtoManager._instance;
        }
    }

    /// <summary>
    /// If several objects carry this component, the last one to wake becomes the instance.
    /// </summary>
    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Call once after Awake. DontDestroyOnLoad keeps this object, its coroutines and its
    /// registrations alive across scene loads.
    /// </summary>
    public void Init()
    {
        DontDestroyOnLoad(_instance.gameObject);

        // Facade calls the handler for notifications whose name equals this string; the handler's
        // bool goes back to Facade.
        Facade.Instance.RegisterObserver(513.ToString(), res201);		// 登陆成功
        Facade.Instance.RegisterObserver(514.ToString(), res202);		// 登陆请求token返回
        Facade.Instance.RegisterObserver(515.ToString(), res203);       // 客户端版本返回

        // ToString on an enum gives the member's name, not its number, so game-server replies are
        // keyed by names like "ID_SC_LoginTown".
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_LoginTown.ToString(), res3000);
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_RoleLevelUp.ToString(), res3001);
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_BattleEnd.ToString(), res3002);
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_SetRoleGroup.ToString(), res3003);
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_AddItemAndRole.ToString(), res3004);
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_GetBattleGift.ToString(), res3005);
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_ErrorNotify.ToString(), res3006);
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_NotifyKeyValues.ToString(), res3007);
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_SetActivity.ToString(), res3008);
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_ResetActivity.ToString(), res3009);
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_GetActivityReward.ToString(), res3010);
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_NotifyAddRole.ToString(), res3011);
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_AddCountDownTaskRandReward.ToString(), res3013);
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_AddActivityReward.ToString(), res3014);
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_HeartBeat.ToString(), res3015);
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_GetGoldByAdve.ToString(), res3018);
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_DeleteDeviceBindPlayer.ToString(), res3019);
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_GetKillPlayerTaskReward.ToString(), res3021);
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_GetSpecailModeGift.ToString(), res3022);
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_GetSpecailModeReward.ToString(), res3023);
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_GetSpecailModeDoubleReward.ToString(), res3024);
        Facade.Instance.RegisterObserver(KnifeClientProto.MessageID.ID_SC_GetClientGameConfig.ToString(), res3025);
    }


    public bool IsSingleGame()
    {
        return isSingleGame;
    }

    public void SetSingleGame(bool single)
    {
        isSingleGame = single;
    }

    public bool IsConnected()
    {
        // Only reports the proxy's connection flag; it does not probe the socket.
        return ProtocolProxy.Instance.Connected;
    }

    /// <summary>
    /// Replaces any pending reconnect callback, asks the proxy to reconnect, shows the box and
    /// starts a new CheckTimer. res3000 later stops the timer and calls onSuccess.
    /// </summary>
    public void Reconnect(Action<SCLoginTown_0x3000> onSuccess)
    {
        onReconnectSuccess = onSuccess;
        ProtocolProxy.Instance.Reconnect();

        CreateLoadingBox();
        StartCoroutine("CheckTimer");

        return;
    }

    void CreateLoadingBox()
    {
        if (currentLoadingBox == null)
        {
            currentLoadingBox = new LoadingBox();
            currentLoadingBox.Create();
        }
    }

    void DestroyLoadingBox()
    {
        if (currentLoadingBox != null)
        {
            currentLoadingBox.Destroy();
            currentLoadingBox = null;
        }
    }

    /// <summary>
    /// Adds each frame's Time.deltaTime until the current limit is reached. Because this is scaled
    /// time, a timeScale of 0 stalls the count. It is started by name so that
    /// StopCoroutine("CheckTimer") in the handlers can stop it, and that call stops every running
    /// copy at once.
    /// </summary>
    IEnumerator CheckTimer()
    {
        float time = 0.0f;


        while (time < timeOut[timeOutIndex])
        {
            time += Time.deltaTime;

            // Yielding 0 waits a single frame before adding time again.
            yield return 0;
        }

        DestroyLoadingBox();

        // At index 0, the first timeout reconnects at once with no prompt, and that reconnect's
        // timer waits 8 s. From index 1 up, the silent retry has already failed, so a one-button
        // message box is shown, and the next reconnect starts only when its button callback runs.
        if (timeOutIndex == 0)
        {
            timeOutIndex = Mathf.Clamp(timeOutIndex + 1, 0, timeOut.Length - 1);

            // On a successful login, the result goes to RecordDatas and then onTimeOut. The index
            // then returns to 0, so the next timeout starts back at 5 s.
            Reconnect((SCLoginTown_0x3000 sc) =>
            {
                ValmeVia.Framework.RecordDatas.S.OnLoginSuccess(sc);

                if (onTimeOut != null)
                    onTimeOut();

                timeOutIndex = 0;


                return;
            });

        }
        else
        {
            MessageBox box = new MessageBox();
            box.CreateOneButtonBox(1005, 304, () =>
            {

                // The clamp holds the index at 2 after repeated failures: a second failure waits
                // 10 s, and so does every one after it.
                timeOutIndex = Mathf.Clamp(timeOutIndex + 1, 0, timeOut.Length - 1);

                Reconnect((SCLoginTown_0x3000 sc) =>
                {
                    ValmeVia.Framework.RecordDatas.S.OnLoginSuccess(sc);

                    if (onTimeOut != null)
                        onTimeOut();

                    timeOutIndex = 0;


                    return;
                });
            }, null);
        }

    }

    /// <summary>
    /// Each call starts another independent loop; the loops end only when stopped or when this
    /// object is destroyed.
    /// </summary>
    public void SendHeartBeat(double dayEndTime, double weekEndTime)
    {
        StartCoroutine(SendHeartBeatCoroutine(dayEndTime, weekEndTime));
    }

    /// <summary>
    /// Sends at once and then every 30 seconds, always with the end times captured when the loop
    /// started.
    /// </summary>
    IEnumerator SendHeartBeatCoroutine(double dayEndTime, double weekEndTime)
    {
        while (true)
        {
            Send3015(dayEndTime, weekEndTime);
            yield return new WaitForSeconds(30);
        }
    }


    #region 响应
    /// <summary>
    /// First login reply. It keeps the user id for the later login request and asks for town server
    /// info at once. The timer from Send201 is left running until res202 arrives.
    /// </summary>
    public bool res201(INotification note)
    {
        Debuger._i("res201 and send202");

        // Assumes the body is this type; `as` gives null otherwise, and the field read that
        // follows would throw.
        SCGetUserIDByAccount_0x0201 res = note.Body as SCGetUserIDByAccount_0x0201;
        userid = res.userID;

        CSGetTownServerInfo_0x0202 cs = new CSGetTownServerInfo_0x0202();
        ProtocolProxy.Instance.SendProtocol(cs);

        return true;
    }

    /// <summary>
    /// Stops the timer that Send201 started. No box is removed, since Send201 creates none.
    /// </summary>
    public bool res202(INotification note)
    {
        Debuger._i("res202");
        StopCoroutine("CheckTimer");

        SCGetTownServerInfo_0x0202 res = note.Body as SCGetTownServerInfo_0x0202;
        if (onResult202 != null)
        {
            onResult202(res);
            onResult202 = null;
        }
        return true;
    }

    /// <summary>
    /// The version reply ends the wait that ConnectGame started.
    /// </summary>
    public bool res203(INotification note)
    {

        StopCoroutine("CheckTimer");
        
        DestroyLoadingBox();


        SCGetClinetVersion_0x203 res = note.Body as SCGetClinetVersion_0x203;
        if (onResult203 != null)
        {
            onResult203(res);
            onResult203 = null;
        }
        return true;
    }

    /// <summary>
    /// Serves both the first login (onResult3000 from LoginGame) and a reconnect
    /// (onReconnectSuccess). If both are set, both run for one reply, in that order.
    /// </summary>
    public bool res3000(INotification note)
    {
        Debuger._i("res3000 " + (onReconnectSuccess == null));

        StopCoroutine("CheckTimer");
        
        DestroyLoadingBox();

        SCLoginTown_0x3000 res = note.Body as SCLoginTown_0x3000;
        if (onResult3000 != null)
        {
            onResult3000(res);
            onResult3000 = null;
        }

        if (onReconnectSuccess != null)
        {
            // The field is copied and cleared before the call. A callback that sets a new
            // reconnect callback is then not wiped by clearing afterwards.
            Action<SCLoginTown_0x3000> reconnectSuccess = onReconnectSuccess;
            onReconnectSuccess = null;

            reconnectSuccess.Invoke(res);
        }
        return true;
    }

    /// <summary>
    /// From here, request handlers share one shape: stop every CheckTimer, remove the box, call the
    /// stored callback once, then clear it.
    /// </summary>
    public bool res3001(INotification note)
    {
        StopCoroutine("CheckTimer");
        
        DestroyLoadingBox();

        SCRoleLevelUp_0x3001 res = note.Body as SCRoleLevelUp_0x3001;
        if (onResult3001 != null)
        {
            onResult3001(res);
            onResult3001 = null;
        }
        return true;
    }

    public bool res3002(INotification note)
    {
        StopCoroutine("CheckTimer");
        
        DestroyLoadingBox();

        SCBattleEnd_0x3002 res = note.Body as SCBattleEnd_0x3002;
        if (onResult3002 != null)
        {
            onResult3002(res);
            onResult3002 = null;
        }
        return true;
    }

    public bool res3003(INotification note)
    {
        StopCoroutine("CheckTimer");
        
        DestroyLoadingBox();

        SCSetRoleGroup_0x3003 res = note.Body as SCSetRoleGroup_0x3003;
        if (onResult3003 != null)
        {
            onResult3003(res);
            onResult3003 = null;
        }
        return true;
    }

    /// <summary>
    /// Push-style: no timer stop and no box removal, since Send3004 starts neither, and the public
    /// callback is kept.
    /// </summary>
    public bool res3004(INotification note)
    {
        SCAddItemAndRole_0x3004 res = note.Body as SCAddItemAndRole_0x3004;
        if (onResult3004 != null)
        {
            onResult3004(res);
        }
        return true;
    }

    public bool res3005(INotification note)
    {
        StopCoroutine("CheckTimer");
        
        DestroyLoadingBox();

        SCGetBattleGift_0x3005 res = note.Body as SCGetBattleGift_0x3005;
        if (onResult3005 != null)
        {
            onResult3005(res);
            onResult3005 = null;
        }
        return true;
    }

    /// <summary>
    /// Error path: it ends the wait and shows the error code in a message box. The callback of the
    /// request that failed stays set until the next Send of that type overwrites it.
    /// </summary>
    public bool res3006(INotification note)
    {
        StopCoroutine("CheckTimer");
        
        DestroyLoadingBox();

        SCErrorNotify_0x3006 res = note.Body as SCErrorNotify_0x3006;
        Debuger._i("error " + res.cmd + " " + res.dwErrorCode);

        MessageBox box = new MessageBox();
        box.CreateOneButtonBox(1007, (int)res.dwErrorCode, null, null);

        return true;
    }

    /// <summary>
    /// Push-style notification: the public callback is kept and the timer is left alone.
    /// </summary>
    public bool res3007(INotification note)
    {
        SCNotifyKeyValues_0x3007 res = note.Body as SCNotifyKeyValues_0x3007;
        if (onResult3007 != null)
        {
            onResult3007(res);
        }
        return true;
    }

    /// <summary>
    /// After the callback runs, the guide flags are recomputed from stored key values. With
    /// NEW_PLAYER_TASK_DONE = 0, needGuide is true and needSecondGuide is false whatever step 2
    /// holds. With it at 1 and STEP_2 at 0, needGuide is false and needSecondGuide is true.
    /// </summary>
    public bool res3008(INotification note)
    {
        StopCoroutine("CheckTimer");
        
        DestroyLoadingBox();

        SCSetActivity_0x3008 res = note.Body as SCSetActivity_0x3008;
        if (onResult3008 != null)
        {
            onResult3008(res);
            onResult3008 = null;
        }

        int status = ValmeVia.Framework.RecordDatas.S.GetValueByKey(KnifeKeyProto.Key.KEY_NEW_PLAYER_TASK_DONE);
        GameManager.S.needGuide = (status == 0) ? true : false;
        //需要第二阶段的新手指引
        GameManager.S.needSecondGuide = (ValmeVia.Framework.RecordDatas.S.GetValueByKey(KnifeKeyProto.Key.KEY_NEW_PLAYER_TASK_DONE_STEP_2) == 0 && !GameManager.S.needGuide) ? true : false;

        return true;
    }

    /// <summary>
    /// Send3009 takes no callback, so callers set the public onResult3009. It is not cleared here
    /// and fires on every reset reply.
    /// </summary>
    public bool res3009(INotification note)
    {
        StopCoroutine("CheckTimer");
        
        DestroyLoadingBox();

        SCResetActivity_0x3009 res = note.Body as SCResetActivity_0x3009;
        if (onResult3009 != null)
        {
            onResult3009(res);
        }
        return true;
    }

    public bool res3010(INotification note)
    {
        StopCoroutine("CheckTimer");
        
        DestroyLoadingBox();

        SCGetActivityReward_0x3010 res = note.Body as SCGetActivityReward_0x3010;
        if (onResult3010 != null)
        {
            onResult3010(res);
            onResult3010 = null;
        }
        return true;
    }

    /// <summary>
    /// Push-style: the public callback stays attached and the timer is left alone.
    /// </summary>
    public bool res3011(INotification note)
    {
        SCNotifyAddRole_0x3011 res = note.Body as SCNotifyAddRole_0x3011;
        if (onResult3011 != null)
        {
            onResult3011(res);
        }
        return true;
    }

    public bool res3013(INotification note)
    {
        StopCoroutine("CheckTimer");
        
        DestroyLoadingBox();

        SCAddCountDownTaskRandReward_0x3013 res = note.Body as SCAddCountDownTaskRandReward_0x3013;
        if (onResult3013 != null)
        {
            onResult3013(res);
            onResult3013 = null;
        }
        return true;
    }

    public bool res3014(INotification note)
    {
        StopCoroutine("CheckTimer");
        
        DestroyLoadingBox();

        SCAddActivityReward_0x3014 res = note.Body as SCAddActivityReward_0x3014;
        if (onResult3014 != null)
        {
            onResult3014(res);
            onResult3014 = null;
        }
        return true;
    }

    /// <summary>
    /// Heartbeat replies touch neither the timer nor the box, because Send3015 starts neither.
    /// </summary>
    public bool res3015(INotification note)
    {
        SCHeartBeat_0x3015 res = note.Body as SCHeartBeat_0x3015;
        if (onResult3015 != null)
        {
            onResult3015(res);
        }
        return true;
    }

    public bool res3018(INotification note)
    {
        StopCoroutine("CheckTimer");
        
        DestroyLoadingBox();

        SCGetGoldByAdve_0x3018 res = note.Body as SCGetGoldByAdve_0x3018;
        if (onResult3018 != null)
        {
            onResult3018(res);
            onResult3018 = null;
        }
        return true;
    }

    /// <summary>
    /// The callback is invoked, but its slot keeps its value until the next Send3019.
    /// </summary>
    public bool res3019(INotification note)
    {
        StopCoroutine("CheckTimer");
        
        DestroyLoadingBox();

        SCDeleteDeviceBindPlayer_0x3019 res = note.Body as SCDeleteDeviceBindPlayer_0x3019;
        if (onResult3019 != null)
        {
            onResult3019(res);
        }
        return true;
    }

    public bool res3021(INotification note)
    {
        StopCoroutine("CheckTimer");
        
        DestroyLoadingBox();

        SCGetKillPlayerTaskReward_0x3021 res = note.Body as SCGetKillPlayerTaskReward_0x3021;
        if (onResult3021 != null)
        {
            onResult3021(res);
            onResult3021 = null;
        }
        return true;
    }

    public bool res3022(INotification note)
    {
        Debuger._i("res3022");
        StopCoroutine("CheckTimer");
        
        DestroyLoadingBox();

        SCGetSpecailModeGift_0x3022 res = note.Body as SCGetSpecailModeGift_0x3022;
        if (onResult3022 != null)
        {
            onResult3022(res);
            onResult3022 = null;
        }
        return true;
    }

    public bool res3023(INotification note)
    {
        Debuger._i("res3023");
        StopCoroutine("CheckTimer");
        
        DestroyLoadingBox();

        SCGetSpecailModeReward_0x3023 res = note.Body as SCGetSpecailModeReward_0x3023;
        if (onResult3023 != null)
        {
            onResult3023(res);
            onResult3023 = null;
        }
        return true;
    }

    public bool res3024(INotification note)
    {
        Debuger._i("res3024");
        StopCoroutine("CheckTimer");
        
        DestroyLoadingBox();

        SCGetSpecailModeDoubleReward_0x3024 res = note.Body as SCGetSpecailModeDoubleReward_0x3024;
        if (onResult3024 != null)
        {
            onResult3024(res);
            onResult3024 = null;
        }
        return true;
    }

    /// <summary>
    /// The received configs go to ConfigManager.initData before the callback runs, so the callback
    /// sees them applied. Here the timer and box are cleared after the callback rather than before.
    /// </summary>
    public bool res3025(INotification note)
    {
        SCGetClientGameConfig_0x3025 res = note.Body as SCGetClientGameConfig_0x3025;
        ConfigManager.initData(res.configs);

        if (onResult3025 != null)
        {
            onResult3025(res);
            onResult3025 = null;
        }

        StopCoroutine("CheckTimer");
        
        DestroyLoadingBox();

        return true;
    }

    #endregion


    #region 请求
    /// <summary>
    /// Opens the first connection. connectedHandler sends the version request once connected, and
    /// res203 delivers the reply to the callback. No box is shown, but CheckTimer still runs. Each
    /// call adds the handler once more, and LoginGame removes one copy.
    /// </summary>
    public void ConnectGame(string ip, Action<SCGetClinetVersion_0x203> _onResult203)
    {
        onResult203 = _onResult203;

        // The port is fixed at 6666; isNetIn only changes the host.
        ProtocolProxy.Instance.Connect(isNetIn ? "192.168.91.165" : ip, 6666);

        ProtocolProxy.Instance.connectedHandler += connectedHandler;

        StartCoroutine("CheckTimer");
    }

    void connectedHandler(bool connected)
    {
        if (connected)
        {
            CSGetClinetVersion_0x203 cs = new CSGetClinetVersion_0x203();
            ProtocolProxy.Instance.SendProtocol(cs);
        }
    }


    // 登陆获取token 第一步
    public void Send201(Action<SCGetTownServerInfo_0x0202> _onResult202)
    {
        // Login step one: sends the device account. res201 keeps the user id and chains the
        // server-info request, and this callback receives that server-info reply.
        Debuger._i("send201");


        onResult202 = _onResult202;

        CSGetUserIDByAccount_0x0201 cs = new CSGetUserIDByAccount_0x0201();
        // The device id lives in PlayerPrefs. If it is missing or shorter than 32 characters, a
        // random 32-character string is made and saved, so later launches reuse it. A missing key
        // reads back as an empty string, which the length test also catches.
        string account = UnityEngine.PlayerPrefs.GetString("deviceUniqueIdentifier");

        if (account == string.Empty || account.Length < 32)
        {
            account = MathUtil.MakeRanStr(32);
            UnityEngine.PlayerPrefs.SetString("deviceUniqueIdentifier", account);
        }

        cs.account = account;
        // Kept so connectedHandlerGame can put the same account in the login request.
        this.account = account;
        ProtocolProxy.Instance.SendProtocol(cs);

        StartCoroutine("CheckTimer");
    }

    // 获取信息后链接对应的game进行登陆 第二步
    public void LoginGame(string serverIp, Int32 serverPort, Action<SCLoginTown_0x3000> _onResult3000)
    {
        // Login step two: switches from the current connection to the given game server. The login
        // request goes out when it connects, and res3000 hands the reply to the callback.
        Debuger._i("LoginGame " + serverIp + " " + serverPort);

        onResult3000 = _onResult3000;


        // The old socket is closed first. connectedHandler is swapped for connectedHandlerGame
        // before Connect, so the new connection sends the login request instead of a version
        // request.
        ProtocolProxy.Instance.DisConnectSocket(true, true);

        ProtocolProxy.Instance.connectedHandler -= connectedHandler;
        ProtocolProxy.Instance.connectedHandler += connectedHandlerGame;
        ProtocolProxy.Instance.IsLoginServer = false;
        ProtocolProxy.Instance.Connect(serverIp, serverPort);

        CreateLoadingBox();
        StartCoroutine("CheckTimer");
    }

    /// <summary>
    /// Sends the login with the next local midnight and the next Monday midnight, based on
    /// RecordDatas' current time.
    /// </summary>
    void connectedHandlerGame(bool connected)
    {
        if (connected)
        {
            Debuger._i("connectedHandlerGame and send3000");

            CSLoginTown_0x3000 cs = new CSLoginTown_0x3000();
            cs.userID = userid;
            cs.account = account;

            var cd = ValmeVia.Framework.RecordDatas.S.GetCurrentTime();
            DateTime cdd = new DateTime(cd.Year, cd.Month, cd.Day).AddDays(1);

            // Days until next Monday. Wednesday is 3, so 8 − 3 = 5. Sunday gives 1. Monday gives 8
            // − 1 = 7, so the result is the following Monday, never today.
            int days = cd.DayOfWeek == DayOfWeek.Sunday ? 1 : 8 - (int)cd.DayOfWeek;
            DateTime cwd = new DateTime(cd.Year, cd.Month, cd.Day).AddDays(days);

            // RecordDatas converts each date to its time value, which is then truncated to uint
            // for the message.
            cs.dayEndTime = (uint)ValmeVia.Framework.RecordDatas.S.GetUintTime(cdd);
            cs.weekEndTime = (uint)ValmeVia.Framework.RecordDatas.S.GetUintTime(cwd);

            ProtocolProxy.Instance.SendProtocol(cs);
        }
    }

    // 角色等级up
    public void Send3001(int roleId, Action<SCRoleLevelUp_0x3001> _onResult3001)
    {
        // Request methods from here mostly share one shape: overwrite the reply slot, send, show
        // the box and start CheckTimer. The matching handler undoes the last two.
        onResult3001 = _onResult3001;

        CSRoleLevelUp_0x3001 cs = new CSRoleLevelUp_0x3001();
        cs.roleID = (uint)roleId;
        ProtocolProxy.Instance.SendProtocol(cs);

        CreateLoadingBox();
        StartCoroutine("CheckTimer");
    }

    // 战斗结束
    public void Send3002(int AICupNum, bool win, int adveNum, int killRoleNum, int headShot, int gameMode, int comboNums, int aliveRoleNum, int conComboNums, int comboGolds, bool draw, Action<SCBattleEnd_0x3002> _onResult3002)
    {
        // Counts are cast from int to uint. In an unchecked context a negative value wraps, so -1
        // becomes 4294967295.
        onResult3002 = _onResult3002;

        CSBattleEnd_0x3002 cs = new CSBattleEnd_0x3002();
        cs.AICupNum = (uint)AICupNum;
        cs.win = win;
        cs.adveNum = (uint)adveNum;
        cs.killRoleNum = (uint)killRoleNum;
        cs.headShot = (uint)headShot;
        cs.gameMode = (uint)gameMode;
        cs.comboNums = (uint)comboNums;
        cs.aliveRoleNum = (uint)aliveRoleNum;
        cs.comboGolds = (uint)comboGolds;
        cs.conComboNums = (uint)conComboNums;
        cs.draw = draw;

        ProtocolProxy.Instance.SendProtocol(cs);

        CreateLoadingBox();
        StartCoroutine("CheckTimer");
    }

    // 修改编组
    public void Send3003(CSSetRoleGroup_0x3003 cs, Action<SCSetRoleGroup_0x3003> _onResult3003)
    {
        onResult3003 = _onResult3003;
        ProtocolProxy.Instance.SendProtocol(cs);

        CreateLoadingBox();
        StartCoroutine("CheckTimer");
    }

    /// <summary>
    /// 升级/道具道换
    /// </summary>
    /// <param name="cs"></param>
    public void Send3004(CSAddItemAndRole_0x3004 cs)
    {
        // Fire-and-forget: no box and no timer. Any reply reaches the public onResult3004.
        ProtocolProxy.Instance.SendProtocol(cs);
    }

    /// <summary>
    /// 广告播放次数1/2/3 得到不同翻倍的倍数
    /// </summary>
    /// <param name="playAdsCount"></param>
    /// <param name="_onResult3005"></param>
    public void Send3005(int playAdsCount, Action<SCGetBattleGift_0x3005> _onResult3005)
    {
        // The ad play count goes out unchanged as the coefficient.
        onResult3005 = _onResult3005;
        CSGetBattleGift_0x3005 cs = new CSGetBattleGift_0x3005();
        cs.coeff = (uint)playAdsCount;
        ProtocolProxy.Instance.SendProtocol(cs);

        CreateLoadingBox();
        StartCoroutine("CheckTimer");
    }
    /// <summary>
    /// 激活任务（每日任务/每周任务）
    /// </summary>
    /// <param name="totalDayCount"></param>
    /// <param name="_onResult3008"></param>
    public void Send3008(int totalDayCount, Action<SCSetActivity_0x3008> _onResult3008)
    {
        // The id is one more than the day count: 0 gives 1, and 6 gives 7. Both Send3008 overloads
        // share the onResult3008 slot.
        onResult3008 = _onResult3008;

        uint id = (uint)(totalDayCount + 1);
        CSSetActivity_0x3008 cs = new CSSetActivity_0x3008();
        cs.id = id;
        ProtocolProxy.Instance.SendProtocol(cs);

        CreateLoadingBox();
        StartCoroutine("CheckTimer");
    }

    /// <summary>
    /// 激活任务（每日任务/每周任务/新手任务）
    /// </summary>
    /// <param name="key"></param>
    /// <param name="_onResult3008"></param>
    public void Send3008(KnifeKeyProto.Key key, Action<SCSetActivity_0x3008> _onResult3008)
    {
        Debuger._i("Send3008");
        onResult3008 = _onResult3008;

        // The key's numeric enum value is used directly as the activity id.
        uint id = (uint)key;
        CSSetActivity_0x3008 cs = new CSSetActivity_0x3008();
        cs.id = id;

        ProtocolProxy.Instance.SendProtocol(cs);

        CreateLoadingBox();
        StartCoroutine("CheckTimer");
    }

    /// <summary>
    /// 刷新任务
    /// </summary>
    /// <param name="pos"></param>
    public void Send3009(int pos)
    {
        // No callback parameter; the reply reaches whatever the caller put in the public
        // onResult3009.
        Debuger._i("--------send 3009--------- " + pos);

        CSResetActivity_0x3009 cs = new CSResetActivity_0x3009();
        cs.pos = (uint)pos;
        ProtocolProxy.Instance.SendProtocol(cs);

        CreateLoadingBox();
        StartCoroutine("CheckTimer");
    }

    /// <summary>
    /// 点击领取任务
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="_onResult3010"></param>
    public void Send3010(int pos, Action<SCGetActivityReward_0x3010> _onResult3010)
    {
        Debuger._i("Send3010");
        onResult3010 = _onResult3010;

        CSGetActivityReward_0x3010 cs = new CSGetActivityReward_0x3010();
        cs.pos = (uint)pos;
        ProtocolProxy.Instance.SendProtocol(cs);

        CreateLoadingBox();
        StartCoroutine("CheckTimer");
    }
    /// <summary>
    /// 领取杀敌任务奖励
    /// </summary>
    /// <param name="_onResult3021"></param>
    public void Send3021(Action<SCGetKillPlayerTaskReward_0x3021> _onResult3021)
    {
        Debuger._i("Send3021");
        onResult3021 = _onResult3021;

        CSGetKillPlayerTaskReward_0x3021 cs = new CSGetKillPlayerTaskReward_0x3021();
        ProtocolProxy.Instance.SendProtocol(cs);

        CreateLoadingBox();
        StartCoroutine("CheckTimer");
    }

    /// <summary>
    /// 周随机任务领取奖励翻倍  只有在游戏一开始出现的那个任务奖励翻倍才可以这么请求
    /// </summary>
    /// <param name="_onResult3013"></param>
    /// <param name="adNum"></param>
    public void Send3013(int adNum, Action<SCAddCountDownTaskRandReward_0x3013> _onResult3013)
    {
        Debuger._i("Send3013");
        onResult3013 = _onResult3013;

        CSAddCountDownTaskRandReward_0x3013 cs = new CSAddCountDownTaskRandReward_0x3013();
        cs.coeff = (uint)adNum;
        ProtocolProxy.Instance.SendProtocol(cs);

        CreateLoadingBox();
        StartCoroutine("CheckTimer");
    }

    /// <summary>
    /// 角色任务领取奖励翻倍  每日任务和每周任务奖励翻倍
    /// </summary>
    /// <param name="_onResult3014"></param>
    /// <param name="adNum"></param>
    public void Send3014(int adNum, Action<SCAddActivityReward_0x3014> _onResult3014)
    {
        onResult3014 = _onResult3014;

        CSAddActivityReward_0x3014 cs = new CSAddActivityReward_0x3014();
        cs.coeff = (uint)adNum;
        ProtocolProxy.Instance.SendProtocol(cs);

        CreateLoadingBox();
        StartCoroutine("CheckTimer");
    }

    /// <summary>
    /// Used by the heartbeat loop, with no box or timer. The double times are truncated toward
    /// zero, so 1.7 becomes 1.
    /// </summary>
    public void Send3015(double dayEndTime, double weekEndTime)
    {
        CSHeartBeat_0x3015 cs = new CSHeartBeat_0x3015();
        cs.dayEndTime = (uint)dayEndTime;
        cs.weekEndTime = (uint)weekEndTime;

        ProtocolProxy.Instance.SendProtocol(cs);
    }

    /// <summary>
    /// 为角色加广告进度
    /// </summary>
    /// <param name="addNum"></param>
    public void Send3016(int addNum)
    {
        // No reply slot, box or timer is set up for this request.
        CSAddAdveNum_0x3016 cs = new CSAddAdveNum_0x3016();
        cs.addNum = (uint)addNum;
        ProtocolProxy.Instance.SendProtocol(cs);
    }

    /// <summary>
    /// 通过广告解锁某个角色
    /// </summary>
    /// <param name="roleId"></param>
    public void Send3017(int roleId)
    {
        // Sent without a reply slot, box or timer.
        CSUnlockPlayerByAdve_0x3017 cs = new CSUnlockPlayerByAdve_0x3017();
        cs.roleID = (uint)roleId;
        ProtocolProxy.Instance.SendProtocol(cs);
    }

    /// <summary>
    /// 通过广告赠送金币
    /// </summary>
    /// <param name="_onResult3018"></param>
    public void Send3018(Action<SCGetGoldByAdve_0x3018> _onResult3018)
    {
        onResult3018 = _onResult3018;

        CSGetGoldByAdve_0x3018 cs = new CSGetGoldByAdve_0x3018();
        ProtocolProxy.Instance.SendProtocol(cs);

        CreateLoadingBox();
        StartCoroutine("CheckTimer");
    }

    /// <summary>
    /// Reads the PlayerPrefs device id directly, not the account field that Send201 sets.
    /// </summary>
    public void Send3019(Action<SCDeleteDeviceBindPlayer_0x3019> _onResult3019)
    {
        onResult3019 = _onResult3019;

        CSDeleteDeviceBindPlayer_0x3019 cs = new CSDeleteDeviceBindPlayer_0x3019();
        cs.account = UnityEngine.PlayerPrefs.GetString("deviceUniqueIdentifier");
        ProtocolProxy.Instance.SendProtocol(cs);

        CreateLoadingBox();
        StartCoroutine("CheckTimer");
    }

    /// <summary>
    /// Sends a fixed key and value with no box or timer.
    /// </summary>
    public void Send3020()
    {
        CSClientSetKeyValue_0x3020 cs = new CSClientSetKeyValue_0x3020();
        cs.value = 1;
        cs.key = 10101;
        ProtocolProxy.Instance.SendProtocol(cs);
    }

    /// <summary>
    /// 领取特殊模式礼包
    /// </summary>
    /// <param name="modeId"></param>
    /// <param name="_onResult3022"></param>
    public void Send3022(int modeId, Action<SCGetSpecailModeGift_0x3022> _onResult3022)
    {
        // The mode id is cast to uint. res3022 ends the wait and delivers the reply.
        onResult3022 = _onResult3022;

        CSGetSpecailModeGift_0x3022 cs = new CSGetSpecailModeGift_0x3022();
        cs.modeID = (uint)modeId;
        ProtocolProxy.Instance.SendProtocol(cs);

        CreateLoadingBox();
        StartCoroutine("CheckTimer");
    }

    /// <summary>
    /// All three ints are cast to uint. res3023 clears the box and timer.
    /// </summary>
    public void Send3023(int modeId, int id, int adveNum, Action<SCGetSpecailModeReward_0x3023> _onResult3023)
    {
        Debuger._i("send3023");
        onResult3023 = _onResult3023;

        CSGetSpecailModeReward_0x3023 cs = new CSGetSpecailModeReward_0x3023();
        cs.modeId = (uint)modeId;
        cs.id = (uint)id;
        cs.adveNum = (uint)adveNum;
        ProtocolProxy.Instance.SendProtocol(cs);

        CreateLoadingBox();
        StartCoroutine("CheckTimer");
    }

    /// <summary>
    /// The coefficient goes out as uint, and res3024 returns the doubled-reward reply.
    /// </summary>
    public void Send3024(int coeff, Action<SCGetSpecailModeDoubleReward_0x3024> _onResult3024)
    {
        Debuger._i("send3024 " + coeff);
        onResult3024 = _onResult3024;

        CSGetSpecailModeDoubleReward_0x3024 cs = new CSGetSpecailModeDoubleReward_0x3024();
        cs.coeff = (uint)coeff;
        ProtocolProxy.Instance.SendProtocol(cs);

        CreateLoadingBox();
        StartCoroutine("CheckTimer");
    }

    /// <summary>
    /// The reply's configs are loaded in res3025 before this callback runs.
    /// </summary>
    public void Send3025(Action<SCGetClientGameConfig_0x3025> _onResult3025)
    {
        Debuger._i("send3025");
        onResult3025 = _onResult3025;

        CSGetClientGameConfig_0x3025 cs = new CSGetClientGameConfig_0x3025();
        ProtocolProxy.Instance.SendProtocol(cs);

        CreateLoadingBox();
        StartCoroutine("CheckTimer");
    }

    #endregion
}
