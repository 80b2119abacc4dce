/*
 * Basic player profile holding id, name, avatar, levels and sex, with an avatar head icon path
 * derived from the avatar and skin. It is filled either by CreateEmptyByID, which sets only the
 * id, or by UpdateInfoFromServer from server JSON.
 */
using LitJson;
using JalveVia;

public class PlayerInfoBase : DataObject
{
    public string id = string.Empty;

    public string playerName = string.Empty;

    public int avatar = 1;

    public int avatarSkin = 1;

    public int level = 0;

    public int avatarLevel = 1;

    public int vipLevel = 1;

    public int sex = 0;

    public string AvatarHeadPath
    {
        get 
        {
            return AvatarHelper.GetAvatarHeadIcon(this.avatar, this.avatarSkin);
        }
    }

    public static PlayerInfoBase CreateEmptyByID(string playerID)
    {
        PlayerInfoBase result = new PlayerInfoBase();
        result.id = playerID;

        return result;
    }

    /// <summary>
    /// Overwrites every field except vipLevel; the server's Rank goes to level, and its Level goes
    /// to avatarLevel.
    /// </summary>
    public void UpdateInfoFromServer(JsonData data)
    {
        this.id = BasicFunc.readAsString(data, "_id", string.Empty);
        this.playerName = BasicFunc.readAsString(data, "name", string.Empty);
        this.sex = BasicFunc.readAsInt(data, "Sex", 0);

        this.avatar = BasicFunc.readAsInt(data, "CurAvatar", 0);
        this.avatarSkin = BasicFunc.readAsInt(data, "CurSkin", 0);
        this.avatarLevel = BasicFunc.readAsInt(data, "Level", 0);

        this.level = BasicFunc.readAsInt(data, "Rank", 0);
    }
}
