/*
 * Plain data holders for the song catalog. SongDataInfo can be filled from a server JSON object.
 * Unlock rules for the dance and touch modes are read into two separate SongUnlockCondition
 * instances. Catalog membership fields are not part of the JSON and keep their defaults until set
 * elsewhere.
 */
using System.Collections.Generic;
using JalveVia.Mobile;
using LitJson;

/// <summary>
/// 歌曲分类
/// </summary>
public class SongCatalogInfo
{
    /// <summary>
    /// 歌曲分类名
    /// </summary>
    public string catalogName;

    /// <summary>
    /// 分类中歌曲
    /// </summary>
    public List<string> songIDs = new List<string>();

    public SongCatalogInfo()
    {
    }

    /// <summary>
    /// Keeps the given list itself, replacing the empty default, so later changes to that list show
    /// up here.
    /// </summary>
    public SongCatalogInfo(string catalogName, List<string> songIDs)
    {
        this.catalogName = catalogName;
        this.songIDs = songIDs;
    }
}
/// <summary>
/// Cost of unlocking a song in one mode; both amounts stay 0 when the JSON gives none.
/// </summary>
public class SongUnlockCondition
{
    public PayCondition         payCondition;

	/// <summary>
	/// 解锁所需哈比币数
	/// </summary>
    public int                  coin = 0;

	/// <summary>
	/// 解锁所需钻石数
	/// </summary>
    public int                  diamond = 0;
}

/// <summary>
/// 歌曲信息
/// </summary>
public class SongDataInfo
{
	/// <summary>
	/// 歌曲ID
	/// </summary>
	public string				songID;

    /// <summary>
    /// 歌曲名
    /// </summary>
    public string				name;

	/// <summary>
	/// 歌曲可用方式
	/// </summary>
	public List<string>			available;

	/// <summary>
	/// 解锁条件
	/// </summary>
	public SongUnlockCondition	unlockCondition;
    /// <summary>
    /// Unlock rule for touch mode, filled from unlockCondition.touch, while unlockCondition comes
    /// from unlockCondition.dance.
    /// </summary>
    public SongUnlockCondition	unlockConditionTouch;

	/// <summary>
	/// 歌曲艺术家
	/// </summary>
	public string				artist;

	/// <summary>
	/// 陪练人数
	/// </summary>
	public int					coachCount;

	/// <summary>
	/// 歌曲时长
	/// </summary>
	public long					songDuration;

    /// <summary>
    /// 歌曲版权证明
    /// </summary>
    public string               credits;

	/// <summary>
	/// 歌曲版本
	/// </summary>
	public string				version;

    /// <summary>
    /// 视频版本
    /// </summary>
    public string               videoVersion = "0";

    /// <summary>
    /// 歌曲头像的数量
    /// </summary>
    public int                  avatarNumber = 0;

    /// <summary>
    /// 歌曲包的大小
    /// </summary>
    public long                 size;

    /// <summary>
    /// 歌曲视频的路径
    /// </summary>
    public string               tvVideo;

    /// <summary>
    /// 歌曲视频的路径
    /// </summary>
    public string               touchVideo;

	/// <summary>
	/// 歌曲所在分类的ID列表
	/// </summary>
    public List<string>
								catalog = new List<string>();

    /// <summary>
    /// Not read from JSON; it stays false in both constructors until set by other code.
    /// </summary>
    public bool                 inCatalog;

    public SongDataInfo()
    {
        inCatalog = false;
    }

    /// <summary>
    /// Each field is looked up by its JSON key with a fallback passed in. Some keys differ from
    /// field names: "songId" goes to songID, "coaches" to coachCount and "duration" to
    /// songDuration. videoVersion, avatarNumber, catalog and inCatalog keep their initial values.
    /// </summary>
    public SongDataInfo(JsonData data)
    {
        songID = data.readString("songId", string.Empty);
        name = data.readString("name", string.Empty);
        available = data.readStringList("available");

        // Both conditions are created up front, so neither is null even when the JSON has no
        // unlockCondition or lacks one mode.
        unlockCondition = new SongUnlockCondition();
        unlockConditionTouch = new SongUnlockCondition();
        JsonData uc = data.readJson("unlockCondition");
        if (uc != null)
        {
            JsonData danceData = uc.readJson("dance");
            if (danceData != null)
            {
                unlockCondition.payCondition = danceData.readString("condition", string.Empty).ToPayCondition();
                unlockCondition.coin = danceData.readInt("coin", 0);
                unlockCondition.diamond = danceData.readInt("diamond", 0);
            }
            JsonData touchData = uc.readJson("touch");
            if (touchData != null)
            {
                unlockConditionTouch.payCondition = touchData.readString("condition", string.Empty).ToPayCondition();
                unlockConditionTouch.coin = touchData.readInt("coin", 0);
                unlockConditionTouch.diamond = touchData.readInt("diamond", 0);
            }
        }

        artist = data.readString("artist", string.Empty);
        coachCount = data.readInt("coaches", 0);
        name = data.readString("name", string.Empty);
        songDuration = data.readAsLong("duration", 0);
        credits = data.readString("credits", string.Empty);
        version = data.readString("version", string.Empty);
        size = data.readAsLong("size", 0);
        tvVideo = data.readString("tvVideo", string.Empty);
        touchVideo = data.readString("touchVideo", string.Empty);
    }
}

/// <summary>
/// A song id paired with a single catalog name.
/// </summary>
public class SimpleSongData
{
    public string   songID;
    public string   catalog;
}
