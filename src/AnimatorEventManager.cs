/*
 * Bridges this object's Animator to game-flow, sound and avatar actions through small
 * parameterless methods, and ties the Animator's playback to the global pause state. Start caches
 * the Animator and subscribes OnPauseGame to the PauseGame singleton's event, so pausing freezes
 * the animation and shows a black mask. StartGameTrigger either starts the game or resumes it from
 * pause, clearing a pending reborn flag on the way.
 */
using TelbeLia;
using UnityEngine;

public class AnimatorEventManager : MonoBehaviour {

    public LAppModelProxy m_AvatarAnimator;
    public GameObject m_blackMask;
    private Animator animator;
	// Use this for initialization
	void Start ()
    {
        animator = GetComponent<Animator>();
        // The subscription comes after the Animator is cached on the line above, because
        // OnPauseGame uses that Animator.
        PauseGame.GetInstance().OnPauseGame += OnPauseGame;
    }

    public void SetActiveDisable()
    {
        gameObject.SetActive(false);
    }

    public void StartGameTrigger()
    {

        // Before the game has started this begins it. Afterwards it resumes play, first moving the
        // energy bar into its reborning state if a reborn is pending.
        if (!PauseGame.GetInstance().GameStarted)
        {
            NavigationController.GetInstance().startGame();
        }
        else
        {
            //复活路线
            if (DancerRoom2.getInstance().RebornFlag)
            {
                //设置energbar从red进入yellow
                EnergyBar.getInstance().changeState(EnergyBar.EnergyState.ReBorning);

                // Cleared so that the next resume does not repeat the reborn transition.
                DancerRoom2.getInstance().RebornFlag = false;
            }
            PauseGame.GetInstance().Resume_OnAnimatorFinish();

        }
    }

	public void PlayAvatarSayHelloAnim()
	{
		if (m_AvatarAnimator != null)
		{
			m_AvatarAnimator.GetModel().PlayTheHelloAnimation();
		}
	}

    public void PlayCountDownAudio()
    {
        SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUiCountdownOs());
    }

    public void PlayFinalCountDownAudio()
    {
        SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUiCountdownFinalOs());
    }

    public void SetAvatarCanvasEnable()
    {
        m_AvatarAnimator.SetVisible(true);
    }

    public void SetAvatarCanvasDisable()
    {
        // The avatar is hidden only on devices flagged for low quality. Otherwise it stays
        // visible.
        if(Singleton<DeviceManager>.GetInstance().NeedLowQuality)
        m_AvatarAnimator.SetVisible(false);
    }

    void OnPauseGame(bool pause)
    {
        if (pause)
        {
            m_blackMask.SetActive(true);
            // Speed 0 freezes the Animator where it is, and unpausing restores the normal speed of
            // 1.
            animator.speed = 0;
        }
        else
        {
            m_blackMask.SetActive(false);
            animator.speed = 1;
        }
    }
}
