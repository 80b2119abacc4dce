/*
 * Declares the payloads used in the Mobile namespace: two send types derived from MessageSend, and
 * many response and notification types derived from MessageReceive. Each type is a plain bag of
 * public fields with no behaviour. Several nested types are embedded by more than one message, so
 * changing one changes every message that uses it: MsgNotifyCreateRoom._RoomData,
 * MsgItemUseRes._ChangedData, MsgItemBuyRes._ItemData, MsgTouchGetRatingRes._RatingData and
 * MsgGetCurPlayerRes._NtpData. Most string fields start as string.Empty, while lists, dictionaries
 * and nested objects start null. Fields declared int? stay null when unset, whereas plain ints
 * read 0.
 */
using System.Collections.Generic;
using LitJson;
using System;
namespace JalveVia.Mobile
{
    /// <summary>
    /// Send payload with a single long. The same vipExpire name and type also appear on
    /// MsgConnectScreenRes, MsgNotifyExtendVIP and MsgNotifyOwner.
    /// </summary>
    class MsgSetVIPReq : MessageSend
    {
        public long vipExpire;
    }

    /// <summary>
    /// Settings payload split into sections: currency, avatars, items, buffs, shops, energy,
    /// gameplay, quests, communityRemix, songs and catalog. Each section is followed by a string
    /// field of the same name plus Hash. Section objects and collections default to null, so an
    /// unset section must be null-checked before it is read. The Screen namespace's
    /// MsgGetSettingsRes derives from this type and adds nothing.
    /// </summary>
    class MsgGetSettingsRes : MessageReceive
    {
        public string result = string.Empty;

        public string assetBundleURL = string.Empty;

        public string serverAddress = string.Empty;

        public string songStreamURL = string.Empty;

        /// <summary>
        /// Maps string keys to int values. Reading an absent key through the indexer throws
        /// KeyNotFoundException, so TryGetValue suits lookups that may miss.
        /// </summary>
        public Dictionary<string, int> currency;

        /// <summary>
        /// Unlike most string fields here, none of the *Hash fields has an initializer, so each
        /// stays null rather than empty when unset.
        /// </summary>
        public string currencyHash;

        /// <summary>
        /// An int Cost paired with an int Currency. It is embedded by avatar unlocks, rank and
        /// level requirements, skins, items and energy purchases, so its shape affects all of them.
        /// </summary>
        public class _PriceData
        {
            public int Currency;

            public int Cost;
        }

        /// <summary>
        /// Values keeps each entry as a raw JsonData, so whether an entry is a number, a string or
        /// an object is only known when it is read.
        /// </summary>
        public class _BuffValue
        {
            public string ID = string.Empty;

            public Dictionary<string, JsonData> Values;
        }

        /// <summary>
        /// Nested tree of avatar definitions whose entry point is the Avatars dictionary at the
        /// bottom, keyed by string. Skills, Ranks, Levels and Skins each default to null per
        /// avatar.
        /// </summary>
        public class _AvatarsData
        {
            public class _SkillData
            {
                public string SkillID = string.Empty;

                public string Description = string.Empty;

                public List<_BuffValue> Buffs;
            }

            public class _RankData
            {
                public int MaxLevel;

                public _PriceData RankUpRequirement;
            }

            public class _LevelData
            {
                public List<_BuffValue> Buffs;

                public _PriceData LevelUpRequirement;
            }

            public class _SkinData
            {
                public string SkinName = string.Empty;

                public int SkinID;

                public _PriceData UnlockRequirement;

                public List<_BuffValue> Buffs;
            }

            public class _AvatarData
            {
                public string AvatarName = string.Empty;

                public int AvatarID;

                public string Alias = string.Empty;

                public string Quality = string.Empty;

                public List<_SkillData> Skills;

                public _PriceData UnlockRequirement;

