using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the short sound effects. One object named "SFXspeaker" holds it across scenes; play()
/// finds it by name, and does nothing while the player has turned effects off.
/// </summary>
public class SFXspeaker : MonoBehaviour
{
    /// <summary>
    /// Effects that can sound at once; a new one takes a free channel, or the oldest.
    /// </summary>
    public const int channelCount = 8;

    static SFXspeaker currentRuntime = null;

    List<AudioSource> channels = new List<AudioSource>();
    Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
    int nextChannel;

    public static SFXspeaker getRuntime()
    {
        if (currentRuntime == null)
        {
            GameObject obj = GameObject.Find("SFXspeaker");
            if (obj != null)
            {
                currentRuntime = obj.GetComponent<SFXspeaker>();
            }
        }
        return currentRuntime;
    }

    /// <summary>
    /// Creates the channels once and silences them; safe to call again on a reused speaker.
    /// </summary>
    public void initialize()
    {
        while (channels.Count < channelCount)
        {
            channels.Add(gameObject.AddComponent<AudioSource>());
        }
        foreach (AudioSource channel in channels)
        {
            channel.Stop();
        }
        nextChannel = 0;
    }

    /// <summary>
    /// Plays the effect named soundName (a clip under Resources "Sounds/") for source.
    /// </summary>
    public static void play(GameObject source, string soundName, float volume = 1f)
    {
        SFXspeaker speaker = getRuntime();
        if (speaker == null || string.IsNullOrEmpty(soundName))
            return;
        play(source, speaker.getClip(soundName), volume);
    }

    /// <summary>
    /// Plays a clip that source holds itself.
    /// </summary>
    public static void play(GameObject source, AudioClip clip, float volume = 1f)
    {
        SFXspeaker speaker = getRuntime();
        if (speaker == null)
            return;
        DatabaseManager dbm = DatabaseManager.getRuntime();
        if (dbm != null && !dbm.gameSettings.sfx)
            return;
        speaker.playClip(clip, volume);
    }

    AudioClip getClip(string soundName)
    {
        AudioClip clip;
        if (!clips.TryGetValue(soundName, out clip))
        {
            clip = Resources.Load<AudioClip>("Sounds/" + soundName);
            clips[soundName] = clip;
        }
        return clip;
    }

    void playClip(AudioClip clip, float volume)
    {
        if (clip == null)
            return;
        if (channels.Count == 0)
            initialize();

        AudioSource channel = null;
        for (int i = 0; i < channels.Count; i++)
        {
            AudioSource c = channels[(nextChannel + i) % channels.Count];
            if (!c.isPlaying)
            {
                channel = c;
                break;
            }
        }
        if (channel == null)
        {
            channel = channels[nextChannel];
        }
        nextChannel = (channels.IndexOf(channel) + 1) % channels.Count;

        channel.clip = clip;
        channel.volume = volume;
        channel.Play();
    }
}
