// Stand-in for the Spine runtime's AnimationState and TrackEntry: tracks of named animations, with no skeleton data.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        // Replaces what the track plays; the replaced entry never completes.
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            var entry = new TrackEntry(loop, Time.frameCount);
            tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex < tracks.Count) tracks[trackIndex] = null;
        }

        // Advances every track; an entry set this frame waits for the next one. A non-looping entry completes once
        // its time reaches the animation's end, and a track is cleared once its time reaches TrackEnd.
        internal void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry entry = tracks[i];
                if (entry == null || entry.frame == Time.frameCount) continue;
                if (entry.delay > 0)
                {
                    entry.delay -= delta;
                    continue;
                }
                entry.TrackTime += delta;
                if (!entry.loop && !entry.completed && entry.TrackTime >= TrackEntry.AnimationEnd)
                {
                    entry.completed = true;
                    entry.OnComplete();
                }
                if (entry.TrackTime >= entry.TrackEnd && tracks[i] == entry) tracks[i] = null;
            }
        }
    }

    public class TrackEntry
    {
        // There is no skeleton data, so every animation is 0 s long.
        internal const float AnimationEnd = 0f;

        internal readonly bool loop;
        internal readonly int frame;
        internal bool completed;

        // Seconds to wait before the entry starts to play.
        public float delay;
        public float TrackTime;
        public float TrackEnd = float.MaxValue;

        public event AnimationState.TrackEntryDelegate Complete;

        internal TrackEntry(bool loop, int frame)
        {
            this.loop = loop;
            this.frame = frame;
        }

        public float AnimationTime { get { return Math.Min(TrackTime, AnimationEnd); } }

        internal void OnComplete()
        {
            if (Complete != null) Complete(this);
        }
    }
}