                /// <summary>
                /// Ranks and Levels are keyed by string, as JSON object keys always are. Looking up
                /// a numeric rank or level needs its string form, for example 3 becomes "3".
                /// </summary>
                public Dictionary<string, _RankData> Ranks;

                public Dictionary<string, _LevelData> Levels;

                public List<_SkinData> Skins;
            }

            public Dictionary<string, _AvatarData> Avatars;
        }

        public _AvatarsData avatars;

        public string avatarsHash;

        /// <summary>
        /// _ItemData.Type is a bare int, while ItemType maps strings to ints. Getting from an int
        /// back to its string key needs a search over the values, because Dictionary only indexes
        /// by key.
        /// </summary>
        public class _ItemsData
        {
            public class _ItemData
            {
                public int Type;

                public string Name = string.Empty;

                public string Desc = string.Empty;

                public _PriceData Price;

                public List<_BuffValue> Buffs;
            }

            public Dictionary<string, int> ItemType;

            public Dictionary<string, _ItemData> Items;
        }

        public _ItemsData items;

        public string itemsHash;

        /// <summary>
        /// Triggers holds ints and TriggerEvents maps strings to ints. Values and UIEffects stay
        /// raw JsonData with no fixed schema, so readers must check each node's type.
        /// </summary>
        public class _BuffsData
        {

            public class _BuffData
            {
                public string FunctionID = string.Empty;

                public string Name = string.Empty;

                public string Desc = string.Empty;

                public List<int> Triggers;

                public Dictionary<string, JsonData> Values;

                public List<JsonData> UIEffects;
            }

            public Dictionary<string, int> TriggerEvents;

            public Dictionary<string, _BuffData> Buffs;
        }

        public _BuffsData buffs;

        public string buffsHash;

        /// <summary>
        /// This _ItemData holds nothing but an ID string. It is a different nested type from
        /// _ItemsData._ItemData despite the same short name, so the two cannot be assigned to each
        /// other.
        /// </summary>
        public class _ShopsData
        {
            public class _ItemData
            {
                public string ID = string.Empty;
            }
            public class _ShopData
            {
                public string Name = string.Empty;

                public string Desc = string.Empty;

                public List<_ItemData> Items;

            }
            public Dictionary<string, _ShopData> Shops;
        }

        public _ShopsData shops;

        public string shopsHash;

        /// <summary>
        /// All seven fields are plain ints, or a _PriceData, and default to 0 or null when unset;
        /// nothing here enforces a range.
        /// </summary>
        public class _EnergyData
        {
            public int TouchCost;
            public int DanceReward;
            public int DanceRewardCap;
            public int DeltaIntervalSec;
            public int DeltaAmount;

            public int BuyAmount;
            public _PriceData Price;
        }

        public _EnergyData energy;

        public string energyHash;

        public class _GameplayData
        {
            public int DanceRewardLimit;

            public int DanceReward;

            public int TouchRewardLimit;

            public int TouchReward;
        }

        public _GameplayData gameplay;

        public string gameplayHash;

        /// <summary>
        /// Five string-to-int tables sit beside the Quests dictionary, while _RequirementData
        /// stores only ints.
        /// </summary>
        public class _QuestsData
        {
            public class _RequirementData
            {
                public int Event;

                public int EventValue;

                public int Level;

                public int Result;

                public int ResultValue;

                public int Settlement;

                public int SettlementValue;

                public int SettlementType;
            }
            /// <summary>
            /// Coin and Diamond are nullable, so a quest that sets only one of them leaves the
            /// other null rather than 0.
            /// </summary>
            public class _RewardData
            {
                public int? Coin;

                public int? Diamond;
            }
            public class _QuestData
            {
                /// <summary>
                /// Null when unset, so an absent Mode list and an empty one can be told apart.
                /// </summary>
                public List<string> Mode;

                public _RequirementData Requirement;

                public _RewardData Rewards;
            }


            public Dictionary<string, int> TriggerEvents;

            public Dictionary<string, int> SongLevels;

