/*
 * Loads shop catalogs and real-money item definitions from JSON, then starts purchases from them.
 * InitSettings builds one ShopSetting per shop key and resolves each good's cost by its Type: from
 * ItemManager, zero for Debug, from m_ExternalSettings for External, or from its own Cost JSON
 * otherwise. External prices come from m_ExternalSettings, so InitExternalSetting has to run
 * first. buyGoods lets only one purchase be pending in m_shopTask. Item purchases finish through
 * the RequestResponse callback; external ones go to OrderManager and finish when
 * onClearBuyExternalTask or onHandleBuyExternalTaskError is called.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using AlleRio;

namespace JalveVia{
    public class ShopManager : MonoBaseManager {

        /// <summary>
        /// These Type strings have the same values as ShopGoodsSetting's GOODS_TYPE_* constants,
        /// and both sets are compared against the "Type" field read from JSON.
        /// </summary>
        public const string SHOP_GOODS_TYPE_ITEM = "Item";
        public const string SHOP_GOODS_TYPE_EXTERNAL = "External";
        public const string SHOP_GOODS_TYPE_DEBUG = "Debug";

        /// <summary>
        /// Keyed by shop id taken from the JSON keys; InitSettings clears and refills it on every
        /// load.
        /// </summary>
        private Dictionary<string, ShopSetting> m_shopSettings = new Dictionary<string, ShopSetting>();
        /// <summary>
        /// Keyed by external id; InitSettings reads it to price External goods, and buyGoods needs
        /// an entry here to proceed.
        /// </summary>
        private Dictionary<string, ExternalItemSetting> m_ExternalSettings = new Dictionary<string, ExternalItemSetting>();

        /// <summary>
        /// Cache for getDefaultShopSettings; null means it has not been computed since the last
        /// InitSettings.
        /// </summary>
        private List<ShopSetting> m_defaultShops = null;

        /// <summary>
        /// The one pending purchase. While it is non-null, CheckCommonFail rejects new purchases
        /// with ERROR_TASK_BUSY.
        /// </summary>
        private ManagedTask<ShopResult> m_shopTask = null;

        public class ShopResult : BaseTaskResult {}

        public ShopManager() {}

        public void InitSettings(LitJson.JsonData jsonData)
        {
            // The cache is dropped first so default shops are recomputed from the new data on the
            // next request.
            m_defaultShops = null;
            m_shopSettings.Clear();

            LitJson.JsonData shops = BasicFunc.readJson(jsonData, "Shops");
            foreach (string id in shops.Keys)
            {
                LitJson.JsonData shop = BasicFunc.readJson(shops, id);
                ShopSetting data = new ShopSetting();
                data.ID = id;
                data.Name = BasicFunc.readAsString(shop, "Name");
                data.Desc = BasicFunc.readAsString(shop, "Desc");
                data.Privilege = BasicFunc.readAsString(shop, "Privilege");

                LitJson.JsonData items = BasicFunc.readJson(shop, "Items");
                // "Items" is read as an array, so goods keep the order they have in the JSON.
                for (int i = 0; i < items.Count; i++)
                {
                    LitJson.JsonData itemData = BasicFunc.readJson(items, i);
                    ShopGoodsSetting shopGood = new ShopGoodsSetting();
                    // A good without a "Type" is treated as an Item.
                    shopGood.Type = BasicFunc.readString(itemData, "Type", ShopManager.SHOP_GOODS_TYPE_ITEM);
                    shopGood.Name = BasicFunc.readString(itemData, "Name");
                    shopGood.DisplayName = BasicFunc.readString(itemData, "DisplayName");
                    shopGood.ItemID = BasicFunc.readString(itemData, "ID");
                    shopGood.PIC = BasicFunc.readString(itemData, "PIC");
                    shopGood.BG = BasicFunc.readString(itemData, "BG");

                    if (shopGood.Type == ShopManager.SHOP_GOODS_TYPE_ITEM) {
                        // An unknown ItemID gives a null item. In that case cost is never
                        // assigned, and buyGoods later fails this good as unknown.
                        ItemSetting item = Singleton<ItemManager>.GetInstance().GetItemSettingById(shopGood.ItemID);
                        shopGood.item = item;
                        // 单例可能会被创建
                        if (item != null) {
                            shopGood.cost = item.Cost;
                        }
                    } else if (shopGood.Type == ShopManager.SHOP_GOODS_TYPE_DEBUG) {
                        // Debug goods are priced at 0 in EXT_RMB, and their raw "DebugValue" JSON
                        // is kept unparsed in otherValues.
                        shopGood.cost = new CostData(CurrencyType.EXT_RMB, 0f);
                        shopGood.otherValues = BasicFunc.readJson(itemData, "DebugValue");
                    } else if (shopGood.Type == ShopManager.SHOP_GOODS_TYPE_EXTERNAL) {
                        // If InitExternalSetting has not loaded this id yet, the good still gets
                        // built, but its price falls back to 0.
                        ExternalItemSetting externalItem = GetExternalItem(shopGood.ItemID);
                        float price = 0f;
                        if (externalItem != null) {
                            price = externalItem.Price;
                        }
                        shopGood.cost = new CostData(CurrencyType.EXT_RMB, price);
                    }else {
                        // Any other Type reads an explicit "Cost" object here, yet buyGoods still
                        // rejects such goods as an unknown type.
                        shopGood.cost = new CostData(BasicFunc.readJson(itemData, "Cost"));
                    }

                    data.goods.Add(shopGood);
                }

                m_shopSettings[data.ID] = data;
            }
        }

        public void InitExternalSetting(LitJson.JsonData data)
        {
            // Only external definitions are replaced; goods already built by InitSettings keep the
            // prices they copied earlier.
            m_ExternalSettings.Clear();

            LitJson.JsonData items = BasicFunc.readJson(data, "Items");
            foreach(string externalID in items.Keys){
                LitJson.JsonData item = BasicFunc.readJson(items, externalID);
                ExternalItemSetting setting = new ExternalItemSetting();
                setting.ExternalID = externalID;
                setting.Name = BasicFunc.readAsString(item, "Name");
                setting.Desc = BasicFunc.readAsString(item, "Desc");
                setting.GoodsID = BasicFunc.readAsString(item, "GoodsID");
                // float.Parse throws on a missing or non-numeric price, which aborts loading the
                // remaining items. Parsing uses the invariant culture's decimal separator.
                setting.Price = float.Parse(BasicFunc.readAsString(item, "Price"), System.Globalization.CultureInfo.InvariantCulture);
                setting.Tag = BasicFunc.readAsString(item, "Tag");
                setting.containsData = BasicFunc.readJson(item, "Contains");

                // Each item is registered with the SDK manager by GoodsID, name and price before
                // it is stored. A failed Price parse above therefore skips registration for that
                // item and all later ones.
                GlobalBehaviour.ZenvaLorSDKManager.RegsiteExternalItem(setting.GoodsID, setting.Name, setting.Price);

                m_ExternalSettings[setting.ExternalID] = setting;
            }
        }

        /// <summary>
        /// Returns null for an id never loaded; callers treat null as an unknown item.
        /// </summary>
        public ExternalItemSetting GetExternalItem(string externalID){
            if(m_ExternalSettings.ContainsKey(externalID)){
                return m_ExternalSettings[externalID];
            }
            return null;
        }

        /// <summary>
        /// Returns null when no shop with this id was loaded.
        /// </summary>
        public ShopSetting getShopSetting(string id) {
            if (m_shopSettings.ContainsKey(id)) {
                return m_shopSettings[id];
            }
            return null;
        }

        /// <summary>
        /// Computed once per load as getShopSettings("", false). That keeps shops whose Privilege
        /// is empty or "ComingSoon". The cached list itself is returned, so a caller that changes
        /// it changes the cache.
        /// </summary>
        public List<ShopSetting> getDefaultShopSettings() {
            if (m_defaultShops == null) {
                m_defaultShops = getShopSettings(string.Empty, false);
            }

            return m_defaultShops;
        }

        /// <summary>
        /// A shop is kept on an exact Privilege match, or, unless withoutDefault is true, when its
        /// Privilege is empty or "ComingSoon". Example: "Debug" with false returns Debug shops plus
        /// default ones; with true it returns only Debug shops.
        /// </summary>
        public List<ShopSetting> getShopSettings(string privilege = "", bool withoutDefault = false) {
            List<ShopSetting> results = new List<ShopSetting>();
            foreach (KeyValuePair<string, ShopSetting> pair in m_shopSettings) {
                if (privilege == pair.Value.Privilege) {
                    results.Add(pair.Value);
                }
                else if (withoutDefault == false && 
                        (pair.Value.Privilege == string.Empty || pair.Value.Privilege == "ComingSoon")) {
                    results.Add(pair.Value);
                }
            }

            return results;
        }

        public List<ShopSetting> getShopSettings(string[] priviliges) {
            List<ShopSetting> results = new List<ShopSetting>();
            foreach (KeyValuePair<string, ShopSetting> pair in m_shopSettings) {
                // Exact matches only, with no default shops added; a null array yields an empty
                // list.
                if (priviliges != null && priviliges.Contains(pair.Value.Privilege)) {
                    results.Add(pair.Value);
                }
            }

            return results;
        }

        public ManagedTask<ShopResult> buyGoods(ShopGoodsSetting shopGoods) {
            // The current task goes through finishTask before the busy check in CheckCommonFail,
            // which then still refuses if m_shopTask is non-null.
            finishTask(ref m_shopTask, new ShopResult());

            ManagedTask<ShopResult> ret = CheckCommonFail(shopGoods);
            if(ret != null){ return ret; }

            // shopGoods is known to be non-null here because CheckCommonFail returned null.
            if (shopGoods.Type == SHOP_GOODS_TYPE_EXTERNAL) {
                ExternalItemSetting itemSetting = GetExternalItem(shopGoods.ItemID);
                if (itemSetting == null) {
                    return directFail(shopGoods, "未知物品 ID: " + shopGoods.ItemID);
                }
                m_shopTask = new ManagedTask<ShopResult>();
                return CheckAndBuyExternalItem(itemSetting);

            }
            else if (shopGoods.Type == SHOP_GOODS_TYPE_ITEM)
            {
                if (shopGoods.item != null)
                {
                    // If checkCost rejects the item's cost, the failure comes back with an empty
                    // message and handled set to true.
                    if (!checkCost(shopGoods.item.Cost, true))
                    {
                        return directFail(shopGoods, string.Empty, true);
                    }

                    m_shopTask = new ManagedTask<ShopResult>();
                    // Immediate items are sent as an item-use message; all others as an item-buy
                    // with count 1. Both replies complete the task through onBuyGoods_Item.
                    if (shopGoods.item.Type == ItemType.Immediate)
                    {
                        //购买-使用
                        string strMsg = MessageHelper.createItemUseObject(shopGoods.item.ItemID);
                        thb.RequestResponse(strMsg, onBuyGoods_Item);
                    }
                    else
                    {
                        string strMsg = MessageHelper.GetInstance().createItemBuyObject(shopGoods.item.ItemID, 1);
                        thb.RequestResponse(strMsg, onBuyGoods_Item);
                    }
                }else{
                    return directFail(shopGoods, "未知物品 ID: " + shopGoods.ItemID);
                }

            }
            else
            {
                return directFail(shopGoods, "未知商品类型：" + shopGoods.Type);
            }

            // The task returned is still pending and completes when the server reply reaches the
            // callback.
            return m_shopTask;
        }

        bool onBuyGoods_Debug(bool success, DebugManager.DebugResult result)
        {
            finishTask(ref m_shopTask, new ShopResult(), success, result.result);
            return true;
        }

        /// <summary>
        /// Completes the pending purchase with the server's success flag and reply JSON.
        /// </summary>
        bool onBuyGoods_Item(bool success, LitJson.JsonData result, LitJson.JsonData send)
        {
            finishTask(ref m_shopTask, new ShopResult(), success, result);
            return true;
        }

        /// <summary>
        /// Ends an external purchase and raises WaitingForIapOver, pairing with the WaitingForIap
        /// raised in CheckAndBuyExternalItem.
        /// </summary>
        public bool onClearBuyExternalTask(bool success, LitJson.JsonData result, LitJson.JsonData send)
        {
            finishTask(ref m_shopTask, new ShopResult(), success, result);
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.WaitingForIapOver, null, true);

            return true;
        }

        /// <summary>
        /// Failure counterpart: finishes the task with an empty result, also raises
        /// WaitingForIapOver, and returns false.
        /// </summary>
        public bool onHandleBuyExternalTaskError()
        {
            finishTask(ref m_shopTask, new ShopResult());
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.WaitingForIapOver, null, true);

            return false;
        }


        /// <summary>
        /// Returns null when the purchase may go ahead. The busy check comes first, so a null
        /// shopGoods while a task is pending reports busy.
        /// </summary>
        ManagedTask<ShopResult> CheckCommonFail(ShopGoodsSetting shopGoods)
        {
            if (m_shopTask != null) {
                return directFail(shopGoods, ERROR_TASK_BUSY);
            }

            if (shopGoods == null)
            {
                return directFail(shopGoods, "未知商品");
            }

            return null;
        }

        ManagedTask<ShopResult> CheckAndBuyExternalItem(ExternalItemSetting externalItem){
            // Raises WaitingForIap before the order request goes out; only the two handlers above
            // raise the matching WaitingForIapOver.
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.WaitingForIap, null, true);
            m_shopTask = new ManagedTask<ShopResult>();
            // Sends ExternalID as the item id and GoodsID as the goods id, always with a count of
            // 1.
            GlobalBehaviour.OrderManager.CheckAndApplyNewOrder(externalItem.ExternalID, externalItem.GoodsID, 1);

            return m_shopTask;
        }

        /// <summary>
        /// Wraps a fresh ShopResult for the base directFail overload; shopGoods itself is not used.
        /// </summary>
        ManagedTask<ShopResult> directFail(ShopGoodsSetting shopGoods, string err, bool handled = false)
        {
            ShopResult result = new ShopResult();
            return directFail(result, err, handled);
        }
     
    }

    /// <summary>
    /// containsData keeps the raw "Contains" JSON of an external item unparsed.
    /// </summary>
    public class ExternalItemSetting : DataObject{
        public string ExternalID;
        public string Name;
        public string Desc;
        public string GoodsID;
        public float Price;
        public string Tag;
        public LitJson.JsonData containsData;
    }


    public class ShopGoodsSetting : DataObject {
        public const string GOODS_TYPE_ITEM = "Item";
        public const string GOODS_TYPE_EXTERNAL = "External";
        public const string GOODS_TYPE_DEBUG = "Debug";

        public string Type;
        public string Name;
        public string DisplayName;
        public string BG;
        public string PIC;
        public string ItemID;
        public CostData cost;
        public LitJson.JsonData otherValues;
        public ItemSetting item;
    }

    /// <summary>
    /// Privilege drives getShopSettings: an empty string or "ComingSoon" marks a default shop, and
    /// any other value must be requested by name.
    /// </summary>
    public class ShopSetting : DataObject {
        public const string PRIVILIGE_DEBUG = "Debug";
        public const string PRIVILIGE_HIDDEN = "Hidden";

        public string ID = string.Empty;
        public string Privilege = string.Empty;
        public string Name = string.Empty;
        public string Desc = string.Empty;

        public List<ShopGoodsSetting> goods = new List<ShopGoodsSetting>();
    }
}
