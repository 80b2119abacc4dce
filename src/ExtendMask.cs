/*
 * Feeds a mask shader on another graphic with this object's rectangle, expressed in the root
 * canvas's local space. At Start it optionally hides its own Image, gives the target graphic a
 * copy of materialPrefab with this object's texture as _MaskTex, and pushes the bounds. If
 * refreshTimeMs is positive, Update repeats the push at that interval.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExtendMask : MonoBehaviour {
    [SerializeField]
    private MaskableGraphic image;

    [SerializeField]
    private float outAlpha;

    [SerializeField]
    private bool showMaskGraphic;

    [SerializeField]
    private Material materialPrefab;

    /// <summary>
    /// Zero or a negative value turns off periodic refresh, leaving only the single push from
    /// Start.
    /// </summary>
    [SerializeField]
    private long refreshTimeMs = (-1);

    private float timeCount;

    private void Start() {
        Image img = gameObject.GetComponent<Image>();
        if (img != null) {
            img.enabled = showMaskGraphic;
        }
        ChangeMaterial();
        Refresh();
    }

    private void ChangeMaterial() {
        if (materialPrefab == null) {
            return;
        }
        MaskableGraphic newImg = this.gameObject.GetComponent<MaskableGraphic>();
        // Instantiating gives the target graphic its own material, so the floats set in Refresh
        // land on a copy rather than on materialPrefab itself.
        image.material = Object.Instantiate(materialPrefab);
        if (newImg != null) {
            image.material.SetTexture("_MaskTex", newImg.mainTexture);
        }
    }

	void Update () {
        if(refreshTimeMs <= 0) {
            return;
        }
        timeCount += Time.deltaTime;
        if (timeCount * 1000 > refreshTimeMs) {
            timeCount = 0;
            Refresh();
        }
	}

    private void Refresh() {
        Canvas parent = Singleton<CanvasManager>.GetInstance().GetCanvas().GetComponent<Canvas>();
        Vector2 point;
        // Converts this object's world position into a point local to the canvas rect. If the
        // conversion fails, the material keeps its previous bounds.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(parent.transform as RectTransform, transform.position, parent.GetComponent<Camera>(), out point) == true) {
            RectTransform rectTrans = transform as RectTransform;
            float x, y, maxX, maxY;
            // rect.x and rect.y are the lower-left corner's offset from the pivot, so adding the
            // converted point gives that corner in canvas space. For example, a 100x50 rect with a
            // centered pivot at point (10,20) spans x from -40 to 60 and y from -5 to 45.
            x = rectTrans.rect.x + point.x;
            y = rectTrans.rect.y + point.y;
            maxX = x + rectTrans.rect.width;
            maxY = y + rectTrans.rect.height;

            // A mirrored axis (scale exactly -1) swaps min and max, so the shader receives the
            // bounds in flipped order.
            if (BasicFunc.FloatEqual(rectTrans.localScale.x, -1f)) {
                BasicFunc.Swap<float>(ref x, ref maxX);
            }
            if (BasicFunc.FloatEqual(rectTrans.localScale.y, -1f)) {
                BasicFunc.Swap<float>(ref y, ref maxY);
            }

            image.material.SetFloat("_MinX", x);
            image.material.SetFloat("_MinY", y);
            image.material.SetFloat("_MaxX", maxX);
            image.material.SetFloat("_MaxY", maxY);
            image.material.SetFloat("_OutAlpha", outAlpha);
            image.material.SetFloat("_ImageAlpha", image.color.a);
        }
    }
}
