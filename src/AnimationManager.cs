/*
 * A frame-driven tween base class plus GameObject extension helpers that create, find and remove
 * tweens. AddAnimation puts each tween on a new GameObject of its own, attaches that object to the
 * target through BasicFunc.SetParent, records the target in m_mainObject and calls Init. Each
 * frame, Update adds up time, waits out any delay, calls OnAnimationStart once, computes eased
 * progress and calls DoAnimation. When the duration is reached, EndAnimation runs the end hook and
 * the callback, then either destroys the holder object or only disables the component. A negative
 * duration (INF_DURATION) never ends by time.
 */
using UnityEngine;

public abstract class BaseAnimation : MonoBehaviour
{
    public delegate void AnimationEndFunc( BaseAnimation ba );

    /// <summary>
    /// Delay in seconds; any value of 0 or less means no delay. Once it has passed, it is set to -1
    /// so later frames skip it.
    /// </summary>
    public float m_fdelay = -1; //延时
    public bool m_bRemoveWhenEnd = true;
    /// <summary>
    /// Exponent applied to progress: 1 is linear, and with 2, half the time gives 0.5^2 = 0.25.
    /// </summary>
    public float m_fEase = 1; //缓动因子
    protected float m_fElapsed; //已过时间
    protected float m_fDuration; //持续时间
    protected float m_fProcess; //已播放比例

    protected AnimationEndFunc m_callback; //动画结束回调

    /// <summary>
    /// Instance field, so it pauses only this component; elapsed time does not advance while it is
    /// set.
    /// </summary>
    bool pauseAllAnimations = false;

    public GameObject m_mainObject;   //挂载动画的物体
    protected bool m_banimationstart;

    public void PauseAllAnimations(bool val)
    {
        pauseAllAnimations = val;
    }

    /// <summary>
    /// Clearing the start flag makes re-enabling call StartAnimation again, resetting elapsed time
    /// and progress; JDAnimationQueue relies on this to replay its children on every pass.
    /// </summary>
    void OnDisable()
    {
        m_banimationstart = false;
    }
    void StartAnimation()
    {
        m_fElapsed = 0;
        m_fProcess = 0;
        OnAnimationStart();
        m_banimationstart = true;
    }

    void Update()
    {
        if (pauseAllAnimations)
        {
            return;
        }

        m_fElapsed += Time.deltaTime;
        if (m_fdelay > 0)
        {
            if (m_fElapsed >= m_fdelay)
            {
                // Leftover time carries into the animation: with delay 0.5 and elapsed 0.52,
                // elapsed becomes 0.02 and this same frame starts the animation.
                m_fElapsed -= m_fdelay;
                m_fdelay = -1;
            }
            else
            {
                return;
            }
        }

        if (!m_banimationstart)
        {
            StartAnimation();
        }

        // Duration 2 with elapsed 0.5 gives progress 0.25. Zero duration finishes at once, and a
        // negative duration keeps progress at 0.
        if (m_fDuration > 0)
        {
            m_fProcess = m_fElapsed / m_fDuration;
            if (m_fProcess > 1)
            {
                m_fProcess = 1;
            }
        }
        else if (m_fDuration == 0)
        {
            m_fProcess = 1;
        }
        else
        {
            m_fProcess = 0;
        }

        m_fProcess = Mathf.Pow(m_fProcess, m_fEase); //应用缓动

        // A negative duration never passes this test, so infinite animations end only through
        // EndAnimation or removal. A finishing frame still calls DoAnimation with progress 1
        // before ending.
        if (m_fDuration >= 0 && m_fElapsed >= m_fDuration)
        {
            m_fElapsed = m_fDuration;
            DoAnimation();
            EndAnimation();
        }
        else
        {
            DoAnimation();
        }
    }

    /// <summary>
    /// AddAnimation calls this right after AddComponent, before the first Update reads the
    /// duration.
    /// </summary>
    public void Init(float duration, AnimationEndFunc func)
    {
        m_fDuration = duration;
        m_callback = func;
    }

    /// <summary>
    /// The order is: subclass hook, then callback, then removal or disable. Disabling keeps the
    /// component so it can be re-enabled and restarted.
    /// </summary>
    public void EndAnimation()
    {
        OnAnimationEnd();
        if (m_callback != null)
        {
            m_callback(this);
        }

        if (m_bRemoveWhenEnd)
        {
            RemoveAnimation();
        }
        else
        {
            enabled = false;
        }
    }

    public void RemoveAnimation()
    {
        OnAnimationRemoved();
        // Destroys the whole holder object that AddAnimation created for this component.
        Destroy(gameObject);
    }
    public void SetCallback(AnimationEndFunc func)
    {
        m_callback = func;
    }

    protected virtual void DoAnimation() { }
    protected virtual void OnAnimationStart() { }
    protected virtual void OnAnimationEnd() { }
    protected virtual void OnAnimationRemoved() { }
}

public static class AnimationManager
{
    public const float INF_DURATION = -1;

    public static bool HaveAnimation(this GameObject obj)
    {
        // Searches obj and its children, which is where AddAnimation's holder objects sit.
        return (obj.GetComponentInChildren<BaseAnimation>() != null);
    }

    /// <summary>
    /// The default INF_DURATION makes the animation run until a subclass or caller ends it.
    /// </summary>
    public static T AddAnimation<T>(this GameObject obj, float duration = INF_DURATION, BaseAnimation.AnimationEndFunc func = null) where T : BaseAnimation
    {
        GameObject aniObj = new GameObject();
        T ba = aniObj.AddComponent<T>();
        BasicFunc.SetParent(aniObj, obj);
        ba.m_mainObject = obj;
        ba.Init(duration, func);

        return ba;
    }

    public static T GetAnimation<T>(this GameObject obj) where T : BaseAnimation
    {
        T ba = obj.GetComponentInChildren<T>();
        return ba;
    }

    public static void RemoveAnimation<T>(this GameObject obj) where T : BaseAnimation
    {
        // Removes only the first match found; OnAnimationRemoved runs before destruction.
        T ba = obj.GetComponentInChildren<T>();
        if (ba != null)
        {
            ba.RemoveAnimation();
        }
    }

    /// <summary>
    /// Destroys the holder objects directly, so no OnAnimationRemoved hook or end callback runs
    /// here.
    /// </summary>
    public static void RemoveAllAnimations(this GameObject obj)
    {
        BaseAnimation[] bas = obj.GetComponentsInChildren<BaseAnimation>();
        for (int i = 0; i < bas.Length; ++i)
        {
            if (bas[i] != null)
            {
                GameObject.Destroy(bas[i].gameObject);
            }
        }
    }
}
