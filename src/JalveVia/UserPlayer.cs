/*
 * Keeps a player's profile: currencies and energy in a PlayerDetailInfo, owned avatars, unlocked
 * dance and touch songs, and item counts. InitByJson builds everything from the full profile data
 * and lets the avatar manager attach avatars. OnChangedData then applies later deltas for items,
 * currencies and the current avatar, and raises EventManager signals so listeners can react.
 * Avatar lookups fall back to a single dummy avatar for ids the player does not own, so once
 * InitByJson has run CurrentAvatar always returns something.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using TelbeLia;
using static TopBarAnimation;

namespace JalveVia
{
    public class UserPlayer : OwnershipObject
    {
        private PlayerDetailInfo m_playerInfo = new PlayerDetailInfo();

        private Dictionary<int, PlayerAvatar> m_owned_avatars = new Dictionary<int, PlayerAvatar>();
        private List<int> m_unlocked_avatars = new List<int>();

        private HashSet<string> m_unlocked_dance_songs = new HashSet<string>();
        private HashSet<string> m_unlocked_touch_songs = new HashSet<string>();

        private int m_curAvatarID = 0;
        private PlayerAvatar m_dummyAvatar = null;

		private TelbeLia.PlayingHistory m_playingHsitory = new PlayingHistory();

		/// <summary>
		/// Maps item ID to count. A missing ID counts as zero through GetItemCount.
		/// </summary>
		private Dictionary<string, int> m_owned_items = new Dictionary<string, int> ();

        public UserPlayer()
        {
        }

        public PlayingHistory PlayingHsitory
        {
            get
            {
                return m_playingHsitory;
            }
        }

        public PlayerDetailInfo PlayerInfo
        {
            get
            {
                return this.m_playerInfo;
            }
        }

        public string Name
        {
            get
            {
                return this.m_playerInfo.playerName;
            }
        }

        public int Level
        {
            get
            {
                return this.m_playerInfo.avatarLevel;
            }
        }

        public void InitByJson(JsonData json)
        {
            m_playerInfo.id = BasicFunc.readAsString(json, "_id", string.Empty);
            m_playerInfo.playerName = BasicFunc.readAsString(json, "name", m_playerInfo.playerName);

            JsonData profileNode = json["profile"];

            //profile node
            this.m_playerInfo.JDCoin = BasicFunc.readAsLong(profileNode, "Coin", 0);
            this.m_playerInfo.Diamand = BasicFunc.readAsLong(profileNode, "Diamond", 0);

            m_playerInfo.EnergyCap = BasicFunc.readAsLong(profileNode, "EnergyCap", 0);
            m_playerInfo.Energy = BasicFunc.readAsLong(profileNode, "Energy", 0);
            // RealEnergy starts equal to Energy and is the value OnEnergyChanged later tracks and
            // compares against.
            m_playerInfo.RealEnergy = m_playerInfo.Energy;

            m_playerInfo.avatar = BasicFunc.readAsInt(profileNode, "CurAvatar", 0);

            //update All Avatars
            GlobalBehaviour.AvatarManager.updateAllAvatarsForUserPlayer(this);

            // The same CurAvatar value is stored both in the profile info and as the key
            // CurrentAvatar looks up.
            m_curAvatarID = BasicFunc.readAsInt(profileNode, "CurAvatar", 0);

            foreach (string idStr in profileNode["UnlockedAvatars"].Keys)
            {
                JsonData avatarNode = profileNode["UnlockedAvatars"][idStr];

                // Keys of UnlockedAvatars are avatar ids as strings, and int.Parse throws on a key
                // that is not a number.
                int curAvatarId = int.Parse(idStr);

                // Ids without an avatar setting are not attached to the player, but one can still
                // become the dummy below.
                if (GlobalBehaviour.AvatarManager.HasAvatarSetting(curAvatarId))
                {
                    GlobalBehaviour.AvatarManager.updateAvatarOnPlayer(this, curAvatarId, avatarNode);
                }

                if (curAvatarId == m_curAvatarID)
                {
                    // A separate PlayerAvatar built from the same node, which GetAvatar returns
                    // for any id the player does not own.
                    m_dummyAvatar = new PlayerAvatar(curAvatarId);
                    m_dummyAvatar.UpdateByJson(avatarNode);
                }
            }
            // The dummy is made first, so a current avatar that is neither owned nor in the unlocked
            // list still gives CurrentAvatar a value here.
            if (m_dummyAvatar == null)
            {
                // Avatar data id 0 is the last fallback, so m_dummyAvatar is never null after this
                // point.
                m_dummyAvatar = new PlayerAvatar(0);
            }

            m_playerInfo.avatarSkin = this.CurrentAvatar.CurrentSkinID;

            // CurrentAvatar resolves through GetAvatar, so this flags either the owned avatar or
            // the dummy as in use.
            this.CurrentAvatar.IsInUse = true;

            m_unlocked_dance_songs.Clear();
            {
                JsonData unlockedSongs = BasicFunc.readJson(profileNode, "UnlockedDanceSongs");
                for (int i = 0; i < unlockedSongs.Count; i++)
                {
                    // Each entry is read as a string with an empty-string fallback, and that
                    // string is what gets added.
                    m_unlocked_dance_songs.Add(BasicFunc.readAsString(unlockedSongs, i, string.Empty));
                }
            }

            m_unlocked_touch_songs.Clear();
            {
                JsonData unlockedSongs = BasicFunc.readJson(profileNode, "UnlockedTouchSongs");
                for (int i = 0; i < unlockedSongs.Count; i++)
                {
                    m_unlocked_touch_songs.Add(BasicFunc.readAsString(unlockedSongs, i, string.Empty));
                }
            }

			m_owned_items.Clear ();
			{
                JsonData items = BasicFunc.readJson(profileNode, "Items");

                // A profile without Items leaves the item table empty. Keys of a JSON object are
                // unique, so Add cannot hit a duplicate here.
                if(items != null)
                {
                    string[] itemKeys = new string[items.Keys.Count];
                    items.Keys.CopyTo(itemKeys, 0);
                    for (int i = 0; i < itemKeys.Length; i++)
                    {
                        m_owned_items.Add(itemKeys[i], BasicFunc.readAsInt(items, itemKeys[i], 0));
                    }
                }

                Singleton<StaminaManager>.GetInstance().RefreshStaminaInfo(profileNode);
            }
        }

        /// <summary>
        /// Applies a change set in which each key is an item delta, a currency delta or a profile
        /// field. Keys listed in ignoredType are skipped.
        /// </summary>
        public void OnChangedData(JsonData json, List<string> ignoredType = null)
        {

            // The marker is written into the JsonData itself, so passing the same object a second
            // time returns here and its deltas are not applied twice.
            if (BasicFunc.readAsInt(json, "__changeDataHandled__", 0) != 0)
            {
                Debug.LogWarning("OnChangeData already be handled! Skip chagne.");
                return;
            }
            else
            {
                json["__changeDataHandled__"] = 1;
            }

            // Keys are copied into an array snapshot, which includes the marker key written above.
            string[] keyArray = new string[json.Keys.Count];
            json.Keys.CopyTo(keyArray, 0);
            for (int i = 0; i < keyArray.Length; i++)
            {
                JsonData changedNode = BasicFunc.readJson(json, keyArray[i]);
                int addCounter;
                JsonData item;
                int intAmount;

                if (ignoredType != null)
                {
                    if (ignoredType.Contains(keyArray[i]))
                    {
                        continue;
                    }
                }

                switch (keyArray[i])
                {
                    // A single item delta with itemID and count fields.
                    case "Item":
                        SetItemChange(BasicFunc.readAsString(changedNode, "itemID", string.Empty), BasicFunc.readAsInt(changedNode, "count", 0));

                        break;
                    // Item deltas come either as an object mapping itemID to count or as an array
                    // of objects with itemID and count fields.
                    case "Items":
                        if (changedNode.IsObject)
                        {
                            foreach (string itemID in changedNode.Keys)
                            {
                                SetItemChange(itemID, BasicFunc.readAsInt(changedNode, itemID, 0));
                            }
                        }
                        else if (changedNode.IsArray)
                        {
                            for (addCounter = 0; addCounter < changedNode.Count; addCounter++)
                            {
                                item = BasicFunc.readJson(changedNode, addCounter);
                                SetItemChange(BasicFunc.readAsString(item, "itemID", string.Empty), BasicFunc.readAsInt(item, "count", 0));
                            }
                        }
                        break;
                    default:
                        // Values under other keys are read as plain ints, then mapped to a
                        // currency by their protocol name.
                        intAmount = BasicFunc.readAsInt(json, keyArray[i], 0);

                        CurrencyType currencyType = EnumNameInProtocolHelper.ToCurrencyType(keyArray[i]);
                        switch (currencyType)
                        {
                            // Coin and Diamond only raise CurrencyAddEnd with the delta; the
                            // stored balances in PlayerInfo are not changed here.
                            case CurrencyType.Coin:
                                Singleton<EventManager>.GetInstance().SendEvent(EventSignal.CurrencyAddEnd, new SimpleObject<TopBarAnimation.TargetType, int>(TargetType.Coin, intAmount));

                                break;
                            case CurrencyType.Diamond:
                                Singleton<EventManager>.GetInstance().SendEvent(EventSignal.CurrencyAddEnd, new SimpleObject<TopBarAnimation.TargetType, int>(TargetType.Diamond, intAmount));

                                break;
                            default:
                                switch (keyArray[i])
                                {
                                    // For CurAvatar the value is the new avatar id, not an amount.
                                    case "CurAvatar":
                                        SetCurrentAvatar(intAmount);

                                        break;
                                    case "CurSkin":
                                        break;
                                }
                                break;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Counts are deltas added to the current count. Holding 3 of an item and receiving -1
        /// stores 2, and the ItemCountChanged event carries the new total 2 with the delta -1.
        /// </summary>
        private void SetItemChange(string itemID, int addCount)
        {
            Debug.Log("item change. id : " + itemID + " count : " + addCount);
            int curItemCount = GetItemCount(itemID) + addCount;

            m_owned_items[itemID] = curItemCount;

            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.ItemCountChanged, new SimpleObject<string, DataChangedObject<int>>(itemID, new DataChangedObject<int>(curItemCount, addCount)));
        }

        /// <summary>
        /// Takes the new absolute energy, not a delta. The amount sent with CurrencyAddEnd is the
        /// new value minus the previous RealEnergy, narrowed to int.
        /// </summary>
        public void OnEnergyChanged(long amount)
        {
            long energyDelta = m_playerInfo.RealEnergy;

            m_playerInfo.RealEnergy = amount;
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.CurrencyAddEnd, new SimpleObject<TopBarAnimation.TargetType, int>(TargetType.Energy, (int)(amount - energyDelta)));
            if(m_playerInfo.RealEnergy < m_playerInfo.EnergyCap)
            {
                int refreshStaminaIntervalSeconds = Singleton<StaminaManager>.GetInstance().Setting.DeltaIntervalSec;
                int curStaminaOffsetPeriodSec = Singleton<StaminaManager>.GetInstance().TimeToNextUpdateNoMatterState;
                // The offset to the next tick is folded into one interval. With a 300-second
                // interval, an offset of 700 becomes 100.
                if (curStaminaOffsetPeriodSec > refreshStaminaIntervalSeconds)
                {
                    curStaminaOffsetPeriodSec %= refreshStaminaIntervalSeconds;
                }
                // One point comes with the next tick and each remaining point takes a full
                // interval. Cap 10, energy 7, interval 300 and offset 120 give (10 - 7 - 1) * 300
                // + 120 = 720 seconds, and the notification is scheduled for 721.
                long secondsToFull = (m_playerInfo.EnergyCap - m_playerInfo.RealEnergy - 1) * refreshStaminaIntervalSeconds + curStaminaOffsetPeriodSec;
                Singleton<NotificationManager>.GetInstance().DoLocalNotificationHPRecover((int)(secondsToFull + 1));
            }
            else
            {
                // At or above the cap, 0 is passed instead of a delay.
                Singleton<NotificationManager>.GetInstance().DoLocalNotificationHPRecover(0);
            }
        }

        public bool IsDanceSongUnlock(string songID)
        {
            return m_unlocked_dance_songs.Contains(songID);
        }

        public bool IsTouchSongUnlock(string songID)
        {
            return m_unlocked_touch_songs.Contains(songID);
        }

        public void TouchSongUnlocked(string songID)
        {
            if (m_unlocked_touch_songs.Contains(songID) == false)
            {
                m_unlocked_touch_songs.Add(songID);
            }
        }

        public int GetItemCount(string itemID)
        {
            if (m_owned_items.ContainsKey(itemID))
            {
                return m_owned_items[itemID];
            }
            return 0;
        }

        /// <summary>
        /// Does nothing when the id is already current. Otherwise both avatars are resolved through
        /// GetAvatar, so an unowned id moves the in-use flag onto the dummy. PlayerInfo picks up
        /// the new avatar and its skin before PlayerAvatarChanged is sent.
        /// </summary>
        public void SetCurrentAvatar(int avarId)
        {
            if (m_curAvatarID.Equals(avarId))
            {
                return;
            }
            this.GetAvatar(m_curAvatarID).IsInUse = false;
            this.GetAvatar(avarId).IsInUse = true;
            m_curAvatarID = avarId;
            m_playerInfo.avatar = m_curAvatarID;
            m_playerInfo.avatarSkin = this.CurrentAvatar.CurrentSkinID;
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.PlayerAvatarChanged, null);
        }

        /// <summary>
        /// For an unowned id GetAvatar returns the dummy, so the skin is set on it. The
        /// avatar-changed event is sent whether or not an avatar was found.
        /// </summary>
        public void SetCurrentSkin(int avatarID, int skin)
        {
            PlayerAvatar changedAvatar = this.GetAvatar(avatarID);
            if (changedAvatar != null)
            {
                changedAvatar.CurrentSkinID = skin;
                if (changedAvatar == CurrentAvatar)
                {
                    m_playerInfo.avatarSkin = this.CurrentAvatar.CurrentSkinID;
                }
            }
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.PlayerAvatarChanged, null);
        }

        public PlayerAvatar CurrentAvatar
        {
            get
            {
                return this.GetAvatar(m_curAvatarID);
            }
        }

        /// <summary>
        /// Returns the dictionary's live value collection, so it reflects avatars added later and
        /// must not be enumerated while AddAvatar runs.
        /// </summary>
        public ICollection<PlayerAvatar> OwnedAvatars
        {
            get
            {
                return this.m_owned_avatars.Values;
            }
        }

        public ICollection<int> OwnedAvatarIDs
        {
            get
            {
                return this.m_owned_avatars.Keys;
            }
        }

        public bool OwnsAvatar(int avatarID)
        {
            return m_owned_avatars.ContainsKey(avatarID);
        }

        /// <summary>
        /// Before InitByJson creates the dummy, this returns null for an unowned id.
        /// </summary>
        public PlayerAvatar GetAvatar(int avatarID)
        {
            if (OwnsAvatar(avatarID))
            {
                return m_owned_avatars[avatarID];
            }
            return m_dummyAvatar;
        }

        /// <summary>
        /// Dictionary.Add throws if an avatar with the same DataID is already owned. setOwned runs
        /// only after the avatar is stored.
        /// </summary>
        public void AddAvatar(PlayerAvatar avatar)
        {
            m_owned_avatars.Add(avatar.DataID, avatar);
            setOwned(avatar);
        }

        /// <summary>
        /// Adds the signed value to the current balance through PlayerInfo, so a negative value
        /// spends currency.
        /// </summary>
        public void AddCurrency(CurrencyType type, long val)
        {
            this.m_playerInfo.SetCurrency(type, this.m_playerInfo.GetCurrency(type) + val);
        }
    }
}
