/*
 * Plays sound effects and background music by instantiating audio prefabs under this component's
 * object. One-shot effects are not tracked, and a timer schedules their removal. Background tracks
 * are kept in audioList under a key built from the prefab path and an extra key, so one prefab can
 * play as several tracks. PlayBGM creates or reuses an entry; StopBGM fades, stops, hides or
 * deletes it; DeleteSoundObject destroys the object and drops the entry. A single coroutine field
 * drives custom loop points, so only one track at a time loops from a point other than the start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.UI.Page;

public class SoundManager : MonoBehaviourExtend
{

    /// <summary>
    /// Set in Awake; GetInstance returns null before that.
    /// </summary>
    private static SoundManager instance;
    private class AudioInfo
    {
        public GameObject audio;
        /// <summary>
        /// When true, stopping or finishing the track destroys its object; when false, StopBGM only
        /// deactivates it so it can be reused.
        /// </summary>
        public bool autoDelete = true;

        public AudioInfo()
        {
        }

        public AudioInfo(GameObject audio, bool autoDelete)
        {
            this.audio = audio;
            this.autoDelete = autoDelete;
        }
    }

    private Dictionary<string, AudioInfo> audioList = new Dictionary<string, AudioInfo>();
    private IEnumerator coroutine = null;
    private bool bSFXTriggered;

    public static SoundManager GetInstance()
    {
        return instance;
    }

    private void Awake()
    {
        instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
    }

    private IEnumerator Loop(AudioSource audio, float loopStart)
    {
        while (true)
        {
            // Waits until 0.1 s before the clip ends, then jumps back to loopStart. Example: a 120
            // s clip at 5 s with loopStart 30 waits 114.9 s, jumps to 30, then waits 89.9 s each
            // lap.
            yield return new WaitForSeconds(audio.clip.length - audio.time - 0.1f);
            audio.time = loopStart;
        }
    }

    public void initializeSFXTriggered()
    {
        bSFXTriggered = false;
    }

    public bool isSFXTriggered()
    {
        return bSFXTriggered;
    }

    public GameObject PlayOneTimeSFX(string key)
    {
        // The flag is set before the prefab loads, so a failed load still counts as triggered
        // until initializeSFXTriggered clears it.
        bSFXTriggered = true;

        GameObject prefab = ResourceManager.GetInstance().LoadResource<GameObject>(key);
        if (prefab == null)
        {
            Debug.LogError("no audio prefab [" + key + "]");
            return null;
        }

        var prefabCopy = (GameObject)Object.Instantiate(prefab);
        BasicFunc.SetParent(prefabCopy, gameObject);
        AudioSource audio = prefabCopy.GetComponent<AudioSource>();

        if (audio == null)
        {
            Debug.LogWarning("no audio source on this object");
            return null;
        }

        if (audio.clip == null)
        {
            Debug.LogWarning("no audio clip on this source");
            return null;
        }

        if (!audio.isPlaying)
        {
            audio.Play();
        }
        // The extra 0.2 s gives playback a margin before DeleteSoundObject runs with the prefab
        // path as its key.
        prefabCopy.AddComponentIfNo<AutoDestroyTimer>().SetTime(audio.clip.length + 0.2f, DeleteSoundObject, key);

        return prefabCopy;
    }

    public void PlayBGM(string key, bool loop = false, bool autoDelete = false, AudioClip clip = null,
        string extraKey = "",
        float startTime = 0, float loopTime = 0)
    {
        GameObject soundObject = null;
        string realKey = MakeKey(key, extraKey);

        // A key already in the list reuses its object, including one that StopBGM deactivated. An
        // autoDelete passed on a later call does not change the stored flag.
        if (!audioList.ContainsKey(realKey))
        {
            GameObject prefab = ResourceManager.GetInstance().LoadResource<GameObject>(key);
            if (prefab == null)
            {
                Debug.LogError("no audio prefab [" + realKey + "]");
                return;
            }
            soundObject = (GameObject)Object.Instantiate(prefab);
            BasicFunc.SetParent(soundObject, gameObject);
            audioList.Add(realKey, new AudioInfo(soundObject, autoDelete));
        }
        else
        {
            soundObject = audioList[realKey].audio;
        }

        if (soundObject.activeSelf == false)
        {
            soundObject.SetActive(true);
        }

        AudioFadeInOut fadeEffect = soundObject.GetComponent<AudioFadeInOut>();
        if (fadeEffect != null)
        {
            // Any running fade is cleared before the optional fade-in, so a track that is fading
            // out is brought back.
            fadeEffect.ClearFadeEffect();
            if (fadeEffect.IsFadeInEnable)
            {
                fadeEffect.PlayFadeInEffect();
            }
        }

        AudioSource audio = soundObject.GetComponent<AudioSource>();

        if (audio == null)
        {
            Debug.LogWarning("no audio source on this object");
            return;
        }

        if (clip != null)
        {
            audio.clip = clip;
        }

        if (audio.clip == null)
        {
            Debug.LogWarning("no audio clip on this source");
            return;
        }

        // startTime only applies when the source is not already playing, so calling PlayBGM on a
        // playing track leaves its position alone.
        if (!audio.isPlaying)
        {
            audio.time = startTime;
            audio.Play();
        }

        // loopTime 0 uses the engine's loop flag and stops the shared loop coroutine, whichever
        // track started it. Any other value forces looping and restarts the coroutine for this
        // source from loopTime.
        if (loopTime == 0)
        {
            audio.loop = loop;
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
                coroutine = null;
            }
        }
        else
        {
            audio.loop = true;
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
            coroutine = Loop(audio, loopTime);
            StartCoroutine(coroutine);
        }

        if (autoDelete)
        {
            // A looping track never ends on its own, so its deletion is tied to the fade effect's
            // finish callback and only happens if the object has a fade effect. A non-looping
            // track gets a timer for the clip length instead.
            if (audio.loop){
                if (fadeEffect != null)
                {
                    fadeEffect.SetFinishCallBack(DeleteSoundObject, realKey);
                }
            }
            else
            {
                soundObject.AddComponentIfNo<AutoDestroyTimer>().SetTime(audio.clip.length, DeleteSoundObject, realKey);
            }
        }

        BGMDataManager.GetInstance();
        EventManager.GetInstance().SendEvent(EventSignal.OnSoundPlay, null);
    }

    public void StopBGM(string key, string extraKey = "", bool rightNow = false)
    {
        string realKey = MakeKey(key, extraKey);

        // An unknown key is ignored with a warning.
        if (audioList.ContainsKey(realKey) == false || audioList[realKey] == null)
        {
            Debug.LogWarning("preview key [" + realKey + "] does not exist");
            return;
        }

        var info = audioList[realKey];
        var instanceAudio = info.audio;
        AudioFadeInOut fadeEffect = null;
        if (instanceAudio != null)
        {
            fadeEffect = instanceAudio.GetComponent<AudioFadeInOut>();
        }

        // The shared loop coroutine is stopped on every stop, even when it drives a different
        // track.
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }

        // With a fade effect and rightNow false, the fade-out takes over, and deletion then
        // depends on the finish callback that PlayBGM set up.
        if (fadeEffect != null && !rightNow)
        {
            fadeEffect.StartFadeOutEffect();
        }
        else
        {
            // An entry whose object was already destroyed is simply removed.
            if (instanceAudio == null)
            {
                DeleteSoundObject(realKey);
                return;
            }

            AudioSource audio = instanceAudio.GetComponent<AudioSource>();
            audio.Stop();

            if (info.autoDelete)
            {
                DeleteSoundObject(realKey);
            }
            else
            {
                instanceAudio.SetActive(false);
            }
        }
    }

    public AudioSource GetCurrentBGM()
    {
        // Returns the first active entry whose source has loop set, or null if there is none.
        foreach (var info in audioList)
        {
            var obj = info.Value.audio;
            if (obj != null && obj.activeSelf)
            {
                var audio = info.Value.audio.GetComponent<AudioSource>();
                if (audio != null && audio.loop)
                {
                    return audio;
                }
            }
        }
        return null;
    }

    private void DeleteSoundObject(string realKey)
    {
        if (audioList.ContainsKey(realKey))
        {
            if (audioList[realKey].audio != null)
            {
                Object.Destroy(audioList[realKey].audio);
            }
            audioList.Remove(realKey);
        }
        else
        {
            Debug.LogWarning("preview key [" + realKey + "] does not exist");
        }
    }

    public void SetAudioVolume(float value)
    {

    }

    string MakeKey(string key, string extraKey)
    {
        // Example: key "bgm/a" with extra key "x" gives "bgm/a_extra : x".
        return key + "_extra : " + extraKey;
    }
}
