/*
 * Scrolls a RawImage's uvRect horizontally every frame, setting x to elapsed time times speed
 * divided by 100.
 */
using UnityEngine;

public class UVMover : MonoBehaviour
{
    public Rect rect;

    public float speed = 1;

    float offx = 0;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        float t = Time.time * this.speed;
        offx = t / 100;
        rect.x = offx;
        transform.GetComponent<UnityEngine.UI.RawImage>().uvRect = rect;
    }
}
