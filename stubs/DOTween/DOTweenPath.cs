// Stand-in for DOTween Pro's DOTweenPath: a component set in the prefab that moves its object along waypoints.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
    public class DOTweenPath : MonoBehaviour
    {
        public float duration = 1f;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        // Waypoints in local space (else world space); the path starts where the object stood when it woke.
        public bool isLocal;
        public List<Vector3> wps = new List<Vector3>();
        public bool autoPlay = true;
        public bool autoKill = true;
        public UnityEvent onComplete = new UnityEvent();

        Vector3 m_From;
        Tween m_Tween;

        void Awake() { m_From = isLocal ? transform.localPosition : transform.position; }

        void Start()
        {
            if (autoPlay && m_Tween == null) DORestart();
        }

        // Back to the start of the path and along it again; a path tween that was killed at its end is made anew.
        public void DORestart()
        {
            if (m_Tween != null && !m_Tween.m_Killed)
            {
                m_Tween.Restart();
                return;
            }
            var points = new List<Vector3> { m_From };
            points.AddRange(wps);
            var lengths = new float[points.Count];
            float total = 0f;
            for (int i = 1; i < points.Count; i++) total += lengths[i] = Vector3.Distance(points[i - 1], points[i]);
            m_Tween = new Tweener(this, duration, relative => p =>
            {
                // Constant speed along the segments.
                float d = p * total;
                int k = 1;
                while (k < points.Count - 1 && d > lengths[k])
                {
                    d -= lengths[k];
                    k++;
                }
                Vector3 v = points.Count < 2 || lengths[k] <= 0f ? points[points.Count - 1] : Vector3.LerpUnclamped(points[k - 1], points[k], d / lengths[k]);
                if (isLocal) transform.localPosition = v;
                else transform.position = v;
            }).SetDelay(delay).SetEase(easeType).OnComplete(onComplete.Invoke);
            m_Tween.m_AutoKill = autoKill;
        }
    }
}
