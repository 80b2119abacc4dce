/*
 * Shows one equipped booster in play: Init records its ID, loads its icon and plays the appear
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelbeLia {
public class BoosterInGameElement : MonoBehaviourExtend {

	[SerializeField] Image m_boosterIcon;
	[SerializeField] Animator m_animator;

	string m_itemID ;

	void Awake()
	{
		RegisterEvent(EventSignal.BoosterTriggered, OnBoosterTriggered);
	}

	public void Init(string itemID)
	{
		m_itemID = itemID;
		string iconPath = AssetBundleLinkObject.GetInstance().GetBoosterIcon(itemID);

        BasicFunc.LoadImage(m_boosterIcon, iconPath, loadFromWebFile: false);
		m_animator.SetTrigger("appear");
	}

	void OnBoosterTriggered(BaseObject obj)
	{
		// The payload holds a booster ID and its remaining count, and only a matching ID reacts.
		SimpleObject<string, int> so = obj as SimpleObject<string, int>;
		if(so.val0 == m_itemID)
		{
			int left = so.val1;
			// With zero left it plays the disappear trigger and destroys the object after 0.5 s;
			// otherwise it plays the use trigger.
			if(left == 0)
			{
				m_animator.SetTrigger("dieappear");
				Destroy(gameObject, 0.5f);
			}else{
				m_animator.SetTrigger("use");
			}
		}
	}
	}
}
