/*
 * Spawns an on-screen hint object ahead of each timed move, so the hint is visible before the move
 * is due. The spawned hints are kept in a queue that other code reads from the front. The hint
 * objects are destroyed as children when this object is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace TelbeLia
{
	/// <summary>
	/// Pairs a parsed move with the hint component spawned for it.
	/// </summary>
	public class MoveObjectInfo
	{
		public MoveHintInfo data;
		public MoveHint movehint;

		public MoveObjectInfo(MoveHintInfo data, MoveHint movehint)
		{
			this.data = data;
			this.movehint = movehint;
		}
	}

	public class CircleEffectCreator : BaseCreator {
		public GameObject m_clickHintprefab;
		public GameObject m_dirHintprefab;
		public GameObject m_moveHintPrefab;
		Queue<MoveObjectInfo> m_moves = new Queue<MoveObjectInfo>();

		void OnDisable () {
			BasicFunc.ClearChildren(this.gameObject);
		}
		public void checkTime(int videotime)
		{
			if (m_nexttime <= 0) {
				return;
			}
			// Spawns m_clickPreEffectTime early: with a next time of 5000 and a lead of 1000, the
			// hint appears once videotime passes 4000. At most one hint is spawned per call.
			if (videotime > m_nexttime - NotesManager.getInstance().m_clickPreEffectTime)
			{
				createCircle();
				moveNext();
			}
		}

		void createCircle()
		{
			MoveHintInfo hintInfo = JsonUtility.FromJson<MoveHintInfo>(m_timedJson[m_nextindex].Value);
			int movetype = hintInfo.type;
			GameObject clickHint=null;
			// Click and direction moves get their own prefabs; every other type uses the move
			// prefab.
			if (MoveTypeHelper.isClick (movetype))
				clickHint = m_clickHintprefab;
			else if(MoveTypeHelper.isDirection (movetype))
				clickHint = m_dirHintprefab;
			else 
				clickHint = m_moveHintPrefab;
			GameObject clickHintFx = GameObject.Instantiate (clickHint) as GameObject;

			BasicFunc.SetParent(clickHintFx, this.gameObject);
			// Made the first child, so in UI draw order a new hint sits behind earlier ones.
			clickHintFx.transform.SetSiblingIndex(0);
			BasicFunc.SetScale(clickHintFx, 1f);

			MoveHint moveHint=clickHintFx.GetComponent<MoveHint>();
			m_moves.Enqueue(new MoveObjectInfo(hintInfo, moveHint));

			moveHint.init(hintInfo, NotesManager.getInstance().m_clickPreEffectTime);

		}

		public MoveObjectInfo GetPeakMove()
		{
			if (m_moves.Count == 0) {
				return null;
			}

			return m_moves.Peek ();
		}
		/// <summary>
		/// Returns null on an empty queue instead of throwing.
		/// </summary>
		public MoveObjectInfo DequeueMoves()
		{
         if (m_moves.Count == 0)
			{
				return null ;
			}
			MoveObjectInfo hintInfo = m_moves.Dequeue();
			return hintInfo;
		}
		public int GetMoveCount()
		{
			return m_moves.Count;
		}
	}
}