            public Dictionary<string, int> GameResults;

            public Dictionary<string, int> GameSettlement;

            public Dictionary<string, int> ValueType;

            public Dictionary<string, _QuestData> Quests;
        }

        public _QuestsData quests;

        public string questsHash;

        public class _CommunityRemixData
        {
            public string songName = string.Empty;

            public string lastBestUrl = string.Empty;

            public int coaches;
        }

        public _CommunityRemixData communityRemix;

        public string communityRemixHash;

        /// <summary>
        /// songId, name, artist and the video strings start empty, but available, unlockCondition
        /// and credits start null. Each _ConditionData pairs a condition string with nullable
        /// diamond and coin, so a price in one currency leaves the other null.
        /// </summary>
        public class _SongData
        {
            public class _ConditionData
            {
                public string condition = string.Empty;

                public int? diamond;

                public int? coin;
            }

            public string songId = string.Empty;

            public string name = string.Empty;

            public string artist = string.Empty;

            public string tvVideo = string.Empty;

            public string touchVideo = string.Empty;

            public List<string> available;

            public Dictionary<string, _ConditionData> unlockCondition;

            public int coaches;

            public List<string> credits;

            public int duration;

            public int size;
        }

        public List<_SongData> songs;

        public string songsHash;

        /// <summary>
        /// songs holds strings rather than _SongData objects. Resolving an entry takes a search of
        /// the settings' songs field, which is a List and not keyed.
        /// </summary>
        public class _CatalogData
        {
            public string name = string.Empty;

            public List<string> songs;
        }

        public List<_CatalogData> catalog;

        public string catalogHash;
    }

    /// <summary>
    /// profile and tutorial are raw JsonData trees with no fixed schema. The Screen namespace
    /// declares its own MsgHelloRes with different fields that does not inherit from this one.
    /// </summary>
    class MsgHelloRes : MessageReceive
    {
        public string _id = string.Empty;

        public JsonData profile;

        public JsonData tutorial;

        public string satellite = string.Empty;

        public string name = string.Empty;
    }

    /// <summary>
    /// Adds no fields to MessageReceive, as do the other empty response and notification types
    /// below, so only the type itself tells them apart.
    /// </summary>
    class MsgReconnectRes : MessageReceive
    {

    }

    class MsgLinkAccountRes : MessageReceive
    {

    }

    class MsgUnlinkAccountRes : MessageReceive
    {

    }

    /// <summary>
    /// Repeats most fields of MsgNotifyCreateRoom._RoomData in flat form instead of embedding it,
    /// and adds roomCreator, roomOwner, vipExpire and two song lists. Its _id is an int, whereas
    /// MsgHelloRes and others use a string _id.
    /// </summary>
    class MsgConnectScreenRes : MessageReceive
    {
        public string roomCreator = string.Empty;

        public string roomOwner = string.Empty;

        public string serviceID = string.Empty;

        public string mode = string.Empty;

        public string screenID = string.Empty;

        public string television = string.Empty;

        public string song = string.Empty;

        public int _id;

        public string region = string.Empty;

        public long startTime;

        public int threshold;

        public bool isDancing;

        public long vipExpire;

        public List<string> unlockedSongs;

        public List<string> cachedSongs;
    }

    class MsgDisconnectScreenRes : MessageReceive
    {

    }

    class MsgNavigateRes : MessageReceive
    {

    }

    /// <summary>
    /// enabled defaults to false, so an unset value reads the same as false.
    /// </summary>
    class MsgAfkRes : MessageReceive
    {
        public string sender = string.Empty;

        public bool enabled = false;

        public string roomID = string.Empty;
    }

    class MsgSetPlayerPropRes : MessageReceive
    {

    }

    /// <summary>
    /// players is null when unset. Screen's MsgGetPlayerPropRes derives from this type and reuses
    /// the same _PlayerData.
    /// </summary>
    class MsgGetPlayerPropRes : MessageReceive
    {
        public class _PlayerData
        {
            public string _id = string.Empty;

