/*
 * Pulses the object's scale in a repeating cycle. During the first scaleUpPercent of each cycle
 * the scale grows from 1 to targetScale, and during the rest it shrinks back, with ease shaping
 * the curve as a power.
 */
using UnityEngine;

public class HeartBeat : MonoBehaviour
{
    float elapsed = 0;//计时

    public Vector3 targetScale = new Vector3(1.1f, 1.1f, 1.1f);//缩放10%
    public float cycle = 0.5f;//循环周期为0.5秒

    public float ease = 1.0f;//每次缩放的过渡曲线默认为线性缩放
    public float scaleUpPercent = 0.9f;//放大缩小的时间比例为9:1

   

    // Use this for initialization
    void Awake()
    {
        elapsed = 0;
    }

    void Start()
    {
    }

    void Update()
    {
        //计算每一秒的时间
        elapsed += Time.deltaTime;
        // Wraps elapsed into the range from 0 up to cycle, even after a long frame.
        while (elapsed >= cycle)
            elapsed -= cycle;

        //t是现在的的时间比率
        //放大的比率，比例默认9/10
        var t = elapsed;
        float scaleUpCycle;
        var val = cycle * scaleUpPercent;
        // With cycle 0.5 and scaleUpPercent 0.9, t = 0.2 gives a ratio of 0.2/0.45. At t = 0.48,
        // the remaining 0.02 over the 0.05 shrink phase gives 0.4.
        if (t > val)
        {
            t = cycle - t;
            scaleUpCycle = cycle - val;

        }
        else
        {
            scaleUpCycle = val;
        }

        //修正放大过度曲线
        t = Mathf.Pow(t / scaleUpCycle, ease);


        //最终值 = 起始值 + (目标值-起始值) * 时间比率
        //缩放动画
        Vector3 scale;
        scale.x = (targetScale.x - 1f) * t + 1f;
        scale.y = (targetScale.y - 1f) * t + 1f;
        // Only x and y follow the pulse. z stays at 1 whatever targetScale.z is.
        scale.z = 1f;
        gameObject.transform.localScale = scale;

    }
}
