/*
 * Feeds timed moves to the Recognizer on this object and can settle every move on screen as
 * perfect. A new move starts recording only when the recognizer is idle and playback has passed
 * the move's time.
 */
using UnityEngine;


namespace TelbeLia
{
	public class RecognizerCreator : BaseCreator
	{
		Recognizer recognizer;
		void Awake()
		{
			recognizer = this.GetComponent<Recognizer>();
		}
		public void checkTime(int time)
		{ 
			if (m_nexttime <= 0)
				return;
			if (!recognizer.IsEnabled && time > m_nexttime)
			{
				// The parsed move is set as the recognizer's current move before recording begins;
				// every move type starts recording the same way.
				MoveHintInfo moveInfo = JsonUtility.FromJson<MoveHintInfo>(m_timedJson[m_nextindex].Value);
				recognizer.CurrentJson = moveInfo;
				int start = moveInfo.start;
				int end = moveInfo.end;
				int movetype = moveInfo.type;
				if (MoveTypeHelper.isClick (movetype)) {
					recognizer.beginRecord();
				}
				else if (MoveTypeHelper.isDirection (movetype)) {
					recognizer.beginRecord();
				} else {
					recognizer.beginRecord();
				}
				moveNext();
			}
		}

		public void setMovesOnScreenPerfect()
		{
            // Removes every hint object in the scene and scores each queued move at 1. It then
            // moves the cursor to the first entry after the latest start time among those moves.
            var touches = GameObject.FindObjectsOfType<MoveHint>();
            foreach (var touch in touches)
            {
                GameObject.Destroy(touch.gameObject);
			}

             CircleEffectCreator ce = NotesManager.getInstance().m_ceCreator;
			{
				int MoveCount = ce.GetMoveCount();
				if (MoveCount > 0)
				{
                    int maxEndTime = 0;
                    for (int i = 0; i < MoveCount; i++)
				    {
                        // Each addScore is rated by Scores, which dequeues the move it rates, so
                        // every pass reads the next queued move.
                        MoveHintInfo moveInfo = ce.GetPeakMove().data;
                        recognizer.addScore(1f, moveInfo.moveId);
                        // The variable named end holds the move's start time.
                        int end = moveInfo.start;
                        maxEndTime = end <= maxEndTime ? maxEndTime : end;
				    }
                    seekTime(maxEndTime);

				}
			}
		}
	}

}
