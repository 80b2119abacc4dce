/*
 * Plays a numbered image sequence on a UI Image by putting a frame index into a file name pattern
 * and loading that sprite on each frame. The static extension methods create a FrameAnimation,
 * either on a new child object or on the given object itself. They set its range, loop flag and
 * callback, then draw the first frame at once. Update advances a fractional frame counter by
 * elapsed time, speed and frame rate, then wraps or ends after the last frame. EndAnimation runs
 * the callback once and by default destroys the object, while GetValidFrame falls back to the
 * nearest earlier existing frame and caches that answer per index.
 */
using System        ;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class FrameAnimationManager
{
    public delegate void FrameAnimationCallBack();

    /// <summary>
    /// These overloads default the start index to 0 and looping to false unless they are given, and
    /// forward to the full form below.
    /// </summary>
    public static FrameAnimation AddFrameAnimation(this GameObject obj, string strfileName,  int imaxframeindex , FrameAnimationCallBack funccallback = null)
    {
        return AddFrameAnimation(obj, strfileName, 0, imaxframeindex, false, funccallback);
    }

    public static FrameAnimation AddFrameAnimation(this GameObject obj, string strfileName, int imaxframeindex, bool bcycle, FrameAnimationCallBack funccallback = null)
    {
        return AddFrameAnimation(obj, strfileName, 0, imaxframeindex, bcycle, funccallback);
    }

    public static FrameAnimation AddFrameAnimation(this GameObject obj, string strfileName, int iminframeindex, int imaxframeindex, FrameAnimationCallBack funccallback = null)
    {
        return AddFrameAnimation(obj, strfileName, iminframeindex, imaxframeindex, false, funccallback);
    }

    public static FrameAnimation AddFrameAnimation(this GameObject obj, string strfileName, int iminframeindex, int imaxframeindex, bool bcycle, FrameAnimationCallBack funccallback = null)
    {
        // A fresh GameObject is created and parented under obj, so a later RemoveFrameAnimation on
        // obj finds it among obj's children.
        GameObject temp = new GameObject();
        FrameAnimation newprefab = temp.AddComponent<FrameAnimation>();
        newprefab.m_strfileName = strfileName;
        newprefab.SetFrameIndexRange(iminframeindex, imaxframeindex);
        newprefab.m_funccallback = funccallback;
        newprefab.m_bcycle = bcycle;
        BasicFunc.SetParent(temp, obj);
        // Drawing the first frame here shows an image before Update runs. DrawFrame also enables
        // the Image.
        newprefab.DrawFrame(iminframeindex);
        return newprefab;
    }

    /// <summary>
    /// Attaches to obj itself. With m_bDestroyWhenEnd left true, ending the animation destroys obj.
    /// </summary>
    public static FrameAnimation AddFrameAnimationSelf(this GameObject obj, string strfileName, int iminframeindex, int imaxframeindex, bool bcycle, FrameAnimationCallBack funccallback = null)
    {
        FrameAnimation newprefab = obj.AddComponent<FrameAnimation>();
        newprefab.m_strfileName = strfileName;
        newprefab.SetFrameIndexRange(iminframeindex, imaxframeindex);
        newprefab.m_funccallback = funccallback;
        newprefab.m_bcycle = bcycle;
        newprefab.DrawFrame(iminframeindex);
        return newprefab;
    }

    public static void RemoveFrameAnimation(this GameObject obj)
    {
        // Includes components on obj itself as well as its children. EndAnimation returns early
        // for any that are already stopped.
        FrameAnimation[] anims = obj.GetComponentsInChildren<FrameAnimation>();
        for (int i = 0; i < anims.Length; ++i)
            anims[i].EndAnimation();
    }

}

public class FrameAnimation : MonoBehaviour
{
    public string m_strfileName;
    public int m_iminframeindex;
    public int m_imaxframeindex;
    public FrameAnimationManager.FrameAnimationCallBack m_funccallback;
    public bool m_bcycle;
    public float m_fdelay;
    public int m_irestartframe;
    public int m_iFrameRate = 50;
    public bool m_bInitStop;

    public bool m_bNativeSize = true;
    public bool m_bDestroyWhenEnd = true;

    public float m_fspeed = 1;

    private int m_icurrentFrame;
    private Image m_rawImage;
    /// <summary>
    /// Starts true, but Awake overwrites it with m_bInitStop, which defaults to false. A component
    /// added in code therefore begins playing.
    /// </summary>
    private bool m_bstop = true;
    private bool m_bpause;
    /// <summary>
    /// Fractional progress towards the next frame. Each whole unit reached advances m_icurrentFrame
    /// by one.
    /// </summary>
    private float m_fRealFrame;
    private float m_fElapsed;

    /// <summary>
    /// Maps a requested frame index to the index actually drawn, with -1 marking an unfilled slot.
    /// It is indexed by absolute frame number, so it grows to the largest index requested.
    /// </summary>
    private List<int> m_aValidFrame = new List<int>();

