/*
 * Plays sound effects and background music through one instance that persists across scene loads.
 * Static Play calls look clips up under Audio/sfx through a name cache and queue them, and
 * LateUpdate drains the queue once per frame. A clip asked for several times in one frame
 * therefore plays once, at the first volume given. Effects reuse any idle source in a pool seeded
 * from the object's children, and the pool grows when every source is busy. Background music keeps
 * one looping source per clip and cross-fades between them over two seconds.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance { get; private set; }

    /// <summary>
    /// Holds only clips that loaded, so a missing name is loaded again and logged on every request.
    /// </summary>
    static Dictionary<string, AudioClip> m_cache = new Dictionary<string, AudioClip>();
    
    static List<AudioSource> m_shots = new List<AudioSource>();
    static List<AudioSource> m_bgmSourceList = new List<AudioSource>();
    static AudioSource m_currentBgmSource;
    
    /// <summary>
    /// Clips queued this frame with their requested volume; keying by clip collapses repeats within
    /// a frame.
    /// </summary>
    static Dictionary<AudioClip, float> m_clips = new Dictionary<AudioClip, float>();

    /// <summary>
    /// The settings are divided by 100, e.g. 80 becomes 0.8, so a Play at volume 0.5 ends up at
    /// 0.4.
    /// </summary>
    private static float SfxVolume => PlayerSetting.SfxVolume / 100f;
    private static float BgmVolume => PlayerSetting.BgmVolume / 100f;


    private void Awake()
    {
        // Only the first instance survives; later copies destroy themselves before adding anything
        // to the static pool.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        
        // The children's AudioSources seed the effect pool.
        for (int i = 0; i < transform.childCount; i++)
        {
            m_shots.Add(transform.GetChild(i).GetComponent<AudioSource>());
        }
    }

    private void LateUpdate()
    {
        if (m_clips.Count > 0)
        {
            foreach (var kv in m_clips)
            {
                AudioClip audioClip = kv.Key;
                float volume = kv.Value;
                PlayClip(audioClip, volume);
            }
            // Clearing after the pass makes each queued clip play exactly once.
            m_clips.Clear();
        }
    }
    
    void PlayClip(AudioClip clip, float volume)
    {
        AudioSource audioSource = null;
        // The first idle source wins and the method returns at once; the code below runs only when
        // every pooled source is busy.
        foreach (var shot in m_shots)
        {
            if (!shot.isPlaying)
            {
                SetShot(shot, clip, volume * SfxVolume);
                shot.Play();
                audioSource = shot;
                return;
            }
        }
        
        if (audioSource == null)
        {
            // The new source joins the pool, so the pool grows to the largest number of effects
            // that overlap.
            GameObject newGo = new GameObject("OneShot", typeof(AudioSource));
            newGo.transform.SetParent(transform);
            AudioSource newShot = newGo.GetComponent<AudioSource>();
            SetShot(newShot, clip, volume * SfxVolume);
            audioSource = newShot;
        }
        
        audioSource.Play();
        m_shots.Add(audioSource);
    }

    public void PlayBGM(AudioClip clip)
    {
        // Asking for the clip that is already playing does nothing; any other request fades the
        // old track to silence over two seconds but leaves it playing.
        if (m_currentBgmSource != null)
        {
            if (m_currentBgmSource.isPlaying)
            {
                if (m_currentBgmSource.clip == clip)
                {
                    return;
                }

                m_currentBgmSource.DOFade(0, 2f);
            }
        }

        // A source made earlier for this clip is reused before a new one is created.
        m_currentBgmSource = null;
        
        foreach (var source in m_bgmSourceList)
        {
            if (source.clip == clip)
            {
                m_currentBgmSource = source;
                break;
            }
        }

        if (m_currentBgmSource == null)
        {
            GameObject go = new GameObject("BgmShot", typeof(AudioSource));
            go.transform.SetParent(transform);
            AudioSource bgmSource = go.GetComponent<AudioSource>();
            
            SetShot(bgmSource, clip, BgmVolume, true);
            
            bgmSource.Play();

            m_bgmSourceList.Add(bgmSource);
            m_currentBgmSource = bgmSource;

        }

        // Both reused and new sources fade up from silence to the setting volume; a paused one
        // plays again.
        if (!m_currentBgmSource.isPlaying)
            m_currentBgmSource.Play();
        m_currentBgmSource.volume = 0f;
        m_currentBgmSource.DOFade(BgmVolume, 2f);
    }

    void SetShot(AudioSource shot, AudioClip clip, float volume, bool isLoop = false)
    {
        shot.clip = clip;
        shot.volume = volume;
        shot.loop = isLoop;
    }

    /// <summary>
    /// A null clip is dropped, and a clip already queued this frame keeps its first volume.
    /// </summary>
    public static void Play(string clipName, float volume = 1)
    {
        AudioClip audioClip = GetAudioClip(clipName);

        if (audioClip != null && !m_clips.ContainsKey(audioClip))
        {
            m_clips.Add(audioClip, volume);    
        }
    }
    
    /// <summary>
    /// 音效应该一次进行播放
    /// </summary>
    
    public static void Play(string[] clips_name, float volume = 1)
    {
        // Each pass picks a random name, so one name can be drawn more than once and the queue
        // then plays it once.
        for (int i = 0; i < clips_name.Length; i++)
        {
            Play(clips_name[Random.Range(0, clips_name.Length)] , volume);
        }
    }
    
    public static AudioClip GetAudioClip(string str)
    {
        if (m_cache.ContainsKey(str))
        {
            return m_cache[str];
        }

        AudioClip audioClip = Resources.Load<AudioClip>("Audio/sfx/" + str);
        if (audioClip != null)
        {
            m_cache[str] = audioClip;
        }
        else
        {
            Debug.LogError("未找到音效 " + str);
        }
        
        return audioClip;
    }
        
    public static void ClearAll()
    {
        for (int i = m_shots.Count - 1; i >= 0; i --)
        {
            Destroy(m_shots[i].gameObject);
        }

        for (int i = m_bgmSourceList.Count - 1; i >= 0; i--)
        {
            Destroy(m_bgmSourceList[i].gameObject);
        }
        m_shots.Clear();
        m_bgmSourceList.Clear();
    }
    public static void PlayClickBtn()
    {
        Play("button_click");
    }
    
    public static void PlayOverBtn()
    {
        Play("button_over");
    }
    
    public static void PlayBGM(string bgmName)
    {
        // Music is loaded straight from Audio/bgm on each call, without the effect cache, and this
        // needs Instance to exist.
        AudioClip audioClip = Resources.Load<AudioClip>("Audio/bgm/" + bgmName);
        Instance.PlayBGM(audioClip);
    }

    public static void PauseBGM()
    {
        m_currentBgmSource.Pause();
    }

    /// <summary>
    /// Passing true restores the setting volume; passing false silences the track.
    /// </summary>
    public static void MuteBGM(bool boolean)
    {
        m_currentBgmSource.volume = boolean ? BgmVolume : 0;
    }

    public static void SetBGMVolume(float volume)
    {
        // The raw value is used as given, without the BgmVolume scaling.
        m_currentBgmSource.volume = volume;
    }
}
