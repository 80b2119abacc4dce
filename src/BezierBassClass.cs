using UnityEngine;

/// <summary>
/// Cubic Bézier curve through a start point, two control points and an end point.
/// </summary>
public class BezierBassClass
{
    private Vector3 m_p0;
    private Vector3 m_p1;
    private Vector3 m_p2;
    private Vector3 m_p3;

    public BezierBassClass(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        m_p0 = p0;
        m_p1 = p1;
        m_p2 = p2;
        m_p3 = p3;
    }

    /// <summary>
    /// Point at t from 0 (start) to 1 (end).
    /// </summary>
    public Vector3 GetPointAtTime(float t)
    {
        float u = 1f - t;
        return m_p0 * (u * u * u) + m_p1 * (3f * u * u * t) + m_p2 * (3f * u * t * t) + m_p3 * (t * t * t);
    }
}
