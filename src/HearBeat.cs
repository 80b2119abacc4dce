/*
 * Pulses the object's scale from 1 up to 1.1 in 0.01 steps every 0.1 seconds, then snaps back to
 * 1; the pulse starts each time the object is enabled.
 */
using UnityEngine;
using System.Collections;

public class HearBeat : MonoBehaviour {

    void Start()
    {
    }
    void OnEnable()
    {
        StartCoroutine(ScaleLittle());
    }

    IEnumerator ScaleLittle()
    {
        float step = 0.01f;
        float scal = 1;
        while (true)
        {
            scal = scal + step;
            if (scal > 1.1f)
            {
                scal = 1f;
            }
            transform.localScale = new Vector3(scal, scal, 1);
            yield return new WaitForSeconds(0.1f);
        }        
    }
    void Update(){}
}
