/*
 * Scrolls a Text horizontally inside containerRect when it is wider than the container, pausing at
 * each end. The pauses are chained delay animations: startStayStateTimeout snaps the text back to
 * x = 0 and clears stayState after stayTime. Update then moves the text left at speed units per
 * second until its right edge reaches the container's, sets stayState and waits stayTime before
 * the next snap.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollText : MonoBehaviour
{
	private const float stayTime = 0.5f;
	private const float speed = 80.0f;
	
    private UnityEngine.UI.Text text;

    private string lastUpdateText = string.Empty;

    private bool stayState = true;

    [SerializeField]
    private RectTransform containerRect;

	void Awake()
	{
		text = gameObject.GetComponent<UnityEngine.UI.Text>();
        reset();
	}
	
    void Update()
    {
        if (stayState)
            return;

        // Text changes are noticed only while scrolling; because lastUpdateText starts empty, the
        // first scrolling frame with non-empty text also resets once.
        if (text.text != lastUpdateText)
        {
            lastUpdateText = text.text;
            reset();
            return;
        }

        RectTransform p = this.GetComponent<RectTransform>();
        float x = p.anchoredPosition.x, y = p.anchoredPosition.y;

        // Text that fits stays at x = 0, and this check runs again every frame.
        if (p.rect.width < containerRect.rect.width)
        {
            x = 0;
            stayState = false;
        }
        else if (x + p.rect.width > containerRect.rect.width)
        {
            x -= speed * Time.deltaTime;
        }
        else
        {
            stayState = true;
            stayStateTimeout();
        }

        p.anchoredPosition = new Vector2(x, y);
	}

    private void stayStateTimeout()
    {
        // Clearing animations first keeps only one delay chain alive.
        AnimationManager.RemoveAllAnimations(gameObject);
        
        AnimationManager.AddAnimation<JDAnimationDelay>(gameObject, stayTime, (BaseAnimation ba) =>
        {
           startStayStateTimeout(); 
        });
    }

    private void startStayStateTimeout()
    {
        {
            RectTransform rt = this.GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(0, rt.anchoredPosition.y);
        }

        AnimationManager.RemoveAllAnimations(gameObject);

        AnimationManager.AddAnimation<JDAnimationDelay>(gameObject, stayTime, (BaseAnimation ba) =>
        {
            stayState = false;
        });
    }

    public void reset()
    {
        AnimationManager.RemoveAllAnimations(gameObject);
        stayState = true;
        startStayStateTimeout();
    }
}
