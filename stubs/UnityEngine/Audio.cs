// Stand-in for Unity's audio: clips are blank assets and an AudioSource keeps what it was told to play; no sound.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        [NonSerialized] bool m_Playing;
        // When the clip, started after its delay, has played through (audio runs on unscaled time); a clip without samples
        // lasts no time.
        [NonSerialized] float m_EndsAt;

        public bool isPlaying { get { return m_Playing && (loop || Time.unscaledTime < m_EndsAt); } }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            m_Playing = clip != null;
            if (m_Playing) m_EndsAt = Time.unscaledTime + delay;
        }

        public void Pause() { m_Playing = false; }
    }
}
