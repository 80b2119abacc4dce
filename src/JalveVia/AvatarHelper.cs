/*
 * Builds resource paths for avatar skin icons, head icons, skill icons and body animations, and
 * keeps each result in a static cache so each key is formatted only once. Every lookup gets the
 * avatar's alias from GlobalBehaviour.AvatarManager.getAvatarSettting, or uses "UnknownAvatar"
 * when that returns null. Icon paths are built from string templates. Body animation paths come
 * from a JSON mapping that is loaded on first use. The caches are static and shared by all
 * callers, and nothing here clears them.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace JalveVia
{
    public class AvatarHelper
    {
        #region Icon opt begin
        /// <summary>
        /// Head icon cache used outside Monitor mode, keyed by the (avatar, skin) pair.
        /// </summary>
        private static Dictionary<AvatarSkinStruct, string> opt_headIcons = new Dictionary<AvatarSkinStruct, string>();
        /// <summary>
        /// Head icon cache used only in Monitor mode. It is filled with the same path format as
        /// opt_headIcons.
        /// </summary>
        private static Dictionary<AvatarSkinStruct, string> opt_headIcons_monitor = new Dictionary<AvatarSkinStruct, string>();
        private static Dictionary<AvatarSkinStruct, string> opt_skinIcons = new Dictionary<AvatarSkinStruct, string>();
        /// <summary>
        /// Keyed by avatar id alone, because the skill path does not depend on the skin.
        /// </summary>
        private static Dictionary<int, string> opt_skillIcons = new Dictionary<int, string>();
        /// <summary>
        /// Also stores an empty string for pairs that have no mapping entry, so a miss is not
        /// searched for again.
        /// </summary>
        private static Dictionary<AvatarSkinStruct, string> opt_bodyAnims = new Dictionary<AvatarSkinStruct, string>();

        /// <summary>
        /// Parsed contents of chrmap/chr_map.json. It is null until the first GetAvatarBodyAnim
        /// call that misses the cache, and is kept after that.
        /// </summary>
        static JsonData avatar_anim_mapping = null;

        /// <summary>
        /// Dictionary key. Default struct equality compares both fields, so (3, 0) and (3, 1) are
        /// separate entries.
        /// </summary>
        struct AvatarSkinStruct
        {
            public int avatarID;
            public int skinID;

            public AvatarSkinStruct(int avatar, int skin)
            {
                avatarID = avatar;
                skinID = skin;
            }
        }

        public static string GetAvatarSkinIcon(PlayerInfoBase playerInfo)
        {
            return GetAvatarSkinIcon(playerInfo.avatar, playerInfo.avatarSkin);
        }

        public static string GetAvatarSkinIcon(int avatarID, int skinID)
        {
            AvatarSkinStruct str = new AvatarSkinStruct(avatarID, skinID);
            AvatarSetting setting = GlobalBehaviour.AvatarManager.getAvatarSettting(avatarID);
            string alias = "UnknownAvatar";
            if (setting != null)
            {
                alias = setting.AvatarAlias;
            }

            string result;
            // On a cache hit, the path keeps the alias that was resolved on the first call, even
            // if the settings are reloaded later.
            if (opt_skinIcons.ContainsKey(str))
                return opt_skinIcons[str];

            // The skin index is zero-based, and D2 pads it to two digits. For example, alias
            // "sexygirl" with skinID 0 gives ".../skin/skin_sexygirl_01.png".
            result = string.Format("Base/SeriesPictures/Avatar/skin/skin_{0}_{1:D2}.png", alias, skinID + 1);

            opt_skinIcons[str] = result;

            return result;
        }

        public static string GetAvatarHeadIcon(PlayerInfoBase playerInfo)
        {
            return GetAvatarHeadIcon(playerInfo.avatar, playerInfo.avatarSkin);
        }

        public static string GetAvatarHeadIcon(int avatarID, int skinID)
        {
            AvatarSkinStruct str = new AvatarSkinStruct(avatarID, skinID);
            AvatarSetting setting = GlobalBehaviour.AvatarManager.getAvatarSettting(avatarID);
            string alias = "UnknownAvatar";
            if (setting != null)
            {
                alias = setting.AvatarAlias;
            }

            string result;
            // The app mode picks which cache is used. Dance and every other mode share
            // opt_headIcons.
            switch (Singleton<AppModeManager>.GetInstance().GetAppMode())
            {
                case AppMode.Monitor:
                    if (opt_headIcons_monitor.ContainsKey(str))
                        return opt_headIcons_monitor[str];
                    result = string.Format("Base/SeriesPictures/Avatar/avatar1/chr_{0}_{1:D2}.png", alias, skinID + 1);
                    opt_headIcons_monitor[str] = result;
                    break;
                case AppMode.Dance:
                default:
                    if (opt_headIcons.ContainsKey(str))
                        return opt_headIcons[str];
                    result = string.Format("Base/SeriesPictures/Avatar/avatar1/chr_{0}_{1:D2}.png", alias, skinID + 1);
                    opt_headIcons[str] = result;
                    break;
            }

            return result;
        }

        public static string GetAvatarSkillIcon(PlayerInfoBase playerInfo)
        {
            return GetAvatarSkillIcon(playerInfo.avatar);
        }

        public static string GetAvatarSkillIcon(int avatarID)
        {
            // The cache is checked before the settings lookup, so a cached avatar skips the
            // AvatarManager call.
            if (opt_skillIcons.ContainsKey(avatarID))
                return opt_skillIcons[avatarID];
            AvatarSetting setting = GlobalBehaviour.AvatarManager.getAvatarSettting(avatarID);
            string alias = "UnknownAvatar";
            if (setting != null)
            {
                alias = setting.AvatarAlias;
            }

            // For example, alias "sexygirl" gives
            // "Base/SeriesPictures/Avatar/skill/skill_sexygirl.png".
            string result = string.Format("Base/SeriesPictures/Avatar/skill/skill_{0}.png", alias);
            opt_skillIcons[avatarID] = result;
            return result;
        }

        public static string GetAvatarBodyAnim(int avatarID, int skinID)
        {
            AvatarSkinStruct str = new AvatarSkinStruct(avatarID, skinID);
            if (opt_bodyAnims.ContainsKey(str))
                return opt_bodyAnims[str];

            string animPrefix = "ArtWorks/Character/";

            // The mapping file is loaded and parsed once, then reused by every later miss.
            if (avatar_anim_mapping == null)
            {
                var text = Singleton<ResourceManager>.GetInstance().LoadResource<TextAsset>(animPrefix + "chrmap/chr_map.json");
                avatar_anim_mapping = JsonMapper.ToObject(text.text);
            }

            AvatarSetting setting = GlobalBehaviour.AvatarManager.getAvatarSettting(avatarID);
            string alias = "UnknownAvatar";
            if (setting != null)
            {
                alias = setting.AvatarAlias;
            }

            // The mapping is keyed by alias and then by the raw zero-based skin id as a string,
            // with no +1 here. For example, ("sexygirl", 0) reads mapping["sexygirl"]["0"], and
            // the result is "ArtWorks/Character/" followed by that value.
            if (avatar_anim_mapping.ContainsKey(alias) && avatar_anim_mapping[alias].ContainsKey(skinID.ToString()))
            {
                string result = animPrefix + avatar_anim_mapping[alias][skinID.ToString()];
                opt_bodyAnims[str] = result;
                return result;
            }

            // A missing alias or skin gives "", and that empty value is cached too.
            opt_bodyAnims[str] = "";
            return "";
        }

        #endregion
    }
}
