/*
 * Plays and stops sounds by name through one AudioSource per name. Each source sits under the
 * manager's object and is created on first use, with its clip loaded from Resources/Audio.
 * AdvanceResLoad only forces that creation ahead of time for a fixed list of names.
 */
using System.Collections.Generic;
using UnityEngine;

public enum AudioType
{
    Sound,
}

/// <summary>音效管理: 每个音效一个AudioSource, 资源在Resources/Audio/</summary>
public class SEHAudioManager : MonoSingleton<SEHAudioManager>
{
    static readonly string[] m_preloadNames = { "backgound", "Button", "Button1", "Button2", "merge", "up", "huixue", "Car01", "Start01", "Lose" };

    Dictionary<string, AudioSource> m_sources = new Dictionary<string, AudioSource>();
    bool m_bMute;

    public void AdvanceResLoad()
    {
        foreach (string name in m_preloadNames)
        {
            GetSource(name);
        }
    }

    AudioSource GetSource(string name)
    {
        AudioSource source;
        if (!m_sources.TryGetValue(name, out source))
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(transform);
            source = go.AddComponent<AudioSource>();
            source.clip = Resources.Load<AudioClip>("Audio/" + name);
            // New sources copy the current mute flag, so a sound first used after
            // MuteAllAudio(true) also starts silent.
            source.mute = m_bMute;
            m_sources.Add(name, source);
        }
        return source;
    }

    public void PlayAudio(string name, bool loop, bool isPlay, AudioType type)
    {
        AudioSource source = GetSource(name);
        source.loop = loop;
        // Play restarts the clip from its beginning on every call, even if the source is already
        // playing.
        source.Play();
    }

    public void StopAudio(string name)
    {
        GetSource(name).Stop();
    }

    public void MuteAllAudio(bool mute)
    {
        m_bMute = mute;
        foreach (AudioSource source in m_sources.Values)
        {
            source.mute = mute;
        }
    }
}
