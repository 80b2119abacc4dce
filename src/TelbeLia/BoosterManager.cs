/*
 * Holds the buff effects equipped for a play session, built from booster items and from the
 * current avatar's buffs, and runs them on game events. Each buff ID is looked up in BuffManager,
 * and its FunctionID names a BoosterImp class that is created by reflection. The new instance is
 * initialised with the buff's JSON values and trigger events. Counts from the miss-conversion
 * buffs are summed separately for each source. ClearEquipItems resets all of this, and Awake reads
 * the booster items from ItemManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using JalveVia;

namespace TelbeLia
{
	public class BoosterManager: MonoBehaviour
	{
        public const string MissRemoveBooster0 = "Item_Booster_02";
        public const string MissRemoveBooster1 = "Item_Booster_03";

        public enum BuffSourceType
        {
			Avatar,
			Booster
		}
		/// <summary>
		/// Effect instances in the order they were added; TriggerEvent scans them in this order.
		/// </summary>
		private List<BoosterBase> m_equipBuffs = new List<BoosterBase>();
		/// <summary>
		/// Item IDs of added boosters, one per AddItemBuffs call, duplicates included.
		/// </summary>
		private List<string> m_equipBoosters = new List<string>();
        private Dictionary<string, ItemSetting> m_boosterPool;

        
		private static BoosterManager instance;
        private int m_missChangeCountAvatar;
		public int MissChangeCountAvatar
		{
			get{ return m_missChangeCountAvatar; }
		}
        private int m_missChangeCountBooster;
		public int MissChangeCountBooster
		{
			get{ return m_missChangeCountBooster; }
		}
        public List<string> EquipBoosters
        {
            get { return m_equipBoosters; }
        }

		// Use this for initialization
        void Awake()
        {
            instance = this;
            InitBoosterPool();
        }

		public static BoosterManager GetInstance()
		{
			return instance;
		}

        public Dictionary<string, ItemSetting> BoosterPool
        {
            get { return m_boosterPool; }
        }

        private void InitBoosterPool()
        {
			m_boosterPool = ItemManager.GetInstance().GetItemsByType(ItemType.Booster);
		}

		public void ClearEquipItems(){
			m_equipBuffs.Clear();
			m_equipBoosters.Clear();
            m_missChangeCountAvatar = 0;
            m_missChangeCountBooster = 0;
		}

        /// <summary>
        /// Records the item, then adds one effect for each entry in its BuffValues. Each entry
        /// supplies an "ID" and a "Values" object.
        /// </summary>
        public void AddItemBuffs(ItemSetting item)
        {
            m_equipBoosters.Add(item.ItemID);
            List<JsonData> buffValues = item.BuffValues;
            for (int i = 0; i < buffValues.Count; i++)
            {
                JsonData bufferData = buffValues[i];
                string BufferID = BasicFunc.readAsString(bufferData, "ID");
                JsonData values = BasicFunc.readJson(bufferData, "Values");
				AddBuffInternal(BufferID, values, BuffSourceType.Booster, item.ItemID);
            }
        }

		public void AddAvatarBuffs()
		{
			PlayerAvatar avatar = UserManager.GetInstance().CurrentUserPlayer.CurrentAvatar;
			BuffList buffList = avatar.CurrentBuffs;
			// An avatar without buffs adds nothing.
			if (buffList == null)
			{
				return;
			}
			for (int i = 0; i < buffList.Count; i++)
			{
				AddBuffInternal(buffList[i].ID, buffList[i].ValuesJson, BuffSourceType.Avatar);
			}
		}

        private void AddBuffInternal(string buffID, JsonData values, BuffSourceType type, string itemID = null)
		{
			BuffSetting buffSetting = BuffManager.GetInstance().GetBuffByID(buffID);
			// Unknown buff IDs are skipped silently.
			if (buffSetting == null)
			{
				return;
			}
			object obj;
			string functionID = buffSetting.FunctionID;
			try
			{
				// Type.GetType returns null when there is no class "TelbeLia.BoosterImp" +
				// FunctionID. CreateInstance then throws, and the catch turns that into the skip.
				obj = Activator.CreateInstance(GetBoosterImpClassType(functionID));
			}
			catch
			{
				Debug.LogError("has not implemented item " + functionID);
				return;
			}
			BoosterBase boosterBase = (BoosterBase)obj;
			boosterBase.Init(values, buffSetting.TriggerEvents, itemID);
            // For the two miss-conversion buffs, the "Count" value is added to the total for the
            // buff's source. Two avatar buffs with counts 2 and 3 give MissChangeCountAvatar 5.
            if (string.Equals(buffID, "Buff_Miss_Remove") || string.Equals(buffID, "Buff_Miss_To_OK"))
            {
                int missCount = BasicFunc.readAsInt(values, "Count");
                switch (type)
                {
                    case BuffSourceType.Avatar:
                        m_missChangeCountAvatar += missCount;
                        break;
                    case BuffSourceType.Booster:
                        m_missChangeCountBooster += missCount;
                        break;
                }
            }
			// Only effects that were created successfully are kept.
			m_equipBuffs.Add(boosterBase);
        }

		/// <summary>
		/// Repeats passes over all effects until a pass changes nothing. In each pass, every effect
		/// checks the event, reports whether it changed a value, and may report a positive inner
		/// level. The effect with the lowest positive level then runs ExcuteOuter on obj, which
		/// counts as a change; on ties the first such effect wins. With levels 0, 3 and 1, the
		/// third effect runs.
		/// </summary>
		public void TriggerEvent(BuffTriggerEvent e, object obj)
		{
            bool valueChanged;
            do
            {
                valueChanged = false;
                int innerMax = int.MaxValue;
                int innerIndex = -1;
                for (int i = 0; i < m_equipBuffs.Count; i++)
                {
                    int innerLevel = 0;
                    bool result = m_equipBuffs[i].CheckEvent(e, obj, ref innerLevel);
                    if (result)
                    {
                        valueChanged = true;
                    }
                    if (innerLevel > 0 && innerLevel < innerMax)
                    {
                        innerIndex = i;
                        innerMax = innerLevel;
                    }
                }
                if (innerIndex >= 0)
                {
                    m_equipBuffs[innerIndex].ExcuteOuter(obj);
                    valueChanged = true;
                }
            } while (valueChanged);
		}

		/// <summary>
		/// Builds "TelbeLia.BoosterImp" plus the ID, so FunctionID "PerfectAddition" resolves to
		/// BoosterImpPerfectAddition.
		/// </summary>
		private Type GetBoosterImpClassType(string itemId)
		{
			return Type.GetType(string.Format("TelbeLia.BoosterImp{0}", itemId));
		}
	}
}
