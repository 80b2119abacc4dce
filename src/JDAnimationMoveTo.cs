/*
 * Tweens the target's RectTransform local position to the absolute point passed to SetData,
 * starting from where it is at animation start.
 */
using UnityEngine;

public class JDAnimationMoveTo : BaseAnimation
{
    Vector2 m_v3InitPostion;
    Vector2 m_v3Distance = Vector3.zero;

    public JDAnimationMoveTo SetData(Vector3 v3Distance)
    {
        m_v3Distance = v3Distance;
        return this;
    }

    protected override void OnAnimationStart()
    {
        m_v3InitPostion = m_mainObject.GetComponent<RectTransform>().localPosition;
    }

    protected override void DoAnimation()
    {
        // An infinite duration has no end point, so the animation ends at once.
        if (m_fDuration < 0)
        {
            EndAnimation();
            return;
        }
        Vector3 v3V;
        // Linear interpolation: start (0,0), target (200,100) and progress 0.25 give (50,25).
        v3V = (m_v3Distance - m_v3InitPostion) * m_fProcess + m_v3InitPostion;
        m_mainObject.GetComponent<RectTransform>().localPosition = v3V;
    }
}
