/*
 * Loads a song's beat times from SongData JSON, shifts them by a cut time and keeps the shifted
 * list for queries such as the first beat.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TelbeLia{
	[System.Serializable]
	public class BeatsInfo{
	    public int[] beats;
	}
	public class BeatsManager : Singleton<BeatsManager>
	{
	    BeatsInfo m_beatsInfo;
	    List<int> m_dividedbeats3 = new List<int>();
	    List<int> m_dividedbeats4 = new List<int>();
	    List<int> m_dividedbeats6 = new List<int>();
	    List<int> m_dividedbeats8 = new List<int>();
		
	    public BeatsInfo BeatsInfo
	    {
	        get
	        {
	            return m_beatsInfo;
	        }
	    }
	    /// <summary>
	    /// Subtracts cuttime from every beat and keeps only results above zero; beats 100, 500 and
	    /// 900 with cuttime 500 give just 400.
	    /// </summary>
	    public void ReadBeats(string songId,int cuttime)
	    {
			string result = SongData.GetInstance().GetSongDataJson(songId).ToJson();
	        BeatsInfo beatInfo = JsonUtility.FromJson<BeatsInfo>(result);
	        List<int> newbeats = new List<int>();
	        for (int i = 0; i < beatInfo.beats.Length; ++i)
	        {
				beatInfo.beats [i] -= cuttime;
				if(beatInfo.beats [i] > 0){
					newbeats.Add (beatInfo.beats [i]);
				}
	        }
	        m_beatsInfo = new BeatsInfo();
	        m_beatsInfo.beats = newbeats.ToArray();
		}
		
	    /// <summary>
	    /// Fills the list with each beat followed by n-1 evenly spaced points toward the next beat,
	    /// truncated to int; beats 100 and 200 with n 4 give 100, 125, 150, 175, 200.
	    /// </summary>
	    void DivideBeats(List<int> m_dividedbeats,int n)
	    {
	        m_dividedbeats.Clear();
	        for (int i = 0; i < m_beatsInfo.beats.Length; ++i)
	        {
	            if (i == (m_beatsInfo.beats.Length - 1))
	            {
	                m_dividedbeats.Add(m_beatsInfo.beats[i]);
	                continue;
	            }
	            int a = m_beatsInfo.beats[i];
	            int b = m_beatsInfo.beats[i + 1];
	            m_dividedbeats.Add(a);
	            for (int j = 1; j < n; ++j)
	            {
	                m_dividedbeats.Add((int)Mathf.Lerp(a, b, (float)j / (float)n));								
	            }
	        }
	    }
		
	    public int AttachToBeatPoint(int time)
		{
			return time;
	    }
	    /// <summary>
	    /// Needs ReadBeats to have run and left at least one beat.
	    /// </summary>
	    public int GetFirstBeat()
	    {
	        return m_beatsInfo.beats[0];
	    }
	}
}
