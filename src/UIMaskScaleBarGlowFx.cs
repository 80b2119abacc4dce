/*
 * Each frame, makes this object's Image take the referenced Image's current rect width and height
 * by setting its sizeDelta.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMaskScaleBarGlowFx : MonoBehaviour {

    public float m_offsetX = 1;

    public Image m_ReferImage;
    private Image m_PrefImage;



    // Use this for initialization
    void Start () {
        if (m_PrefImage == null)
            m_PrefImage = gameObject.GetComponent<Image>();
               
    }
	
	// Update is called once per frame
	void Update () {
        // sizeDelta equals the size only when the anchors coincide. With stretched anchors, it is
        // added to the anchored size.
        m_PrefImage.rectTransform.sizeDelta = new Vector2(m_ReferImage.rectTransform.rect.width,
           m_ReferImage.rectTransform.rect.height);
	}
}
