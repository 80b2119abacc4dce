/*
 * Moves the object along a Bezier curve built at Start from its spawn position, two random control
 * offsets and a fixed end point. Each frame it advances a 0 to 1 curve parameter and destroys the
 * object once that parameter passes 1.
 */
using UnityEngine;

public class FallingStarClass : MonoBehaviour
{

    public float m_speed = 300f;

    Vector3 m_EndPosition;
    Vector3 m_StartPos;
    float t = 0.0f;
    BezierBassClass m_BezierLine;
    int m_score;
    public int Score
    {
        get
        {
            return m_score;
        }
        set
        {
            m_score = value;

        }
    }
    void Start()
    {
        m_StartPos = transform.position;
        m_BezierLine = new BezierBassClass(m_StartPos,
                                           Random.insideUnitCircle * 2.5f,
                                           Random.insideUnitCircle * 0.5f,
                                           new Vector3(0, -3.5f, -5f));

    }

    // Update is called once per frame
    void Update()
    {
        Vector3 pos=m_BezierLine.GetPointAtTime(t);
        transform.position = pos;
        // With the default m_speed of 300 the parameter grows by 3 per second, so the flight lasts
        // about a third of a second.
        t += Time.deltaTime * 0.01f*m_speed;
        if (t > 1)
        {
            Destroy(gameObject);
        }
    }
}
