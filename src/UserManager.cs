// UserManager: holds the signed-in player, built from the "hello" (or reconnect / create-avatar)
// reply with its "profile". Before any player is read, GetPlayerInfo gives a blank info object whose
// id the TV fills with its own id from its hello reply.
using LitJson;
using JalveVia;

public class UserManager : Singleton<UserManager>
{
    private UserPlayer currentUserPlayer;
    private PlayerDetailInfo noPlayerInfo = new PlayerDetailInfo();

    private UserManager()
    {
    }

    /// <summary>
    /// Null until InitPlayer has run, and again after Reset.
    /// </summary>
    public UserPlayer CurrentUserPlayer
    {
        get
        {
            return currentUserPlayer;
        }
    }

    /// <summary>
    /// A reconnect reads the profile into the same player object, so objects owned by the player
    /// stay valid; after Reset a new player is made. The player is set before it is read, because
    /// reading it already asks this manager for the player info.
    /// </summary>
    public void InitPlayer(JsonData data)
    {
        if (currentUserPlayer == null)
        {
            currentUserPlayer = new UserPlayer();
        }
        currentUserPlayer.InitByJson(data);
    }

    public void Reset()
    {
        currentUserPlayer = null;
        noPlayerInfo = new PlayerDetailInfo();
    }

    public PlayerDetailInfo GetPlayerInfo()
    {
        if (currentUserPlayer == null)
        {
            return noPlayerInfo;
        }
        return currentUserPlayer.PlayerInfo;
    }

    public string GetID()
    {
        return GetPlayerInfo().id;
    }

    public bool IsMySelf(UserPlayer player)
    {
        return player != null && player == currentUserPlayer;
    }
}
