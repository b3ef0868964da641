using UnityEngine;
using System.Collections.Generic;

using Debugger;
using ValmeVia.Framework.PropertySet;
using ValmeVia.Framework.Res;

/// <summary>
/// 音效管理. Plays the sounds of the Music table by name: one source for the background music and
/// a pool of sources for the effects, so effects can overlap.
/// </summary>
public class AudioManager : MonoBehaviour
{
    static AudioManager _instance = null;
    public static AudioManager S
    {
        get
        {
            // Built on first use and kept across scene loads, as DataManager is.
            if (_instance == null)
            {
                GameObject go = new GameObject();
                go.name = "AudioManager";
                _instance = go.AddComponent<AudioManager>();
                GameObject.DontDestroyOnLoad(go);
            }

            return _instance;
        }
    }

    // Loaded clips by sound name; each clip is loaded once.
    private Dictionary<string, AudioSourceProperty> _clipDict = new Dictionary<string, AudioSourceProperty>();

    private AudioSource _bgSource;

    private List<AudioSource> _audioSources = new List<AudioSource>();

    void Awake()
    {
        _instance = this;
        _bgSource = gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// Plays an effect once, after delay seconds. An idle source is reused, else a new one is added.
    /// </summary>
    public void PlayAudio(string name, float delay = 0)
    {
        AudioClip clip = GetClip(name);
        if (clip == null)
        {
            return;
        }

        AudioSource source = null;
        for (int i = 0; i < _audioSources.Count; i++)
        {
            if (!_audioSources[i].isPlaying)
            {
                source = _audioSources[i];
                break;
            }
        }
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            _audioSources.Add(source);
        }

        source.clip = clip;
        source.loop = false;
        if (delay > 0)
        {
            source.PlayDelayed(delay);
        }
        else
        {
            source.Play();
        }
    }

    /// <summary>
    /// Replaces the background music and plays it from the start.
    /// </summary>
    public void PlayBgMusic(string name, bool loop)
    {
        AudioClip clip = GetClip(name);
        if (clip == null)
        {
            return;
        }
        _bgSource.clip = clip;
        _bgSource.loop = loop;
        _bgSource.Play();
    }

    public void PauseMusic()
    {
        _bgSource.Pause();
    }

    /// <summary>
    /// The name is the Music table's resPath; the clip is loaded from the Music folder. A name that
    /// is not in the table plays nothing.
    /// </summary>
    private AudioClip GetClip(string name)
    {
        AudioSourceProperty sp;
        if (_clipDict.TryGetValue(name, out sp))
        {
            return sp.audioClip;
        }

        // Touching DataManager.S reads the tables first if nothing has yet.
        AudioProperty prop;
        if (DataManager.S == null || DataManager._audioList == null || !DataManager._audioList.TryGetValue(name, out prop))
        {
            Debuger._e("_音效不存在: " + name);
            return null;
        }

        sp = new AudioSourceProperty();
        sp.prop = prop;
        sp.audioClip = Resources.Load<AudioClip>(ResConstant.MusicPath + prop.resPath);
        _clipDict.Add(name, sp);
        return sp.audioClip;
    }
}
