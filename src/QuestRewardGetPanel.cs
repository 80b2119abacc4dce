/*
 * Popup listing received items. SendArg clears the container, clones a hidden template row for
 * each item with a nonzero amount, then pops the container in by scaling it from 0 to 1 after a
 * 0.2 delay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestRewardGetPanel : MonoBehaviourPopupPanel
{
    [SerializeField]
    private Button backButton;
    [SerializeField]
    private GameObject itemPrefab;
    [SerializeField]
    private GameObject itemContainer;
    protected override void Awake()
    {
        base.Awake();
        backButton.onClick.AddListener(Close);
        // The template is hidden, and each clone is activated explicitly in SendArg.
        itemPrefab.SetActive(false);
    }
    override public void SendArg(BaseObject obj)
    {
        try
        {
            List<SimpleItemInfo> itemInfos = (obj as SimpleObject<List<SimpleItemInfo>>).val;
            BasicFunc.ClearChildren(itemContainer);
            for (int i = 0; i < itemInfos.Count; i++)
            {
                int amount = itemInfos[i].amount;
                // Zero amounts are skipped, so a list of only zero amounts leaves the container
                // empty but still runs the animation.
                if (amount == 0)
                    continue;
                GameObject go = GameObject.Instantiate(itemPrefab);
                go.SetActive(true);
                Image img = go.GetComponentInChildren<Image>();
                Text tx = go.GetComponentInChildren<Text>();
                BasicFunc.LoadImage(img, itemInfos[i].GetIconPath(), false);
                tx.text = amount.ToString();
                BasicFunc.SetParent(go, itemContainer);
            }
            BasicFunc.SetScale(itemContainer, 0);
            AnimationManager.AddAnimation<JDAnimationDelay>(itemContainer, 0.2f, (ba) =>
            {
                AnimationManager.AddAnimation<JDAnimationScaleTo>(itemContainer, 0.2f).SetData(1f);
            });
        }
        catch(System.NullReferenceException e)
        {
            // A wrong argument type or a template without a Text ends here and is only logged;
            // rows added before the error stay.
            Debug.LogException(e);
        }
    }
}
