/*
 * Builds avatar request bodies, each starting from the base body for one function name and adding
 * an avatarID. The builders return the JsonData itself rather than a string, so the caller
 * serializes it or adds to it before sending.
 */
using LitJson;

namespace JalveVia
{
    class MessageHelperAvatar : MessageHelperBase
    {
		public const string MESSAGE_FUNC_AVATAR_LEVELUP = "avatarLevelUp";			//向服务器申请将某个Avatar等级+1
		public const string MESSAGE_FUNC_AVATAR_RANKUP = "avatarRankUp";			//向服务器申请将某个Avatar阶级+1
		public const string MESSAGE_FUNC_AVATAR_EQUIP = "avatarEquipt";				//向服务器申请装备/切换Avatar
		public const string MESSAGE_FUNC_AVATAR_BUY = "avatarBuy";					//向服务器申请购买Avatar
        public const string MESSAGE_FUNC_AVATAR_SKIN_BUY = "avatarBuySkin";			//向服务器申请购买Avatar皮肤

        public static JsonData Create_LevelUpAvatar(int avatarID)
        {
            JsonData body = MessageHelperBase.GetMessageBodyBase(MESSAGE_FUNC_AVATAR_LEVELUP);
            body["avatarID"] = avatarID;
            return body;
        }

        public static JsonData Create_RankUpAvatar(int avatarID)
        {
            JsonData body = MessageHelperBase.GetMessageBodyBase(MESSAGE_FUNC_AVATAR_RANKUP);
            body["avatarID"] = avatarID;
            return body;
        }

        /// <summary>
        /// skinID defaults to -1 and is always written, so an equip request without a skin still
        /// carries the key.
        /// </summary>
        public static JsonData Create_EquipAvatar(int avatarID, int skinID = -1)
        {
            JsonData body = MessageHelperBase.GetMessageBodyBase(MESSAGE_FUNC_AVATAR_EQUIP);
            body["avatarID"] = avatarID;
            body["skinID"] = skinID;
            return body;
        }

        /// <summary>
        /// Uses the same function name as Create_EquipAvatar; the onlySkin flag set to true is what
        /// tells the two requests apart.
        /// </summary>
        public static JsonData Create_EquipSkin(int avatarID, int skinID)
        {
            JsonData body = MessageHelperBase.GetMessageBodyBase(MESSAGE_FUNC_AVATAR_EQUIP);
            body["avatarID"] = avatarID;
            body["skinID"] = skinID;
            body["onlySkin"] = true;
            return body;
        }

        public static JsonData Create_BuyAvatar(int avatarID)
        {
            JsonData body = MessageHelperBase.GetMessageBodyBase(MESSAGE_FUNC_AVATAR_BUY);
            body["avatarID"] = avatarID;
            return body;
        }

        /// <summary>
        /// The skinId parameter is written under the key skinID.
        /// </summary>
        public static JsonData Create_BuySkin(int avatarID, int skinId)
        {
            JsonData body = MessageHelperBase.GetMessageBodyBase(MESSAGE_FUNC_AVATAR_SKIN_BUY);
            body["avatarID"] = avatarID;
            body["skinID"] = skinId;
            return body;
        }
    }
}
