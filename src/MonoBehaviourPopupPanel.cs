/*
 * A popup variant of the panel. Close removes the game object from the PageController's popup list
 * and destroys it. Both the back button and the BackToHome event route to Close, the latter unless
 * autoCloseOnBackToHome returns false. Awake may also enlarge the popup's root RectTransform
 * before registering the event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MonoBehaviourPopupPanel : MonoBehaviourPanel
{
	/// <summary>
	/// Requires both a RectTransform and an Image. The offsets are compared as truncated ints, and
	/// any exception is swallowed. A centred pivot with mirrored offsets inside ±21, such as
	/// offsetMin (-10,-10) and offsetMax (10,10), is replaced by (-42,-42) and (42,42), so the rect
	/// extends 42 units beyond its anchors on every side.
	/// </summary>
	public static void tryResizeRectTransform(GameObject gameObject)
	{
		try
		{
			RectTransform component = gameObject.GetComponent<RectTransform>();
			Image component2 = gameObject.GetComponent<Image>();
			Debug.LogWarning(string.Concat(new object[]
			{
				"~~~",
				component.pivot.x,
				" - ",
				component.pivot.y,
				"  :",
				component.offsetMin.x,
				"  :",
				component.offsetMin.y,
				"  :",
				component.offsetMin.x,
				"  :",
				component.offsetMin.x
			}));
			if (component && component2)
			{
				int num = 21;
				if (component.pivot.x == 0.5 && component.pivot.y == 0.5 && (int)component.offsetMin.x == (int)component.offsetMin.y && (int)component.offsetMax.x == (int)component.offsetMax.y && (int)Mathf.Abs(component.offsetMin.x) == (int)Mathf.Abs(component.offsetMax.x) && (int)component.offsetMin.x >= -num && (int)component.offsetMin.y >= -num && (int)component.offsetMax.x <= num && (int)component.offsetMax.y <= num)
				{
					component.offsetMin = new Vector2((float)(-(float)num * 2), (float)(-(float)num * 2));
					component.offsetMax = new Vector2((float)(num * 2), (float)(num * 2));
					Debug.LogWarning("~~~~ increase rectTrans to  " + num * 2);
				}
			}
		}
		catch
		{
		}
	}

	protected override void Awake()
	{
		base.Awake();
		MonoBehaviourPopupPanel.tryResizeRectTransform(base.gameObject);
		this.RegisterEvent(EventSignal.BackToHome, new EventManager.EventFunc(this.onBackToHome));
	}

	protected virtual bool autoCloseOnBackToHome()
	{
		return true;
	}

	protected void onBackToHome(BaseObject obj)
	{
		if (this.autoCloseOnBackToHome())
		{
			this.Close();
		}
	}

	public virtual void Close()
	{
		Singleton<PageController>.GetInstance().RemovePopupPage(base.gameObject);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	protected override void Back()
	{
		this.Close();
	}
}
