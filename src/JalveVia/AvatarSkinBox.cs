/*
 * Shows one avatar skin in a selectable cell: its icon, a lock mark while the skin is not
 * unlocked, and an in-use mark. setData stores the skin and refreshes. A SelectionStatus on the
 * same object calls back so the icon container grows while selected.
 */
using JalveVia;
using UnityEngine;
using UnityEngine.UI;

namespace JalveVia
{
    public class AvatarSkinBox : MonoBehaviourUICheckable
    {


        [SerializeField]
        protected RectTransform m_HeadIconContainer;
        [SerializeField]
        protected Image m_HeadIcon;

        [SerializeField]
        protected Image m_LockIcon;
        [SerializeField]
        protected Image m_InUseTag;

        [SerializeField]
        protected Image m_NormalBG;
        [SerializeField]
        protected Image m_SelectBG;

        public AvatarSkin m_avatarSkinData;

        void Awake()
        {
            registerStatusChanged();
        }

        void registerStatusChanged()
        {
            var selection = GetComponent<SelectionStatus>();
            if (selection != null)
            {
                // Added with +=, so any handlers already on the SelectionStatus keep running
                // alongside this one.
                selection.customSatusUpdate += customSelectionSatusUpdate;
            }
        }

        /// <summary>
        /// Shows exactly one background: the normal one when not selected, the select one when
        /// selected.
        /// </summary>
        void innerSetSelection(bool selected)
        {
            var option = !selected;   // active normal BG while select off
            var option2 = selected == true; // active select BG while selected on
            m_NormalBG.gameObject.SetActive(option);
            m_SelectBG.gameObject.SetActive(option2);
        }

        protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
        {
            return uiCheck.contains(MonoBehaviourUICheckable.checkUI(m_HeadIconContainer)
                .contains(m_HeadIcon, "headIcon"), "HeadIconContainer")
                .contains(m_InUseTag, "InUseTag")
                .contains(m_NormalBG, "NormalBG")
                .contains(m_SelectBG, "SelectBG");
        }

        public void setData(AvatarSkin skin)
        {
            if (m_avatarSkinData != skin)
            {
                m_avatarSkinData = skin;
            }

            // Refreshes even for the same skin, so a changed lock or in-use state shows; a null
            // skin leaves the display as it was.
            onDataChanged();
        }

        public void onDataChanged()
        {
            if (m_avatarSkinData != null)
            {
                BasicFunc.LoadImage(m_HeadIcon, m_avatarSkinData.SkinIcon);

                // Both marks are checked for null, so a cell without them still refreshes its
                // icon.
                if (m_LockIcon != null)
                {
                    m_LockIcon.gameObject.SetActive(m_avatarSkinData.IsUnlocked == false);
                }

                if (m_InUseTag != null)
                {
                    m_InUseTag.gameObject.SetActive(m_avatarSkinData.IsInUse);
                }
            }
        }

        protected void customSelectionSatusUpdate(SelectionStatus selection)
        {
            if (selection.isSelected)
            {
                // Selected skins scale to 1.1, a little less than the 1.2 that AvatarBox uses for
                // avatars.
                m_HeadIconContainer.GetComponent<RectTransform>().localScale = new Vector3(1.1f, 1.1f, 1f);
            }
            else
            {
                m_HeadIconContainer.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            }
        }

    }
}
