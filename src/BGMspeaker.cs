using UnityEngine;
using System.Collections;

/// <summary>
/// Background music on two AudioSources: a new track fades in on one while the other fades out.
/// Keeps the playlist it was given and moves to the next track when one ends; silent while the
/// player has turned music off.
/// </summary>
public class BGMspeaker : MonoBehaviour
{
    public enum BGMplayMode
    {
        repeatOne,
        shuffle,
    }

    /// <summary>
    /// Seconds a cross-fade takes.
    /// </summary>
    public float fadeTime = 1f;
    public float volume = 1f;

    AudioSource[] sources;
    int current;
    AudioClip[] audioClips = new AudioClip[0];

    string[] playlist;
    BGMplayMode mode;
    int trackIndex;

    /// <summary>
    /// Takes the object's two AudioSources, adding them when missing, and silences them.
    /// </summary>
    public void initialize()
    {
        AudioSource[] found = GetComponents<AudioSource>();
        sources = new AudioSource[2];
        for (int i = 0; i < 2; i++)
        {
            sources[i] = i < found.Length ? found[i] : gameObject.AddComponent<AudioSource>();
            sources[i].Stop();
            sources[i].volume = 0;
        }
        current = 0;
        playlist = null;
    }

    /// <summary>
    /// Loads the music asset bundle's clips, which play() looks tracks up in first.
    /// </summary>
    public IEnumerator loadAudioClips()
    {
        yield return StartCoroutine(AssetBundleResources.loadAudioBGM(clips => { audioClips = clips ?? new AudioClip[0]; }));
    }

    /// <summary>
    /// Plays the tracks named: the first one (a random one when shuffling), then as mode says.
    /// </summary>
    public void play(string[] tracks, BGMplayMode mode)
    {
        if (sources == null)
            initialize();
        if (tracks == null || tracks.Length == 0)
            return;

        playlist = tracks;
        this.mode = mode;
        trackIndex = mode == BGMplayMode.shuffle ? Random.Range(0, tracks.Length) : 0;
        startTrack();
    }

    public void stop()
    {
        playlist = null;
        if (sources == null)
            return;
        foreach (AudioSource s in sources)
        {
            s.Stop();
        }
    }

    void startTrack()
    {
        AudioClip clip = findClip(playlist[trackIndex]);
        current = 1 - current;
        AudioSource s = sources[current];
        s.clip = clip;
        s.loop = mode == BGMplayMode.repeatOne;
        s.volume = 0;
        s.Play();
    }

    AudioClip findClip(string trackName)
    {
        foreach (AudioClip c in audioClips)
        {
            if (c != null && c.name == trackName)
                return c;
        }
        return Resources.Load<AudioClip>("Sounds/BGM/" + trackName);
    }

    void Update()
    {
        if (sources == null)
            return;

        DatabaseManager dbm = DatabaseManager.getRuntime();
        bool on = dbm == null || dbm.gameSettings.bgm;
        float step = fadeTime > 0 ? Time.deltaTime / fadeTime : 1f;
        for (int i = 0; i < sources.Length; i++)
        {
            AudioSource s = sources[i];
            s.mute = !on;
            if (i == current && playlist != null)
            {
                s.volume = Mathf.Min(volume, s.volume + step * volume);
            }
            else if (s.isPlaying)
            {
                s.volume = Mathf.Max(0, s.volume - step * volume);
                if (s.volume <= 0)
                    s.Stop();
            }
        }

        // A track that has ended gives way to the next one.
        if (playlist != null && !sources[current].isPlaying)
        {
            if (mode == BGMplayMode.shuffle && playlist.Length > 1)
            {
                int next = Random.Range(0, playlist.Length - 1);
                trackIndex = next >= trackIndex ? next + 1 : next;
            }
            else
            {
                trackIndex = (trackIndex + 1) % playlist.Length;
            }
            startTrack();
        }
    }
}
