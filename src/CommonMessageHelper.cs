// CommonMessageHelper: the request bodies of the session shared by phone, TV and robot: hello
// (log in an account, create a new one, or the TV's hello), linkAccount, setPlayerProp (name, or
// sex for the avatar made at profile creation), reconnect, and the account questions askUID and
// askAccountInfo. Each carries "_rqid", so its reply can be waited for. Account types are sent by
// their ELoginAccountType names.
using System.Collections.Generic;
using LitJson;
using JalveVia;

public class CommonMessageHelper : MessageHelperBase
{
    public const string FUNC_ASK_UID = "askUID";
    public const string FUNC_ASK_ACCOUNT_INFO = "askAccountInfo";

    private static CommonMessageHelper instance;

    public static CommonMessageHelper GetInstance()
    {
        if (instance == null)
        {
            instance = new CommonMessageHelper();
        }
        return instance;
    }

    /// <summary>
    /// The hello fields every phone sends: region, device and client version.
    /// </summary>
    private JsonData CreateHelloBody()
    {
        DeviceManager device = Singleton<DeviceManager>.GetInstance();
        JsonData body = GetMessageBodyBase(MessageDefinition.MESSAGE_HELLO);
        body["region"] = Singleton<AppModeManager>.GetInstance().GetRegion();
        body["deviceID"] = device.DeviceID;
        body["deviceModel"] = device.DeviceModel;
        body["OS"] = device.OS;
        body["osVersion"] = device.osVersion;
        body["clientVersion"] = Singleton<VersionManager>.GetInstance().GetVersion();
        return body;
    }

    /// <summary>
    /// Logs in the account named in "text".
    /// </summary>
    public string createHelloObject_Login(string accountName, ELoginAccountType accountType)
    {
        JsonData body = CreateHelloBody();
        body["text"] = accountName;
        body["accountType"] = accountType.ToString();
        return body.ToJson();
    }

    /// <summary>
    /// No account in "text": the server makes a new player with this name.
    /// </summary>
    public string createHelloObject_Create(string playerName)
    {
        JsonData body = CreateHelloBody();
        body["text"] = string.Empty;
        body["name"] = playerName;
        return body.ToJson();
    }

    /// <summary>
    /// The TV's hello: it asks for its last link id again and lists the songs whose videos it
    /// has already downloaded.
    /// </summary>
    public string createHelloObject_Monitor()
    {
        JsonData body = GetMessageBodyBase(MessageDefinition.MESSAGE_HELLO);
        body["region"] = Singleton<AppModeManager>.GetInstance().GetRegion();
        body["text"] = string.Empty;
        body["preferredConnID"] = Singleton<SolnoNor.LinkManager>.GetInstance().linkID;

        JsonData cachedSongs = new JsonData();
        cachedSongs.SetJsonType(JsonType.Array);
        VideoDownloadHelper videoHelper = Singleton<VideoDownloadHelper>.GetInstance();
        foreach (KeyValuePair<string, SongDataInfo> song in Singleton<SongData>.GetInstance().GetAllSongs())
        {
            if (videoHelper.DoesSongExist(song.Key, GameType.DANCE))
            {
                cachedSongs.Add(song.Key);
            }
        }
        body["cachedSongs"] = cachedSongs;
        return body.ToJson();
    }

    public string createLinkAccount(string accountName, ELoginAccountType accountType)
    {
        JsonData body = GetMessageBodyBase(MessageDefinition.MESSAGE_LINK_ACCOUNT);
        body["text"] = accountName;
        body["accountType"] = accountType.ToString();
        return body.ToJson();
    }

    /// <summary>
    /// Creating the avatar sets the player's sex, which picks the first avatar.
    /// </summary>
    public string createCreateAvatar(int sex)
    {
        JsonData body = GetMessageBodyBase(MessageDefinition.MESSAGE_SET_PLAYER_PROP);
        body["sex"] = sex;
        return body.ToJson();
    }

    public string createSetPlayerProp(string playerName)
    {
        JsonData body = GetMessageBodyBase(MessageDefinition.MESSAGE_SET_PLAYER_PROP);
        body["name"] = playerName;
        return body.ToJson();
    }

    /// <summary>
    /// Resumes the session of playerID; proxy is the "satellite" id its hello reply gave.
    /// </summary>
    public string createReconnect(string playerID, string satellite)
    {
        JsonData body = GetMessageBodyBase(MessageDefinition.MESSAGE_RECONNECT);
        body["text"] = playerID;
        body["proxy"] = satellite;
        return body.ToJson();
    }

    /// <summary>
    /// Asks the game account id of a platform SDK account; the SDK session goes in "sdkProps" and
    /// the reply's sdkReturn.username holds the id.
    /// </summary>
    public string createAskUID(string accountID, SDKData sdkData)
    {
        JsonData body = GetMessageBodyBase(FUNC_ASK_UID);
        body["text"] = accountID;
        body["accountType"] = ELoginAccountType.SOCIAL_ACCOUNT_START.ToString();
        body["sdkProps"] = JsonMapper.ToObject(JsonMapper.ToJson(sdkData));
        return body.ToJson();
    }

    /// <summary>
    /// Asks whether the account exists; the reply carries "hasAccount".
    /// </summary>
    public string createAskAccountInfo(string accountName, ELoginAccountType accountType)
    {
        JsonData body = GetMessageBodyBase(FUNC_ASK_ACCOUNT_INFO);
        body["text"] = accountName;
        body["accountType"] = accountType.ToString();
        return body.ToJson();
    }
}
