/*
 * Mobile song row that loads at most four songs directly, whatever the catalog. For example, 10
 * songs give 4 and 2 songs give 2.
 */
using UnityEngine;

public class ChooseSongRowMobile : ChooseSongRow
{
    public override void SetHighLight(bool val)
    {
        base.SetHighLight(val);
    }

    protected override int GetDirectlyLoadCount(int catalogIndex, int songCount)
    {
        return Mathf.Min(4, songCount);
    }
}
