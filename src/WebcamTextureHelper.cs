/*
 * Fits a live WebCamTexture into a RawImage. It counter-rotates by the camera's reported angle and
 * mirrors around Y when the feed is vertically mirrored or a flip is forced. It then crops the UV
 * rect to a centered square of the shorter side.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

using UnityEngine.UI;

public class WebCamTextureHelper
{
    public static void AdjustImage(RawImage image, WebCamTexture webCam,bool bForceFlipX4MonitorCamera = false)
    {
        RectTransform rectTransform = image.gameObject.GetComponent<RectTransform>();
        float width = rectTransform.rect.width;
        float height = rectTransform.rect.height;

        float angle = (float)webCam.videoRotationAngle;
        angle = BasicFunc.FloatMod(angle, 360f);
        if (angle < 0.0f)
        {
            angle += 360.0f;
        }


        BasicFunc.SetRotation(image.gameObject, -angle, Axis.Z);

        bool vertMirrored = webCam.videoVerticallyMirrored;
        if (vertMirrored)
        {
            BasicFunc.SetRotation(image.gameObject, 180, Axis.Y);
        }
        else
        {
            BasicFunc.SetRotation(image.gameObject, 0, Axis.Y);
        }

        Debug.Log("Camera Info : Mirror : " + vertMirrored + " angle : " + angle + " name:" + webCam.deviceName + " W:" + webCam.width + " H:" + webCam.height);


        // For a 640x480 feed, uv = 0.75, giving the rect (0.125, 0, 0.75, 1), which is a centered
        // 480x480 region.
        if (webCam.height > webCam.width)
        {
            float uv = (float)webCam.width / (float)webCam.height;
            image.uvRect = new Rect(0,(1 - uv)/2,1,uv);
        }
        else
        {
            float uv = (float)webCam.height / (float)webCam.width;
            image.uvRect = new Rect((1 - uv) / 2, 0, uv, 1);
        }

        // Applied last, so it overrides the unmirrored Y rotation set above.
        if (bForceFlipX4MonitorCamera)
        {
            BasicFunc.SetRotation(image.gameObject, 180, Axis.Y);
        }
    }
}
