/*
 * Wraps the native scorer in a scene object whose Awake stores the instance for GetInstance.
 * createNewScoreWrapper must run before loadClassifier, loadMove or addAccSample, since those use
 * the wrapper it creates. LastScore is refreshed only when a sample completes a score. The session
 * is closed when the object is destroyed.
 */
using AlleRio;
using UnityEngine;
public class GALVONEXScoringManager : MonoBehaviourExtend
{
	private static GALVONEXScoringManager instance;
	private GALVONEXScoringWrapper scoring;
	private ScoreResult lastScore;

	public ScoreResult LastScore
	{
		get
		{
			return this.lastScore;
		}
	}

	private void Awake()
	{
		GALVONEXScoringManager.instance = this;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		this.close();
	}

	public static GALVONEXScoringManager GetInstance()
	{
		return GALVONEXScoringManager.instance;
	}

	public void createNewScoreWrapper()
	{
		this.scoring = new GALVONEXScoringWrapper();
	}

	public bool loadClassifier(string songId, string moveName)
	{
		this.scoring.loadClassifierWrapper(songId, moveName);
		return true;
	}

	public bool loadMove(string moveName, int start, int duration, bool isGold, bool isLastOne)
	{
		this.scoring.loadMoveWrapper(moveName, start, duration, isGold, isLastOne);
		return true;
	}

	public bool addAccSample(float t, float x, float y, float z)
	{
		if (this.scoring.addSampleWrapper(t, x, y, z))
		{
			this.lastScore = this.scoring.getLastScoreWrapper();
			return true;
		}
		return false;
	}

	public bool close()
	{
		if (this.scoring == null)
		{
			Debug.Log("no scoring");
			// With no wrapper created, there is nothing to end, so it reports success.
			return true;
		}
		return this.scoring.endScoreWrapper();
	}

	private bool PlatformIsMobile()
	{
		return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	}
}
