// Stand-in for DOTween's core (DG.Tweening): Tween, Tweener, Sequence, the eases, and the hidden object that plays them.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Linear, InQuad, OutQuad, InCubic, OutCubic, InCirc, InOutCirc, InOutSine, InBack, OutBack, InOutBack, Flash }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        internal const double Eps = 1e-5;

        public float timeScale = 1f;
        internal float m_Duration, m_Delay;
        internal int m_Loops = 1;
        internal LoopType m_LoopType;
        internal Ease m_Ease;
        internal TweenCallback m_OnComplete;
        internal bool m_AutoKill = true;
        internal bool m_Started, m_Killed, m_Complete;
        double m_DelayTime, m_Time;
        int m_Loop;

        // Time from the start (after the delay) to the end of the last loop.
        internal float fullDuration { get { return m_Loops < 0 ? float.PositiveInfinity : m_Duration * m_Loops; } }

        // Takes the start values; called when the tween first plays, after its delay.
        internal abstract void Startup();
        // Shows the tween at pos seconds (0..duration) into the given loop.
        internal abstract void Render(int loop, float pos);
        // Puts back the start values, without callbacks.
        internal abstract void Rewind();
        internal abstract bool TargetGone();

        // Plays dt seconds of the manager's clock; true when the last loop has ended.
        internal bool Advance(float dt)
        {
            dt *= timeScale;
            if (m_DelayTime < m_Delay)
            {
                m_DelayTime += dt;
                if (m_DelayTime < m_Delay - Eps) return false;
                dt = (float)(m_DelayTime - m_Delay);
                m_DelayTime = m_Delay;
            }
            return Goto(m_Time + dt);
        }

        // Moves to t seconds after the start, passing through the loops in between; true at the end of the last loop.
        internal bool Goto(double t)
        {
            if (!m_Started)
            {
                m_Started = true;
                Startup();
            }
            m_Time = t;
            bool end = m_Loops >= 0 && t >= fullDuration - Eps;
            int loop = end ? m_Loops - 1 : m_Duration > 0f ? (int)(t / m_Duration) : 0;
            if (loop < m_Loop) m_Loop = loop;
            for (; m_Loop < loop; m_Loop++)
            {
                Render(m_Loop, m_Duration);
                if (m_LoopType == LoopType.Restart) Rewind();
            }
            Render(loop, end ? m_Duration : (float)(t - loop * m_Duration));
            return end;
        }

        // The last loop has ended: the tween is killed (or kept at its end) and its OnComplete runs.
        internal void Finish()
        {
            m_Complete = true;
            if (m_AutoKill) m_Killed = true;
            if (m_OnComplete != null) m_OnComplete();
        }

        // Jumps to the end and finishes; a tween with infinite loops has no end and goes on.
        internal bool Complete()
        {
            if (m_Killed || m_Complete || m_Loops < 0) return false;
            m_DelayTime = m_Delay;
            Goto(fullDuration);
            Finish();
            return true;
        }

        public void Kill(bool complete = false)
        {
            if (m_Killed) return;
            if (complete) Complete();
            m_Killed = true;
        }

        // Back to the start values, then plays again from the beginning, delay included.
        public void Restart()
        {
            if (m_Killed) return;
            if (m_Started) Rewind();
            m_DelayTime = m_Time = 0;
            m_Loop = 0;
            m_Complete = false;
        }

        // The eases' standard curves, t from 0 to 1.
        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f, s2 = s * 1.525f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
                case Ease.InCirc: return -(Mathf.Sqrt(1f - t * t) - 1f);
                case Ease.InOutCirc:
                    t *= 2f;
                    if (t < 1f) return -0.5f * (Mathf.Sqrt(1f - t * t) - 1f);
                    t -= 2f;
                    return 0.5f * (Mathf.Sqrt(1f - t * t) + 1f);
                case Ease.InOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.InOutBack:
                    t *= 2f;
                    if (t < 1f) return 0.5f * (t * t * ((s2 + 1f) * t - s2));
                    t -= 2f;
                    return 0.5f * (t * t * ((s2 + 1f) * t + s2) + 2f);
                case Ease.Flash:
                    // Goes to the end, flashes back to the start, and goes to the end again.
                    if (t >= 1f) return 1f;
                    float f = t * 3f;
                    int step = (int)f;
                    return step == 1 ? 1f - (f - step) : f - step;
            }
            return t;
        }
    }

    // A tween of one value: setup takes the start value (relative: the end value is an offset from it) and returns
    // the setter of the eased progress.
    public class Tweener : Tween
    {
        internal readonly Object m_Target;
        internal bool m_Relative;
        readonly Func<bool, Action<float>> m_Setup;
        Action<float> m_Set;

        internal Tweener(Object target, float duration, Func<bool, Action<float>> setup)
        {
            m_Target = target;
            m_Duration = duration;
            m_Ease = Ease.OutQuad;
            m_Setup = setup;
            DOTweenComponent.Add(this);
        }

        internal override void Startup() { m_Set = m_Setup(m_Relative); }

        internal override void Render(int loop, float pos)
        {
            float p = m_Duration > 0f ? pos / m_Duration : 1f;
            if (m_LoopType == LoopType.Yoyo && loop % 2 == 1) p = 1f - p;
            m_Set(Evaluate(m_Ease, p));
        }

        internal override void Rewind() { Render(0, 0f); }

        internal override bool TargetGone() { return !ReferenceEquals(m_Target, null) && m_Target == null; }
    }

    public sealed class Sequence : Tween
    {
        // A tween or a callback placed at a time of the sequence.
        class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        readonly List<Item> m_Items = new List<Item>();
        float m_LastStart;

        internal Sequence() { m_Ease = Ease.Linear; }

        public Sequence Append(Tween t)
        {
            m_LastStart = m_Duration;
            return Add(t, m_Duration);
        }

        // Plays t together with the tween appended or joined last.
        public Sequence Join(Tween t) { return Add(t, m_LastStart); }

        public Sequence AppendInterval(float interval)
        {
            m_Duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            m_Items.Add(new Item { start = m_Duration, callback = callback });
            return this;
        }

        Sequence Add(Tween t, float at)
        {
            // The sequence plays it from now on; a nested tween cannot loop forever.
            DOTweenComponent.s_Active.Remove(t);
            if (t.m_Loops < 0) t.m_Loops = 1;
            var item = new Item { start = at + t.m_Delay, tween = t };
            m_Items.Add(item);
            m_Duration = Math.Max(m_Duration, item.start + t.fullDuration);
            return this;
        }

        internal override void Startup() { }

        internal override void Render(int loop, float pos)
        {
            float p = pos;
            if (m_Duration > 0f) p = Mathf.Clamp(Evaluate(m_Ease, pos / m_Duration) * m_Duration, 0f, m_Duration);
            foreach (Item i in m_Items)
            {
                if (m_Killed) return;
                if (i.tween == null)
                {
                    if (!i.done && p >= i.start - Eps)
                    {
                        i.done = true;
                        if (i.callback != null) i.callback();
                    }
                    continue;
                }
                if (p < i.start - Eps) continue;
                bool end = i.tween.Goto(Mathf.Clamp(p - i.start, 0f, i.tween.fullDuration));
                if (end && !i.done)
                {
                    i.done = true;
                    if (i.tween.m_OnComplete != null) i.tween.m_OnComplete();
                }
            }
        }

        internal override void Rewind()
        {
            for (int k = m_Items.Count - 1; k >= 0; k--)
            {
                Item i = m_Items[k];
                i.done = false;
                if (i.tween != null && i.tween.m_Started) i.tween.Goto(0);
            }
        }

        internal override bool TargetGone()
        {
            foreach (Item i in m_Items)
                if (i.tween != null && i.tween.TargetGone()) return true;
            return false;
        }
    }

    // The hidden object, made on first use and kept across scenes, whose Update plays every tween by the frame's time.
    sealed class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent s_Instance;
        internal static readonly List<Tween> s_Active = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (s_Instance == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<DOTweenComponent>();
            }
            s_Active.Add(t);
        }

        internal static int KillTarget(Object target, bool complete)
        {
            int count = 0;
            foreach (Tween t in s_Active.ToArray())
                if (!t.m_Killed && t is Tweener tw && ReferenceEquals(tw.m_Target, target))
                {
                    t.Kill(complete);
                    count++;
                }
            return count;
        }

        void Update()
        {
            foreach (Tween t in s_Active.ToArray())
            {
                if (t.m_Killed || t.m_Complete) continue;
                try
                {
                    // A tween whose target was destroyed goes with it.
                    if (t.TargetGone()) t.m_Killed = true;
                    else if (t.Advance(Time.deltaTime)) t.Finish();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.m_Killed = true;
                }
            }
            s_Active.RemoveAll(t => t.m_Killed);
        }

        void OnDestroy()
        {
            foreach (Tween t in s_Active) t.m_Killed = true;
            s_Active.Clear();
        }
    }
}
