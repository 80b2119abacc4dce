/*
 * Moves a UI RectTransform along a quadratic Bezier curve, stepping every 0.01 s through
 * InvokeRepeating instead of Update. StartAnimation stores the points, speed and callback and
 * starts the timer. RunAnim advances t, pauses once for about half a second after t passes 0.1,
 * then restarts from the current position at speed 100. Past t = 1 it runs the callback, stops
 * invoking and destroys the object.
 */
using UnityEngine;

public class BezierObject : MonoBehaviour
{
    private float m_speed;
    private float t = 0f;
    private float tSleep = 0f;
    private bool m_running = false;
    private bool m_sleeping = false;
    private bool m_sleeped = false;
    private BasicDelegateV m_finishCallBack;
    private RectTransform rect;
    private Vector3 p0; // 起始点
    private Vector3 p1; // 控制点
    private Vector3 p2; // 结束点
    private float invokeRate = 0.01f;

    private void Awake()
    {
        rect = GetComponent<RectTransform>();
    }

    public void StartAnimation(Vector3 v0, Vector3 v1, Vector3 v2, BasicDelegateV finishCallBack = null, float speed = 200)
    {
        p0 = v0;
        p1 = v1;
        p2 = v2;
        m_speed = speed;
        m_finishCallBack = finishCallBack;
        m_running = true;
        InvokeRepeating("RunAnim", 0f, invokeRate);
    }

    private void RunAnim()
    {
        if (!m_running) return;
        if (tSleep > 0.5f)
        {
            m_sleeping = false;
            tSleep = 0f;
            p0 = rect.localPosition;
            // With the control point equal to the start, the resumed path runs in a straight line
            // to p2.
            p1 = p0;
            t = 0f;
            m_speed = 100f;
        }
        if (m_sleeping)
        {
            tSleep += invokeRate;
            return;
        }

        Vector3 d = CalculateBezierPoint(t);
        rect.localPosition = d;
        // At speed 200, t grows by 0.02 per tick, so a full pass takes about 50 ticks.
        t += invokeRate * 0.01f * m_speed;
        if (t > 0.1f && !m_sleeped)
        {
            m_sleeping = true;
            m_sleeped = true;
        }
        if (t > 1f)
        {
            if (m_finishCallBack != null)
            {
                m_finishCallBack();
            }
            CancelInvoke();
            Destroy(gameObject);
        }
    }

    // 计算二次贝塞尔曲线上的点
    private Vector3 CalculateBezierPoint(float t)
    {
        float u = 1 - t;
        float tt = u * u;

        Vector3 p = tt * p0;
        p += 2 * t * u * p1;
        p += t * t * p2;

        return p;
    }
}
