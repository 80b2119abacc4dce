/*
 * Shows its object on a TouchAllComboCheck event once the notes have ended, the notes manager has
 * set allComboChecked and no MISS rating was counted. It starts hidden, and nothing here hides it
 * again.
 */
using UnityEngine;

namespace TelbeLia {
public class AllComboEffect : MonoBehaviourExtend {

	void Awake()
	{
		gameObject.SetActive(false);
		EventManager.RegisterEvent(this, EventSignal.TouchAllComboCheck, OnCheckAllCombo);
	}

	void OnCheckAllCombo(BaseObject obj)
	{
		if(gameObject.activeSelf)
		{
			return;
		}

		TouchGameStatisticManager stat = TouchGameStatisticManager.GetInstance();
		if (!stat.IsNotesEnd())
		{
			return;
		}
		
		if(!NotesManager.getInstance().allComboChecked)
		{
			return;
		}
		
		int missCnt = stat.GetStatistics().GetRatingCount(Scores.ScoreResult.MISS);
		
		if(missCnt == 0)
		{
			gameObject.SetActive(true);
		}
	}

	}
}
