/*
 * Shows the object and attaches a fade animation toward the given alpha over duration
 * milliseconds, converted to seconds.
 */
using UnityEngine;
using UnityEngine.UI;
namespace TelbeLia
{
    public class OnVideoEffect : MonoBehaviour
    {
        const float fadeToAlpha = 1f;
        bool fadeOutFlag = false;

        public void startFadeOut(float toVal, int duration)
        {
            gameObject.SetActive(true);
            var anim = AnimationManager.AddAnimation<JDAnimationFadeTo>(gameObject, duration / 1000f);
            anim.SetData(toVal);
        }
    }
}
