/*
 * Keeps a shared list of time windows sorted by start time, and for a given game time answers
 * whether to record, skip or stop, packing the matching window's list position into the result.
 * AddRecord appends a window, stamps it with its insertion number in index, and re-sorts by start.
 * SortVideoList uses those numbers to put a parallel list of strings back into insertion order.
 * recordList and indexList are static and shared by every instance, while count belongs to each
 * instance; ClearList resets both the list and the count.
 */
using UnityEngine;
using System.Collections.Generic;

public class AutoDance : MonoBehaviour {
	
	public const int FLAG_AD_VIDEO_CAPTURE_SKIP = 0x00000001;
	public const int FLAG_AD_VIDEO_CAPTURE_RECORD = 0x00000002;
	public const int FLAG_AD_VIDEO_CAPTURE_ALL_DONE = 0x00000004;

	public int count = 0;

    public class Record : System.IComparable<Record>
    {
        public long startTime;
        public long endTime;
        public int index;

        public int CompareTo(Record obj)
        {
            return index - obj.index;
        }
    }

    private static List<Record> recordList = new List<Record>();
    private static Dictionary<string, int> indexList = new Dictionary<string, int>();

	private System.Collections.Generic.IComparer<Record> comparer;

	public class recordReset : System.Collections.Generic.IComparer<Record>
	{
		public int Compare(Record x, Record y)
		{
			return (int)(x.startTime - y.startTime);
		}
	}

    public class videoReset : System.Collections.Generic.IComparer<string>
    {
        public int Compare(string x, string y)
        {
            // Each string's position in the list picks the Record at the same position in the
            // start-sorted recordList, so the list must be no longer than recordList. A string
            // listed twice maps to its last position.
            int ix = AutoDance.indexList[x];
            int iy = AutoDance.indexList[y];
            return AutoDance.recordList[ix].index - AutoDance.recordList[iy].index;
        }
    }

    public static void SortVideoList(List<string> list)
    {
        indexList.Clear();
        for (int i = 0; i < list.Count; ++i)
        {
            indexList[list[i]] = i;
        }
        list.Sort(new videoReset());
    }

	void Start()
	{
		comparer = new recordReset();
	}

	void Update () {
	}

	public void ClearList()
	{
		recordList.Clear();
		count = 0;
	}

	public void AddRecord(long start, long duration)
	{
		Record re = new Record();
		re.startTime = start;
        re.endTime = start + duration;
        re.index = count;
		recordList.Add(re);
		recordList.Sort(new recordReset());
		count++;
	}

	public int needRecord(long gameTime, out float clip_delta)
	{
		clip_delta = 0;
		float extra = 80.0f;

		if (recordList.Count == 0)
			return FLAG_AD_VIDEO_CAPTURE_SKIP;

        for (int i = 0; i < recordList.Count; ++i)
		{
			Record re = recordList[i];
            if (gameTime >= re.startTime && gameTime <= re.endTime + extra)
			{
                clip_delta = gameTime - re.startTime;
				// Bits 8 and up hold the record's position in the sorted list. With windows
				// 100–300 and 500–700, gameTime 350 is within 300 plus the 80 grace, so this gives
				// RECORD | 0 with clip_delta 250. At 400 the second loop returns SKIP, and at 800
				// the result is ALL_DONE.
				return FLAG_AD_VIDEO_CAPTURE_RECORD | (i << 8);
			}
		}

        for (int i = 0; i < recordList.Count; ++i)
        {
            Record re = recordList[i];
            if (gameTime <= re.endTime + extra)
			{
				return FLAG_AD_VIDEO_CAPTURE_SKIP;
			}
        }

		return FLAG_AD_VIDEO_CAPTURE_ALL_DONE;
	}
}