            public string name = string.Empty;

            public int Sex;

            public int CurAvatar;

            public int CurSkin;

            public int Level;

            public int Rank;
        }

        public List<_PlayerData> players;
    }

    /// <summary>
    /// changedData fields are nullable. Null means the value was not set and must not be read as a
    /// balance of 0; the same holds for the other _ChangedData types below.
    /// </summary>
    class MsgUnlockSongRes : MessageReceive
    {
        public class _ChangedData
        {
            public int? Diamond;
            public int? Coin;
        }

        public _ChangedData changedData;
    }

    /// <summary>
    /// Shares sender, moveNr, score, totalScore and rating with MsgNotifyScore, and also carries
    /// missing, a list of ints that is null when unset.
    /// </summary>
    class MsgScoreRes : MessageReceive
    {
        public string sender = string.Empty;

        public int moveNr = 0;

        public int score = 0;

        public int totalScore = 0;

        public string rating = string.Empty;

        public List<int> missing;
    }

    /// <summary>
    /// Its _ItemData is reused by MsgItemUseRes for its Items list, so a field added here appears
    /// in both messages.
    /// </summary>
    class MsgItemBuyRes : MessageReceive
    {
        public class _ItemData
        {
            public string itemID = string.Empty;

            public int count;
        }
        public class _ChangedData
        {
            public _ItemData Item;

            public int? Diamond;

            public int? Coin;
        }

        public _ChangedData changedData;
    }

    /// <summary>
    /// This _ChangedData is also the changedData type of MsgQuestRewardRes. Its Items is a list of
    /// MsgItemBuyRes._ItemData.
    /// </summary>
    class MsgItemUseRes : MessageReceive
    {
        public class _ChangedData
        {
            public int? Diamond;
            public int? Coin;
            public int? Energy;
            public int? EnergyDanceReward;
            public long? EnergyUpdateTime;

            public List<MsgItemBuyRes._ItemData> Items;
        }

        public _ChangedData changedData;
    }

    /// <summary>
    /// Same five nullable fields as MsgItemUseRes._ChangedData, but a separate type without Items,
    /// so the two cannot be assigned to each other.
    /// </summary>
    class MsgEnergyBuyRes : MessageReceive
    {
        public class _ChangedData
        {
            public int? Diamond;
            public int? Coin;
            public int? Energy;
            public int? EnergyDanceReward;
            public long? EnergyUpdateTime;
        }

        public _ChangedData changedData;
    }

    class MsgLbUpdateScoreRes : MessageReceive
    {
        public bool updated = false;
    }

    /// <summary>
    /// rank and score start at 0 and data at null, so an unset rank cannot be told from rank 0 by
    /// this type alone.
    /// </summary>
    class MsgLbGetRankRes : MessageReceive
    {
        public class _Data
        {
            public string date = string.Empty;
        }

        public int rank = 0;

        public int score = 0;

        public _Data data;
    }


    /// <summary>
    /// _Data here is its own type, separate from MsgLbGetRankRes._Data even though both hold a
    /// single date string.
    /// </summary>
    class MsgLbGetRangeRes : MessageReceive
    {

        public class _Data
        {
            public string date = string.Empty;
        }


        public class _RecordData
        {
            public string id = string.Empty;

            public int rank = 0;

            public int score = 0;

            public _Data data;
        }


        public List<_RecordData> records;
    }

    /// <summary>
    /// Energy values sit at the top level here, while currency goes in changedData. Its Items is a
    /// string-to-int dictionary, unlike the list form in MsgItemUseRes.
    /// </summary>
    class MsgTouchDanceStartRes : MessageReceive
    {
        public int? Energy;
        public int? EnergyDanceReward;
        public long? EnergyUpdateTime;

        public class _ChangedData
        {
            public int? Diamond;
            public int? Coin;
            public Dictionary<string, int> Items;
        }

