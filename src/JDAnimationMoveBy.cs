/*
 * Moves the target's RectTransform local position by a fixed offset over the duration, starting
 * from its position when the animation starts.
 */
using UnityEngine;

public class JDAnimationMoveBy : BaseAnimation
{
    Vector2 m_v3InitPostion;
    Vector2 m_v3Distance = Vector3.zero;

    public JDAnimationMoveBy SetData(Vector3 v3Distance)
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
        // Start (0,0), offset (100,0) and progress 0.5 give (50,0). Positions are held as Vector2,
        // so the written z is 0.
        v3V = m_v3InitPostion + m_v3Distance * m_fProcess;
        m_mainObject.GetComponent<RectTransform>().localPosition = v3V;

    }
}
