/*
 * Row variant whose SetBG shows only the background at index rank - 2, so rank 3 shows bg[1]; rank
 * 1 is left unchanged.
 */
using UnityEngine;
public class MonitorReusltPlayerInfoBGChangable : MonitorResultPlayerInfo
{
	[SerializeField]
	private GameObject[] bg;
	
	protected override void SetBG(int rank, string playerID)
	{
        if (rank == 1)
            return;

		for (int i = 0;i < bg.Length;++i)
		{
            bool active = ((rank - 2) == i);
			bg[i].SetActive(active);
        }
    }
}
