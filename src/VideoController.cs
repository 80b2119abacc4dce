/*
 * Wires this button's click to a BinkWrapper, choosing the behaviour from the GameObject's tag. A
 * "Pause" button uses IsPlaying to choose between pause and continuePlay and relabels itself to
 * match. A "Start" button ends playback while IsRunning is true and otherwise only changes its
 * label. Any other tag does nothing on click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VideoController : MonoBehaviour
{
    [SerializeField]
    private BinkWrapper binkWrapper;



    private void Start()
    {
        var btn = this.gameObject.GetComponent<Button>();
        BasicFunc.AddButtonClickEvent(btn, () =>
        {
            if (this.gameObject.tag == "Pause")
            {
                // The choice rests on BinkWrapper's own isPlaying flag, which pause and
                // continuePlay keep in step with the player.
                if (binkWrapper.IsPlaying)
                {
                    binkWrapper.pause();
                    btn.GetComponentInChildren<Text>().text = "Continue";
                }
                else
                {
                    binkWrapper.continuePlay();
                    btn.GetComponentInChildren<Text>().text = "Pause";
                }
              
            }
            else if (this.gameObject.tag == "Start")
            {
                if (binkWrapper.IsRunning)
                {
                    binkWrapper.endPlay();
                    btn.GetComponentInChildren<Text>().text = "Start";

                }
                else
                {
                    btn.GetComponentInChildren<Text>().text = "Stop";
                }
            }
        });
    }
}
