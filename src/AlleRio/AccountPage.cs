/*
 * Shows the player's name, the version string and the current avatar icon in a popup panel, with a
 * button for switching accounts. Awake wires the button, shows it only when the SDK reports the
 * FEATURE_HAS_MANAGER feature, and registers a ZENVALOR red point on it. Start then fills the
 * labels from the version and user singletons. A click clears the SDK manager's notification flag
 * before asking it to switch accounts.
 */
using JalveVia;
using UnityEngine;
using UnityEngine.UI;
using TelbeLia;

namespace AlleRio
{
    public class AccountPage : MonoBehaviourPopupPanel
    {
        [SerializeField]
        private Text playerNameText;

        [SerializeField]
        private Text VersionText;

        [SerializeField]
        private Button switchAccount;

        [SerializeField]
        private Image playerImage;

        private Vector2 redPointPos = new Vector2(-9.5f, -9.5f);

        /// <summary>
        /// The private constructor only sets needBackButton, so the panel is built with a back
        /// button.
        /// </summary>
        private AccountPage()
        {
            needBackButton = true;
        }

        protected override UICheck checkUIValidation(UICheck uiCheck)
        {
            // Adds each serialized reference to the base validation chain so that an unassigned
            // field is caught.
            return base.checkUIValidation(uiCheck)
                .contains("playerImage", playerImage)
                .contains("playerNameText", playerNameText)
                .contains("switchAccount", switchAccount)
                .contains("VersionText", VersionText)
                 ;
        }

        protected override void Awake()
        {
            base.Awake();
            BasicFunc.AddButtonClickEvent(switchAccount, handleSwitchAccountClick);
            bool isNtPlatform = BrivoRix.Unity3d.SdkU3d.hasFeature("FEATURE_HAS_MANAGER");
            switchAccount.gameObject.SetActive(isNtPlatform);
            // The red point sits at a fixed offset on the switch account button and is tied to the
            // ZENVALOR notification type.
            Singleton<RedPointManager>.GetInstance().RegisterRedPoint(switchAccount.gameObject, RedPointType.ZENVALOR, string.Empty, redPointPos);
        }

        void Start()
        {
            // The version and the release mode are joined with no separator between them.
            VersionText.text = Singleton<VersionManager>.GetInstance().GetVersion() + Singleton<VersionManager>.GetInstance().GetReleaseMode();
            playerNameText.text = Singleton<UserManager>.GetInstance().GetPlayerInfo().playerName;
            
            BasicFunc.LoadImage(playerImage, UserManager.GetInstance().CurrentUserPlayer.CurrentAvatar.AvatarIcon);
        }

        private void handleSwitchAccountClick()
        {
            // The flag is cleared before the switch starts.
            GlobalBehaviour.ZenvaLorSDKManager.NtHasNotification = false;
            GlobalBehaviour.ZenvaLorSDKManager.SwitchAccount();
        }
    }
}
