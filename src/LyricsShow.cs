/*
 * Drives a two-line lyric display for a song. It builds a list of lines from the song's JSON and,
 * on each ForceUpdate with the playback time, keeps at most two line objects: a ready line fading
 * in at the ready position and a current line at the target position. Five seconds before a line
 * starts it is instantiated as the ready line. Shortly before it starts it is moved up and
 * enlarged, and the previous current line is told to disappear. Each call is also forwarded to the
 * current line so its segments highlight. Init must run first; until then ForceUpdate does
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

using LitJson;

public class LyricsShow : MonoBehaviour
{
    [SerializeField]
    private GameObject oneLinePrefab;
    [SerializeField]
    private GameObject lyricReadyPosition;
    [SerializeField]
    private GameObject lyricTargetPosition;

    /// <summary>
    /// Index into lyrics of the line that will next be shown as ready or moved up.
    /// </summary>
    private int readyLineIndex;

    private List<LyricOneLine> lyrics;
    private GameObject currentLineObject;
    private GameObject readyLineObject;

    private const float TEXT_LENGTH_SCALE = 1.5f;

    private const float MOVE_UP_TIME = 0.3f;
    private const float FADEIN_TIME = 0.2f;
    /// <summary>
    /// In milliseconds, because it is compared with playback times; the two constants above are in
    /// seconds.
    /// </summary>
    private const float PRE_SHOW_TIME_MS = 5000;

    private Vector3 readyPosition;
    private Vector3 targetPosition;

    /// <summary>
    /// Handed to each line created by ShowReadyLine, so changing them affects only lines created
    /// afterwards.
    /// </summary>
    private Color lyricDisableColor = new Color(0.3f, 0.3f, 0.3f);
    private Color lyricNormalColor = Color.white;
    private Color lyricHighLightColor = new Color(0.5f, 0.5f, 0.754f);

    /// <summary>
    /// True from ShowReadyLine until MoveUpReadyLine, and it decides which of the two time checks
    /// ForceUpdate makes.
    /// </summary>
    private bool readyLineIsShowing;

    private void Awake()
    {
        // Only the local positions of the two placeholder objects are kept; the placeholders
        // themselves are hidden.
        readyPosition = lyricReadyPosition.GetComponent<RectTransform>().localPosition;
        lyricReadyPosition.SetActive(false);
        targetPosition = lyricTargetPosition.GetComponent<RectTransform>().localPosition;
        lyricTargetPosition.SetActive(false);
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void OnEnable()
    {
    }

    public void SetLyricHighLightColor(Color color)
    {
        lyricHighLightColor = color;
    }

    public void SetLyricNormalColor(Color color)
    {
        lyricNormalColor = color;
    }

    public void SetLyricDisableColor(Color color)
    {
        lyricDisableColor = color;
    }

    /// <summary>
    /// Entries are read in order, and a line closes after an entry whose isLineEnding is 1 or at
    /// the end of the array. Entries whose text is all spaces are dropped, and a line left with no
    /// segments is not added.
    /// </summary>
    public void Init(string songID)
    {
        JsonData mainJsonData = Singleton<SongData>.GetInstance().GetSongDataJson(songID);
        if (mainJsonData == null)
        {
            Debug.LogError("song [" + songID + "] has no main json file");
            return;
        }
        string colorStr = mainJsonData["lyricsColor"].ToString();
        // The song's color string becomes the highlight color given to lines created afterwards.
        SetLyricHighLightColor(colorStr.ToColor());
        List<LyricOneLine> lyrics = new List<LyricOneLine>();
        JsonData lyricsJson = mainJsonData["lyrics"];
        int begin = 0;
        int end = 0;
        // Example: entries A, B (isLineEnding 1), a blank entry, then C give two lines, [A, B] and
        // [C], with the blank one skipped.
        for (int total = lyricsJson.Count; begin < total; begin = end)
        {
            LyricOneLine lol = new LyricOneLine();

            end = begin;
            for (; end < total; end++)
            {
                JsonData lyricJson = lyricsJson[end];
                long _time = long.Parse(lyricJson["time"].ToString());
                long _duration = long.Parse(lyricJson["duration"].ToString());
                string text = lyricJson["text"].ToString();

                if (!text.IsAllSpace())
                {
                    lol.lyrics.Add(new Lyric(text, _time, _duration));
                }

                if (lyricJson.Keys.Contains("isLineEnding") && int.Parse(lyricJson["isLineEnding"].ToString()) == 1)
                {
                    // Needed because break skips the loop's own end++, so the next line starts
                    // after the ending entry instead of repeating it.
                    end++;
                    break;
                }
            }

            if (lol.lyrics.Count != 0)
            {
                lyrics.Add(lol);
            }
        }

        Init(lyrics);
    }

    /// <summary>
    /// Resets progress and destroys any line objects left from an earlier song; passing null makes
    /// ForceUpdate do nothing.
    /// </summary>
    public void Init(List<LyricOneLine> lyrics = null)
    {
        this.lyrics = lyrics;
        readyLineIndex = 0;
        readyLineIsShowing = false;
        if (currentLineObject != null)
        {
            Destroy(currentLineObject);
            currentLineObject = null;
        }
        if (readyLineObject != null)
        {
            Destroy(readyLineObject);
            readyLineObject = null;
        }
    }

    public void ForceUpdate(long t)
    {
        if (lyrics == null)
        {
            return;
        }

        // Unity's object test also treats a line already destroyed by its own fade-out as absent.
        if (currentLineObject)
        {
            currentLineObject.GetComponent<LyricsOneLineShow>().ForceUpdate(t);
        }

        if (readyLineIndex < lyrics.Count)
        {
            if (readyLineIsShowing)
            {
                // Example: a line starting at 10000 becomes the ready line from 5000 and moves up
                // from 9700, 300 ms ahead, which matches the move animation length.
                if (t >= lyrics[readyLineIndex].StartMs - (long)(MOVE_UP_TIME * 1000))
                {
                    MoveUpReadyLine(t);
                }
            }
            else if (t >= lyrics[readyLineIndex].StartMs - PRE_SHOW_TIME_MS)
            {
                ShowReadyLine();
            }
        }

    }

    /// <summary>
    /// Moves one line per call. After the index advances, the next line is shown at once if its
    /// preview time has already passed, as happens when lines are close together.
    /// </summary>
    private void MoveUpReadyLine(long curGameTimeMs)
    {
        if (currentLineObject != null)
        {
            currentLineObject.GetComponent<LyricsOneLineShow>().Disappear();
            currentLineObject = null;
        }
        if (readyLineObject != null)
        {
            LyricsOneLineShow lols = readyLineObject.GetComponent<LyricsOneLineShow>();
            lols.Grey(false);

            (AnimationManager.AddAnimation<JDAnimationMoveTo>(readyLineObject, MOVE_UP_TIME)).SetData(targetPosition);
            (AnimationManager.AddAnimation<JDAnimationScaleTo>(readyLineObject, MOVE_UP_TIME)).SetData(1.1f);

            currentLineObject = readyLineObject;
            // Sibling index 2 for the current line versus 1 for a ready line sets their drawing
            // order under the parent.
            currentLineObject.transform.SetSiblingIndex(2);
            readyLineObject = null;
            readyLineIsShowing = false;
        }

        readyLineIndex++;
        if ((readyLineIndex < lyrics.Count) && (lyrics[readyLineIndex].StartMs - PRE_SHOW_TIME_MS) < curGameTimeMs)
        {
            ShowReadyLine();
        }
    }

    /// <summary>
    /// The colors are set before Init because Init ends with Grey(true), which uses the disable
    /// color already stored.
    /// </summary>
    private void ShowReadyLine()
    {
        GameObject lineObject = Instantiate(oneLinePrefab);
        lineObject.SetActive(true);
        LyricsOneLineShow lols = lineObject.GetComponent<LyricsOneLineShow>();
        lols.SetLyricHighLightColor(lyricHighLightColor);
        lols.SetLyricNormalColor(lyricNormalColor);
        lols.SetLyricDisableColor(lyricDisableColor);
        lols.Init(lyrics[readyLineIndex]);

        lineObject.SetParent(gameObject);

        lineObject.GetComponent<RectTransform>().localPosition = readyPosition;

        readyLineObject = lineObject;
        readyLineObject.transform.SetSiblingIndex(1);

        // Starts fully transparent, then fades in over 0.2 seconds.
        lineObject.SetAlpha(0f);
        AnimationManager.AddAnimation<JDAnimationFadein>(lineObject, FADEIN_TIME);

        readyLineIsShowing = true;
    }
}
