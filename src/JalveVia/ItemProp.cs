/*
 * Loads item definitions from JSON into a table keyed by item ID. Init clears the table and builds
 * one ItemSetting for each key under "Items", using the key as ItemID. Each ItemSetting reads a
 * name, a description, a type that defaults to 0, an optional price and the raw buff entries.
 * GetItemInfoByChangedData separately turns a change payload into item/count pairs.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace JalveVia
{
    public class ItemSetting
    {
        public string ItemID;
        public string ItemName;
        public string Desc; //物品描述,道具品文本使用
        public ItemType Type; //物品类型,0:jc系统外，1:jc道具，2：jc服饰、表情包
        public CostData Cost;

        public List<JsonData> BuffValues = new List<JsonData>();
        public ItemSetting(string key, JsonData js)
        {
            ItemID = key;
            ItemName = BasicFunc.readAsString(js, "Name", string.Empty);
            Desc = BasicFunc.readAsString(js, "Desc", string.Empty);
            Type = (ItemType)BasicFunc.readAsInt(js, "Type", 0);
            // Cost stays null when "Price" is absent or null.
            if (js.ContainsKey("Price") && js["Price"] != null)
            {
                Cost = new CostData(js["Price"]);
            }
            BuffValues.Clear();
            if (js.ContainsKey("Buffs"))
            {
                for (int i = 0; i < js["Buffs"].Count; i++)
                {
                    // Buff entries are kept as raw JSON for later interpretation.
                    BuffValues.Add(js["Buffs"][i]);
                }
            }
        }
    }

    public class ItemManager : Singleton<ItemManager>
    {
        Dictionary<string, ItemSetting> m_itemList = new Dictionary<string, ItemSetting>();

        public ItemManager()
        {
        }

        public void Init(JsonData js)
        {
            m_itemList.Clear();
            JsonData jd = js["Items"];
            string[] itemTypes = new string[jd.Keys.Count];
            jd.Keys.CopyTo(itemTypes, 0);
            for (int i = 0; i < itemTypes.Length; i++)
            {
                ItemSetting setting = new ItemSetting(itemTypes[i], jd[itemTypes[i]]);
                m_itemList.Add(setting.ItemID, setting);
            }
        }

        public Dictionary<string, ItemSetting> GetAllItems()
        {
            // Returns the live table, so changes made by callers alter the manager's state.
            return m_itemList;
        }

        public Dictionary<string, ItemSetting> GetItemsByType(ItemType type)
        {
            // A new dictionary is built on each call.
            Dictionary<string, ItemSetting> m_items = new Dictionary<string, ItemSetting>();
            foreach (var item in m_itemList)
            {
                if (item.Value.Type == type)
                {
                    m_items.Add(item.Value.ItemID, item.Value);
                }
            }
            return m_items;
        }

        public ItemSetting GetItemSettingById(string itemId)
        {
            if (m_itemList.ContainsKey(itemId))
            {
                return m_itemList[itemId];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reads a single "Item" object and an "Items" entry, and both may appear, appended in that
        /// order. "Items" may be an object mapping ID to count or an array of objects with itemID
        /// and count. Example: {"Items":{"a":2}} gives one entry ("a", 2). Missing fields default
        /// to an empty ID and a count of 0.
        /// </summary>
        public static List<ItemCountInfo> GetItemInfoByChangedData(JsonData dat)
        {
            var data = new List<ItemCountInfo>();
            if (dat.Keys.Contains("Item"))
            {
                var item = dat["Item"];
                data.Add(new ItemCountInfo(BasicFunc.readAsString(item, "itemID", string.Empty), BasicFunc.readAsInt(item, "count", 0)));
            }
            if (dat.Keys.Contains("Items"))
            {
                var items = dat["Items"];
                if (items.IsObject)
                {
                    foreach (var item in items.Keys)
                    {
                        data.Add(new ItemCountInfo(item, BasicFunc.readAsInt(items, item, 0)));
                    }
                }
                else if (items.IsArray)
                {
                    for (var i = 0; i < items.Count; i ++)
                    {
                        var item = BasicFunc.readJson(items, i);
                        data.Add(new ItemCountInfo(BasicFunc.readAsString(item, "itemID", string.Empty), BasicFunc.readAsInt(item, "count", 0)));
                    }
                }
            }
            return data;
        }
    }
}
