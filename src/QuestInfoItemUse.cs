/*
 * Counts booster items the player uses, both from item-count change events and from stored
 * statistics.
 */
using JalveVia;

public class QuestInfoItemUse : QuestInfo
{
    protected override void RegisterEvents()
    {
        RegisterEvent(EventSignal.ItemCountChanged, OnItemUse);
    }

    private void OnItemUse(BaseObject obj)
    {
        var info = obj as SimpleObject<string, DataChangedObject<int>>;

        string itemID = info.val0;
        int changeValue = info.val1.changedVal;

        // Only decreases count as use: a change of -2 on a booster item adds 2 to progress.
        if (changeValue >= 0)
            return;

        ItemSetting itemSetting = Singleton<ItemManager>.GetInstance().GetItemSettingById(itemID);
        if (itemSetting == null)
        {
            UnityEngine.Debug.LogWarning("item [" + itemID + "] doesn't exist");
            return;
        }

        if (itemSetting.Type == ItemType.Booster)
            AddProcess(-changeValue);
    }

    public override void InitProcessByGameStatistic(GameStatisticPackage gameStatisticPackage)
    {
        // When loading, progress is taken from the touch game's item-use count.
        SubGameStatistic touchInfo = gameStatisticPackage.GetTouchInfo();
        InitProcess(touchInfo.itemUseCount);
    }
}
