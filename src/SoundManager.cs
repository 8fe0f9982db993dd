using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton audio player with one BGM AudioSource and a pool of SE AudioSources. Playing BGM stops
/// the current track, cancels any running fade and fades the new clip in, while StopBgm fades out
/// and then stops the source. m_coroutineFade tracks the single running fade so it can be
/// cancelled. Each sound effect goes to the next pooled source in turn and replaces whatever that
/// source was playing. Clips are looked up either by enum index into the serialized lists or by
/// clip name.
/// </summary>
public class SoundManager : External.SingletonMonoBehaviour<SoundManager>
{
    #region 定数
    /// <summary>
    /// A negative fade time means m_defaultFadeTime is used.
    /// </summary>
    private const float UseDefaultFadeTime = -1.0f;
    private const float FadeRateMin = 0f;
    private const float FadeRateMax = 1f;
    #endregion

    #region 列挙型
    public enum BgmId
    {
        OutGame = 0,
        InGame,
        Credit,
        Cosmos,
        Num,
    }

    public enum SeId
    {
        BentohNg = 0,
        BentohOk,
        ButtonBird,
        ButtonCancel,
        ButtonDecide,
        CountDown,
        LevelUp,
        Money,
        Result,
        ResultGreat,
        Scream,
        ScreamChara,
        Shutter,
        Num
    }
    #endregion

    [SerializeField]
    [Tooltip("BGMのAudioSource")]
    AudioSource m_bgmSrc;
    [SerializeField]
    [Tooltip("SEのAudioSource")]
    List<AudioSource> m_seSrc;

    [SerializeField]
    [Tooltip("BGMリスト")]
    List<AudioClip> m_bgmClip;
    [SerializeField]
    [Tooltip("SEリスト")]
    List<AudioClip> m_seClip;

    [SerializeField]
    [Tooltip("デフォルトのフェード時間(秒)")]
    float m_defaultFadeTime = 0.5f;

    /// <summary>
    /// Index of the SE source used last; it is advanced before each play.
    /// </summary>
    int m_useSeIndex;

    Coroutine m_coroutineFade;

    void Start()
    {
        
    }

    /// <summary>
    /// An unknown name is silently ignored.
    /// </summary>
    public void PlayBgm(string bgmName, float fadeTime = -1.0f)
    {
        var clip = m_bgmClip.Find(x => x.name == bgmName);
        if (clip == null)
        {
            return;
        }
        PlayBgm(clip, fadeTime);
    }

    public void PlayBgm(BgmId bgmId, float fadeTime = -1.0f)
    {
        // BgmId values must match the order of m_bgmClip; Num is a count, not a clip.
        PlayBgm(m_bgmClip[(int)bgmId], fadeTime);
    }

    private void PlayBgm(AudioClip clip, float fadeTime = -1.0f)
    {
        var wkFadeTime = fadeTime < 0.0f ? m_defaultFadeTime : fadeTime;

        // With a zero time, the fade-out has no frames to wait, so it runs to completion inside
        // this call and the old track is silenced and stopped before the new clip is assigned.
        StopBgm(0.0f);
        if (m_coroutineFade != null)
        {
            StopCoroutine(m_coroutineFade);
            m_coroutineFade = null;
        }
        m_bgmSrc.clip = clip;
        m_bgmSrc.Play();
        m_coroutineFade = StartCoroutine(CrFadeIn(wkFadeTime: wkFadeTime));
    }

    public void PlaySe(string seName)
    {
        var clip = m_seClip.Find(x => x.name == seName);
        if (clip == null)
        {
            return;
        }
        PlaySe(clip);
    }

    public void PlaySe(SeId seId)
    {
        PlaySe(m_seClip[(int)seId]);
    }

    public void PlaySe(AudioClip clip)
    {
        // With 3 sources and the index starting at 0, the first effect uses source 1, then 2, then
        // wraps to 0.
        m_useSeIndex++;
        if (m_useSeIndex >= m_seSrc.Count)
        {
            m_useSeIndex = 0;
        }

        var se = m_seSrc[m_useSeIndex];
        se.clip = clip;
        se.Play();
    }

    /// <summary>
    /// When nothing is playing this returns without touching a fade that may be running.
    /// </summary>
    public void StopBgm(float fadeTime = UseDefaultFadeTime)
    {
        if (!m_bgmSrc.isPlaying)
        {
            return;
        }

        if (m_coroutineFade != null)
        {
            this.StopCoroutine(m_coroutineFade);
            m_coroutineFade = null;
        }

        var wkFadeTime = fadeTime < 0.0f ? m_defaultFadeTime : fadeTime;
        m_coroutineFade = StartCoroutine(CrFadeOut(wkFadeTime: wkFadeTime));
    }

    /// <summary>
    /// soundId indexes m_seClip the same way as a SeId cast to int; every source currently holding
    /// that clip is stopped.
    /// </summary>
    public void StopSe(int soundId)
    {
        foreach (var se in m_seSrc)
        {
            if (se.clip == m_seClip[soundId])
            {
                se.Stop();
            }
        }
    }

    public void StopSeAll()
    {
        foreach (var se in m_seSrc)
        {
            se.Stop();
        }
    }

    /// <summary>
    /// デフォルトフェード時間を変更
    /// </summary>
    /// <param name="time"></param>
    public void SetDefaultFadeTime(float time)
    {
        m_defaultFadeTime = time;
    }

    private IEnumerator CrFadeIn(float wkFadeTime)
    {
        var timer = wkFadeTime;
        m_bgmSrc.volume = FadeRateMin;

        while (timer > 0.0f)
        {
            // For a 0.5 s fade, after 0.2 s the timer is 0.3, so the volume is 1 - 0.6 = 0.4.
            timer -= Time.deltaTime;
            // Volume rises evenly from FadeRateMin to FadeRateMax over the fade time.
            m_bgmSrc.volume = FadeRateMax - Mathf.Clamp01(timer / wkFadeTime);
            yield return null;
        }

        // Setting full volume here removes any overshoot from the last frame's step, and clearing
        // the handle marks that no fade is running.
        m_bgmSrc.volume = FadeRateMax;
        m_coroutineFade = null;
    }

    private IEnumerator CrFadeOut(float wkFadeTime)
    {
        var timer = wkFadeTime;
        m_bgmSrc.volume = FadeRateMax;

        while (timer > 0.0f)
        {
            timer -= Time.deltaTime;
            // Volume falls evenly from FadeRateMax to FadeRateMin over the fade time.
            m_bgmSrc.volume = Mathf.Clamp01(timer / wkFadeTime);
            yield return null;
        }

        m_bgmSrc.volume = FadeRateMin;
        // The source is stopped only once the volume has reached zero.
        m_bgmSrc.Stop();
        m_coroutineFade = null;
    }
}
