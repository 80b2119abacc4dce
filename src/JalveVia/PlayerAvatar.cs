/*
 * Holds one player's state for an avatar (level, rank, current skin and unlocked skins) on top of
 * the static AvatarSetting for its data id, and derives display and buff data from the two. The
 * setters and the two update methods change the raw fields and call setDirty. Derived reads go
 * through the cachedata property, which calls checkDirty before handing out m_cacheData, and
 * onDirty rebuilds that cache from the settings. Skins are built once from the settings in
 * readSettings; later JSON only flips their unlocked flags or picks the current one.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Buffs = JalveVia;

namespace JalveVia
{
    public class PlayerAvatar : OwnershipObject
    {
        /// <summary>
        /// Fallback skin built in UpdateByJson for the current skin ID. CurrentSkin returns it when
        /// that ID has no entry in m_skins, and it stays null until UpdateByJson runs.
        /// </summary>
        AvatarSkin m_dummySkin = null;
        bool m_inUse = false;

        int m_level;
        int m_Rank;
        int m_CurSkinID;

        protected AvatarSetting m_setting = null;
        Dictionary<int, AvatarSkin> m_skins = new Dictionary<int, AvatarSkin>();

        public PlayerAvatar(int avatarDataId)
        {
            this.data_id = avatarDataId;
            m_skins = new Dictionary<int, AvatarSkin>();
            // readSettings runs first because it fills m_setting and m_skins, which every derived
            // value is built from.
            readSettings();
            this.setDirty();
        }

        protected void readSettings()
        {
            m_setting = GlobalBehaviour.AvatarManager.getAvatarSettting(data_id);
            foreach (var pair in m_setting.Skins)
            {
                var skin = new AvatarSkin(this, pair.Value);
                m_skins[skin.ID] = skin;
                // Skin 0 starts unlocked, so it is available before any UnlockedSkins data
                // arrives.
                if (skin.ID == 0)
                {
                    skin.IsUnlocked = true;
                }
            }
            // Ranks are 1-based here: rank 1 maps to Ranks[0] in onDirty.
            m_Rank = 1;
        }

        /// <summary>
        /// Sets the raw level and skin without touching rank, unlocks or m_dummySkin, then
        /// refreshes which skin is flagged as in use.
        /// </summary>
        public void UpdateByData(int curSkin, int level)
        {
            m_CurSkinID = curSkin;
            m_level = level;

            updateCurrentSkinInUse();
            this.setDirty();
        }

        public override void UpdateByJson(JsonData jsonData)
        {
            // Each read passes the current value as the fallback, so keys absent from the node
            // leave the field unchanged.
            m_level = BasicFunc.readAsInt(jsonData, "Level", m_level);
            m_Rank = BasicFunc.readAsInt(jsonData, "Rank", m_Rank);
            m_CurSkinID = BasicFunc.readAsInt(jsonData, "CurSkin", m_CurSkinID);
            if (jsonData.ContainsKey("UnlockedSkins"))
            {
                JsonData skins = jsonData["UnlockedSkins"];
                for (int i = 0; i < skins.Count; ++i)
                {
                    // IDs with no skin in the settings are skipped, and unlocks are only set here,
                    // never cleared.
                    int skinId = (int)skins[i];
                    if (m_skins.ContainsKey(skinId))
                    {
                        m_skins[skinId].IsUnlocked = true;
                    }
                }
            }
            // The dummy skin is rebuilt on every JSON update so it follows the latest CurSkin.
            m_dummySkin = new AvatarSkin(this, m_CurSkinID);
            updateCurrentSkinInUse();
            this.setDirty();
        }

        #region OTHER PROPERTIES
        public string Name
        {
            get { return m_setting.AvatarName; }
        }

        public string AvatarIcon
        {
            get
            {
                return cachedata.AvatarHeadPath;
            }
        }

        public string AvatarBodyAnim
        {
            get
            {
                return cachedata.AvatarAnimPath;
            }
        }

        public string Skill_Name
        {
            get
            {
                return cachedata.currentRank.skill.Name;
            }
        }

        public string Skill_Desc
        {
            get
            {
                return cachedata.currentRank.skill.Description;
            }
        }

        public string Skill_Icon
        {
            get
            {
                return AvatarHelper.GetAvatarSkillIcon(data_id);
            }
        }
        public AvatarSetting.SkillSetting NextRankSkill
        {
            get
            {
                this.checkDirty();
                return m_cacheData.nextRank.skill;
            }
        }
        #endregion

        #region OBTAIN METHOD
        public Dictionary<int, AvatarSkin> Skins
        {
            get
            {
                return m_skins;
            }
        }

        /// <summary>
        /// Derived values rebuilt by onDirty. Read them through cachedata rather than directly so
        /// the dirty check runs first.
        /// </summary>
        protected CacheData m_cacheData = new CacheData();
        
        public Buffs.BuffList LevelBuffs
        {
            get
            {
                return cachedata.levelBuffs;
            }
        }

        public Buffs.BuffList SkinBuffs
        {
            get
            {
                return cachedata.skinBuffs;
            }
        }

        public Buffs.BuffList SkillBuffs
        {
            get
            {
                return cachedata.skillBuffs;
            }
        }

        public Buffs.BuffList CurrentBuffs
        {
            get
            {
                return cachedata.currentBuffs;
            }
        }

        public Buffs.BuffList MaxLevelBuffs
        {
            get
            {
                return cachedata.maxLevelBuffs;
            }
        }

        protected CacheData cachedata
        {
            get
            {
                checkDirty();
                return m_cacheData;
            }
        }
        

        /// <summary>
        /// Snapshot of everything onDirty derives. skinUnlockBits records which skins were unlocked
        /// at the last rebuild, so the skin buff list is rebuilt only when that set changes.
        /// </summary>
        protected class CacheData
        {
            public string AvatarHeadPath;
            public bool IsUnlocked;            
            public string AvatarAnimPath;
            public CostData levelUpCost;
            public CostData rankUpCost;
            public Buffs.BuffList currentBuffs;
            public Buffs.BuffList maxLevelBuffs;
            public Buffs.BuffList levelBuffs;
            public Buffs.BuffList skinBuffs;
            public Buffs.BuffList skillBuffs;
            public AvatarSetting.RankSetting currentRank;
            public AvatarSetting.RankSetting nextRank;
            public AvatarSetting.LevelData currentLevel;
            public AvatarSetting.LevelData nextLevel;
            public int skinUnlockBits;
        }

        #endregion

        #region UTILITY
        /// <summary>
        /// Null when the owner is not a UserPlayer, because of the as cast.
        /// </summary>
        public UserPlayer OwnerPlayer
        {
            get
            {
                return Owner as UserPlayer;
            }
        }
        public int Level
        {
            get
            {
                return m_level;
            }
            set
            {
                m_level = value;
                this.setDirty();
            }
        }
        public int Rank
        {
            get
            {
                return m_Rank;
            }
            set
            {
                m_Rank = value;
                this.setDirty();
            }
        }
        /// <summary>
        /// Equals the number of rank entries, which matches the 1-based Rank clamped at Ranks.Count
        /// in onDirty.
        /// </summary>
        public int MaxRank
        {
            get
            {
                return m_setting.Ranks.Count;
            }
        }

        public QualityEnum Quality
        {
            get
            {
                return m_setting.Quality;
            }
        }
        
        public int CurrentLevelLimit
        {
            get
            {
                return cachedata.currentRank.MaxLevel;
            }
        }

        public int NextLevelLimit
        {
            get
            {
                return cachedata.nextRank.MaxLevel;
            }
        }

        /// <summary>
        /// True while the level is below the current rank's MaxLevel. For example, level 20 under a
        /// rank whose MaxLevel is 20 cannot level up until the rank rises.
        /// </summary>
        public bool CanLevelUp
        {
            get
            {
                return Level < CurrentLevelLimit;
            }
        }

        public int getLevelLimitFromRank(int Rank)
        {
            return -1;
        }

        public AvatarSkin CurrentSkin
        {
            get
            {
                // Falls back to m_dummySkin, which is null if UpdateByJson has not run.
                return m_skins.ContainsKey(m_CurSkinID) ? m_skins[m_CurSkinID] : m_dummySkin;
            }
        }

        public int CurrentSkinID
        {
            get
            {
                return m_CurSkinID;
            }

            set
            {
                m_CurSkinID = value;
                updateCurrentSkinInUse();
                this.setDirty();
            }
        }

        /// <summary>
        /// When m_CurSkinID matches a known skin, exactly one skin in m_skins has m_inuse set;
        /// otherwise none does.
        /// </summary>
        void updateCurrentSkinInUse()
        {
            foreach (var pair in m_skins)
            {
                pair.Value.m_inuse = (this.m_CurSkinID == pair.Value.ID);
            }
        }
        #endregion

        #region COST CALCULATION
        /// <summary>
        /// The buy cost is the setting's UnlockRequirement itself. CanBuy treats a NULL currency
        /// type in it as not purchasable.
        /// </summary>
        public CostData getBuyAvatarCost()
        {
            return m_setting.UnlockRequirement;
        }

        public UnlockData getUnlockData()
        {
            return m_setting.UnlockRequirement.unlockData;
        }

        public CostData getLevelUpCost()
        {
            return cachedata.levelUpCost;
        }

        public CostData getRankUpCost()
        {
            return cachedata.rankUpCost;
        }

        #endregion

        #region STATUS
        /// <summary>
        /// Level 0 means not owned, so onDirty uses Levels[0] as the current level of an unowned
        /// avatar.
        /// </summary>
        public bool IsNotOwned
        {
            get { return Level == 0; }
        }

        public bool IsLocked
        {
            get
            {
                return IsNotOwned && !CanBuy;
            }
        }

        public bool IsInUse
        {
            get
            {
                return m_inUse;
            }
            set
            {
                this.setDirty();
                m_inUse = value;
            }
        }

        

        /// <summary>
        /// An avatar that is already owned can never be bought again. Otherwise it is buyable
        /// whenever the unlock cost names a currency.
        /// </summary>
        public bool CanBuy
        {
            get
            {
                if (Level != 0) { return false; }
                return !(getBuyAvatarCost().currencyType == CurrencyType.NULL);
            }
        }

        #endregion

        public Buffs.BuffList NextLevelBuffs
        {
            get
            {
                return cachedata.nextLevel.Buffs;
            }
        }

        /// <summary>
        /// Level entries are indexed by the level itself. With five Levels (indices 0 to 4), level
        /// 2 gives nextLevel Levels[3] and its LevelUpCost. Level 4 is the last, so levelUpCost
        /// becomes null and nextLevel stays on Levels[4].
        /// </summary>
        public override void onDirty()
        {
            m_cacheData.AvatarHeadPath = AvatarHelper.GetAvatarHeadIcon(DataID, this.m_CurSkinID);           
            m_cacheData.AvatarAnimPath = AvatarHelper.GetAvatarBodyAnim(DataID, this.m_CurSkinID);
            if (m_level < m_setting.Levels.Count - 1)
            {
                m_cacheData.nextLevel = m_setting.Levels[m_level + 1];
                m_cacheData.levelUpCost = m_cacheData.nextLevel.LevelUpCost;
            }
            else
            {
                m_cacheData.levelUpCost = null;
                m_cacheData.nextLevel = m_setting.Levels[m_setting.Levels.Count - 1];
            }

            // The rank-up cost comes from the setting for the raw m_Rank, independent of the
            // clamping applied to currentRank below.
            m_cacheData.rankUpCost = m_setting.getRankUpCost(m_Rank);

            // Any level outside 0 to Count-1, including a negative one, uses the last entry.
            if(m_level >= 0 && m_level < m_setting.Levels.Count) {
                m_cacheData.currentLevel = m_setting.Levels[m_level];
            } else {
                m_cacheData.currentLevel = m_setting.Levels[m_setting.Levels.Count - 1];
            }

            if (m_level >= 0 && m_level < m_setting.Levels.Count - 1)
            {
                m_cacheData.nextLevel = m_setting.Levels[m_level + 1];
            }
            else
            {
                m_cacheData.nextLevel = m_setting.Levels[m_setting.Levels.Count - 1];
            }

            // These two lists are created once and then cleared and refilled, so a caller holding
            // the returned list sees later rebuilds.
            if (m_cacheData.currentBuffs == null)
            {
                m_cacheData.currentBuffs = new Buffs.BuffList();
            }

            if (m_cacheData.skinBuffs == null)
            {
                m_cacheData.skinBuffs = new Buffs.BuffList();
            }

            // Ranks are 1-based and clamped at both ends. With three Ranks, rank 2 gives current
            // Ranks[1] and next Ranks[2]. Rank 3 or more gives Ranks[2] for both, and rank 0 or
            // less gives Ranks[0] for both.
            if (Rank <= 0)
            {
                m_cacheData.currentRank = m_setting.Ranks[0];
                m_cacheData.nextRank = m_setting.Ranks[0];
            }
            else if (Rank >= m_setting.Ranks.Count)
            {
                m_cacheData.currentRank = m_setting.Ranks[m_setting.Ranks.Count - 1];
                m_cacheData.nextRank = m_setting.Ranks[m_setting.Ranks.Count - 1];
            }
            else
            {
                m_cacheData.currentRank = m_setting.Ranks[Rank - 1];
                if (Rank < m_setting.Ranks.Count)
                {
                    m_cacheData.nextRank = m_setting.Ranks[Rank];
                }
                else
                {
                    m_cacheData.nextRank = m_setting.Ranks[m_setting.Ranks.Count - 1];
                }
            }


            // handle skin buffs
            int oldUnlockBits = m_cacheData.skinUnlockBits;
            // Builds a bitmask with bit (ID & 31) set for each unlocked skin. For example,
            // unlocked skins 0 and 2 give 1 | 4 = 5.
            m_cacheData.skinUnlockBits = 0;
            foreach (var pair in m_skins)
            {
                if (pair.Value.IsUnlocked)
                {
                    m_cacheData.skinUnlockBits |= 1 << (pair.Value.ID & 31);
                }
            }
            // The combined skin buffs are rebuilt only when the unlock set differs from the last
            // rebuild, so a change of current skin or level alone leaves them as they are.
            if (oldUnlockBits != m_cacheData.skinUnlockBits)
            {
                m_cacheData.skinBuffs.Clear();
                foreach (var pair in m_skins)
                {
                    if (pair.Value.IsUnlocked)
                    {
                        m_cacheData.skinBuffs.AddRange(pair.Value.Buffs);
                    }
                }
                m_cacheData.skinBuffs.coalition();
            }

            // Skill and level buffs are references to the setting's own lists, not copies, so they
            // must not be modified through these properties.
            m_cacheData.skillBuffs = m_cacheData.currentRank.skill.Buffs;
            m_cacheData.levelBuffs = m_cacheData.currentLevel.Buffs;

            // currentBuffs is the plain concatenation of skin, skill and level buffs in that
            // order, rebuilt on every call.
            m_cacheData.currentBuffs.Clear();
            m_cacheData.currentBuffs.AddRange(m_cacheData.skinBuffs);
            m_cacheData.currentBuffs.AddRange(m_cacheData.skillBuffs);
            m_cacheData.currentBuffs.AddRange(m_cacheData.levelBuffs);
            // Computed once per instance. The last rank's MaxLevel is used as an index into
            // Levels, so a final MaxLevel of 40 reads Levels[40].Buffs and needs at least 41 level
            // entries.
            if (m_cacheData.maxLevelBuffs == null)
            {
                int maxRank = m_setting.Ranks[m_setting.Ranks.Count - 1].MaxLevel;
                m_cacheData.maxLevelBuffs = m_setting.Levels[maxRank].Buffs;
            }
            
        }

       
    }

    /// <summary>
    /// Data object carried by the unlock requirement and returned by getUnlockData.
    /// </summary>
    public class UnlockData
    {
        public UnlockMethodType methodType;
        public int method_value;
        public int method_value2;
        public int method_value3;
        public UnlockToType toType;

        public bool IsUnlocked
        {
            get { return true; }
        }
    }
}
