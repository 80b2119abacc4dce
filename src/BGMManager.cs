/*
 * Switches background music when a page-transfer event arrives. A subclass maps the new page to a
 * track path, every other track started so far is stopped, and the new track is played and
 * remembered. An empty path only stops the music. All remembered tracks are stopped when the
 * component is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// BGM的管理
/// </summary>
public abstract class BGMManager : MonoBehaviourExtend
{
    protected HashSet<string> bgmPathSet = new HashSet<string>();

    abstract protected string GetBGM(PageEnum page);

    void Awake()
    {
        RegisterEvent(EventSignal.PageTransfered, OnPageTransfered);
    }

    void PlayBGM(string path)
    {
        var eor = bgmPathSet.GetEnumerator();

        while (eor.MoveNext())
        {
            var bgmPath = eor.Current;
            if (bgmPath == path)
            {
                continue;
            }
            SoundManager.GetInstance().StopBGM(bgmPath);
        }

        if (path == string.Empty)
        {
            return;
        }

        SoundManager.GetInstance().PlayBGM(path);
        bgmPathSet.Add(path);
    }

    void OnPageTransfered(BaseObject obj)
    {
        // The payload must be a SimpleObject<PageEnum>; any other type makes the cast return null,
        // and reading val then throws.
        PageEnum nextPage = ((obj as SimpleObject<PageEnum>).val);
        PlayBGM(GetBGM(nextPage));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        var eor = bgmPathSet.GetEnumerator();

        while (eor.MoveNext())
        {
            var bgmPath = eor.Current;
            SoundManager.GetInstance().StopBGM(bgmPath);
        }
    }
}