        public _ChangedData changedData;
    }

    class MsgTouchDanceEndRes : MessageReceive
    {
        public int rewardCoin;
    }

    /// <summary>
    /// _RatingData is also the value type of MsgNotifyTouchRating.songLevels. allCombo and
    /// allPerfect default to false.
    /// </summary>
    class MsgTouchGetRatingRes : MessageReceive
    {
        public class _RatingData
        {
            public string rating = string.Empty;

            public bool allCombo = false;

            public bool allPerfect = false;
        }

        public string songID = string.Empty;

        public Dictionary<string, _RatingData> songLevels;
    }

    class MsgTouchGetLBRankRes : MessageReceive
    {
        public class _PlayerData
        {
            public string id = string.Empty;

            public int rank = 0;

            public int score = 0;
        }

        public List<_PlayerData> players;
    }

    /// <summary>
    /// Derives from MsgTouchGetLBRankRes and adds nothing, so it carries the same players list and
    /// _PlayerData shape.
    /// </summary>
    class MsgTouchGetLBRangeRes : MsgTouchGetLBRankRes
    {

    }

    class MsgCloseRoomRes : MessageReceive
    {

    }

    class MsgJoinRoomRes : MessageReceive
    {

    }

    class MsgLeaveRoomRes : MessageReceive
    {

    }

    class MsgSelectSongRes : MessageReceive
    {

    }

    class MsgSetCoachRes : MessageReceive
    {

    }

    class MsgStartDanceRes : MessageReceive
    {

    }

    class MsgCancelDanceRes : MessageReceive
    {

    }

    class MsgDanceEndRes : MessageReceive
    {
        public int total = 0;
    }

    /// <summary>
    /// anything is a raw JsonData of any shape. Screen's MsgNavigateInRoomRes derives from this
    /// type.
    /// </summary>
    class MsgNavigateInRoomRes : MessageReceive
    {
        public JsonData anything;
    }

    /// <summary>
    /// Level is a plain int, so an unset Level reads 0, while an unset Diamond or Coin reads null.
    /// </summary>
    class MsgAvatarLevelUpRes : MessageReceive
    {
        public class _ChangedData
        {
            public int? Diamond;
            public int? Coin;
            public int Level;
        }

        public _ChangedData changedData;
    }

    class MsgAvatarRankUpRes : MessageReceive
    {
        public class _ChangedData
        {
            public int? Diamond;
            public int? Coin;
            public int Rank;
        }

        public _ChangedData changedData;
    }

    /// <summary>
    /// UnlockedAvatar nests the avatar's Level, Rank, CurSkin and UnlockedSkins. A separate Rank
    /// also sits directly on _ChangedData and defaults to 0.
    /// </summary>
    class MsgAvatarBuyRes : MessageReceive
    {
        public class _AvatarData
        {
            public int Level;

            public int Rank;

            public int CurSkin;

            public List<int> UnlockedSkins;
        }

        public class _ChangedData
        {
            public int? Diamond;
            public int? Coin;
            public int Rank;
            public _AvatarData UnlockedAvatar;
        }

        public _ChangedData changedData;
    }

    class MsgAvatarBuySkinRes : MessageReceive
    {
        public class _ChangedData
        {
            public int? Diamond;
            public int? Coin;
            public int? UnlockedSkin;
        }

        public _ChangedData changedData;
    }

    class MsgAvatarEquiptRes : MessageReceive
    {
        public class _ChangedData
        {
            public int? CurAvatar;
            public int? CurSkin;
        }

        public _ChangedData changedData;
    }
    class MsgSendMailRes : MessageReceive
    {
        public int count;
    }
    /// <summary>
    /// time starts at DateTime.MinValue, so an unset time stays distinct from any real timestamp.
    /// </summary>
    class MsgGetMailsRes : MessageReceive
    {
        public class _MailData
        {
            public string _id = string.Empty;
            public string from = string.Empty;
            public string subject = string.Empty;
            public string message = string.Empty;
            public DateTime time = DateTime.MinValue;
            public string to = string.Empty;
        }

