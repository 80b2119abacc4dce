/* 玩家花费在单局游戏中使用道具的代币增减的 UI 部件 (Item) 的管理类
 * 恩，实际上并不一定只是花费，也可以是用来道具的券
 */

using UnityEngine;
using UnityEngine.UI;
using JalveVia;

namespace TelbeLia
{
public class CurrencyCostItem : MonoBehaviour
{
    [SerializeField] private Text valueText; //显示代币数的文本
    [HideInInspector] public float m_cost; //玩家总花费的代币数，其值受到购买道具而增减(负值表示增值)

    // 增减花费
    public bool ChangeValue(float add, CurrencyType type)
    {
        // Adds the signed change, then clamps at zero: a total of 30 given -50 becomes 0, not -20.
        m_cost += add;
        if (m_cost < 0)
            m_cost = 0;
        // Shown negated, so a total of 30 reads -30.
        valueText.text = (-m_cost).ToString();

        // Only the diamond display hides itself when its total is zero; the coin display stays
        // visible.
        if (type == CurrencyType.Diamond)
        {
            if (m_cost > 0)
            {
                this.gameObject.SetActive(true);
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }

        return true;
    }
}
}