    public float Speed
    {
        get { return m_fspeed; }
        set { m_fspeed = value; }
    }

    private void Init()
    {
        m_icurrentFrame = m_iminframeindex;
        m_fRealFrame = 0;
        m_fElapsed = 0;
        m_aValidFrame.Clear();
    }

    private void Awake()
    {
        this.Init();
        // Awake runs inside AddComponent, before the extension methods fill in the file name and
        // range, so only the field defaults are seen here.
        m_bstop = m_bInitStop;
        m_rawImage = gameObject.GetComponent<Image>();
        if (m_rawImage == null)
        {
            m_rawImage = gameObject.AddComponent<Image>();
        }
        // The image stays hidden while stopped, and DrawFrame turns it back on.
        m_rawImage.enabled = !m_bstop;
    }

    public void Replay()
    {
        Init();
        Play();
    }

    public void Stop()
    {
        // EndAnimation fires the callback and, by default, destroys the object. Init then resets
        // the frame and timers so a surviving component can be replayed.
        EndAnimation();
        Init();
    }

    public void Play()
    {
        m_bstop = false;
        m_bpause = false;
    }

    public void Pause()
    {
        m_bpause = true;
    }

    public void SetFrameIndexRange(int iMin, int iMax)
    {
        m_iminframeindex = iMin;
        m_imaxframeindex = iMax;
        // The current and restart frames are raised to a new minimum if they are below it. They
        // are never lowered to fit a smaller maximum.
        if (m_icurrentFrame < iMin)
        {
            m_icurrentFrame = iMin;
        }
        if (m_irestartframe<iMin)
        {
            m_irestartframe = iMin;
        }
    }

    public void EndAnimation()
    {
        // This guard makes the callback and the destroy happen at most once per play.
        if (m_bstop)
        {
            return;
        }
        m_bstop = true;
        if (m_funccallback != null)
        {
            m_funccallback();
        }
        if (m_bDestroyWhenEnd)
        {
            Destroy(gameObject);
        }
    }

    private string GetFrameImagePath(int index)
    {
        // m_strfileName is a composite format string. For example, "fx/star_{0}" with index 7
        // gives "fx/star_7".
        return string.Format(m_strfileName, index);
    }
    private int GetValidFrame(int index)
    {
        // A missing frame is resolved by recursing to index-1 until an existing sprite or the
        // minimum index is reached. For example, with minimum 0 and only frames 0 to 3 present,
        // index 4 maps to 3 and the result is cached. The minimum index is used even if its file
        // is absent.
        if (m_aValidFrame.Count <= index || m_aValidFrame[index] == -1)
        {
            int Findex = index;
            bool file_exist = (Singleton<ResourceManager>.GetInstance().LoadResource<Sprite>(GetFrameImagePath(Findex))) != null;

            if (Findex > m_iminframeindex && !file_exist)
            {
                Findex = GetValidFrame(Findex - 1);
            }
            // Pads the list with -1 so that the slot for this index exists before it is written.
            while (m_aValidFrame.Count <= index)
            {
                m_aValidFrame.Add(-1);
            }
            m_aValidFrame[index] = Findex;
        }
        return m_aValidFrame[index];
    }

    public void DrawFrame(int index)
    {
        string strfilename = GetFrameImagePath(GetValidFrame(index));
        m_rawImage.enabled = true;
        BasicFunc.LoadImage(m_rawImage, strfilename,m_bNativeSize);
    }

    private void Update()
    {
        if (m_bstop || m_bpause)
        {
            // While stopped or paused, the image is hidden on every frame.
            m_rawImage.enabled = false;
            return;
        }
        m_fElapsed += Time.deltaTime;
        // A positive delay holds back the first frame once. The leftover time carries over, and -1
        // switches the delay off afterwards.
        if (m_fdelay > 0)
        {
            if (m_fElapsed >= m_fdelay)
            {
                m_fElapsed -= m_fdelay;
                m_fdelay = -1;
            }
            else
            {
                return;
            }
        }
        if (m_icurrentFrame > m_imaxframeindex)
        {
            if (m_bcycle)
            {
                // Past the end, the frame wraps to the restart frame and keeps the overshoot. For
                // example, max 10, restart 2 and current 12 give 2-1+2 = 3.
                m_icurrentFrame = m_irestartframe - 1 + (m_icurrentFrame - m_imaxframeindex);
            }
            else
            {
                EndAnimation();
                return;
            }
        }
        DrawFrame(m_icurrentFrame);
        // At rate 50 and speed 1, a 0.05 s frame adds 2.5 units. Two frames advance and 0.5
        // carries over to the next update.
        m_fRealFrame += Time.deltaTime * m_fspeed * m_iFrameRate;
        while (m_fRealFrame >= 1)
        {
            m_fRealFrame -= 1;
            m_icurrentFrame += 1;
        }
    }
}
