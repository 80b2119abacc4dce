/*
 * Drives one player's score bar. Init sets the bar's length and picks fill and highlight sprites
 * by colour index. SetPercent updates the fill, and MoveLight plays a sweep highlight that is
 * hidden again whenever the object is re-enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelsaNor
{
    public class ScoreBar : MonoBehaviourExtend
    {
        [SerializeField]
        private Animator moveLight;
        [SerializeField]
        private ProgressBar bar;
        [SerializeField]
        private Image barColorImage;
        [SerializeField]
        private Sprite[] barColor;
        [SerializeField]
        private Image barMoveLightColorImage;
        [SerializeField]
        private Sprite[] barMoveLightColor;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnEnable()
        {
            moveLight.gameObject.SetActive(false);
        }
        
        public void MoveLight()
        {
            moveLight.gameObject.SetActive(true);
            moveLight.Play("move_light");
        }

        public void Init(int colorIndex, float height)
        {
            bar.SetTotalLength(height);

            if (barColor.Length > 0)
            {
                // The index wraps around the available sprites; for example, colorIndex 5 with 3
                // sprites selects sprite 2. An empty array leaves the current sprite unchanged.
                int index = colorIndex % barColor.Length;
                barColorImage.sprite = barColor[index];
            }

            if (barMoveLightColor.Length > 0)
            {
                int index = colorIndex % barMoveLightColor.Length;
                barMoveLightColorImage.sprite = barMoveLightColor[index];
            }
        }

        public void SetPercent(float percent)
        {
            // Values above 1 are capped to a full bar; lower values pass through unchanged.
            percent = Mathf.Min(percent, 1.0f);

            bar.SetPercent(percent, false);
        }
    }
}
