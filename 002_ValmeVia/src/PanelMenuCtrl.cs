/*
 * Drives the startup menu: it picks a game server, checks the client version, fetches the town
 * server address, animates a loading bar and then shows the login button. Start either reuses the
 * address saved in PlayerPrefs or pings each candidate in turn and saves the fastest. connectGame
 * asks for the version, and the reply may show an update box or go straight to GetAccount.
 * GetAccount stores serverIp and serverPort and sets finishLoadingAccount, which Update waits on
 * before filling the bar and calling showEnterBtn. The online start buttons log in with the stored
 * address, then send a heartbeat and a config request before opening the next panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using KnifeLogin;
using KnifeClientProto;
using System;
using DG.Tweening;
using Debugger;
using ValmeVia.Framework;
using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework.PropertySet;
using UnityEngine.UI;
using UnityEngine.Networking;

public class PanelMenuCtrl : MonoBehaviour
{
	private PanelMenuView view;
	[SerializeField]
	private GameObject _btnStartSingle;
	[SerializeField]
	private GameObject _btnStartNetIn;
	[SerializeField]
	private GameObject _btnStartNetOut;
	public Image bar;
	public Transform sword;
	public Transform title;
	private float loadingBfb;    // 加载进度条 
	private bool loadingSucc;    // 加载完成
	private VersionObject vo;    // 版本配置类
	private string currentVersion = "1.0.0";// 当前版本号
	private bool sameVersion = true;// 判断版本是否一致
	private string serverIp;
	private int serverPort;
	private bool finishLoadingAccount;
	/// <summary>
	/// Point where the loading bar stalls until the account reply arrives; set once in Start to a
	/// value between 0.7 and 0.9.
	/// </summary>
	private float randomAccountValue;

	#region 测试ping IP
	private string[] ips = new string[] { "203.0.113.10","203.0.113.11"};
	/// <summary>
	/// One slot per entry in ips, filled by pingIP in the same order.
	/// </summary>
	private int[] ping_times = new int[2];
	private int ip_index =0;
	#endregion
	void Start()
	{
		view = this.GetComponent<PanelMenuView>();
		EventTriggerListener.Get(_btnStartSingle).onClick = ClickStartSingle;
		EventTriggerListener.Get(_btnStartNetIn).onClick  = ClickStartNetIn;
		EventTriggerListener.Get(_btnStartNetOut).onClick = ClickStartNetOut;

		randomAccountValue = UnityEngine.Random.Range(0.7f, 0.9f);
		// The bar starts half full, so Update only animates the upper half.
		loadingBfb = 0.5f;
		StartCoroutine(CachePanels());
		AudioManager.S.PlayBgMusic("bg_gameLobby", true);

		#region 开启PING查询线程
		GameObject go = new GameObject("UnityPing");
		GameObject.DontDestroyOnLoad(go);
		go.AddComponent<PingTool>();
		#endregion

		// An empty saved value means no server was chosen on an earlier run, so every candidate is
		// pinged first.
		string contect_ip = PlayerPrefs.GetString("prev_contect_ip");
		if (contect_ip == string.Empty)
		{
			pingIP();
		}
		else
		{
			connectGame(contect_ip);
		}
	}
	private void connectGame(string ip)
	{
		// On a timeout the same connect request is retried; the handler is added with += and is
		// cleared in OnGetVersion.
		ProtoManager.Instance.onTimeOut += () =>
		{
			ProtoManager.Instance.ConnectGame(ip, OnGetVersion);
			return;
		};
		ProtoManager.Instance.ConnectGame(ip, OnGetVersion);
	}
	private void pingIP()
	{
		// Pings run one at a time: each callback records its time, advances ip_index and recurses,
		// and getFastIP runs after the last one.
		if (ip_index < ips.Length)
		{
			PingTool.S.CreatePing(ips[ip_index], (int time) =>
			{
				ping_times[ip_index] = time;
				ip_index++;
				pingIP();
			});
		}
		else
		{
			getFastIP();
		}
	}
	private void getFastIP()
	{
		int fastIndex = 0;

		// Keeps the first index on ties, e.g. times {40, 40} pick index 0 and {60, 35} pick index
		// 1.
		for (int i = 1; i < ping_times.Length; i++)
		{
			if (ping_times[fastIndex] > ping_times[i])
			{
				fastIndex = i;
			}
		}
		print("fast ip=" + ips[fastIndex] + " time=" + ping_times[fastIndex]);

		// Saved so the next launch skips pinging and connects directly.
		PlayerPrefs.SetString("prev_contect_ip", ips[fastIndex]);
		connectGame(ips[fastIndex]);
	}
	void OnGetVersion(SCGetClinetVersion_0x203 sc)
	{
		// The version reply has arrived, so the connect retry is dropped before GetAccount's own
		// retry may be added.
		ProtoManager.Instance.onTimeOut = null;
		Debuger._i("version: " + sc.version + "  localversion: " + Application.version);
		Debuger._i("needUpdate: " + sc.needUpdate);
		Debuger._i("address: " + sc.address);
		RecordDatas.S.SetServerTime(sc.serverTime);

		// Any difference from the server version shows a box: with needUpdate 1 the single
		// button's only action opens sc.address, otherwise a second button continues to
		// GetAccount.
		if (!Application.version.Equals(sc.version))
		{
			if(sc.needUpdate == 1){
				MessageBox messageBox = new MessageBox();
				messageBox.CreateOneButtonBox(1004, 305, () => {
					Application.OpenURL(sc.address);
				});
			}
			else{
				MessageBox messageBox = new MessageBox();
				messageBox.CreateTwoButtonBox(1004, 306, () => {
					Application.OpenURL(sc.address);
				}, () => {
					ProtoManager.Instance.onTimeOut += GetAccount;
					GetAccount();
				});
			}
		}
		else
		{
			ProtoManager.Instance.onTimeOut += GetAccount;
			GetAccount();
		}
	}

	private void GetAccount(){
		// The reply clears the timeout retry, supplies the address used by the online start
		// buttons and lets Update fill the bar past randomAccountValue.
		ProtoManager.Instance.Send201((SCGetTownServerInfo_0x0202 sc) => {
			ProtoManager.Instance.onTimeOut = null;
			serverIp = sc.server_ip;
			serverPort = (int)sc.server_port;
			finishLoadingAccount = true;
		});
	}

	/// <summary>
	/// 版本控制
	/// </summary>
	void loadVersion()
	{
		StartCoroutine(req_ver());// 获取版本配置文件
	}
	IEnumerator req_ver()
	{
		print("++++++++req_ver+++++++++++++++++1+++++++++++++++++++++++++++ UserAreaManager.city_id ++++++++++");
		string ver_url = "http://updates.example/knife/android/ver.txt";
		UnityWebRequest request = UnityWebRequest.Get(ver_url);
		yield return request.Send();
		print(request.isError + "++++++++req_ver+++++++++++++++++1+++++++++++++++++++++++++++ UserAreaManager.responseCode ++++++++++" + request.responseCode);
		if (request.isError)
		{
			Debuger._i(request.error);
		}
		else
		{
			if (request.responseCode == 200)
			{
				string json = request.downloadHandler.text;
				print("++++++++req_ver+++++++++++++++++1+++++++++++++++++++++++++++ UserAreaManager.city_id ++++++++++" + json);
				vo = JsonUtility.FromJson<VersionObject>(json);
				checkVer(vo);
			}
		}
	}

	/// <summary>
	/// 版本控制判断
	/// </summary>
	/// <param name="vo"></param>
	void checkVer(VersionObject vo)
	{
		sameVersion = vo.ver == currentVersion;
		showEnterBtn();
	}
	IEnumerator CachePanels()
	{
		// Waits a frame between pushes, so the menu panel is pushed before the game panel, which
		// is pushed with false.
		yield return 1;
		UIManager.S.PushPanel(UIPanelType.MenuPanel, true);
		yield return 1;
		UIManager.S.PushPanel(UIPanelType.GameRunPanel, false);
		yield return null;
	}
	public void showEnterBtn()
	{
		// Called on each loading frame but only acts on the frame loadingSucc becomes true, since
		// Update returns early afterwards; the button then slides up 200 units from where it sits.
		if (loadingSucc && sameVersion)
		{
			title.transform.DOLocalMoveY(182, 1).SetEase(Ease.OutBack);
			_btnStartNetOut.gameObject.SetActive(true);
            bar.transform.parent.gameObject.SetActive(false);
			_btnStartNetOut.transform.DOLocalMoveY(_btnStartNetOut.transform.localPosition.y+200, 1).SetEase(Ease.OutBack);
        }
	}
	public void Update()
	{
		if (loadingSucc == true)
			return;

		// Stall: the bar stops at randomAccountValue until GetAccount has set
		// finishLoadingAccount.
		if(loadingBfb >= randomAccountValue && finishLoadingAccount == false)
			return;

		// Range(0, 100) yields 0 to 99, so 89 of 100 frames add 0.01; from 0.5 the bar needs about
		// 56 frames to finish.
		if (UnityEngine.Random.Range(0, 100) > 10)
		{
			loadingBfb += 0.01f;
		}
		if (loadingBfb >= 1)
		{
			loadingBfb = 1;
			loadingSucc = true;
		}
        bar.fillAmount = loadingBfb;

        // Maps the fill to an x between -328 and 328, e.g. 0.5 gives 0 and 1 gives 328, so the
        // sword moves with the fill.
        float swordX = loadingBfb * 656 - 328;
        sword.GetComponent<RectTransform>().anchoredPosition = new Vector2(swordX,-270);
        if (loadingBfb > 0.95f)
        {
            sword.gameObject.SetActive(false);
        }
        showEnterBtn();
	}
	void ClickStartNetIn(GameObject btn)
	{
		AudioManager.S.PlayAudio("audio_UI_click", 0);

        ProtoManager.Instance.SetSingleGame(false);
        ProtoManager.Instance.LoginGame(serverIp ,serverPort, (sc) => { LoginSuccess(sc); });

    }
	void ClickStartNetOut(GameObject btn)
	{
		AudioManager.S.PlayAudio("audio_UI_click", 0);

        ProtoManager.Instance.SetSingleGame(false);
        ProtoManager.Instance.LoginGame(serverIp, serverPort, (sc) => { LoginSuccess(sc); });
    }

    void LoginSuccess(SCLoginTown_0x3000 sc)
    {
        AudioManager.S.PlayAudio("audio_UI_clickLoginIn", 0);

        RecordDatas.S.OnLoginSuccess(sc);
        DateTime currDate = RecordDatas.S.GetCurrentTime();
        // Midnight after the current day, sent as dayEndTime.
        DateTime nextDate = new DateTime(currDate.Year, currDate.Month, currDate.Day).AddDays(1);
        Debuger._i("endDayTime " + nextDate);
        Debuger._i("DayOfWeek " + currDate.DayOfWeek);
        DayOfWeek day = currDate.DayOfWeek;
        // Days until next Monday midnight: Sunday gives 1, Monday (1) gives 7, Wednesday (3) gives
        // 5.
        int days = day == DayOfWeek.Sunday ? 1 : 8 - (int)day;
        DateTime weekDate = new DateTime(currDate.Year, currDate.Month, currDate.Day).AddDays(days);
        Debuger._i("endWeekTime " + weekDate);
        uint dayEndTime = (uint)RecordDatas.S.GetUintTime(nextDate);
        uint weekEndTime = (uint)RecordDatas.S.GetUintTime(weekDate);

        ProtoManager.Instance.SendHeartBeat(dayEndTime, weekEndTime);

        // The config request is sent after the heartbeat has been given both end times.
        ProtoManager.Instance.Send3025((sc3025) => { GetConfigSuccess(sc3025); });
    }

	void GetConfigSuccess(SCGetClientGameConfig_0x3025 sc)
	{
		// needGuide sends the player to a PVP loading panel with player id 1001 and generated AI
		// instead of the select panel.
		if(GameManager.S.needGuide){
			GameManager.S.gamemode = GameMode.PVP;
			PanelLoadingView loadingPanel = UIManager.S.PushPanel(UIPanelType.LoadingPanel, true) as PanelLoadingView;
			loadingPanel._ctrl.ResetPlayerID(false, new List<int>{1001});
			loadingPanel._ctrl.GenerateAI();
		}
		else{
			UIManager.S.PushPanel(UIPanelType.PvpSelectPanel, true, true);
		}
	}

	void ClickStartSingle(GameObject btn)
	{
		AudioManager.S.PlayAudio("audio_UI_clickLoginIn", 0);

        // Marks single-player mode and skips login, so serverIp and serverPort are not used on
        // this path.
        ProtoManager.Instance.SetSingleGame(true);
        UIManager.S.PushPanel(UIPanelType.PvpSelectPanel, true,true);
    }

}
