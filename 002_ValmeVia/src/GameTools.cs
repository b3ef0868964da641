/*
 * A scene-wide helper component reached through the lazily created S singleton. It resets
 * transforms, sets layers on whole hierarchies, checks network reachability and runs number
 * scrolls, where a value steps from start toward end by a fixed delta every timeInterval seconds
 * inside a coroutine. Each scroll is a NumberScroll stored in numberScrollList under a unique id.
 * The Start methods add the scroll and launch its coroutine, and PauseNumberScroll and
 * EndNumberScroll find it by id and change its state. The coroutine reads that state on every
 * tick, reports values through the callbacks and removes the entry when it stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debugger;

public class GameTools : MonoBehaviour
{
    /// <summary>
    /// State for one running scroll, shared by reference between the list, its coroutine and the
    /// Pause/End methods. That sharing is how pausing or ending reaches a coroutine that is already
    /// running.
    /// </summary>
    public class NumberScroll
    {
        public string id;

        public float start;
        public float end;
        public float delta;

        public float timeInterval;

        public System.Action<float> onValueChanged;

        public System.Action<float> onFinish;

        /// <summary>
        /// -1： 结束
        /// 0：暂停
        /// 1：正常
        /// </summary>
        public int state;

        /// <summary>
        /// A new scroll starts in state 1 (running), so the coroutine takes its first step without
        /// waiting for a resume.
        /// </summary>
        public NumberScroll(string _id, float _start, float _end, float _delta, float _timeInterval, System.Action<float> _onValueChanged, System.Action<float> _onFinish)
        {
            this.id = _id;
            this.start = _start;
            this.end = _end;
            this.delta = _delta;
            this.timeInterval = _timeInterval;
            this.onValueChanged = _onValueChanged;
            this.onFinish = _onFinish;
            this.state = 1;
        }
    }

    private static GameTools _instance = null;

    /// <summary>
    /// Creates a GameObject named "GameTools" with this component on first access. Later calls
    /// reuse it, and all scrolls run as coroutines on that one object.
    /// </summary>
    public static GameTools S
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject();
                go.name = "GameTools";
                _instance = go.AddComponent<GameTools>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Active scrolls, searched linearly by id. An entry leaves the list when its coroutine ends or
    /// when EndNumberScroll is called.
    /// </summary>
    private List<NumberScroll> numberScrollList = new List<NumberScroll>();

    /// <summary>
    /// True only for NetworkReachability.NotReachable, so carrier data and local network both count
    /// as reachable.
    /// </summary>
    public bool IsNoNetWork()
    {
        return Application.internetReachability == NetworkReachability.NotReachable;
    }

    /// <summary>
    /// Sets local rotation, scale and position to identity values, relative to the parent rather
    /// than the world.
    /// </summary>
    public void ResetTransform(GameObject obj)
    {
        Transform t = obj.transform;
        t.localRotation = Quaternion.Euler(0f, 0f, 0f);
        t.localScale = Vector3.one;
        t.localPosition = Vector3.zero;
    }
    /// <summary>
    /// Same as ResetTransform, but leaves the local rotation unchanged.
    /// </summary>
    public void ResetTransformWithoutAngle(GameObject obj)
    {
        Transform t = obj.transform;
     
        t.localScale = Vector3.one;
        t.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Walks the hierarchy depth-first and gives the root and every descendant the layer looked up
    /// from the name.
    /// </summary>
    public void ChangeLayerWithChildren(GameObject rootObj, string layer)
    {
        rootObj.layer = LayerMask.NameToLayer(layer);
        for (int i = 0; i < rootObj.transform.childCount; i++)
        {
            ChangeLayerWithChildren(rootObj.transform.GetChild(i).gameObject, layer);
        }
    }


    #region 数字渐变

    /// <summary>
    /// 根据速度开始数字渐变
    /// </summary>
    /// <param name="start">初值</param>
    /// <param name="end">终值</param>
    /// <param name="delta">速度（每段间隔timeInterval的变化值）</param>
    /// <param name="timeInterval">时间间隔</param>
    /// <param name="onValueChanged">数字变化回调</param>
    /// <param name="onFinish">结束回调</param>
    public void StartNumberScroll_Speed(string id, float start, float end, float delta, float timeInterval, System.Action<float> onValueChanged, System.Action<float> onFinish = null)
    {
        // A duplicate id is only warned about: the running scroll keeps going and the new
        // callbacks are never called.
        if (numberScrollList.Find(obj => obj.id == id) != null)
        {
            Debuger._w("There is the same key in list! " + id);
            return;
        }
        var ns = new NumberScroll(id, start, end, delta, timeInterval, onValueChanged, onFinish);
        numberScrollList.Add(ns);
        StartCoroutine(NumberScrollCoroutine(ns));
    }

    /// <summary>
    /// 根据总时间进行数字渐变
    /// </summary>
    /// <param name="start">初值</param>
    /// <param name="end">终值</param>
    /// <param name="totalTime">总变化时间</param>
    /// <param name="timeInterval">时间间隔</param>
    /// <param name="onValueChanged">数字变化回调</param>
    /// <param name="onFinish">结束回调</param>
    public void StartNumberScroll_Time(string id, float start, float end, float totalTime, float timeInterval, System.Action<float> onValueChanged, System.Action<float> onFinish = null)
    {
        if (numberScrollList.Find(obj => obj.id == id) != null)
        {
            Debuger._w("There is the same key in list! " + id);
            return;
        }
        // Converts total time into a whole-number step per interval, rounded up. For example,
        // start 0, end 100, interval 0.1 and totalTime 2 give ceil(100*0.1/2) = 5, so 20 ticks of
        // +5 reach 100.
        int delta = Mathf.CeilToInt((end - start) * timeInterval / totalTime);
        var ns = new NumberScroll(id, start, end, delta, timeInterval, onValueChanged, onFinish);
        numberScrollList.Add(ns);
        StartCoroutine(NumberScrollCoroutine(ns));
    }

    /// <summary>
    /// Runs one scroll to completion. Ending is reported once after the loop, even when the scroll
    /// was ended early from outside.
    /// </summary>
    private IEnumerator NumberScrollCoroutine(NumberScroll ns)
    {
        float current = ns.start;
        // Runs until state becomes -1 or current reaches end in the direction of delta. A delta of
        // 0, or a delta pointing away from end, skips the loop and goes straight to the final
        // report.
        while (ns.state != -1 && ((ns.delta > 0 && current < ns.end) || (ns.delta < 0 && current > ns.end)))
        {
            if (ns.state == 1)
            {
                if (ns.delta > 0)
                {
                    // Clamping stops the last step from overshooting. With start 0, end 10 and
                    // delta 4, the values go 4, 8, 10.
                    current = Mathf.Clamp(current + ns.delta, ns.start, ns.end);
                }
                else
                {
                    current = Mathf.Clamp(current + ns.delta, ns.end, ns.start);
                }

                if (ns.onValueChanged != null)
                {
                    ns.onValueChanged(current);
                }
            }
            // The wait also runs while paused (state 0), so a paused scroll polls its state once
            // per interval and resumes on the next tick after un-pausing.
            yield return new WaitForSeconds(ns.timeInterval);
        }
        // Forces the exact end value, then calls onValueChanged and onFinish. After
        // EndNumberScroll both callbacks are already null, so nothing further is reported.
        current = ns.end;
        if (ns.onValueChanged != null)
        {
            ns.onValueChanged(current);
        }
        if (ns.onFinish != null)
        {
            ns.onFinish(current);
        }
        ns.state = -1;
        // Removing here, after the callbacks, frees the id for a new scroll.
        numberScrollList.Remove(ns);
    }

    /// <summary>
    /// 暂停数值相关Coroutine
    /// </summary>
    public void PauseNumberScroll(string id, bool pause)
    {
        // Only affects a scroll still in the list. An id that is unknown or finished is ignored.
        NumberScroll tmp = numberScrollList.Find(obj => obj.id == id);
        if (tmp != null)
        {
            // Keeps an ended scroll from being revived by setting its state back to 0 or 1.
            if (tmp.state != -1)
            {
                tmp.state = pause ? 0 : 1;
            }
        }
    }

    /// <summary>
    /// 结束数值相关Coroutine
    /// </summary>
    /// <param name="id"></param>
    public void EndNumberScroll(string id)
    {
        NumberScroll ns = numberScrollList.Find(obj => obj.id == id);
        if (ns != null)
        {
            // Cleared first so no further values are reported. onFinish gets -1 to mark an early
            // end instead of the end value, and is then cleared too, so the waking coroutine
            // does not report the end value after it.
            ns.onValueChanged = null;
            if (ns.onFinish != null)
            {
                ns.onFinish(-1);
            }
            ns.onFinish = null;
            ns.state = -1;
            // The entry leaves the list at once, so the same id can be started again while the old
            // coroutine is still waiting out its interval. That coroutine only touches its own
            // NumberScroll.
            numberScrollList.Remove(ns);
        }
    }

    #endregion
}
