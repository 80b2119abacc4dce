/*
 * Holds three statistic blocks read from a JSON object's "Public", "Touch" and "Dance" entries.
 * Each entry is turned back into JSON text and parsed by JsonUtility into its type.
 */
using UnityEngine;
using LitJson;



public class GameStatisticPackage
{
    SubGameStatistic touchInfo;
    SubGameStatistic danceInfo;
    PublicGameStatistic publicInfo;
    public void InitByJson(JsonData data)
    {
        // With null data each block is a new instance with zero counters, so the getters return
        // non-null objects. Before InitByJson is called, they return null.
        if (data == null)
        {
            publicInfo = new PublicGameStatistic();
            touchInfo = new SubGameStatistic();
            danceInfo = new SubGameStatistic();
            return;
        }
        var pb = BasicFunc.readJson(data, "Public");
        publicInfo = JsonUtility.FromJson<PublicGameStatistic>(pb.ToJson());

        var ti = BasicFunc.readJson(data, "Touch");
        touchInfo = JsonUtility.FromJson<SubGameStatistic>(ti.ToJson());

        var di = BasicFunc.readJson(data, "Dance");
        danceInfo = JsonUtility.FromJson<SubGameStatistic>(di.ToJson());
    }
    
    public PublicGameStatistic GetPublicInfo()
    {
        return publicInfo;
    }

    public SubGameStatistic GetDanceInfo()
    {
        return danceInfo;
    }

    public SubGameStatistic GetTouchInfo()
    {
        return touchInfo;
    }
}
