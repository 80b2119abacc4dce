/*
 * Turns an Animator's state changes into three one-shot callbacks for a loading transition. Update
 * counts state switches in layer 0 and treats the second state as the idle loop. It fires
 * idle-start as soon as that state is entered, and idle-end once a full loop has played outside a
 * transition. The third state fires the end callback after one full play. Bit flags in ani_status
 * stop each callback from firing more than once. When the Animator's object has the paging name, a
 * backward page sound plays at start and a forward one at idle end.
 */
using UnityEngine;

public class PageTransitionAnimator : MonoBehaviour
{
    // Transition Ani Index
    private const int TRANSIION_IDLE_START   = 0x01;
    /// <summary>
    /// Each constant is a separate bit, so all three fired callbacks can be recorded in one int.
    /// </summary>
    private const int TRANSIION_IDLE_END     = 0x02;
    private const int TRANSIION_END          = 0x04;

    private string ANIMATOR_NAME_DANCE_PAGING = "FastLoading_1S_revo";

    public BasicDelegateV transitionEndDelegate;
    public BasicDelegateV transitionIdleEndDelegate;
    public BasicDelegateV transitionIdleStartDelegate;
    private Animator animator;
    private int currentAniName = -1;
    /// <summary>
    /// Starts at -1, is set to 0 in Start for the first state, and goes up by one on each state
    /// switch.
    /// </summary>
    private int currentAniIndex = -1;
    private int ani_status;


    void Start()
    {
        animator = gameObject.GetComponent<Animator>();
        if (animator != null)
        {
            // Recording the first state's hash lets Update detect the first switch, which moves
            // the index to 1.
            currentAniName = animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
            currentAniIndex = 0;
            if (animator.name.Equals(ANIMATOR_NAME_DANCE_PAGING))
            {
                SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUiPageBackw());
            }
        }
    }

    void Update()
    {
        // Without an Animator component, Update never fires any callback.
        if (!animator)
        {
            return;
        }
		AnimatorStateInfo animatorStateInfo = this.animator.GetCurrentAnimatorStateInfo (0);
		if (animatorStateInfo.shortNameHash != currentAniName)
        {
			currentAniName = animator.GetCurrentAnimatorStateInfo (0).shortNameHash;
			currentAniIndex += 1;
		}

		float time = animator.GetCurrentAnimatorStateInfo (0).normalizedTime;
        // Enter Transition Idle Start
        // "Normalized time":
        //   For looping states, the integer part of the normalized time indicates how many loops before this state is completed.
        if (currentAniIndex == 1)
        {
            // time >= 0 holds from the idle state's first frame, so idle-start fires the moment
            // index 1 is reached.
            if (time >= 0 && (ani_status & TRANSIION_IDLE_START) == 0)
            {
                Manual_OnTransitionIdleStart();
            }
            // A normalizedTime above 1 means the state has played more than once; for example, 1.2
            // is one loop plus 20 percent. Requiring no active transition keeps this from firing
            // while the animator blends into the next state.
            if (time > 1 && !animator.IsInTransition(0) && (ani_status & TRANSIION_IDLE_END) == 0)
            {
                // end of Idle, manually calling animation durition time.
                Manual_OnTransitionIdleEnd();
            }  
        }
        // The end state is index 2, so LoadingEnd must move the animator into a third state for
        // this to fire.
        if (currentAniIndex == 2 && time > 1 && !animator.IsInTransition(0) &&  (ani_status & TRANSIION_END) == 0)
        {
                    // end of Idle, manually calling animation durition time.
             Manual_OnTransitionEnd();
        }

	}
   
    public void Manual_OnTransitionEnd()
    {
        // These methods are public and may also be called directly. Setting the flag first makes
        // any later automatic firing from Update a no-op.
        ani_status |= TRANSIION_END;
        if (transitionEndDelegate != null)
        {
            transitionEndDelegate();
        }
        Debug.Log(" ~~~~~ OnTransitionEnd");
    }


    public void Manual_OnTransitionIdleEnd()
    {
        ani_status |= TRANSIION_IDLE_END;
        if (transitionIdleEndDelegate != null)
        {
            transitionIdleEndDelegate();
        }
        if (animator != null && animator.name.Equals(ANIMATOR_NAME_DANCE_PAGING))
        {
            SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUiPageForw());
        }
        Debug.Log(" ~~~~~ OnTransitionIdleEnd");
    }


    public void Manual_OnTransitionIdleStart()
    {
        ani_status |= TRANSIION_IDLE_START;
        if (transitionIdleStartDelegate != null)
        {
            transitionIdleStartDelegate();
        }
        Debug.Log(" ~~~~~ OnTransitionIdleStart");
    }
    
    ////
    // UnityEditor Animator event created and bound
    // Test Function , but lost the event args of stateInfo, so change to manual calc

    public void OnTransitionEnd()
    {
        
    }
    

    public void OnTransitionIdleEnd()
    {
        
    }
    

    public void OnTransitionIdleStart()
    {
        
    }

}
