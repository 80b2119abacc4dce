/*
 * Holds the avatar configuration parsed from JSON and runs the player's avatar requests against
 * the server: level up, buy avatar, buy skin, equip avatar, equip skin and rank up. Each request
 * method first runs CheckCommonFail. It then stores the target in m_currentAvatar and
 * m_currentSkin, creates m_avatarTask, and sends a message through thb.RequestResponse with a
 * matching callback. The callback updates the local avatar model only on success, then completes
 * the task through finishTask with a result built from the stored target. CheckCommonFail rejects
 * a request while m_avatarTask is non-null, so these requests run one at a time. A disconnect
 * completes any pending task as a failure.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using WaittingData;
using exSound;
using exUI;
using BE;
using Thrift.Protocol;

namespace JalveVia
{
	public class AvatarManager : MonoBaseManager
    {
        /// <summary>
        /// Returned to callers through the task. It carries the avatar and, for skin operations,
        /// the skin.
        /// </summary>
        public class AvatarResult : BaseTaskResult
        {
            public PlayerAvatar avatar = null;
            public AvatarSkin skin = null;
        }

        /// <summary>
        /// Filled by initSettings and keyed by each setting's AvatarID.
        /// </summary>
        Dictionary<int, AvatarSetting> m_avatarSettings = new Dictionary<int, AvatarSetting>();

        /// <summary>
        /// The pending request. While it is non-null, CheckCommonFail rejects new requests as busy.
        /// </summary>
        ManagedTask<AvatarResult> m_avatarTask = null;
        /// <summary>
        /// Target of the pending request. The response callbacks and createAvatarResult read it.
        /// </summary>
        PlayerAvatar m_currentAvatar = null;
        AvatarSkin m_currentSkin = null;

		public AvatarManager()
		{

		}
        /// <summary>
        /// get setting by avatarID. If config does not contain it, return the first one.
        /// </summary>
        public AvatarSetting getAvatarSettting(int avatarID)
        {
            // For an unknown id, the method returns the first value in the dictionary's
            // enumeration order instead of failing.
            if (m_avatarSettings.ContainsKey(avatarID))
                return m_avatarSettings[avatarID];

            var enumerator = m_avatarSettings.Values.GetEnumerator();
            enumerator.MoveNext();
            return enumerator.Current;
        }

        /// <summary>
        /// get all settings. If player doesnot have, create new one.
        /// </summary>
        /// <param name="data"></param>
        public void initSettings(JsonData data)
        {
            var avatarData = data["Avatars"];
            // The dictionary is cleared first, so a reload replaces the old settings rather than
            // merging with them.
            m_avatarSettings.Clear();
            // "Avatars" may be an array or an object. With an object, the keys are ignored and
            // each entry's own AvatarID is used. Dictionary.Add throws on a duplicate AvatarID in
            // either form.
            if (avatarData.IsArray)
            {
                for (int i = 0; i < avatarData.Count; i++)
                {
                    var curData = avatarData[i];
                    AvatarSetting setting = new AvatarSetting(curData);
                    m_avatarSettings.Add(setting.AvatarID, setting);
                }
            }
            else if (avatarData.IsObject)
            {
                foreach (string key in avatarData.Keys)
                {
                    var curData = avatarData[key];
                    AvatarSetting setting = new AvatarSetting(curData);
                    m_avatarSettings.Add(setting.AvatarID, setting);
                }
            }
        }

        public bool HasAvatarSetting(int avatarID)
        {
            return m_avatarSettings.ContainsKey(avatarID);
        }

        public void updateAllAvatarsForUserPlayer(UserPlayer player)
        {
            // Gives the player a placeholder PlayerAvatar, set with UpdateByData(0, 0), for each
            // configured avatar the player does not own yet. Avatars the player already owns are
            // left unchanged.
            foreach (var pair in m_avatarSettings)
            {
                if (player.OwnsAvatar(pair.Key))
                    continue;

                PlayerAvatar avatar = new PlayerAvatar(pair.Key);
                avatar.UpdateByData(0, 0);
                player.AddAvatar(avatar);
            }
        }

        public PlayerAvatar updateAvatarOnPlayer(UserPlayer player, int avatarId, JsonData data)
        {
            // Updates the avatar the player already has, or creates a new one from the same JSON
            // and adds it to the player.
            PlayerAvatar existAvatar = player.GetAvatar(avatarId);
            if (existAvatar == null)
            {
                existAvatar = _createAvatar(avatarId, data);
                player.AddAvatar(existAvatar);
            }
            else
            {
                existAvatar.UpdateByJson(data);
            }

            return existAvatar;
        }


        public ManagedTask<AvatarResult> LevelUpAvatar(PlayerAvatar avatar)
        {
            // The cost checked is getLevelUpCost. A busy, foreign or unaffordable avatar returns
            // an already failed task, and no request is sent.
            ManagedTask<AvatarResult> failResult = CheckCommonFail(avatar, avatar.getLevelUpCost()); 
            if (failResult != null)
                return failResult;

            // The skin is cleared so the level-up result carries no skin from an earlier skin
            // request.
            m_currentSkin = null;
            m_currentAvatar = avatar;
            m_avatarTask = new ManagedTask<AvatarResult>();
            JsonData body = MessageHelperAvatar.Create_LevelUpAvatar(avatar.DataID);
            thb.RequestResponse(body.ToJson(), onAvatarLevelUp);

            // tracking
            string currency = avatar.getBuyAvatarCost().currencyType.ToString();
            string cout = avatar.getBuyAvatarCost().costs.ToString();
            string name = avatar.Name;
            // This is the level being reached. For example, Level 4 is reported as "5".
            string newLevel = (avatar.Level + 1).ToString();

            Singleton<TrackingManager>.GetInstance().SendAvatarLevelup(currency, cout, name, newLevel);

            return m_avatarTask;
        }

        bool onAvatarLevelUp(bool success, JsonData result, JsonData sendData)
        {
            if (success)
            {
                // The local level changes only on success. The task is finished in both cases.
                m_currentAvatar.Level += 1;
            }
            
            finishTask(ref m_avatarTask, createAvatarResult(), success, result);
            
            return true;
        }

        public ManagedTask<AvatarResult> BuyAvatar(PlayerAvatar avatar)
        {
            ManagedTask<AvatarResult> failResult = CheckCommonFail(avatar, avatar.getBuyAvatarCost());
            if (failResult != null)
                return failResult;

            m_currentAvatar = avatar;
            m_avatarTask = new ManagedTask<AvatarResult>();
            JsonData body = MessageHelperAvatar.Create_BuyAvatar(avatar.DataID);
            thb.RequestResponse(body.ToJson(), onAvatarBuy);

            // tracking
            string currency = avatar.getBuyAvatarCost().currencyType.ToString();
            string cout = avatar.getBuyAvatarCost().costs.ToString();
            string name = avatar.Name;
            string itemId = avatar.DataID.ToString();

            Singleton<TrackingManager>.GetInstance().SendAvatarUnlock(currency, cout, name, itemId);

            return m_avatarTask;
        }

        bool onAvatarBuy(bool success, JsonData result, JsonData sendData)
        {
            if (success)
            {
                // A newly bought avatar starts at level 1.
                m_currentAvatar.Level = 1;
            }
            finishTask(ref m_avatarTask, createAvatarResult(), success, result);
            return true;
        }

        public ManagedTask<AvatarResult> BuySkin(AvatarSkin skin)
        {
            ManagedTask<AvatarResult> failResult = CheckCommonFail(skin, skin.Cost);
            if (failResult != null)
                return failResult;
            // The skin's owning avatar becomes the current avatar, so the result carries both the
            // avatar and the skin.
            m_currentAvatar = skin.Avatar;
            m_currentSkin = skin;
            m_avatarTask = new ManagedTask<AvatarResult>();
            JsonData body = MessageHelperAvatar.Create_BuySkin(skin.Avatar.DataID, skin.ID);
            thb.RequestResponse(body.ToJson(), onSkinBuy);
            return m_avatarTask;
        }

        bool onSkinBuy(bool success, JsonData result, JsonData sendData)
        {
            if (success)
            {
                m_currentSkin.IsUnlocked = true;
            }
            finishTask(ref m_avatarTask, createAvatarResult(), success, result);
            return true;
        }

        public ManagedTask<AvatarResult> EquipAvatar(PlayerAvatar avatar)
        {
            // Equipping has no cost, so only the busy and ownership checks run.
            ManagedTask<AvatarResult> failResult = CheckCommonFail(avatar);
            if (failResult != null)
                return failResult;

            m_currentAvatar = avatar;
            m_avatarTask = new ManagedTask<AvatarResult>();
            // The avatar is equipped together with its CurrentSkinID at the time of sending.
            JsonData body = MessageHelperAvatar.Create_EquipAvatar(avatar.DataID, avatar.CurrentSkinID);
            thb.RequestResponse(body.ToJson(), onAvatarEquip);
            return m_avatarTask;
        }

        bool onAvatarEquip(bool success, JsonData result, JsonData send)
        {
            // Equipping an avatar changes no local fields. It only completes the task.
            finishTask(ref m_avatarTask, createAvatarResult(), success, result);
            return true;
        }

        public ManagedTask<AvatarResult> EquipSkin(AvatarSkin skin)
        {
            ManagedTask<AvatarResult> failResult = CheckCommonFail(skin);
            if (failResult != null)
                return failResult;

            m_currentAvatar = skin.Avatar;
            m_currentSkin = skin;
            m_avatarTask = new ManagedTask<AvatarResult>();
            JsonData body = MessageHelperAvatar.Create_EquipSkin(skin.Avatar.DataID, skin.ID);
            thb.RequestResponse(body.ToJson(), onSkinEquip);
            return m_avatarTask;
        }

        bool onSkinEquip(bool success, JsonData result, JsonData send)
        {
            if (success)
            {
                // The local skin choice changes only on success. PlayerAvatarChanged is sent after
                // finishTask whether the request succeeded or not.
                m_currentAvatar.CurrentSkinID = m_currentSkin.ID;
            }

            finishTask(ref m_avatarTask, createAvatarResult(), success, result);
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.PlayerAvatarChanged, null, false);
            return true;
        }

        public ManagedTask<AvatarResult> RankUpAvatar(PlayerAvatar avatar)
        {
            ManagedTask<AvatarResult> failResult = CheckCommonFail(avatar, avatar.getRankUpCost());
            if (failResult != null)
                return failResult;
            m_currentAvatar = avatar;
            m_avatarTask = new ManagedTask<AvatarResult>();
            JsonData body = MessageHelperAvatar.Create_RankUpAvatar(avatar.DataID);
            thb.RequestResponse(body.ToJson(), onAvatarRankUp);
            return m_avatarTask;
        }

        bool onAvatarRankUp(bool success, JsonData result, JsonData sendData)
        {
            if (success)
            {
                m_currentAvatar.Rank += 1;
                // The rank-up response may report a skin unlocked by the new rank under
                // changedData.UnlockedSkin. The default -1 means none was reported.
                var jsonChangedData = BasicFunc.readJson(result, "changedData");
                int unlockSkinId = BasicFunc.readAsInt(jsonChangedData, "UnlockedSkin", -1);
                // The skin is unlocked only if this avatar has a skin with that id. Other ids are
                // ignored.
                if (unlockSkinId != -1 && m_currentAvatar.Skins.ContainsKey(unlockSkinId))
                {
                    m_currentAvatar.Skins[unlockSkinId].IsUnlocked = true;
                }
            }

            finishTask(ref m_avatarTask, createAvatarResult(), success, result);

            return true;
        }

        #region Utilities

        ManagedTask<AvatarResult> CheckCommonFail(AvatarSkin skin, CostData cost = null)
        {
            // Checks run in this order: busy, then ownership of the skin's avatar, then cost. Null
            // means the caller may send the request.
            if (m_avatarTask != null)
                return directFail(skin.Avatar, ERROR_TASK_BUSY);

            if (!Singleton<UserManager>.GetInstance().IsMySelf(skin.Avatar.OwnerPlayer))
                return directFail(skin.Avatar, "ERR_NotYourSelf");

            if (cost != null && !checkCost(cost, true))
                return directFail(skin, string.Empty, true);

            return null;
        }


        ManagedTask<AvatarResult> CheckCommonFail(PlayerAvatar avatar, CostData cost = null)
        {
            if (m_avatarTask != null)
                return directFail(avatar, "ERR_TaskBusy");

            if (!Singleton<UserManager>.GetInstance().IsMySelf(avatar.OwnerPlayer))
                return directFail(avatar, "ERR_NotYourSelf");

            if (cost != null && !checkCost(cost, true))
                return directFail(avatar, string.Empty, true);

            return null;
        }


        AvatarResult createAvatarResult()
        {
            AvatarResult result = new AvatarResult();
            result.avatar = m_currentAvatar;
            result.skin = m_currentSkin;
            return result;
        }

        ManagedTask<AvatarResult> directFail(AvatarSkin skin, string err, bool handled = false)
        {
            // Builds a result for the skin and its avatar, then passes it to the base directFail
            // overload.
            AvatarResult result = new AvatarResult();
            result.avatar = skin.Avatar;
            result.skin = skin;
            return directFail(result, err, handled);
        }

        ManagedTask<AvatarResult> directFail(PlayerAvatar avatar, string err, bool handled = false)
        {
            AvatarResult result = new AvatarResult();
            result.avatar = avatar;
            return directFail(result, err, handled);
        }

        PlayerAvatar _createAvatar(int avatarId, JsonData data)
        {
            PlayerAvatar avatar = new PlayerAvatar(avatarId);
            avatar.UpdateByJson(data);

            return avatar;
        }

        #endregion



        protected override void on_disconnected(BaseObject info)
        {
            // A disconnect fails the pending request with the message "disconnected".
            finishTask(ref m_avatarTask, createAvatarResult(), false, "disconnected");
        }
    } 
}
