/*
 * Plays music and sound clips through reusable AudioSource objects and keeps each source's volume
 * and mute state in step with two saved volume levels. Every play call goes through
 * GetAudioSource, which picks or builds a source. With no object given, it uses a 2D child of this
 * manager; otherwise it adds a 3D child under the given object and remembers it by that object's
 * instance ID. Clips are loaded by name from the asset bundle loader and cached. Setting a volume
 * stores it, mutes that kind of audio at 0.1 or below, reapplies it to all known sources and saves
 * it to the session.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioSourceManager : MonoBehaviour
{
    /// <summary>
    /// Holds whichever manager ran Awake last.
    /// </summary>
    public static AudioSourceManager Instance { get; private set; }
    /// <summary>
    /// 音乐音量
    /// </summary>
    public float MusicVolume { get; private set; }
    /// <summary>
    /// 音效音量
    /// </summary>
    public float SoundVolume { get; private set; }

    /// <summary>
    /// Divisor for music volume on sources attached to other objects; the manager's own music
    /// source uses 1. E.g. MusicVolume 0.8 with scale 2 gives 0.4 on a 3D music source.
    /// </summary>
    public float MusicVolumeScale;
    /// <summary>
    /// Templates cloned for new sources; musicTemplate itself also serves as the manager's own
    /// music source.
    /// </summary>
    public AudioSource musicTemplate;
    public AudioSource soundTemplate;
    /// <summary>
    /// Derived from the volumes in the setters: true only when the volume is above 0.1.
    /// </summary>
    private bool isMusicOn = false;
    private bool isSoundOn = false;
    /// <summary>
    /// Clip cache keyed by the name before its first dot; filled by GetAudioClip.
    /// </summary>
    private Dictionary<string, AudioClip> audioDic = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Sources keyed by the instance ID of the GameObject they play for; the manager's own ID in
    /// musicDic maps to musicTemplate.
    /// </summary>
    private Dictionary<int, AudioSource> musicDic = new Dictionary<int, AudioSource>();
    private Dictionary<int, AudioSource> soundDic = new Dictionary<int, AudioSource>();
    void Awake()
    {
        Instance = this;
        
        // Registering the template lets music with no source object find it, and lets sound
        // lookups and SetSound skip it when scanning children.
        musicDic.Add(base.gameObject.GetInstanceID(), musicTemplate);
        musicTemplate.gameObject.SetActive(true);
    }

    void Start()
    {
        // Reapplying the saved volumes also writes them back to the session and saves.
        SetMusicVolume(SessionManager.GetInstance().GetMusicVolum());
        SetSoundVolume(SessionManager.GetInstance().GetSoundVolume());
    }


    private AudioSource GetAudioSource(GameObject sourceObj, bool isSound)
    {
        // A null source means 2D playback on the manager itself.
        if (sourceObj == null)
        {
            sourceObj = base.gameObject;
        }
        AudioSource audio = null;
        if (isSound)
        {
            if (sourceObj == base.gameObject)
            {
                // Reuses the first child source that is idle and not a music source;
                // GetComponentsInChildren also checks this object and skips inactive children.
                AudioSource[] audios = base.gameObject.GetComponentsInChildren<AudioSource>();
                foreach (AudioSource source in audios)
                {
                    if (!source.isPlaying && !musicDic.ContainsValue(source))
                    {
                        audio = source;
                        break;
                    }
                }
                if (audio == null)
                {
                    // Every candidate is busy, so a new 2D source is cloned from soundTemplate.
                    audio = CreateNewAudio(true);
                }
            }
            else if (!soundDic.TryGetValue(sourceObj.GetInstanceID(), out audio))
            {
                // First sound on this object: a 3D child source is added and remembered, so later
                // sounds on the same object replace the current one.
                audio = AddAudio(sourceObj, isSound);
                soundDic.Add(sourceObj.GetInstanceID(), audio);
            }
            // Volume is reapplied on every fetch, so a source made before a volume change still
            // matches.
            SetVolume(audio, SoundVolume, isSoundOn);
        }
        else
        {
            if (!musicDic.TryGetValue(sourceObj.GetInstanceID(), out audio))
            {
                audio = AddAudio(sourceObj, isSound);
                musicDic.Add(sourceObj.GetInstanceID(), audio);
            }
            // Same formula SetMusic uses, so a newly fetched source matches the others.
            var volume =  MusicVolume / (sourceObj == base.gameObject ? 1f : MusicVolumeScale);
            SetVolume(audio, volume , isMusicOn);
        }
        // Makes sure the source's object is active before the caller plays it.
        audio.gameObject.SetActive(true);

        return audio;
    }

    private AudioSource CreateNewAudio(bool isSound)
    {
        // NGUITools.AddChild instantiates the template as a child of this manager.
        GameObject audioObj = NGUITools.AddChild(this.gameObject, isSound ? soundTemplate.gameObject : musicTemplate.gameObject);
        audioObj.SetActive(true);
        audioObj.name = "Audio";

        AudioSource audio = audioObj.GetComponent<AudioSource>();
        // spatialBlend 0 makes the source fully 2D, which SetVolume checks to set volume directly.
        audio.spatialBlend = 0;
        if (!isSound)
        {
            musicDic.Add(base.gameObject.GetInstanceID(), audio);
        }
        return audio;
    }

    private AudioSource AddAudio(GameObject obj, bool isSound)
    {
        // A 3D source under the given object; spatialBlend 1 makes SetVolume drive loudness
        // through a rolloff curve.
        GameObject audioObj = NGUITools.AddChild(obj, isSound ? soundTemplate.gameObject : musicTemplate.gameObject);
        AudioSource audio = audioObj.GetComponent<AudioSource>();
        audio.spatialBlend = 1;
        return audio;
    }


    public void SetMusicVolume(float value)
    {
        MusicVolume = value;
        // Values at or below 0.1 mute music rather than playing it quietly.
        isMusicOn = MusicVolume > 0.1f ? true : false;
        SetMusic();
        SessionManager.GetInstance().SetMusicVolum(MusicVolume);
        SessionManager.GetInstance().Save();
    }
    private void SetMusic()
    {
        // Entries whose sources were destroyed compare equal to null in Unity and are skipped, but
        // stay in the dictionary.
        foreach (int instanceId in musicDic.Keys)
        {
            if (musicDic[instanceId] == null)
            {
                continue;
            }
            var volume =  MusicVolume / (instanceId == base.gameObject.GetInstanceID() ? 1f : MusicVolumeScale) ;
            SetVolume(musicDic[instanceId], volume, isMusicOn);
        }
    }

    private void SetVolume(AudioSource source, float volume, bool isOn)
    {
        // Below 0.5 spatial blend the source counts as 2D and gets a plain volume; otherwise a
        // custom rolloff falls linearly from the volume at distance 0 to silence at max distance,
        // e.g. volume 0.6 gives 0.3 halfway.
        if (source.spatialBlend < 0.5f)
        {
            source.volume = volume;
        }
        else
        {
            AnimationCurve curve = new AnimationCurve();
            curve.AddKey(0, volume);
            curve.AddKey(1, 0);
            source.SetCustomCurve(AudioSourceCurveType.CustomRolloff, curve);
        }
        // Mute is separate from volume, so a muted source keeps its level for when it is switched
        // back on.
        source.mute = !isOn;
    }

    public void SetSoundVolume(float value)
    {
        SoundVolume = value;
        // Same 0.1 threshold as music.
        isSoundOn = SoundVolume > 0.1f ? true : false;
        SetSound();
        SessionManager.GetInstance().SetSoundVolum(SoundVolume);
        SessionManager.GetInstance().Save();
    }

    private void SetSound()
    {
        // Updates the 3D sound sources first, then every active source under the manager that is
        // not a music source.
        foreach (AudioSource audio in soundDic.Values)
        {
            if (audio == null)
            {
                continue;
            }
            SetVolume(audio, SoundVolume, isSoundOn);
        }
        foreach (AudioSource audio in base.gameObject.GetComponentsInChildren<AudioSource>())
        {
            if (!musicDic.ContainsValue(audio))
            {
                SetVolume(audio, SoundVolume, isSoundOn);
            }
        }
    }

    public void PlayMusic (string musicName, GameObject sourceObj = null)
    {
        if (string.IsNullOrEmpty(musicName))
        {
            return;
        }
        var audio = GetAudioSource(sourceObj, false);
        // The same clip already playing is left alone so the track does not restart; names are
        // compared without extension, matching the cache keys.
        if (audio.isPlaying && audio.clip != null && audio.clip.name == GetSoundName(musicName))
        {
            return;
        }
        // GetAudioClip returns null for unknown names, and the source then plays with no clip.
        audio.clip = GetAudioClip(musicName);
        audio.Play();
    }

    public void Stop(GameObject sourceObj)
    {
        // Stops a source on the object itself, then the music and sound sources registered for it;
        // other sources under the object are not touched.
        AudioSource audio = sourceObj.GetComponent<AudioSource>();
        if (audio != null)
        {
            audio.Stop();
        }
        int id = sourceObj.GetInstanceID();
        if (musicDic.TryGetValue(id, out audio) && audio != null)
        {
            audio.Stop();
        }
        if (soundDic.TryGetValue(id, out audio) && audio != null)
        {
            audio.Stop();
        }
    }

    public void PlaySound(string soundName, GameObject soundSource = null, bool loop = false)
    {
        // The source is fetched before the name check, so an empty name stops the source that
        // would have played.
        var audio = GetAudioSource(soundSource, true);
        if (string.IsNullOrEmpty(soundName))
        {
            audio.Stop();
            return;
        }

        AudioClip clip = GetAudioClip(soundName);

        // An unknown name leaves the source's previous clip and loop setting unchanged.
        if (clip != null)
        {
            audio.loop = loop;
            audio.clip = clip;
            audio.Play();
        }
    }

    private AudioClip GetAudioClip(string fullName)
    {
        AudioClip clip = null;
        var name = GetSoundName(fullName);
        // On a cache miss, existence is checked with the extension, but the load uses the bare
        // name with ".prefab". A null load result is cached too, so later calls with that name
        // return null without loading again.
        if (!audioDic.TryGetValue(name, out clip))
        {
            if (!ioo.resourceManager.ContainsRes(GetSoundName(fullName), GetExtensionName(fullName)))
            {
                return null;
            }

            clip = (AudioClip)(AssetBundleLoad.Instance.LoadObject<AudioClip>(name, ".prefab"));
            audioDic.Add(name, clip);
            if (clip == null)
            {
                BJDebug.LogError("Get Audio By Name Error : Name " + fullName);
                return null;
            }
        }

        return clip;
    }

    private string GetSoundName(string fileName)
    {
        // Text before the first dot: "bgm.mp3" gives "bgm"; a name without a dot comes back whole.
        return fileName.Split('.')[0];
    }

    private string GetExtensionName(string fileName)
    {
        // Text between the first and second dots with a dot added: "bgm.mp3" gives ".mp3"; the
        // name must contain a dot.
        return "." + fileName.Split('.')[1];
    }
}
