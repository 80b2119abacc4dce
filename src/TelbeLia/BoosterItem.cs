/*
 * Loads the image at the given icon path into the booster image, not from a web file.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelbeLia {

	public class BoosterItem : MonoBehaviour {
		[SerializeField] Image m_booster;

		public void Init(string iconPath)
		{
            BasicFunc.LoadImage(m_booster, iconPath, loadFromWebFile: false);
		}
	}
}
