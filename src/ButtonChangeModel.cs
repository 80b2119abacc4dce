/*
 * Sizes this on-screen button to a square scaled to the screen height, then asks LAppLive2DManager
 * to switch models when it is pressed: by a new touch on Android and iOS, by a mouse click
 * elsewhere.
 */
using UnityEngine;

public class ButtonChangeModel : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        // The side is a fourteenth of the screen height, truncated by integer division, e.g. 1080
        // / 14 gives 77 pixels.
        int width = (int)Screen.height / 14;
        Rect rect = new Rect(0, 0, width, width);
        this.GetComponent<GUITexture>().pixelInset = rect;
    }
    void Start()
    {

    }


    void Update()
    {
        if (Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer
           )
        {
            foreach (Touch t in Input.touches)
            {
                // Only touches in their first frame count, so a held finger switches the model
                // once.
                if (GetComponent<GUITexture>().HitTest(t.position, Camera.main)
                    && t.phase == TouchPhase.Began)
                {
                    LAppLive2DManager.Instance.ChangeModel();
                }
            }
        }
    }



    void OnMouseDown()
    {

        // Mobile presses are handled in Update, so this path serves only the other platforms.
        if (Application.platform != RuntimePlatform.Android
            && Application.platform != RuntimePlatform.IPhonePlayer
           )
        {
            LAppLive2DManager.Instance.ChangeModel();
        }
    }
    
}
