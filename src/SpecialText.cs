/*
 * Displays a non-negative integer as a row of digit images, keeping one instantiated prefab per
 * digit under this object and loading each digit's sprite from a path template.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SpecialText : MonoBehaviour {
	[SerializeField]
	private GameObject m_prefab;
	public  AssetBundleLinkProperty m_imgAsset;
    List<Image> m_imageNumbers = new List<Image>();

    public void Init()
    {
        SetNumber(0);
    }
	/// <summary>
	/// Grows or shrinks the pool to exactly len images: new prefab copies are appended, and surplus
	/// ones are destroyed from the end.
	/// </summary>
	private void CreateImageNumbersTo(int len)
	{
		for (int i = m_imageNumbers.Count; i < len; ++i)
		{
			GameObject o = UnityEngine.Object.Instantiate(m_prefab) as GameObject;
			BasicFunc.SetParent(o, gameObject);
			m_imageNumbers.Add(o.GetComponentInChildren<Image>());
			o.GetComponentInChildren<Image>().SetNativeSize();
		}
		for (int i = m_imageNumbers.Count - 1; i >= len; --i)
		{
			UnityEngine.Object.Destroy(m_imageNumbers[i].gameObject);
			m_imageNumbers.RemoveAt(i);
		}
	}
	public void SetNumber(int score)
	{
		string str = score.ToString();
        CreateImageNumbersTo(str.Length);
		int curIndex = m_imageNumbers.Count - 1;
		for (int i = (str.Length - 1); i >= 0; i--)
		{
			var s = str.Substring(i, 1);
			var n = int.Parse(s);
			// The digit fills the format slot of the path template; for example, score 205 loads
			// digits 2, 0 and 5 into images 0, 1 and 2.
			var str2 = string.Format(m_imgAsset.relativePath, n);
            BasicFunc.LoadImage(m_imageNumbers[i], str2);
			curIndex--;
		}
    }
}
