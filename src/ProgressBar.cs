/*
 * Shows a fill amount by resizing a RectTransform along one axis, or by scaling it when
 * percentScale is set. The first SetPercent call runs Init, which moves the pivot to the left or
 * bottom edge so the bar grows from that edge, records the starting size and resets the fill to
 * zero. Animated changes use a 0.1 s size animation. A request made while one is running becomes
 * the single pending target, and Update starts it once the running animation ends.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviourExtend
{
    [SerializeField]
    private float m_totalLength;

    [SerializeField]
    private float m_extendLength;

	[SerializeField]
    private Direction m_direction = Direction.HORIZONTAL;

    [SerializeField]
    private bool percentScale;

	private float currentPercent;
    private Vector2 initSize;

    /// <summary>
    /// Only the latest pending target is kept; a newer animated request overwrites it.
    /// </summary>
    private bool haveNextTarget = false;//there is one piror updated info waiting to done
    private Vector2 nextTargetSize;

    private bool init = false;
	
    void Awake()
    {
    }

    void Start()
    {
        
    }

    void Update()
    {
        if (haveNextTarget)
        {
            if (!IsAnimating())
            {
                DoAnimation();
            }
        }
    }


    public void SetTotalLength(float val)
    {
        m_totalLength = val;
    }

    public void SetExtendLength(float val)
    {
        m_extendLength = val;
    }

    private void Init()
    {
        if (init)
            return;

        Vector2 defaultpivot = gameObject.GetComponent<RectTransform>().pivot;

        // Pivot 0 on the growth axis keeps that edge fixed while sizeDelta changes.
        switch (m_direction)
        {
            case Direction.VERTICAL:
            {
                defaultpivot.y = 0;
            }
            break;
            case Direction.HORIZONTAL:
            {
                defaultpivot.x = 0;
            }
            break;
        }
        gameObject.GetComponent<RectTransform>().pivot = defaultpivot;
        init = true;
		
        // The other axis keeps this size in every later SetPercent.
        initSize = this.gameObject.GetComponent<RectTransform>().sizeDelta;
        InitPercent();
    }

    public void InitPercent()
    {
        haveNextTarget = false;
        SetPercent(0);
    }

    public void SetPercent(float fPercent, bool animation = false)
    {
        if (!init)
        {
            Init();
        }
        
        // Scale mode sets the scale to the raw value with no clamping and returns before
        // currentPercent or the size is touched.
        if (percentScale)
        {
            switch(m_direction)
            {
                case Direction.VERTICAL:
                    BasicFunc.SetScaleY(gameObject, fPercent);
                    break;
                case Direction.HORIZONTAL:
                    BasicFunc.SetScaleX(gameObject, fPercent);
                    break;
            }

            return;
        }

        // Clamped to 0..1; e.g. 1.3 becomes 1.
        currentPercent = fPercent;

        if (currentPercent > 1)
        {
            currentPercent = 1;
        }
        if (currentPercent < 0)
        {
            currentPercent = 0;
        }

        Vector2 newsize = Vector2.zero;
        // Length is the total times the percent plus the fixed extension; e.g. total 200,
        // extension 10 and percent 0.5 give 110.
        switch (m_direction)
        {
            case Direction.VERTICAL:
            {
                newsize = new Vector2(initSize.x, m_totalLength * currentPercent + m_extendLength);
            }
            break;
            case Direction.HORIZONTAL:
            {
                newsize = new Vector2(m_totalLength * currentPercent + m_extendLength, initSize.y);
            }
            break;
        }

        if (animation)
        {   // animation
            //if already have animation pending, can not start new one, or the old one will be break
            if (!IsAnimating())
            {
                nextTargetSize = newsize;
                DoAnimation();
            }
            else
            {
                nextTargetSize = newsize;
                haveNextTarget = true;
            }
        }
        else
        {
            // An immediate change cancels running animations and drops any pending target, so
            // neither can overwrite the new size.
            AnimationManager.RemoveAllAnimations(gameObject);
            gameObject.GetComponent<RectTransform>().sizeDelta = newsize;
            haveNextTarget = false;
        }
    }

    private void DoAnimation()
    {
        (AnimationManager.AddAnimation<JDAnimationSizeTo>(gameObject, 0.1f) as JDAnimationSizeTo).SetData(nextTargetSize);
        haveNextTarget = false;
    }

    private bool IsAnimating()
    {
        return AnimationManager.GetAnimation<JDAnimationSizeTo>(gameObject) != null;
    }

    public void AddPercent(float fPercent)
    {
        // Adds to the stored, clamped percent; e.g. 0.8 plus 0.5 ends at 1.
        SetPercent(currentPercent + fPercent);
    }
}
