/*
 * Stops the score text's animator and puts the text back at unit scale and opaque white.
 */
using UnityEngine;
namespace TelbeLia
{
    public class ScoreTextAnim : MonoBehaviour
    {
        public void stopScoreTextEffect()
        {
            GetComponent<Animator>().enabled = false;
            GetComponent<RectTransform>().localScale = Vector3.one;
            GetComponent<UnityEngine.UI.Text>().color = new Vector4(1,1,1,1);
        }
    }
}
