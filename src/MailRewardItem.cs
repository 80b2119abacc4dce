/*
 * Shows one reward: the count as text and an icon chosen from the item type.
 */
using UnityEngine;
using UnityEngine.UI;

public class MailRewardItem : MonoBehaviour
{
    [SerializeField]
    private Image m_iconBg;

    [SerializeField]
    private Image m_icon;

    [SerializeField]
    private Text m_count;

    public void Init(string itemType, int count, string itemID = "")
    {
        m_count.text = count.ToString();
        string path = string.Empty;
        // Coin, Diamond and Energy use mail icons 1, 2 and 3, while Booster looks its icon up by
        // itemID. Any other type keeps the initial empty path.
        switch (itemType)
        {
        case "Coin":
            path = AssetBundleLinkObject.GetInstance().GetMailIcon(1);
            break;
        case "Diamond":
            path = AssetBundleLinkObject.GetInstance().GetMailIcon(2);
            break;
        case "Energy":
            path = AssetBundleLinkObject.GetInstance().GetMailIcon(3);
            break;
        case "Booster":
            path = AssetBundleLinkObject.GetInstance().GetBoosterIcon(itemID);
            break;
        }
        BasicFunc.LoadImage(this.m_icon, path, false);
    }
}