        public List<_MailData> mails;
    }
    class MsgReadMailsRes : MessageReceive
    {
        public int count;
    }
    class MsgDeleteAllMailsRes : MessageReceive
    {
        public int count;
    }

    class MsgQuestRewardRes : MessageReceive
    {
        public MsgItemUseRes._ChangedData changedData;
    }

    class MsgUgcUploadStartRes : MessageReceive
    {
        public string _id = string.Empty;

        public string playerID = string.Empty;

        public string storageType = string.Empty;

        public string uploadURL = string.Empty;
    }

    class MsgUgcUploadEndRes : MessageReceive
    {
        public string _id = string.Empty;

        public string playerID = string.Empty;

        public string storageType = string.Empty;
    }

    /// <summary>
    /// properties is Dictionary&lt;string, object&gt;, so each value must be cast or type-checked
    /// by the reader.
    /// </summary>
    class MsgUgcListRes : MessageReceive
    {
        public class _UgcData
        {
            public string _id = string.Empty;

            public long uploadTime;

            public long createTime;

            public string status = string.Empty;

            public Dictionary<string, object> properties;
        }

        public List<_UgcData> uploadList;
    }

    class MsgUgcDeleteRes : MessageReceive
    {
        public class _ResultData
        {
            public string _id = string.Empty;

            public string status = string.Empty;
        }

        public List<_ResultData> resultList;
    }

    /// <summary>
    /// room reuses MsgNotifyCreateRoom._RoomData, and _NtpData is also used by Screen's
    /// MsgGetCurScreenRes, so a change to either nested type reaches both namespaces.
    /// </summary>
    class MsgGetCurPlayerRes : MessageReceive
    {
        public class _NtpData
        {
            public int latency;

            public int clockOffset;

            public long lastTimeSync;
        }

        public string _id = string.Empty;

        public string satellite = string.Empty;

        public MsgNotifyCreateRoom._RoomData room;

        public string costume = string.Empty;

        public string screenID = string.Empty;

        public string television = string.Empty;

        public string prisma = string.Empty;

        public int prismaConnectionID;

        public string chat = string.Empty;

        public string city = string.Empty;

        public string serviceID = string.Empty;

        public long disconnectTime;

        public _NtpData ntp;
    }

    /// <summary>
    /// Plain int and long fields, unlike the nullable energy fields in other responses, so unset
    /// values read 0.
    /// </summary>
    class MsgAddEnergyRes : MessageReceive
    {
        public int Energy;
        public int EnergyDanceReward;
        public long EnergyUpdateTime;
    }

    class MsgAddCurrencyRes : MessageReceive
    {
        public class _ChangedData
        {
            public int? Diamond;
            public int? Coin;
        }

        public _ChangedData changedData;
    }

    class MsgSetVIPRes : MessageReceive
    {
    }

    /// <summary>
    /// Its four long fields match MsgSyncNtf._SyncData name for name. Screen's MsgSync derives from
    /// this type.
    /// </summary>
    class MsgSync : MessageSend
    {
        public long o;

        public long r;

        public long t;

        public long d;
    }

    class MsgSyncNtf : MessageReceive
    {
        public class _SyncData
        {
            public long o;

            public long r;

            public long t;

            public long d;
        }

        public _SyncData sync;
    }

    /// <summary>
    /// latency and clockOffset are ints here and in MsgGetCurPlayerRes._NtpData, which adds
    /// lastTimeSync.
    /// </summary>
    class MsgSyncCompleteNtf : MessageReceive
    {
        public int latency;

        public int clockOffset;
    }

    class MsgNotifyScreenDisconnect : MessageReceive
    {
        public string sender = string.Empty;
    }

    class MsgNotifyNavigate : MessageReceive
    {
        public string sender = string.Empty;

