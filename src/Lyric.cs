/*
 * Holds timed lyrics: each Lyric is a text piece with a start and duration in milliseconds, and
 * LyricOneLine joins its pieces in list order into one line that starts when its first piece does.
 */
using System.Collections.Generic;

public class Lyric
{
    /// <summary>
    /// 歌词
    /// </summary>
    public string str;
    /// <summary>
    /// 歌词出现时间，ms
    /// </summary>
    public long startMs;
    /// <summary>
    /// 歌词持续时间，ms
    /// </summary>
    public long duration;

    public Lyric()
    {
    }

    public Lyric(string str, long startMs, long duration)
    {
        this.str = str;
        this.startMs = startMs;
        this.duration = duration;
    }
}

public class LyricOneLine
{
    public List<Lyric> lyrics = new List<Lyric>();

    public string GetTotalString()
    {
        string ret = string.Empty;
        for (int i = 0; i < lyrics.Count; ++i)
            ret += lyrics[i].str;
        return ret;
    }

    /// <summary>
    /// Returns 0 when the line has no pieces.
    /// </summary>
    public long StartMs
    {
        get
        {
            if (lyrics != null && lyrics.Count > 0)
                return lyrics[0].startMs;
            else
                return 0;
        }
    }
}
