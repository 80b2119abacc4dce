/*
 * Represents one skin of a player avatar: its id, name, cost, buffs, icon and body animation
 * names, plus unlocked and in-use flags. Icon and animation names are resolved through
 * AvatarHelper from the owner's DataID and the skin id when the skin is built. Changing the
 * unlocked flag marks the owning avatar dirty.
 */
using UnityEngine;
using LitJson;

namespace JalveVia
{
    public class AvatarSkin : BaseObject
    {
        /// <summary>
        /// Builds a skin from an id alone: name and cost stay null, and Buffs is a new empty list
        /// whose Summary stays null until updateSummary runs, so Desc returns null.
        /// </summary>
        public AvatarSkin(PlayerAvatar ownerAvatar, int skinId)
        {
            m_avatar = ownerAvatar;
            m_skinId = skinId;
            this.m_skinIcon = AvatarHelper.GetAvatarSkinIcon(ownerAvatar.DataID, skinId);
            this.m_bodyAnim = AvatarHelper.GetAvatarBodyAnim(ownerAvatar.DataID, skinId);
            
            this.Buffs = new BuffList();
        }

        public AvatarSkin(PlayerAvatar ownerAvatar, AvatarSetting.SkinSetting skinSetting)
        {
            this.m_avatar = ownerAvatar;
            this.m_skinId = skinSetting.SkinID;
            this.m_name = skinSetting.SkinName;
            this.m_cost = skinSetting.SkinCost;
            // Keeps the setting's own Effects list, so the skin and the setting share one BuffList
            // instance.
            this.Buffs = skinSetting.Effects;

            this.m_skinIcon = AvatarHelper.GetAvatarSkinIcon(ownerAvatar.DataID, m_skinId);
            m_bodyAnim = AvatarHelper.GetAvatarBodyAnim(ownerAvatar.DataID, m_skinId);
        }

        public string Name
        {
            get { return this.m_name; }
        }

        public string Desc
        {
            get { return this.Buffs.Summary; }
        }

        public CostData Cost
        {
            get { return this.m_cost; }
        }

        public bool IsUnlocked
        {
            get { return this.m_unlocked; }
            // Only code in the same assembly can change the flag, and every assignment, even of
            // the same value, calls setDirty on the owning avatar.
            internal set
            {
                m_unlocked = value;
                this.m_avatar.setDirty();
            }
        }

        public PlayerAvatar Avatar
        {
            get { return this.m_avatar; }
        }

        public BuffList Buffs { get; private set; }

        public string SkinIcon
        {
            get { return this.m_skinIcon; }
        }

        public string BodyAnim
        {
            get { return m_bodyAnim; }
        }

        public bool IsInUse
        {
            get { return this.m_inuse; }
        }

        /// <summary>
        /// Depends only on the cost's unlock condition, not on IsUnlocked; it is true when the cost
        /// has no unlock data.
        /// </summary>
        public bool CanBuy
        {
            get { 
                return this.m_cost.IsUnlocked;  
            }
        }

        public int ID
        {
            get { return this.m_skinId; }
        }

        private PlayerAvatar m_avatar;
        internal bool m_inuse;
        private string m_name;
        private string m_skinIcon;
        private string m_bodyAnim;
        private int m_skinId = -1;
        private CostData m_cost;
        private bool m_unlocked;
    }
}
