/*
 * Runs the tutorial for a guided fight. It listens for fight start, weapon ready, throw and
 * mole-hit events, opens one-time speech prompts, and draws a dotted aim line with a looping hand
 * gesture. Dismissing a prompt dispatches "close_say", which this component also receives to show
 * the hand and, after prompt 1, set up the aim. Hit and ready counters decide whether the first or
 * the second throw missed. Listeners are registered only when GameManager.S.needGuide is set.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GuideTip : MonoBehaviour
{
    public List<Transform> points;
    public Transform hand;
    private float power = 640;
    private Vector3 startp;
    private Vector3 helpStartP;
    private Vector3 endp;
    private float angle = 0;
    private bool secondThrow = false;
    private Vector3 dir;
    private Transform PathPoint;
    public Transform man_say_root;
    public Transform bg;
    public Transform bg_mask;
    public Transform tra_points;
    /// <summary>
    /// Indexed by say id and marks prompts already shown, so each appears at most once; ids must
    /// stay below 4, matching the text table in showSay.
    /// </summary>
    public bool[] onceSay = new bool[4];
    public Text txt_say;
    public int say_id;
    public int weaponReadyNum = 0;
    public int moleHitedNum = 0;
    public bool firstHitMole = false;
    public bool secondHitMole = false;

    private void Start()
    {
        if (GameManager.S.needGuide)
        {
            PathPoint = transform.parent.Find("PathPoint");
            EventManager.S.addEventListener("guide_hit_mole", moleHited);
            EventManager.S.addEventListener("KEY_START_FIGHT", startFight);
            EventManager.S.addEventListener("close_say", closeSay);
            EventManager.S.addEventListener("KEY_WEAPON_READY", weaponReady);
            EventManager.S.addEventListener("KEY_WEAPON_THROW", weaponThrow);
            EventTriggerListener.Get(man_say_root.gameObject).onClick = clickBG;

            PPManager.SendGAOnce("ga_enter_guide");
        }

        // Runs even without the guide. With the guide, its "close_say" dispatch reaches closeSay
        // and makes the hand visible.
        hideSay();
    }

    private void hideHandAndPoint()
    {
        tra_points.gameObject.SetActive(false);
        hand.gameObject.SetActive(false);
    }

    private void showHandAndPoint()
    {
        tra_points.gameObject.SetActive(true);
    }

    private void weaponThrow(string str, object obj)
    {
        hand.gameObject.SetActive(false);
        hand.localPosition = startp;
        hand.localEulerAngles = new Vector3(0, 0, -angle + 90);
        hand.DOKill();
    }

    private void weaponReady(string str, object obj)
    {
        // Before any hit the counter is reset each time. After the first hit it reaches 1 for the
        // reload that follows that hit, and reaches 2 only when another ready arrives without a
        // second hit; that case is treated as a second miss.
        weaponReadyNum++;
        if (!firstHitMole)
        {
            print("第一次没打中");
            showHandAndPoint();
            showSay(2);
            weaponReadyNum = 0;
        }
        else if (moleHitedNum == 1)
        {
            print("武器准备好了 weaponReadyNum:" + weaponReadyNum + ":" + moleHitedNum);
            if (weaponReadyNum > moleHitedNum)
            {
                print("第二次没打中");
                // Makes initAngle use the flatter 30° and power 300 aim.
                secondThrow = true;
                initAngle();
                showHandAndPoint();
                showSay(3);
            }
        }
        else if (secondHitMole)
        {
            print("都打中");
        }
    }

    private void showSay(int _say_id, bool mask = true)
    {
        if (onceSay[_say_id]) return;
        onceSay[_say_id] = true;
        if (_say_id >= 2)
        {
            GameManager.S.notShowGuide = false;
        }
        PPManager.SendGAOnce("ga_guide_show_say_" + _say_id);
        say_id = _say_id;
        bg.gameObject.SetActive(!mask);
        bg_mask.gameObject.SetActive(mask);
        man_say_root.gameObject.SetActive(true);
        EventManager.S.dispatchEvent("open_say", say_id.ToString(), null);

        // Maps a say id to the language id passed to GetLanguageByID.
        int[] txts = { 0, 104, 105, 106 };

        txt_say.text = DataManager.S.GetLanguageByID(txts[say_id]);
    }

    private void closeSay(string str, object obj)
    {
        // Only closing prompt 1 builds the aim line and starts the hand loop; the dots stay hidden
        // until showHandAndPoint.
        if (str == "1")
        {
            initAngle();
            tra_points.gameObject.SetActive(false);
        }
        hand.gameObject.SetActive(true);
    }

    private void hideSay()
    {
        man_say_root.gameObject.SetActive(false);
        EventManager.S.dispatchEvent("close_say", say_id.ToString(), null);
        //对话框点击统计
        PPManager.SendGAOnce("ga_guide_click_say_" + say_id);
    }

    private void clickBG(GameObject go)
    {
        hideSay();
    }

    private void OnDestroy()
    {
        EventManager.S.removeEventListener("guide_hit_mole", moleHited);
        EventManager.S.removeEventListener("KEY_START_FIGHT", startFight);
        EventManager.S.removeEventListener("close_say", closeSay);
        EventManager.S.removeEventListener("KEY_WEAPON_READY", weaponReady);
        EventManager.S.removeEventListener("KEY_WEAPON_THROW", weaponThrow);
    }

    private void startFight(string str, object obj)
    {
        if (GameManager.S.needGuide)
        {
            showSay(1, false);
            // These positions must be set before initpoint runs, since the dots and the hand are
            // both placed relative to them.
            startp = new Vector3(500, 300, 0);
            helpStartP = new Vector3(208, 220, 0);
        }
    }

    private void initAngle()
    {
        // Drops a pending hand loop so that restarting it does not stack Invoke calls.
        CancelInvoke("moveHand");
        if (GameManager.S.needGuide)
        {
            angle = 45;
            power = 400;
            if (secondThrow)
            {
                angle = 30;
                power = 300;
            }
            initpoint();
        }
    }

    private void moleHited(string str, object obj)
    {
        if (GameManager.S.needGuide)
        {
            moleHitedNum++;
            hideHandAndPoint();
            if (!firstHitMole)
            {
                firstHitMole = true;
                print("第一次打中mole");
            }
            else if (!secondHitMole)
            {
                secondHitMole = true;
                print("第2次打中mole");
            }
        }
    }

    private void initpoint()
    {
        // Unit direction measured from the y axis toward x: angle 45 gives about (0.707, 0.707),
        // and angle 30 gives (0.5, 0.866).
        dir = new Vector3(Mathf.Sin(angle * Mathf.PI / 180), Mathf.Cos(angle * Mathf.PI / 180), 0);
        for (int i = 0; i < 7; i++)
        {
            Transform ta = points[i];
            // Seven dots are spaced power/7 apart from helpStartP. With power 400 the step is
            // about 57.1, so dot 6 sits about 342.9 along dir; points needs at least seven
            // entries.
            ta.localPosition = helpStartP + i * (dir) * power / 7;
            ta.localScale = Vector3.one * 0.8f;
        }
        points[6].localEulerAngles = new Vector3(0, 0, -angle);
        points[6].localScale = Vector3.one;
        moveHand();
    }

    private void moveHand()
    {
        hand.localPosition = startp;
        hand.localEulerAngles = new Vector3(0, 0, -angle + 90);
        hand.DOKill();
        // The hand slides the same six steps from startp over 0.6 s, waits 1 s, then repeats by
        // name via Invoke. initAngle cancels the pending call, and DOKill drops the running tween.
        hand.DOLocalMove(startp + 6 * (dir) * power / 7, 0.6f).OnComplete(() =>
        {
            Invoke("moveHand", 1);
        });
    }
}
