/*
 * On wake, fills the panel with the current avatar's skill name, description and icon, then
 * rebuilds the booster area with one item per equipped booster.
 */
using UnityEngine;
using UnityEngine.UI;
namespace TelbeLia
{
    public class SkillIntroduction : MonoBehaviour
    {
        [SerializeField]
        private Image m_skillIcon;
        [SerializeField]
        private Text m_skillName;
        [SerializeField]
        private Text m_skillDesc;

        [SerializeField]
        private GameObject m_boosterArea;
        [SerializeField]
        private GameObject m_boosterItemPrefab;

        void Awake()
        {
            var avatar = UserManager.GetInstance().CurrentUserPlayer.CurrentAvatar;
            m_skillName.text = avatar.Skill_Name;
            m_skillDesc.text = avatar.Skill_Desc;
            BasicFunc.LoadImage(m_skillIcon, avatar.Skill_Icon);

            var boosters = BoosterManager.GetInstance().EquipBoosters;
            BasicFunc.ClearChildren(m_boosterArea);
            // Boosters are added in reverse list order, so the last equipped one becomes the first
            // child.
            for(int i = boosters.Count - 1; i >= 0; i--)
            {
                var bg = Instantiate(m_boosterItemPrefab);
                BasicFunc.SetParent(bg, m_boosterArea);
                var bi = bg.GetComponent<BoosterItem>();
                bi.Init(AssetBundleLinkObject.GetInstance().GetBoosterIcon(boosters[i]));
            }
        }
    }
}
