// Stand-in for Unity's animation components: an Animator keeps its parameters and the legacy Animation its clip states;
// there are no keyframes, so nothing moves and no clip raises an event.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal RuntimeAnimatorController() { }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        // Parameters as the scripts set them; a trigger stays set, since no transition takes it.
        [NonSerialized] readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) { m_Parameters[name] = value; }
        public void SetInteger(string name, int value) { m_Parameters[name] = value; }
        public void SetTrigger(string name) { m_Parameters[name] = true; }

        public bool GetBool(string name)
        {
            object v;
            return m_Parameters.TryGetValue(name, out v) && v is bool b && b;
        }
    }

    public class AnimationClip : Object
    {
        internal AnimationClip() { }

        // A clip without keyframes lasts no time.
        public float length { get { return 0f; } }
    }

    public class AnimationState
    {
        public float time;
        public bool enabled;

        internal AnimationState() { }
    }

    public class Animation : Behaviour
    {
        // The clip this component plays, by its name.
        public AnimationClip clip;
        [NonSerialized] readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

        public AnimationClip GetClip(string name) { return clip != null && clip.name == name ? clip : null; }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (m_States.TryGetValue(name, out s)) return s;
                if (GetClip(name) == null) return null;
                return m_States[name] = new AnimationState();
            }
        }

        public bool Play() { return clip != null && Play(clip.name); }

        // Starts the clip from its beginning and stops the others.
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            foreach (AnimationState s in m_States.Values) s.enabled = false;
            state.time = 0f;
            state.enabled = true;
            return true;
        }

        // Would pose the object at each enabled state's time; with no keyframes there is nothing to apply.
        public void Sample() { }
    }
}
