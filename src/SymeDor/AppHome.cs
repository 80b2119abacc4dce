/*
 * Home panel with game, TV-show and account buttons; the TV-show button switches to Entry mode.
 * The game button makes sure the server is logged in with the stored account, creating a
 * device-based guest name when none is stored. It then enters game mode on the home page or the
 * player-creation page, depending on whether a profile exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JalveVia;

namespace SymeDor {
public class AppHome : MonoBehaviourPanel
{
    /// <summary>
    /// Format string; {0} is filled with the unsupported account type.
    /// </summary>
    public const string ERROR_LOGIN_ACCOUNTTYPE_NOTSUPPORT = "{0} 的接入没有实现";

    [SerializeField] private Button m_gameButton;
    [SerializeField] private Button m_tvShowButton;
    [SerializeField] private Button m_liveShowButton;
    [SerializeField] private RectTransform m_BottomBar;
    [SerializeField] private RectTransform m_TopBar;
    [SerializeField] private Button m_accountButton;
    [SerializeField] private AccountManagePanel m_accountManagePanel;
    protected override UICheck checkUIValidation(UICheck uiCheck)
    {
        return base.checkUIValidation( uiCheck )
        .contains( "BottomBar",
            MonoBehaviourUICheckable.checkUI( m_BottomBar )
                .contains("tvShowButton", m_tvShowButton)
                .contains("liveShowButton", m_liveShowButton)
                .contains("gameButton", m_gameButton)
        )
        .contains( "TopBar",
            MonoBehaviourUICheckable.checkUI( m_TopBar )
                .contains( "Account Button", m_accountButton )
        )
        .contains( "Account Panel", m_accountManagePanel );
    }

    protected override void Awake()
    {
        base.Awake();

        BasicFunc.AddButtonClickEvent( m_gameButton, on_click_game );
        BasicFunc.AddButtonClickEvent( m_accountButton, on_account_click );

        // The account panel starts hidden and opens from the account button.
        m_accountManagePanel.gameObject.SetActive(false);

        BasicFunc.AddButtonClickEvent(m_tvShowButton, on_tvShow_click);
    }

    void on_tvShow_click()
    {
        AppModeManager.GetInstance().ChangeMode( AppMode.Entry, PageEnum.NULL);
    }

    void on_account_click() {
        m_accountManagePanel.gameObject.SetActive(true);
    }

    void on_click_game() {
        string playerAccount = LocalInfo.GetString( "playerAccount", "" );
        ELoginAccountType accountType = (ELoginAccountType) LocalInfo.GetInt( "playerAccountType" );
        // An unknown stored type is treated as a fresh guest with no name.
        if (accountType == ELoginAccountType.UNKNOWN) {
            playerAccount = string.Empty;
            accountType = ELoginAccountType.NAME_BASIC;
        }

        // An existing server login skips connecting.
        if (GlobalBehaviour.LoginManager.isLoggedIn) {
            finalToEnterGame();
            return;
        }

        var host = LocalInfo.GetString( "lastServerHost" );
        var port = AppMode.Dance.getPort();
        
        if (accountType == ELoginAccountType.NAME_BASIC || string.IsNullOrEmpty(playerAccount) ) {
            if (string.IsNullOrEmpty(playerAccount)) {
                // The guest name is the DeviceID followed by a random int from 10001 to 99998 (the
                // int Range max is exclusive), for example "abc" becomes "abc42517".
                playerAccount = Singleton<DeviceManager>.GetInstance().DeviceID + UnityEngine.Random.Range(10001, 99999);
            }
            // Touch shielding is turned on only on this path; on_login_toEnterGame turns it off
            // again.
            ShieldTouch( true );
            GlobalBehaviour.LoginManager.ConnectAndLogin( host, port, playerAccount, accountType ).callback(on_login_toEnterGame);
        }else {
            // Only the first social type is handled; any other type only shows the unsupported
            // notice.
            if (accountType == ELoginAccountType.SOCIAL_ACCOUNT_START) {
                GlobalBehaviour.LoginManager.ConnectAndLogin( host, port, playerAccount, accountType ).callback(on_login_toEnterGame);
            }else {
                NotifyPanel.SendNotify( string.Format( ERROR_LOGIN_ACCOUNTTYPE_NOTSUPPORT, accountType) );
            }
        }
    }

    bool on_login_toEnterGame( bool success, LoginManager.LoginResult invokeInfo ) {
        // Shielding is turned off whether or not the login succeeded.
        ShieldTouch( false );
        if (success) {
            finalToEnterGame();
        }else {
            NotifyPanel.SendNotify( "登录服务器失败" );
        }
        return true;
    }

    void finalToEnterGame() {
        // A player without a profile is sent to the creation page instead of home.
        if (GlobalBehaviour.LoginManager.hasProfile)
        {
            AppModeManager.GetInstance().ChangeMode( AppMode.GameMode, new List<PageEnum>() { PageEnum.HOME } );
        }
        else
        {
            AppModeManager.GetInstance().ChangeMode( AppMode.GameMode, new List<PageEnum>() { PageEnum.PLAYER_CREATE_PAGE } );
        }
    }
}
}
