/*
 * Fires an Animator trigger whenever the chosen beat event arrives, with the beat type deciding
 * which EventManager signal to listen to. Start hashes the trigger name and registers. ChangeState
 * swaps the beat type and registers again, and each registration first unregisters this object's
 * events, so at most one beat signal is bound at a time.
 */
using UnityEngine;

public class ui_BeatReceiver : MonoBehaviourExtend
{

    public Animator m_Animator;    
    [SerializeField]
    private BGMBeatManager.beatType m_beatType = BGMBeatManager.beatType.kick;
    public string m_triggerName = "BeatIt";
    private int m_ID;
    // Use this for initialization
    void Start()
    {
        // Hashed once here, so a later change to m_triggerName has no effect.
        m_ID = Animator.StringToHash(m_triggerName);
        OnStateChange();
    }

    void OnBeatFunc(BaseObject obj)
    {
        if (m_Animator == null) return;
        // Beats that arrive while the Animator is disabled or inactive are dropped, not queued.
        if (m_Animator.isActiveAndEnabled)
        {
            m_Animator.SetTrigger(m_ID);
        }
    }

    public void ChangeState(BGMBeatManager.beatType beatType)
    {
        m_beatType = beatType;
        OnStateChange();
    }

    void OnStateChange()
    {
        // Clears this object's earlier registration so that switching types does not leave two
        // signals bound. None leaves it with no signal.
        Singleton<EventManager>.GetInstance().UnregisterEvent(this);

        switch (m_beatType)
        {
            case BGMBeatManager.beatType.None:
                break;
            case BGMBeatManager.beatType.kick:
                RegisterEvent(EventSignal.BeatOnKick, OnBeatFunc);
                break;
            case BGMBeatManager.beatType.snare:
                RegisterEvent(EventSignal.BeatOnSnare, OnBeatFunc);
                break;
            case BGMBeatManager.beatType.hithat:
                RegisterEvent(EventSignal.BeatOnHitHat, OnBeatFunc);
                break;
            case BGMBeatManager.beatType.energy:
                RegisterEvent(EventSignal.BeatOnEnergy, OnBeatFunc);
                break;

            default:                
                break;
                
        }
    }


}
