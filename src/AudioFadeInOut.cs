// AudioFadeInOut: fades the AudioSource on the same sound object in and out. SoundManager starts
// the fade-in when it plays the sound (if enabled) and the fade-out when it stops it; at the end of
// a fade-out the sound stops and the finish callback gets its key (SoundManager then deletes the
// object), or, with no callback, the object is switched off for reuse.
using System;
using UnityEngine;

public class AudioFadeInOut : MonoBehaviour
{
    private enum FadeState
    {
        None,
        FadeIn,
        FadeOut,
    }

    [SerializeField]
    private bool fadeInEnable = true;
    [SerializeField]
    private float fadeInTime = 1.0f;
    [SerializeField]
    private float fadeOutTime = 1.0f;

    private AudioSource audioSource;
    private float fullVolume = 1.0f;
    private FadeState state = FadeState.None;
    private Action<string> finishCallBack;
    private string finishKey;

    public bool IsFadeInEnable
    {
        get
        {
            return fadeInEnable;
        }
    }

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        if (audioSource != null)
        {
            fullVolume = audioSource.volume;
        }
    }

    /// <summary>
    /// Stops a fade on its way and puts the volume back to full.
    /// </summary>
    public void ClearFadeEffect()
    {
        state = FadeState.None;
        if (audioSource != null)
        {
            audioSource.volume = fullVolume;
        }
    }

    public void PlayFadeInEffect()
    {
        if (audioSource == null)
        {
            return;
        }
        audioSource.volume = 0;
        state = FadeState.FadeIn;
    }

    public void StartFadeOutEffect()
    {
        if (audioSource == null)
        {
            FinishFadeOut();
            return;
        }
        state = FadeState.FadeOut;
    }

    public void SetFinishCallBack(Action<string> callBack, string key)
    {
        finishCallBack = callBack;
        finishKey = key;
    }

    void Update()
    {
        if (state == FadeState.None || audioSource == null)
        {
            return;
        }
        float deltaTime = Time.unscaledDeltaTime;
        if (state == FadeState.FadeIn)
        {
            float step = fadeInTime > 0 ? fullVolume * deltaTime / fadeInTime : fullVolume;
            audioSource.volume = Mathf.Min(fullVolume, audioSource.volume + step);
            if (audioSource.volume >= fullVolume)
            {
                state = FadeState.None;
            }
        }
        else
        {
            float step = fadeOutTime > 0 ? fullVolume * deltaTime / fadeOutTime : fullVolume;
            audioSource.volume = Mathf.Max(0, audioSource.volume - step);
            if (audioSource.volume <= 0)
            {
                FinishFadeOut();
            }
        }
    }

    private void FinishFadeOut()
    {
        state = FadeState.None;
        if (audioSource != null)
        {
            audioSource.Stop();
            audioSource.volume = fullVolume;
        }
        if (finishCallBack != null)
        {
            Action<string> callBack = finishCallBack;
            finishCallBack = null;
            callBack(finishKey);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
