/*
 * Shows one move pictogram that slides from startPos to endPos over startTime to endTime as the
 * owning DancePictoPanel forwards times, then scales up, fades out and destroys itself. SetInfo
 * loads the image named by formatting the song's picto path with pictoName, or shows an error
 * label if loading fails. It also sizes the image to 256 high while keeping its aspect ratio, and
 * subscribes to the panel's forceUpdateDelegate.
 */
using UnityEngine;
using UnityEngine.UI;

public class DancePicto : MonoBehaviourExtend
{
	[SerializeField] private Image pictoImage;
	[SerializeField] private GameObject errObj;
	[SerializeField] private Text errText;

	int index;
	string songID;
	string pictoName;
	long startTime;
	long endTime;
	Vector3 startPos;
	Vector3 endPos;

	DancePictoPanel father;

	// Use this for initialization
	void Start()
	{

	}

	void ForceUpdate(long t)
	{
		// At or past endTime the picto is snapped exactly to endPos before finishing, so a coarse
		// update step never leaves it short of the target.
		if (t >= this.endTime)
		{
			SetPictoPosition(this.endTime);
			OnPictoOver();
		}
		else if (t < this.startTime)
		{
			Debug.LogWarning("impossible");
		}
		else
		{
			SetPictoPosition(t);
		}
	}

	void SetPictoPosition(long curTime)
	{
		if (this.endTime == this.startTime)
		{
			Debug.LogError("picto's start time can't be equal with end time");
			return;
		}

		// E.g. startTime 0, endTime 3000, curTime 1500 places the picto halfway between startPos
		// and endPos.
		Vector3 localPos = (this.endPos - this.startPos) * (curTime - this.startTime) / (this.endTime - this.startTime) + this.startPos;
		this.gameObject.GetComponent<RectTransform>().localPosition = localPos;
	}

	public void SetInfo(DancePictoPanel father, int index, string songID, string pictoName, long startTime, long endTime, Vector3 startPos, Vector3 endPos)
	{
		this.father = father;
		this.index = index;
		this.songID = songID;
		this.pictoName = pictoName;
		this.startTime = startTime;
		this.endTime = endTime;
		this.startPos = startPos;
		this.endPos = endPos;

		string pictoImagePath = Singleton<SongData>.GetInstance().GetSongPictoImage(songID);
		string imageName = string.Format(pictoImagePath, pictoName);
		if (BasicFunc.LoadImage(this.pictoImage, imageName, true))
		{
			this.errObj.SetActive(false);
		}
		else
		{
			this.errObj.SetActive(true);
			this.errText.text = "Picto\n[" + pictoName + "]\n缺失，请检查资源";
			this.pictoImage.enabled = false;
		}

		// Height is fixed at 256 and width keeps the ratio, e.g. a 512x1024 texture gives scale
		// 0.25 and a 128x256 image.
		float scale = 256f / this.pictoImage.mainTexture.height;
		BasicFunc.SetWidth(this.pictoImage.gameObject, this.pictoImage.mainTexture.width * scale);
		BasicFunc.SetHeight(this.pictoImage.gameObject, this.pictoImage.mainTexture.height * scale);

		SetPictoPosition(startTime);

		this.father.forceUpdateDelegate += ForceUpdate;
	}

	void OnPictoOver()
	{
		// Unsubscribing first stops position updates during the 0.3 s scale and fade; the scale
		// animation's callback destroys the object.
		this.father.forceUpdateDelegate -= ForceUpdate;
		AnimationManager.AddAnimation<JDAnimationScaleTo>(this.gameObject, 0.3f, (BaseAnimation ba) => {
			GameObject.Destroy(this.gameObject);
		}).SetData(1.2f);
		AnimationManager.AddAnimation<JDAnimationFadeout>(this.gameObject, 0.3f, null);
	}
}
