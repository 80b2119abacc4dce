/*
 * Blinks the target's alpha between its starting value and a contrast value at fixed intervals,
 * for a set number of blinks or forever.
 */
using UnityEngine;

public class JDAnimationBling : BaseAnimation
{
    int m_iTimes = -1;
    float m_fPerTime = 0.3f;

    int m_iCount;
    float m_fTime;
    float m_fInitAlpha;
    float m_fChangeAlpha;

    public JDAnimationBling SetData(float m_fPerTime = 0.3f, int iTimes = -1)
    {
        m_iTimes = iTimes;
        this.m_fPerTime = m_fPerTime;
        return this;
    }

    protected override void OnAnimationStart()
    {
        m_iCount = 0;
        m_fTime = 0;
        m_fInitAlpha = BasicFunc.GetAlpha(m_mainObject);
        // A nearly transparent target (alpha below 0.2) blinks up to fully opaque; any other
        // target blinks down to fully transparent.
        if (m_fInitAlpha < 0.2)
        {
            m_fChangeAlpha = 1;
        }
        else
        {
            m_fChangeAlpha = 0;
        }
    }

    protected override void DoAnimation()
    {
        m_fTime += Time.deltaTime;
        // The timer resets to 0 instead of subtracting, so the part of a frame past the interval
        // is dropped.
        if (m_fTime >= m_fPerTime)
        {
            m_fTime = 0;
        }
        else
        {
            return;
        }
        m_iCount++;

        // Odd ticks show the contrast alpha and even ticks restore the initial alpha. One blink is
        // two ticks, so iTimes 3 ends after 6 ticks (about 1.8 s at 0.3) with the initial alpha
        // restored, and -1 never ends by count.
        if (m_iCount % 2 == 1)
        {
            BasicFunc.SetAlpha(m_mainObject, m_fChangeAlpha);
        }
        else
        {
            BasicFunc.SetAlpha(m_mainObject, m_fInitAlpha);
        }
        if (m_iTimes != -1 && m_iCount >= (m_iTimes * 2))
        {
            EndAnimation();
        }

    }
}