        public JsonData anything;
    }

    class MsgNotifyAfk : MessageReceive
    {
        public string sender = string.Empty;

        public bool enabled;
    }

    class MsgNotifyMaintenance : MessageReceive
    {

    }

    class MsgNotifyUnlockedSongs : MessageReceive
    {
        public List<string> unlockedSongs;
    }

    class MsgNotifyExtendVIP : MessageReceive
    {
        public long vipExpire;
    }

    /// <summary>
    /// _RoomData is the shared room shape for MsgNotifyJoinRoom, MsgNotifyLeaveRoom,
    /// MsgGetCurPlayerRes and Screen's MsgGetCurScreenRes. Its _id is an int, while the outer _id
    /// is a string.
    /// </summary>
    class MsgNotifyCreateRoom : MessageReceive
    {
        public string _id = string.Empty;

        public class _PlayerData
        {
            public string id = string.Empty;

            public string satellite = string.Empty;

            public int coach;

            public string costume = string.Empty;
        }

        public class _RoomData
        {
            public string serviceID = string.Empty;

            public string mode = string.Empty;

            public int _id;

            public string screenID = string.Empty;

            public string television = string.Empty;

            public string song = string.Empty;

            public string region = string.Empty;

            public long startTime;

            public int threshold;

            public bool isDancing;

            public int dancerCount;

            public List<_PlayerData> players;

            public List<int> coaches;
        }

        public _RoomData room;
    }

    class MsgNotifyRoomClose : MessageReceive
    {
        public string roomID = string.Empty;
    }

    class MsgNotifyJoinRoom : MessageReceive
    {
        public string sender = string.Empty;

        public MsgNotifyCreateRoom._RoomData room;
    }

    class MsgNotifyLeaveRoom : MessageReceive
    {
        public string sender = string.Empty;

        public MsgNotifyCreateRoom._RoomData room;
    }

    class MsgNotifySelectSong : MessageReceive
    {
        public string song = string.Empty;

        public int coach;
    }

    /// <summary>
    /// Same roomOwner, song lists and vipExpire as MsgConnectScreenRes, without the room fields.
    /// </summary>
    class MsgNotifyOwner : MessageReceive
    {
        public string roomOwner = string.Empty;

        public List<string> unlockedSongs;

        public List<string> cachedSongs;

        public long vipExpire;
    }

    class MsgNotifyStartDance : MessageReceive
    {
        public string song = string.Empty;

        public long startTime;
    }

    class MsgNotifyCancelDance : MessageReceive
    {

    }

    class MsgNotifyScore : MessageReceive
    {
        public string sender = string.Empty;

        public int moveNr = 0;

        public int score = 0;

        public int totalScore = 0;

        public string rating = string.Empty;
    }

    /// <summary>
    /// Energy fields are plain int and long here, so unset values read 0 rather than null as in
    /// MsgTouchDanceStartRes.
    /// </summary>
    class MsgNotifyDanceEnd : MessageReceive
    {
        public string sender = string.Empty;

        public int total = 0;

        public int final = 0;

        public int Energy;
        public int EnergyDanceReward;
        public long EnergyUpdateTime;

        public int rewardCoin;
    }

    /// <summary>
    /// elo is a double, the only floating-point field in this file; legendRank has no initializer
    /// but defaults to 0 like any int.
    /// </summary>
    class MsgNotifyMatchResult : MessageReceive
    {
        public string mode = string.Empty;

        public string roomID = string.Empty;

        public int scores = 0;

        public int rankLevel = 0;

        public int star = 0;

        public double elo = 0;

        public int legendRank;
    }

    class MsgNotifyQuestComplete : MessageReceive
    {
        public string questID = string.Empty;
    }

    class MsgNotifyTouchRating : MessageReceive
    {
        public string songID = string.Empty;

        public Dictionary<string, MsgTouchGetRatingRes._RatingData> songLevels;
    }
}
