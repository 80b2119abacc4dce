/*
 * Shows a percent on a 0–100 scale as truncated text and animates a mask's width to that fraction
 * of m_maxWidth; e.g. 45.7 shows "45%" and targets 0.457 × m_maxWidth.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarWithText : MonoBehaviour {

	[SerializeField]
	UnityEngine.UI.Text m_percentText ;
	
	[SerializeField]	
	RectTransform m_mask;

	[SerializeField]
	float m_maxWidth;

	public void setValue(float percent , float animTime=0)
	{
		m_percentText.text = ((int)percent) + "%";
		
		AnimationManager.AddAnimation<JDAnimationSizeTo>( m_mask.gameObject, animTime).SetData(new Vector2(percent/100*m_maxWidth,m_mask.sizeDelta.y));
	}

}
