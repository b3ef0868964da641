/*
 * Audio data holders: AudioProperty describes an entry by id, name, background flag and resource
 * path, and AudioSourceProperty pairs such an entry with its loaded AudioClip.
 */
using UnityEngine;

namespace ValmeVia.Framework.PropertySet
{
    public class AudioProperty
    {
        public int id;
        public string name;
        public bool isBg;
        public string resPath;

        public AudioProperty()
        {

        }
    }

    public class AudioSourceProperty
    {
        public AudioProperty prop;
        public AudioClip audioClip;

        public AudioSourceProperty()
        {

        }
    }
}
