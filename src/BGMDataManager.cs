/*
 * Keeps a spectrum snapshot of the current background music for other components to read.
 * GetInstance lazily creates a persistent GameObject hosting the component and also brings up
 * BGMBeatManager. The audio source comes from SoundManager: it is fetched in Start, fetched again
 * whenever a sound-play event fires, and retried every frame while still null. Each Update then
 * overwrites the shared sample buffer in place, so SimpleDatas always returns the same array.
 */
using UnityEngine;

public class BGMDataManager : MonoBehaviourExtend
{
    /// <summary>
    /// Its integer value sets the spectrum buffer length, which Unity's GetSpectrumData requires to
    /// be a power of two from 64 to 8192.
    /// </summary>
    public SimplerType m_AudioSimpler = SimplerType.S_64; 

    private static BGMDataManager instance;
    private AudioSource m_BGM;
    private float[] m_simpleDatas;

    public AudioSource BGM
    {
        get
        {
            if(m_BGM == null)
            {
                if(SoundManager.GetInstance() != null)
                {
                    m_BGM = SoundManager.GetInstance().GetCurrentBGM();
                }
            }
            return m_BGM;
        }
    }

    public float[] SimpleDatas
    {
        get
        {
            return m_simpleDatas;
        }
    }

    public static BGMDataManager GetInstance()
    {
        if(instance == null)
        {
            instance = new GameObject().AddComponent<BGMDataManager>();
            DontDestroyOnLoad(instance);
            BGMBeatManager.GetInstance();
        }
        return instance;
    }

    void Start()
    {
        RegisterEvent(EventSignal.OnSoundPlay,new EventManager.EventFunc(ResetNewBGM));
        if(SoundManager.GetInstance() != null)
        {
            m_BGM = SoundManager.GetInstance().GetCurrentBGM();
        }
        m_simpleDatas = new float[(int)m_AudioSimpler];
    }

    void Update()
    {
        if(m_BGM == null)
        {
            if(SoundManager.GetInstance() != null)
            {
                m_BGM = SoundManager.GetInstance().GetCurrentBGM();
            }
            // No spectrum is read on the frame the source is found; sampling starts on the next
            // frame.
            return;
        }
        m_BGM.GetSpectrumData(m_simpleDatas,0,FFTWindow.Triangle);
    }

    private void ResetNewBGM(BaseObject obj)
    {
        m_BGM = SoundManager.GetInstance().GetCurrentBGM();
    }

    private void TestAudioFunc()
    {
        // Starting at 1 and stopping one short of the end keeps the i-1 and i+1 reads in range.
        for (int i = 1; i < m_simpleDatas.Length - 1; i++)
        {
            Debug.DrawLine(new Vector3(i - 1, m_simpleDatas[i] + 10, 0), new Vector3(i, m_simpleDatas[i + 1] + 10, 0), Color.red);
            Debug.DrawLine(new Vector3(i - 1, Mathf.Log(m_simpleDatas[i - 1]) + 10, 2), new Vector3(i, Mathf.Log(m_simpleDatas[i]) + 10, 2), Color.cyan);
            Debug.DrawLine(new Vector3(Mathf.Log(i - 1), m_simpleDatas[i - 1] - 10, 1), new Vector3(Mathf.Log(i), m_simpleDatas[i] - 10, 1), Color.green);
            Debug.DrawLine(new Vector3(Mathf.Log(i - 1), Mathf.Log(m_simpleDatas[i - 1]), 3), new Vector3(Mathf.Log(i), Mathf.Log(m_simpleDatas[i]), 3), Color.yellow);
        }
    }
}
