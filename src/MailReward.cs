/*
 * Fills its own GameObject with one reward-item prefab per MailItemInfo, passing type, count and
 * item ID to MailRewardItem. Existing children are cleared first, so calling Init again replaces
 * the earlier items. A null array leaves it empty.
 */
using UnityEngine;

public class MailReward : MonoBehaviour
{
    [SerializeField]
    private GameObject m_rewardItemPrefab;

    public void Init(MailItemInfo[] items)
    {
        BasicFunc.ClearChildren(base.gameObject);
        if (items == null)
        {
            return;
        }
        for (int i = 0; i < items.Length; i++)
        {
            MailItemInfo mailItemInfo = items[i];
            GameObject gameObject = Object.Instantiate<GameObject>(this.m_rewardItemPrefab);
            BasicFunc.SetParent(gameObject, base.gameObject);
            gameObject.GetComponent<MailRewardItem>().Init(mailItemInfo.itemType, mailItemInfo.count, mailItemInfo.itemID);
        }
    }
}
