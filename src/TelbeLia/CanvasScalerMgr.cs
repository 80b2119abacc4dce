/*
 * Keeps the most recently awakened instance in a static field so other code can set the attached
 * CanvasScaler's width-to-height match weight.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelbeLia
{
    public class CanvasScalerMgr : MonoBehaviour
    {
        static CanvasScalerMgr instance;

        void Awake()
        {
            instance = this;
        }

        public static CanvasScalerMgr getInstance()
        {
            return instance;
        }

        public void setMatchValue(float e)
        {
            CanvasScaler cs = GetComponent<CanvasScaler>();
            cs.matchWidthOrHeight = e;
        }
    }
}
