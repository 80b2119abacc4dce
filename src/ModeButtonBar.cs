/*
 * Bar of mode-screen controls. Its back button calls the externally assigned clickFunc and does
 * nothing when none is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModeButtonBar : MonoBehaviour
{
	[SerializeField]
	private Button back;

	[SerializeField]
	private Button plus;

	[SerializeField]
	private Text idTxt;

	[SerializeField]
	private Image link;

	[SerializeField]
	private Image QRImage;

	[HideInInspector]
	public BasicDelegateV clickFunc;

	private void Awake()
	{
		BasicFunc.AddButtonClickEvent(this.back, delegate
		{
			if (this.clickFunc != null)
			{
				this.clickFunc();
			}
		}, null);
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Each argument hides its control when true: passing true for vback deactivates the back
	/// button, and false shows it.
	/// </summary>
	public void hideComponents(bool vback, bool vplus, bool vidtxt, bool vlink, bool vqrimage)
	{
		this.back.gameObject.SetActive(!vback);
		this.plus.gameObject.SetActive(!vplus);
		this.idTxt.gameObject.SetActive(!vidtxt);
		this.link.gameObject.SetActive(!vlink);
		this.QRImage.gameObject.SetActive(!vqrimage);
	}

	public void setName()
	{
	}
}
