/*
 * Switches the bottom bar between three button layouts, one per song management page, and resizes
 * the bar to fit. The short and long widths are read in Awake from two template objects, so those
 * objects must already be laid out at that point.
 */
using UnityEngine;

public class SongManageBottomButton : MonoBehaviourExtend {
	[SerializeField]
	GameObject longGameObject;
	[SerializeField]
	GameObject shortGameObject;
	[SerializeField]
	GameObject allDownloadButton;
	[SerializeField]
	GameObject deleteButton;
	[SerializeField]
	GameObject allDeleteButton;
	[SerializeField]
	GameObject cancelButton;

	float longWidth;
	float shortWidth;

	private void Awake() {
		longWidth = longGameObject.GetComponent<RectTransform>().rect.width;
		shortWidth = shortGameObject.GetComponent<RectTransform>().rect.width;
	}
	
	void Start() {
	}
	
	void Update() {
	}

	public void SwitchToAllSongPage() {
		BasicFunc.SetWidth(gameObject, shortWidth);
		allDownloadButton.SetActive(true);
		deleteButton.SetActive(false);
		allDeleteButton.SetActive(false);
		cancelButton.SetActive(false);
	}

	public void SwitchToLocalSongPage() {
		BasicFunc.SetWidth(gameObject, shortWidth);
		allDownloadButton.SetActive(false);
		deleteButton.SetActive(true);
		allDeleteButton.SetActive(false);
		cancelButton.SetActive(false);
	}

	public void SwitchToDeletePage() {
		// The Delete page is the only layout with two buttons (delete all and cancel), so it takes
		// the long width.
		BasicFunc.SetWidth(gameObject, longWidth);
		allDownloadButton.SetActive(false);
		deleteButton.SetActive(false);
		allDeleteButton.SetActive(true);
		cancelButton.SetActive(true);
	}
}
