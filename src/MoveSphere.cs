/*
 * Plays back a point path on a UI element. run sets the timing and point list, shows the element
 * at unit scale and starts playback. Update then places the element at the point matching the
 * elapsed time until the total time runs out, and hides it by zero scale. Elapsed time does not
 * grow while the pause singleton reports a pause.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoveSphere : MonoBehaviour
{
    bool running = false;
    float currentAnimTime;
    float animTime;
    float animRepeat;
    List<PDollarGestureRecognizer.Point> animPoints;
    RectTransform rect;
    TelbeLia.PauseGame pg;

	void Awake () {
        rect = GetComponent<RectTransform>();
        pg = TelbeLia.PauseGame.GetInstance();
    }
	
	void Update ()
    {
        if (running)
        {
            if(pg == null || !pg.PauseState)
            {
                currentAnimTime += Time.deltaTime;
                if (currentAnimTime > animTime * animRepeat)
                {
                    rect.localScale = Vector3.zero;
                    running = false;
                }
                else
                {
                    if (animPoints == null)
                    {
                        rect.localScale = Vector3.zero;
                        running = false;
                        return;
                    }
                    // Maps elapsed time to a point index within one pass; e.g. animTime 2, 11
                    // points and elapsed 3 give 3/2*10 = 15, and the modulo below wraps it to 4 so
                    // the path restarts on each repeat.
                    int index = (int)(currentAnimTime / animTime * (animPoints.Count - 1));
                    index = index % animPoints.Count;
                    rect.anchoredPosition = new Vector2(animPoints[index].X, animPoints[index].Y);
                }
            }
        }
    }

    public void run(float totalTime, List<PDollarGestureRecognizer.Point> points, float repeat = 1f)
    {
        currentAnimTime = 0;
        // animTime is the length of one pass, so the whole run lasts animTime * repeat, which
        // equals totalTime.
        animTime = totalTime / repeat;
        animPoints = points;
        animRepeat = repeat;
        rect.localScale = Vector3.one;
        running = true;
    }
}
