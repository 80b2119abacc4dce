/*
 * Base for components that act on a timeline of (time, JSON) entries. setTimedJson sorts the
 * entries by ascending time, resets a cursor of next index and next time, then calls init.
 * Subclasses advance the cursor with moveNext as playback passes each entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelbeLia
{
	public class BaseCreator : MonoBehaviour {

		protected List<KeyValuePair<int, string>> m_timedJson = new List<KeyValuePair<int, string>>();
        protected int m_nexttime = 0;
        protected int m_nextindex = 0;
        public void setTimedJson(List<KeyValuePair<int, string>> jsonHash)
		{
			m_timedJson = jsonHash;
            sortJson();
			init ();
		}

		/// <summary>
		/// Points the cursor at the first entry whose time is strictly greater than the given time.
		/// If no entry is later, the cursor stays where it was.
		/// </summary>
		public void seekTime(int time)
		{
			for (int i = 0; i < m_timedJson.Count; ++i) {
				if (time < m_timedJson [i].Key) {
					m_nexttime = m_timedJson [i].Key;
					m_nextindex = i;
					break;
				}
			}
		}

        protected void sortJson()
        {
			if (m_timedJson.Count > 0) {
				m_timedJson.Sort((x,y) => x.Key > y.Key ? 1 : x.Key == y.Key ? 0 : -1);
				m_nexttime = m_timedJson [0].Key;
				m_nextindex = 0;
			}
		}

		protected virtual void init()
		{
		}

        protected void moveNext()
		{
			if (m_nextindex + 1 < m_timedJson.Count) {
				m_nexttime = m_timedJson [++m_nextindex].Key;
			} else {
				// Zero marks the end of the timeline; the subclasses' checkTime methods stop on a
				// next time of zero or less.
				m_nexttime = 0;
			}
		}
	}
}
