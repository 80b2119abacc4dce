/*
 * Concrete tweens built on BaseAnimation. Each reads a start value from m_mainObject in
 * OnAnimationStart and, in DoAnimation, writes a blend towards its target using m_fProcess.
 * SetData stores the target and, in most classes, returns this so calls can be chained. A negative
 * m_fDuration makes a tween end on its first step instead of interpolating. The classes cover
 * preferred size, scale, rotation and alpha, plus a fixed-rhythm heartbeat and an empty delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class JDAnimationPreferSizeTo : BaseAnimation
{
    /// <summary>
    /// A negative component leaves that dimension unchanged in DoAnimation.
    /// </summary>
    private Vector2 m_v2TargetSize;
    private Vector2 m_v2InitSize;

    private LayoutElement m_stElement;

    public JDAnimationPreferSizeTo()
    {

    }

    public JDAnimationPreferSizeTo SetData(Vector2 v2TargetSize)
    {
        m_v2TargetSize = v2TargetSize;
        return this;
    }

    protected override void OnAnimationStart()
    {
        m_stElement = m_mainObject.GetComponent<LayoutElement>();
        if (m_stElement == null)
        {
            // Without a LayoutElement there is nothing to resize, so the tween ends as soon as it
            // starts.
            this.EndAnimation();
            return;
        }
        m_v2InitSize = new Vector2(m_stElement.preferredWidth, m_stElement.preferredHeight);
    }

    protected override void DoAnimation()
    {
        if (m_fDuration < 0)
        {
            EndAnimation();
            return;
        }
        if (m_v2TargetSize.x >= 0)
        {
            // Linear blend. For example, initial width 100, target 200 and process 0.25 give 125.
            float fTempWidth = (m_v2TargetSize.x - m_v2InitSize.x) * m_fProcess + m_v2InitSize.x;
            m_stElement.preferredWidth = fTempWidth;
        }
        if (m_v2TargetSize.y >= 0)
        {
            float fTempHeight = (m_v2TargetSize.y - m_v2InitSize.y) * m_fProcess + m_v2InitSize.y;
            m_stElement.preferredHeight = fTempHeight;
        }
    }
}

public class JDAnimationScaleBy : BaseAnimation
{
    private Vector3 m_v3TargetScale;
    private Vector3 m_v3InitScale;
    /// <summary>
    /// A multiplier on the start scale. Its default of 0 would shrink the object to nothing if
    /// SetData is never called.
    /// </summary>
    private float m_fScale = 0;

    public JDAnimationScaleBy()
    {

    }

    public JDAnimationScaleBy SetData(float fScale)
    {
        m_fScale = fScale;
        return this;
    }

    protected override void OnAnimationStart()
    {
        m_v3InitScale = m_mainObject.GetComponent<RectTransform>().localScale;
        // The target is relative to the scale at start, with z multiplied too. For example, 2 on a
        // start of (0.5,0.5,1) targets (1,1,2).
        m_v3TargetScale = m_v3InitScale * m_fScale;
    }

    protected override void DoAnimation()
    {
        if (m_fDuration < 0)
        {
            EndAnimation();
            return;
        }
        Vector3 scale = (m_v3TargetScale - m_v3InitScale) * m_fProcess + m_v3InitScale;
        m_mainObject.GetComponent<RectTransform>().localScale = scale;
    }
}

public class JDAnimationScaleTo : BaseAnimation
{
    private Vector3 m_v3TargetScale;
    private Vector3 m_v3InitScale;

    public JDAnimationScaleTo()
    {

    }

    public JDAnimationScaleTo SetData(float fScale)
    {
        // x and y both target fScale, while z is fixed at 1.
        m_v3TargetScale = new Vector3(fScale, fScale, 1);
        return this;
    }

    public JDAnimationScaleTo SetData(Vector3 targetScale)
    {
        m_v3TargetScale = targetScale;
        return this;
    }

    protected override void OnAnimationStart()
    {
        m_v3InitScale = m_mainObject.GetComponent<RectTransform>().localScale;
    }

    protected override void DoAnimation()
    {
        if (m_fDuration < 0)
        {
            EndAnimation();
            return;
        }
        Vector3 scale = (m_v3TargetScale - m_v3InitScale) * m_fProcess + m_v3InitScale;
        m_mainObject.GetComponent<RectTransform>().localScale = scale;
    }

   


}

public class JDAnimationScaleToEx : BaseAnimation
{
    private Vector3 m_v3TargetScale;
    private Vector3 m_v3InitScale;

    public JDAnimationScaleToEx()
    {

    }

    public JDAnimationScaleToEx SetData(Vector3 v3TargetScale)
    {
        // Unlike the float form of JDAnimationScaleTo, all three components follow the given
        // vector.
        m_v3TargetScale = new Vector3(v3TargetScale.x, v3TargetScale.y, v3TargetScale.z);
        return this;
    }

   

    protected override void OnAnimationStart()
    {
        m_v3InitScale = m_mainObject.GetComponent<RectTransform>().localScale;
    }

    protected override void DoAnimation()
    {
        if (m_fDuration < 0)
        {
            EndAnimation();
            return;
        }
        Vector3 scale = (m_v3TargetScale - m_v3InitScale) * m_fProcess + m_v3InitScale;
        m_mainObject.GetComponent<RectTransform>().localScale = scale;
    }


}

public class JDAnimationSongHeartBeat : BaseAnimation
{
    /// <summary>
    /// Frames are counted at this fixed rate, independent of the real frame rate. 18 frames is 0.36
    /// s and 30 frames is 0.6 s.
    /// </summary>
    private const int songHeartFrameRate = 50;

    private Vector3 m_v3InitScale;
    private int m_iStage;//表示该动画现在的进行状况 (我把二拍子折叠成一拍)
    private float m_fMinScale = 0.95f;//最小化所动的图片的时候大概是原图的多少


    

    public JDAnimationSongHeartBeat()
    {

    }

    public void SetData(float fMinScale)
    {
        m_fMinScale = fMinScale;
    }

    protected override void OnAnimationStart()
    {
        m_v3InitScale = m_mainObject.transform.localScale;
        m_iStage = 1;
    }

    protected override void DoAnimation()
    {
        // Works in whole frames of m_fElapsed. When a stage completes, its length is subtracted
        // from m_fElapsed, so the rhythm keeps repeating while BaseAnimation calls this method.
        int nFrame = (int)Mathf.Floor(m_fElapsed * songHeartFrameRate);
        switch (m_iStage)
        {
            case 1:
                // Stage 1 waits 18 frames, then shrinks the object and switches to the repeating
                // stage 2.
                if (nFrame >= 18)
                {
                    m_fElapsed -= 18 * 1.000f / songHeartFrameRate;
                    m_iStage = 2;
                    NarrowSelf();
                }
                break;
            case 2:
                // Stage 2 keeps the object small until frame 28 and restores full size for frames
                // 28 and 29. At frame 30 it shrinks again and restarts the count, giving a brief
                // full-size pulse every 0.6 s.
                if (nFrame >= 30)
                {
                    m_fElapsed -= 30 * 1.000f / songHeartFrameRate;
                    NarrowSelf();
                }
                else if (nFrame >= 28)
                {
                    EnlargeSelf();
                }
                break;
        }
    }

    private void NarrowSelf()
    {
        // Scales relative to the scale captured at start. For example, 0.95 of (1,1,1) is
        // (0.95,0.95,0.95).
        m_mainObject.GetComponent<RectTransform>().localScale = m_v3InitScale * m_fMinScale;
    }

    private void EnlargeSelf()
    {
        m_mainObject.GetComponent<RectTransform>().localScale = m_v3InitScale;
    }
}

/// <summary>
/// 空白的动画(啥啥也不做,用来做延时)
/// </summary>
public class JDAnimationDelay:BaseAnimation
{
    public JDAnimationDelay()
    {

    }

}

public class JDAnimationRotateTo:BaseAnimation
{
    private float m_fInitRotation;
    private float m_fTargetRotation;

    public JDAnimationRotateTo()
    {

    }

    protected override void OnAnimationStart()
    {
        // The start angle on the Z axis comes from BasicFunc. The blend between degrees is linear,
        // with no wrapping to the shorter way, so going from 350 to 10 turns 340 degrees
        // backwards.
        m_fInitRotation = BasicFunc.GetRotation(m_mainObject);
    }

    public JDAnimationRotateTo SetData(float fDegree)
    {
        m_fTargetRotation = fDegree;
        return this;
    }

    protected override void DoAnimation()
    {
        if (m_fDuration < 0)
        {
            OnAnimationEnd();
            return;
        }
        float fTempRotation = m_fProcess * (m_fTargetRotation - m_fInitRotation) + m_fInitRotation;
        BasicFunc.SetRotation(m_mainObject, fTempRotation,Axis.Z);
    }
}

public class JDAnimationFadeTo : BaseAnimation
{
    private float m_fInitAlpha;
    private float m_fTargetAlpha;

    public JDAnimationFadeTo()
    {

    }

    protected override void OnAnimationStart()
    {
        m_fInitAlpha = BasicFunc.GetAlpha(m_mainObject);
    }

    public JDAnimationFadeTo SetData(float fAlpha)
    {
        m_fTargetAlpha = fAlpha;
        return this;
    }

    protected override void DoAnimation()
    {
        if (m_fDuration < 0)
        {
            OnAnimationEnd();
            return;
        }
        // For example, a fade from 1 to 0.4 gives 0.7 at process 0.5.
        float fTempAlpha = m_fProcess * (m_fTargetAlpha - m_fInitAlpha) + m_fInitAlpha;
        BasicFunc.SetAlpha(m_mainObject, fTempAlpha);
    }
}

public class JDAnimationFadeout : BaseAnimation
{
    private float m_fInitAlpha;

    public JDAnimationFadeout()
    {

    }

    protected override void OnAnimationStart()
    {
        m_fInitAlpha = BasicFunc.GetAlpha(m_mainObject);
    }

    protected override void DoAnimation()
    {
        if (m_fDuration < 0)
        {
            OnAnimationEnd();
            return;
        }
        // Fades to zero from the alpha the object had at start. For example, a start of 0.8 and
        // process 0.25 give 0.6.
        float fTempAlpha = (1-m_fProcess) * m_fInitAlpha;
        BasicFunc.SetAlpha(m_mainObject, fTempAlpha);
    }
}

public class JDAnimationFadein : BaseAnimation
{
    private float m_fInitAlpha;

    public JDAnimationFadein()
    {

    }

    protected override void OnAnimationStart()
    {
        m_fInitAlpha = BasicFunc.GetAlpha(m_mainObject);
    }

    protected override void DoAnimation()
    {
        if (m_fDuration < 0)
        {
            OnAnimationEnd();
            return;
        }
        // Fades to full alpha 1 from the start alpha. For example, a start of 0.2 and process 0.5
        // give 0.6.
        float fTempAlpha = m_fProcess * (1 - m_fInitAlpha) + m_fInitAlpha;
        BasicFunc.SetAlpha(m_mainObject, fTempAlpha);
    }
}
