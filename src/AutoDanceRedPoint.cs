/*
 * Moves one marker from startPos to endPos between startTime and endMoveTime, using the times the
 * owning DancePictoPanel passes to ForceUpdate. When the move ends it plays a fade-out then
 * fade-in queue, and at endTime it destroys itself. SetInfo must run first: it stores the timing
 * and positions, places the marker and subscribes ForceUpdate to the panel's delegate, which
 * OnAutoDanceOver removes again.
 */
using UnityEngine;

public class AutoDanceRedPoint : MonoBehaviourExtend
{

	long startTime;
	long endMoveTime;
	long endTime;
	long lastUpdateTime;
	Vector3 startPos;
	Vector3 endPos;

	DancePictoPanel father;
	// Use this for initialization
	void Start()
	{

	}

	public void ForceUpdate(long t)
	{
		if (t >= this.endTime)
		{
			OnAutoDanceOver();
		}

		// Comparing against lastUpdateTime makes the snap to endPos and the jump fire once, on the
		// first update that crosses endMoveTime, even when time skips past it.
		if (t >= endMoveTime && lastUpdateTime < endMoveTime)
		{
			SetPosition(endMoveTime);
			StartJump();
		}

		if (t < endMoveTime && t >= startTime)
		{
			SetPosition(t);
		}
		lastUpdateTime = t;
	}

	private void StartJump()
	{
		AnimationManager.AddAnimation<JDAnimationQueue>(this.gameObject, -1, null).SetData(-1,
			AnimationManager.AddAnimation<JDAnimationFadeout>(this.gameObject, 0.4f, null),
			AnimationManager.AddAnimation<JDAnimationFadein>(this.gameObject, 0.4f, null));
	}

	void SetPosition(long curTime)
	{
		if (this.endMoveTime == this.startTime)
		{
			Debug.LogError("picto's start time can't be equal with end time");
			return;
		}

		// Linear interpolation, e.g. startTime 1000, endMoveTime 4000, curTime 2500 gives the
		// midpoint.
		Vector3 localPos = (this.endPos - this.startPos) * (curTime - this.startTime) / (this.endMoveTime - this.startTime) + this.startPos;
		this.gameObject.GetComponent<RectTransform>().localPosition = localPos;
	}

	public void SetInfo(DancePictoPanel father, long startTime, long endMoveTime, long endTime, Vector3 startPos, Vector3 endPos)
	{
		this.father = father;
		this.startTime = startTime;
		this.endMoveTime = endMoveTime;
		this.endTime = endTime;
		this.startPos = startPos;
		this.endPos = endPos;

		SetPosition(startTime);

		BasicFunc.SetAlpha(this.gameObject, 1f);
		AnimationManager.RemoveAllAnimations(this.gameObject);

		this.father.forceUpdateDelegate += ForceUpdate;
	}

	void OnAutoDanceOver()
	{
		this.father.forceUpdateDelegate -= ForceUpdate;
		GameObject.Destroy(this.gameObject);
	}
}
