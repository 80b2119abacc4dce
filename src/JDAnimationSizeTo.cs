/*
 * Tweens the target's RectTransform sizeDelta from its value at start to the size given to
 * SetData.
 */
using UnityEngine;

public class JDAnimationSizeTo : BaseAnimation
{
    Vector2 m_v2TargetSize;
    Vector2 m_v2InitSize;

    public JDAnimationSizeTo SetData(Vector2 v2TargetSize)
    {
        m_v2TargetSize = v2TargetSize;
        return this;
    }

    protected override void OnAnimationStart()
    {
        m_v2InitSize = m_mainObject.GetComponent<RectTransform>().sizeDelta;
    }

    protected override void DoAnimation()
    {
        // An infinite duration has no end point, so the animation ends at once.
        if (m_fDuration < 0)
        {
            EndAnimation();
            return;
        }

        Vector3 v2V;
        // Size 100x50 with target 200x50 and progress 0.5 gives 150x50.
        v2V = (m_v2TargetSize - m_v2InitSize) * m_fProcess + m_v2InitSize;
        m_mainObject.GetComponent<RectTransform>().sizeDelta = v2V;
    }
}
