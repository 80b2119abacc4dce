/*
 * Tracks two loading steps, audio and video, as bits in loadFlag. LoadVideo reports after a
 * three-second delay animation, and LoadAudio reports at once.
 */
using UnityEngine.UI;

public class TutorialAndAd : MonoBehaviourPanel
{
    enum LoadFlag 
    {
        AUDIO = 1,
        VIDEO = 2,
    }
    private int loadFlag = 0;

    private void Init()
    {
        loadFlag = 0;
        // XOR from zero sets both bits: 0 ^ 2 ^ 1 = 3.
        loadFlag ^= (int)LoadFlag.VIDEO;
        loadFlag ^= (int)LoadFlag.AUDIO;
    }

    private void Awake()
    {
    }

    private void OnEnable()
    {

    }

    private void Update()
    {

    }

    private void LoadVideo()
    {
        AnimationManager.AddAnimation<JDAnimationDelay>(gameObject, 3f, delegate(BaseAnimation ba)
        {
            LoadOver((int)LoadFlag.VIDEO);
        });
    }

    private void LoadAudio()
    {
        LoadOver((int)LoadFlag.AUDIO);
    }

    private void LoadOver(int v)
    {
    }
}
