/*
 * Manages one loading overlay that closes only when two conditions hold: the caller has signalled
 * that loading is done, and the animator has reached the end of its idle loop. Awake hides the
 * object, subscribes to the animator script's three callbacks and registers with the manager.
 * StartLoading shows the overlay, and FinishLoading or the ready-panel coroutine marks loading as
 * done. Once both flags are set, the LoadingEnd trigger fires. The final animation callback
 * destroys the object, which unregisters it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PageTransitionPanel : MonoBehaviourPanel
{
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private PageTransitionAnimator animatorScript;
    private bool animationTimeEnough;
    private bool finish;
    private BasicDelegateV idleStartFunc;
    void Start()
    {

    }

    protected override void Awake()
    {
        base.Awake();
        gameObject.SetActive(false);
        animatorScript.transitionIdleStartDelegate += OnTransitionIdleStart;
        animatorScript.transitionIdleEndDelegate += OnTransitionIdleEnd;
        animatorScript.transitionEndDelegate += OnTransitionEnd;
        PageTransitionManager.GetInstance().RegisterPage(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        PageTransitionManager.GetInstance().UnregisterPage(this);
    }

    public void FinishLoading(bool force = false)
    {
        finish = true;
        if (force)
        {
            // force skips the wait for the idle loop, so the LoadingEnd trigger is set
            // immediately.
            animationTimeEnough = true;
        }
        TryFinishLoading();
    }

    void TryFinishLoading()
    {
        // Whichever of the two flags is set second causes the trigger; for example, if
        // FinishLoading runs before idle-end, the trigger waits for OnTransitionIdleEnd.
        if (animationTimeEnough && finish)
        {
            RealFinishLoading();
        }
    }

    public void StartLoading(BasicDelegateV idleStart = null)
    {
        Debug.Log("[Loading] start");
        if (idleStart != null)
        {
            idleStartFunc += idleStart;
        }
        gameObject.SetActive(true);
    }

    void RealFinishLoading()
    {
        animator.SetTrigger("LoadingEnd");
    }

    void OnTransitionEnd()
    {
        Destroy(gameObject);
    }

    void OnTransitionIdleStart()
    {
        // Reaching idle start takes this panel out of the manager's unentered count.
        PageTransitionManager.GetInstance().PageEnterFinished(this);
        if (idleStartFunc != null)
        {
            idleStartFunc();
            // Callbacks added by repeated StartLoading calls pile up here and are cleared after
            // the first idle start, so each one runs once.
            idleStartFunc = null;
        }
    }

    void OnTransitionIdleEnd()
    {
        animationTimeEnough = true;
        TryFinishLoading();
    }

    public void WaitForPanelReady(MonoBehaviourPanel panel)
    {
        StartCoroutine(PanelReady(panel));
    }

    IEnumerator PanelReady(MonoBehaviourPanel panel)
    {
        // Waits on the object returned by StartReady before reporting loading as finished.
        MonoBehaviourPanel.PanelReady panelReady = panel.StartReady();
        yield return panelReady;
        FinishLoading(false);
    }
}
