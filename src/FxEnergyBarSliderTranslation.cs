/*
 * Keeps this object at the slider object's world position by copying that position every frame.
 */
using UnityEngine;

public class FxEnergyBarSliderTranslation : MonoBehaviour
{
    public GameObject m_SliderTransform;

	void Update ()
    {
        this.transform.position = m_SliderTransform.transform.position;
	}

}
