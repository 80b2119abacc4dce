/*
 * Renders one karaoke lyric line as a dimmed full-line text plus a highlighted text that is
 * revealed segment by segment as playback time advances. Init resets the texts, masks and
 * animations for a line, and ForceUpdate is then fed the current time in milliseconds. Each time a
 * segment's start time is reached, the next segment is appended to the highlighted string and Move
 * slides the texts and masks over the rest of that segment's duration. The first segment reached
 * also triggers StartLyric, which measures the line and places the masks. After the last segment,
 * a delayed Disappear fades the object out and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LyricsOneLineShow : MonoBehaviour
{
    /// <summary>
    /// Milliseconds to wait after the last segment ends before the fade-out starts.
    /// </summary>
    private const long DISAPPEAR_DELAY_TIME_MS = 2000;
    /// <summary>
    /// Length of the fade-out started by Disappear, in milliseconds.
    /// </summary>
    private const long DISAPPEAR_TIME_MS = 200;

    [SerializeField]
    private Text lyricUpText;
    [SerializeField]
    private Text lyricDownText;
    [SerializeField]
    private Text lyricFrameText;
    [SerializeField]
    private GameObject upMaskObject;
    [SerializeField]
    private GameObject downMaskObject;

    /// <summary>
    /// Index of the segment ForceUpdate waits for next; once it reaches Count, every segment has
    /// been started.
    /// </summary>
    private int currentShowIndex;
    /// <summary>
    /// Text of the highlighted layer. After Init it holds segment 0, and it gains one more segment
    /// each time a segment starts, so it runs one segment ahead of the current one until the last.
    /// </summary>
    private string readyShowLyric;
    private LyricOneLine lyricOneLine;
    /// <summary>
    /// Measured in StartLyric and used by Move for its target positions, so Move must not run
    /// before StartLyric; ForceUpdate keeps that order for segment 0.
    /// </summary>
    private float totalTextWidth;

    private Color lyricDisableColor = new Color(0.3f, 0.3f, 0.3f);
    private Color lyricNormalColor = Color.white;
    private Color lyricHighLightColor = new Color(0.5f, 0.5f, 0.754f);
    /// <summary>
    /// Kept so the color setters can reapply whichever color the full-line text currently uses.
    /// </summary>
    private bool isGrey = false;
    /// <summary>
    /// Makes Disappear start the fade and Destroy only once; Init clears it.
    /// </summary>
    private bool isDisappearing = false;

    void Start()
    {
        lyricUpText.color = lyricHighLightColor;
    }

    void Update()
    {
    }

    /// <summary>
    /// Only the full-line text switches between the disable and normal colors; the highlighted text
    /// keeps its own color.
    /// </summary>
    public void Grey(bool val)
    {
        isGrey = val;
        if (val)
        {
            lyricDownText.color = lyricDisableColor;
        }
        else
        {
            lyricDownText.color = lyricNormalColor;
        }
    }

    public void SetLyricHighLightColor(Color color)
    {
        lyricHighLightColor = color;
        lyricUpText.color = lyricHighLightColor;
    }

    public void SetLyricNormalColor(Color color)
    {
        lyricNormalColor = color;
        // Going through Grey means the new color shows at once only if the line is currently in
        // the normal state.
        Grey(isGrey);
    }

    public void SetLyricDisableColor(Color color)
    {
        lyricDisableColor = color;
        Grey(isGrey);
    }

    /// <summary>
    /// Must be called before ForceUpdate, which does nothing while no line is set. Calling it again
    /// reuses the same object for another line.
    /// </summary>
    public void Init(LyricOneLine lyricOneLine)
    {
        this.lyricOneLine = lyricOneLine;

        lyricFrameText.text = string.Empty;
        lyricDownText.text = string.Empty;
        lyricUpText.text = string.Empty;

        readyShowLyric = string.Empty;
        if (lyricOneLine.lyrics.Count > 0)
        {
            readyShowLyric += lyricOneLine.lyrics[0].str;
        }
        string toShow = lyricOneLine.GetTotalString();

        //remove animation
        AnimationManager.RemoveAllAnimations(lyricUpText.gameObject);
        // Clearing earlier animations, including a pending delay-then-Disappear on this object,
        // keeps them from moving or destroying the freshly initialised line.
        AnimationManager.RemoveAllAnimations(upMaskObject);
        AnimationManager.RemoveAllAnimations(gameObject);
        isDisappearing = false;

        BasicFunc.SetAlpha(gameObject, 1f);

        lyricDownText.text = toShow;
        lyricFrameText.text = toShow;
        BasicFunc.SetWidth(downMaskObject, 2000);
        lyricDownText.GetComponent<RectTransform>().localPosition = Vector3.zero;

        lyricUpText.text = readyShowLyric;
        BasicFunc.SetWidth(upMaskObject, 0);

        // The line stays greyed until its first segment starts, when StartLyric calls Grey(false).
        Grey(true);

        currentShowIndex = 0;
    }

    /// <summary>
    /// Handles at most one segment per call; if t has already passed several start times, the later
    /// ones are picked up on following calls. Example: segment 0 starts at 1000 with duration 400,
    /// and a call with t = 1100 starts the line and animates over 1400 - 1100 = 300 ms.
    /// </summary>
    public void ForceUpdate(long t)
    {
        if (lyricOneLine == null)
        {
            return;
        }

        if (currentShowIndex < lyricOneLine.lyrics.Count)
        {
            if (t >= lyricOneLine.lyrics[currentShowIndex].startMs)
            {
                if (currentShowIndex == 0)
                {
                    StartLyric();
                }

                if (currentShowIndex + 1 < lyricOneLine.lyrics.Count)
                {
                    readyShowLyric += lyricOneLine.lyrics[currentShowIndex + 1].str;
                    lyricUpText.text = readyShowLyric;
                }

                long activeEndTimeMs = lyricOneLine.lyrics[currentShowIndex].startMs + lyricOneLine.lyrics[currentShowIndex].duration;
                Move(activeEndTimeMs - t);

                currentShowIndex++;
                if (currentShowIndex >= lyricOneLine.lyrics.Count)
                {
                    // Example: the last segment ends at 5000 and t is 4900, so Disappear runs
                    // after (100 + 2000) / 1000 = 2.1 seconds.
                    float delayTime = (float)(activeEndTimeMs - t + DISAPPEAR_DELAY_TIME_MS) / 1000;
                    AnimationManager.AddAnimation<JDAnimationDelay>(gameObject, delayTime, (BaseAnimation ba) =>
                    {
                        Disappear();
                    });
                }

                return;
            }
        }
    }

    /// <summary>
    /// Called both by the delayed animation and by LyricsShow when the next line moves up; the flag
    /// turns repeated calls into no-ops.
    /// </summary>
    public void Disappear()
    {
        if (isDisappearing)
        {
            return;
        }
        isDisappearing = true;

        // Converted to seconds, the unit the animation durations use.
        float time = (float)DISAPPEAR_TIME_MS / 1000;
        AnimationManager.AddAnimation<JDAnimationFadeout>(gameObject, time, (BaseAnimation ba) =>
        {
            Destroy(gameObject);
        });
    }

    private void StartLyric()
    {
        totalTextWidth = lyricDownText.gameObject.GetComponent<RectTransform>().rect.width;
        BasicFunc.SetWidth(upMaskObject, totalTextWidth);
        BasicFunc.SetWidth(downMaskObject, totalTextWidth);

        RectTransform rt = lyricFrameText.gameObject.GetComponent<RectTransform>();
        // Distance from the frame's left edge to its pivot; for example, pivot 0.5 and width 600
        // give 300.
        float offset = rt.pivot.x * rt.rect.width;

        // The highlighted text starts one full line width to the right, while its mask starts the
        // same width plus the pivot offset to the left.
        lyricUpText.gameObject.GetComponent<RectTransform>().localPosition = new Vector3(totalTextWidth, 0, 0);
        upMaskObject.GetComponent<RectTransform>().localPosition = new Vector3(-totalTextWidth - offset, 0, 0);

        Grey(false);
    }

    /// <summary>
    /// t is the remaining time of the current segment in milliseconds. It is converted to seconds
    /// for the animations, and it can be zero or negative when the call arrives late.
    /// </summary>
    private void Move(long t)
    {
        float time = t / 1000f;
        float textWidth = lyricUpText.gameObject.GetComponent<RectTransform>().rect.width;

        //remove animation
        AnimationManager.RemoveAllAnimations(lyricUpText.gameObject);
        AnimationManager.RemoveAllAnimations(upMaskObject);
        // Earlier moves are removed so the new segment's animation replaces the previous one
        // instead of stacking with it.
        AnimationManager.RemoveAllAnimations(lyricDownText.gameObject);
        AnimationManager.RemoveAllAnimations(downMaskObject);

        // Example targets with totalTextWidth 600, textWidth 200 and offset 300: up text to 400,
        // up mask to -700, down text to -200, down mask to -100.
        RectTransform rt = lyricFrameText.gameObject.GetComponent<RectTransform>();
        float offset = rt.pivot.x * rt.rect.width;

        (AnimationManager.AddAnimation<JDAnimationMoveTo>(lyricUpText.gameObject, time)).SetData(new Vector3(totalTextWidth - textWidth, 0, 0));
        (AnimationManager.AddAnimation<JDAnimationMoveTo>(upMaskObject, time)).SetData(new Vector3(-totalTextWidth + textWidth - offset, 0, 0));

        (AnimationManager.AddAnimation<JDAnimationMoveTo>(lyricDownText.gameObject, time)).SetData(new Vector3(-textWidth, 0, 0));
        (AnimationManager.AddAnimation<JDAnimationMoveTo>(downMaskObject, time)).SetData(new Vector3(textWidth - offset, 0, 0));
    }
}
