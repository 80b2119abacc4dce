/*
 * Settings popup that fills the version, asset bundle version and player name and ID labels once
 * in Awake, and closes itself from the back button.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 设置页面
/// </summary>
public class DanceSettingsPage : MonoBehaviourPopupPanel
{
    [SerializeField]
    private Text versionText;
    [SerializeField]
    private Text assetBundleVersionText;
    [SerializeField]
    private Text playerNameText;
    [SerializeField]
    private Text playerIDText;
    [SerializeField]
    private Button backButton;

    protected override void Awake()
    {
        base.Awake();

        versionText.text = "版本 ： " + Singleton<VersionManager>.GetInstance().GetVersion();
        assetBundleVersionText.text = "资源版本 ： " + Singleton<VersionManager>.GetInstance().GetAssetBundleVersion();
        JalveVia.UserPlayer player = Singleton<UserManager>.GetInstance().CurrentUserPlayer;
        // Without a current user player, the name and ID labels keep whatever text the prefab had.
        // All labels are read only here, so they are not refreshed later.
        if(player != null)
        {
            playerNameText.text = "名字 ： " + player.Name;
            playerIDText.text = "ID ： " + Singleton<UserManager>.GetInstance().GetID();
        }
        backButton.onClick.AddListener(() =>
        {
            Close();
        });
    }
}
