/*
 * Holds one dance move's number, rating and scores, and converts it to and from LitJson data, with
 * the rating written as its protocol name.
 */
using LitJson;


public class MoveInfo : DataObject
{
    public int moveNumber;
    public DanceRatingType rating;
    public int addScore;
    public int totalScore;

    public JsonData ToJson()
    {
        JsonData data = new JsonData();
        data["moveNr"] = this.moveNumber;
        data["rating"] = EnumNameInProtocolHelper.ToServerName(this.rating);
        data["score"] = this.addScore;
        return data;
    }

    /// <summary>
    /// Reads totalScore as well, but ToJson never writes it, so a round trip through ToJson does
    /// not carry totalScore.
    /// </summary>
    public static MoveInfo ByJson(JsonData data)
    { 
        MoveInfo ret = new MoveInfo();
        ret.addScore = BasicFunc.readAsInt(data, "score");
        ret.moveNumber = BasicFunc.readAsInt(data, "moveNr");
        ret.rating = EnumNameInProtocolHelper.ToDanceRatingType(BasicFunc.readAsString(data, "rating"));
        ret.totalScore = BasicFunc.readAsInt(data, "totalScore");
        return ret;
    }
}
