/*
 * Drives the match loading screen: doors close around a VS badge, opponent portraits spin as
 * scrolling textures and are revealed one by one, then the doors open and the fight panel is
 * pushed. GenerateAI or ResetPlayerID fill the id lists and icons. ZoomVs starts a chain of tween
 * callbacks, coroutines and Invoke calls by method name: LoadResCache, FindIconNext, FindIconOver,
 * MoveOut, EnterGame. The id lists are finally dispatched with "enterStart".
 */
using System.Collections;
using System.Collections.Generic;
using ValmeVia.Framework;
using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework.PropertySet;
using ValmeVia.Framework.Res;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PanelLoadingCtrl : MonoBehaviour
{
    private PanelLoadingView view;

    [SerializeField]
    [Header("Widget")]
	private RawImage _leftDoor;

    [SerializeField]
    private RawImage _rightDoor;

    [SerializeField]
    private Transform _vsImg;

    [SerializeField]
    private GamePlayerC _playerInfo;
    [SerializeField]
    private GamePlayerC _playerAIInfo;

    [SerializeField]
    private MeshRenderer _flower;

    /// <summary>
    /// Divides the flower texture's scroll speed: 3 gives one third of a texture unit per second.
    /// </summary>
    public int _flowerSp = 3;

    [SerializeField]
    private DOTweenPath _leftPath;
    [SerializeField]
    private DOTweenPath _rightPath;

    [SerializeField]
    private Text nicknameTxt;

    private Dictionary<int, Sprite> _iconList;
    private float _time; 
    private float _timeRoll;
    private List<int> _playerIds;
    private List<int> _playerMyIds;
    private int _firstId;
    private int _firstIdAi;
    private bool _isAi = true;
    /// <summary>
    /// Reset replays the door paths only when this is false; OnEnable and ZoomVs clear it.
    /// </summary>
    private bool isFirst = true;

    public List<MeshRenderer> iconRolls;
    public Transform aicards;
    public Transform mycards;

    private int showIndex;

    private void Awake()
    {
        if (view == null)
        {
            view = GetComponent<PanelLoadingView>();
        }
        view.SetCtrl(this);
        isFirst = true;
    }

    private void OnEnable()
    {
        DG.Tweening.ShortcutExtensions46.DOFade(GetComponent<Image>(), 1, 0.2f);
        _flower.gameObject.SetActive(true);
        InitData();
        isFirst = false;
        ShowNickname();
    }

    private void OnDisable()
    {
        // Keeping the path tweens alive lets Reset call DORestart on them when the panel opens
        // again.
        _leftPath.autoKill = false;
        _rightPath.autoKill = false;
    }

    private void Update()
    {
        // Offsets grow without bound: the flower scrolls at 1/_flowerSp and the roll icons at 10
        // units per second. sharedMaterial changes every renderer that uses the same material.
        _time += Time.deltaTime/_flowerSp;
        _timeRoll += Time.deltaTime*10;
        if (_flower.gameObject.activeSelf)
        {
            _flower.sharedMaterial.SetTextureOffset("_MainTex", Vector3.down * _time);
        }
        for (int i = 0; i < iconRolls.Count; i++)
        {
            iconRolls[i].sharedMaterial.SetTextureOffset("_MainTex", Vector3.down * _timeRoll);
        }
    }

    private void OnDestroy()
    {
        try
        {
            if (_iconList != null && _iconList.Count > 0)
            {
                var keys = _iconList.Keys;
                foreach (var key in keys)
                {
                    var value = _iconList[key];
                    value = null;
                    _iconList.Remove(key);
                }
                _iconList = null;
            }
        }
        catch (System.Exception)
        {
            Debugger.Debuger._i("加载退出数据清理");
        }
    }

    public void GenerateAI()
    {
        // Precondition: the stall for the current cup count lists at least three role ids. The
        // copy is reversed, and each pick is removed, so the three draws take different entries;
        // duplicate ids in the stall could still repeat.
        StallProperty prop = DataManager.S.GetMatchStall(RecordDatas.S.GetCupNum());
        List<int> temp = new List<int>();
        for (int i = prop.roleIds.Count - 1; i >= 0; i--)
        {
            temp.Add(prop.roleIds[i]);
        }
        if (_playerIds == null)
        {
            _playerIds = new List<int>();
        }
        _playerIds.Clear();
        int firstRoleId = temp[Random.Range(0, temp.Count)];
        _playerIds.Add(firstRoleId);
        temp.Remove(firstRoleId);
        int secondRoleId = temp[Random.Range(0, temp.Count)];
        _playerIds.Add(secondRoleId);
        temp.Remove(secondRoleId);
        int thirdRoleId = temp[Random.Range(0, temp.Count)];
        _playerIds.Add(thirdRoleId);
        temp.Remove(thirdRoleId);
        temp.Clear();
        temp = null;
        if (GameManager.S.gamemode == GameMode.PVP)
        {
            if (GameManager.S.needGuide)
            {
                // The guided PVP match uses a fixed two-opponent list instead of the random draw.
                _playerIds = new List<int>() { 1004, 1001 };
                ResetPlayerID(true, _playerIds);
            }
            else
            {
                ResetPlayerID(true, _playerIds);
            }
        }
        else
        {
            ResetPlayerID(true, _playerIds);
        }
        if (GameManager.S.gamemode == GameMode.DianJu)
        {
            // Removing index 1 twice drops the second and third ids, so DianJu keeps only the
            // first drawn id.
            _playerIds.RemoveAt(1);
            _playerIds.RemoveAt(1);
            ResetPlayerID(true,_playerIds);
        }
    }

    private void InitData()
    {
        _leftDoor.rectTransform.anchoredPosition = Vector2.left * 833;
        _rightDoor.rectTransform.anchoredPosition = Vector2.right * 833;

        // Each spinning roll is parked over an opponent portrait slot, and the slot stays hidden
        // until FindIconNext reveals it; this needs three of each.
        for (int i = 0; i < 3; i++)
        {
            iconRolls[i].transform.position = _playerAIInfo.icons[i].transform.parent.position;
            _playerAIInfo.icons[i].transform.parent.gameObject.SetActive(false);
        }

        _playerAIInfo.name.text = string.Empty;

        _flower.gameObject.SetActive(false);
        // The badge starts nearly invisible so that ZoomVs can grow it to full size.
        _vsImg.transform.localScale = Vector3.one * 0.01f;
    }

    private void ShowNickname()
    {
        nicknameTxt.text = RecordDatas.S.GetNickname();
    }

    public void ResetPlayerID(bool isAi, List<int> ids)
    {
        GamePlayerC playerInfo = isAi ? _playerAIInfo : _playerInfo;
        try
        {
            if (_iconList == null)
            {
                _iconList = new Dictionary<int, Sprite>();
            }

            if (!isAi)
            {
                _playerMyIds = ids;
                // Shifts the card row by 80 per unused slot: 2 ids give 80 and 1 id gives 160. The
                // AI branch measures _playerIds rather than ids.
                mycards.localPosition = new Vector3((3 - _playerMyIds.Count) * 80, 0, 0);
            }
            else
            {
                aicards.localPosition = new Vector3((3 - _playerIds.Count) * 80, 0, 0);
            }
            if (ids != null && ids.Count >= 1)
            {
                int _num = ids.Count;
                for (int i = 0; i < 3; i++)
                {
                    // Of the three slots, the first ids.Count are shown and the rest hidden; for
                    // the opponent, the spinning rolls follow the same pattern.
                    bool active = i < _num;
                    playerInfo.icons[i].transform.parent.gameObject.SetActive(active);
                    if (isAi)
                    {
                        iconRolls[i].gameObject.SetActive(active);
                    }
                }

                for (int i = 0; i < _num; i++)
                {
                    string path = DataManager._playerPropertyList[ids[i]].headImgPath;
                    string iconKey = "sprite_icon" + path;
                    // The sprite is cached under a key built from its image path. The slot's
                    // previous key is released before the new sprite and key are stored, and a
                    // failed load leaves the old icon in place.
                    Sprite sprite = (Sprite)ResourceManager.S.GetNewResources(iconKey, path);
                    if (sprite != null)
                    {
                        // 先清除之前的数据
                        ResourceManager.S.DeleteResources<Image>(playerInfo.iconKey[i], playerInfo.icons[i], false);
                        playerInfo.icons[i].sprite = sprite;
                        playerInfo.iconKey[i] = iconKey;
                    }
                }
            }

            if (isAi)
            {
                // Each side's first id is later used by LoadResCache for caching. Any exception in
                // this method, such as from an empty list, is only logged.
                _firstIdAi = ids[0];
            }
            else
            {
                _firstId = ids[0];
            }

        }
        catch (System.Exception)
        {
            Debugger.Debuger._e("loading角色id 报错!");
        }
    }

    public void Reset()
    {
        InitData();
        if (!isFirst)
        {
            _leftPath.autoPlay = true;
            _rightPath.autoPlay = true;
            _leftPath.DORestart();
            _rightPath.DORestart();
        }
    }

    private IEnumerator CreatePlayerSCortinue(int[] playerID)
    {
        yield return new WaitForSeconds(0.1f);
        ResourceManager.S._cachePlayer = GameManager.S.CachePlayers(playerID);
        yield return null;
    }

    private IEnumerator CreatePlayerCortinue(int playerID)
    {
        yield return new WaitForSeconds(0.1f);
        PlayerProperty prop = DataManager._playerPropertyList[playerID];
        // 角色个物体缓存
        Object player = (Object)ResourceManager.S.GetNewResources("gameObject_" + playerID, prop.prefabPath);
        yield return new WaitForSeconds(0.02f);

        GameManager.S.GetWeapon(prop.weaponId);
        yield return new WaitForSeconds(0.02f);

        GameObject obj = Instantiate(player) as GameObject;
        obj.SetActive(false);
        yield return null;
    }

    public void ZoomVs()
    {
        isFirst = false;
        // Once the badge reaches full size after 0.3 s, resource loading and the portrait reveal
        // begin.
        _vsImg.DOScale(Vector3.one, 0.3f).OnComplete(delegate
        {
            this.FindIcon1();
            StartCoroutine(LoadResCache());

            _vsImg.DOKill();
        });
        _flower.gameObject.SetActive(true);
        // The doors close from ±833 to ±732 in 0.2 s while the badge grows.
        _leftDoor.transform.DOLocalMoveX(-732, 0.2f).SetEase(Ease.InOutBack);
        _rightDoor.transform.DOLocalMoveX(732, 0.2f).SetEase(Ease.InOutBack);
    }

    private void FindIcon1()
    {
    }

    private IEnumerator LoadResCache()
    {
        showIndex = 0;
        MapManager.S.LoadMap();
        yield return new WaitForSeconds(0.05f);

        int[] firstids = new int[2] { _firstId, _firstIdAi };

        Coroutine coroutine = StartCoroutine(CreatePlayerSCortinue(firstids));
        yield return null;
        // The reveal starts after a random pause of 0.5 to 2 s.
        Invoke("FindIconNext", UnityEngine.Random.Range(0.5f, 2f));
    }

    private void FindIconNext()
    {
        _playerAIInfo.icons[showIndex].transform.parent.gameObject.SetActive(true);
        iconRolls[showIndex].gameObject.SetActive(false);
        if (showIndex == 0)
        {
            AudioManager.S.PlayAudio("audio_UI_fightBeforeTurnAround", 0);
        }
        showIndex++;
        // With three ids, slots appear at 0, 0.1 and 0.2 s, and FindIconOver follows 0.1 s later.
        if (showIndex < _playerIds.Count)
        {
            Invoke("FindIconNext", 0.1f);
        }
        else
        {
            Invoke("FindIconOver", 0.1f);
        }
    }

    private void FindIconOver()
    {
        if (_isAi)
        {
            // _isAi starts true and is not changed in this class, so a random name from
            // Player100000 to Player9999999 is shown.
            _playerAIInfo.name.text = "Player" + UnityEngine.Random.Range(100000, 10000000);
        }
        Invoke("MoveOut", 0.5f);
    }

    private void MoveOut()
    {
        _vsImg.DOScale(Vector3.zero, 0.3f);
        _leftDoor.transform.DOLocalMoveX(-1500, 0.2f).SetEase(Ease.InOutBack);
        _rightDoor.transform.DOLocalMoveX(1500, 0.2f).SetEase(Ease.InOutBack);
        DG.Tweening.ShortcutExtensions46.DOFade(GetComponent<Image>(), 0, 0.2f);
        _flower.gameObject.SetActive(false);
        StartCoroutine(EnterGame());
    }

    private IEnumerator EnterGame()
    {
        yield return new WaitForSeconds(0.3f);
        UIManager.S.PushPanel(UIPanelType.GameRunPanel, true, false);
        // Carries the player's and the opponent's id lists to "enterStart" listeners.
        TwoList obj = new TwoList(_playerMyIds, _playerIds);
        EventManager.S.dispatchEvent("enterStart", null, obj);
        yield return null;
    }
}
