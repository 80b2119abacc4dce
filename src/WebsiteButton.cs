/*
 * A button whose child Text is filled at Start with the address from AppDownloadHelper. Clicking
 * opens whatever that Text holds at click time with Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class WebsiteButton : MonoBehaviourExtend {
	
	void Start () 
	{
		Text downloadAddress = gameObject.GetComponentInChildren<Text> ();
		// Unity's bool test on the component is false when no child Text exists, so the address is
		// only written when one is found.
		if (downloadAddress)
		{
			downloadAddress.text = AppDownloadHelper.GetInstance ().GetAppDownloadAddress ();
		}

		
		BasicFunc.AddButtonClickEvent(gameObject.GetComponent<Button>(), 
		                              () => { 
			                              string url = downloadAddress.text;
			                              OpenWebsite(url);
		                              }
		                              );
	}
	
	void Update () {
	}
	
	void OpenWebsite(string url)
	{
		Application.OpenURL (url);
	}
}
