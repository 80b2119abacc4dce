/*
 * Runs configurable boosters. Init reads Priority and Count from the JSON arguments, stores the
 * events the booster answers to and an optional item ID, then passes the arguments to the
 * subclass's InitInternal. CheckEvent is called for each event. For a matching event it either
 * reports the booster's priority through its ref parameter, when WillTrigger says so, or calls
 * ExcuteOuter. ExcuteOuter runs the subclass's Excute and calls Consume on success. Consume lowers
 * the remaining charges, turns the booster off after the last one and announces the new count
 * under the item ID.
 */
using System;
using System.Collections.Generic;
using LitJson;
using JalveVia;
namespace TelbeLia
{
    public abstract class BoosterBase
    {
        /// <summary>
        /// Charges left. Consume never lowers a value of zero or below and never disables the
        /// booster for it.
        /// </summary>
        protected int m_triggerRemainCount;
        /// <summary>
        /// Replaced in Init by the caller's list itself, so later changes to that list change which
        /// events match.
        /// </summary>
        protected List<BuffTriggerEvent> m_triggerEvents = new List<BuffTriggerEvent>();
        protected int m_priority;
        /// <summary>
        /// Only Consume clears this, when the last charge is spent. Nothing shown sets it back.
        /// </summary>
        private bool m_canUse = true;
        private string m_itemID;
        protected BoosterBase() { }
        protected abstract bool Excute(object obj);
        protected virtual bool WillTrigger(object obj) { return false; }
        /// <summary>
        /// Call this before CheckEvent. If Priority or Count is missing, that field keeps its old
        /// value, which is 0 for a new booster. InitInternal runs last, so each subclass reads its
        /// own keys from the same JSON.
        /// </summary>
        public void Init(JsonData arguments, List<BuffTriggerEvent> events, string itemID=null)
        {
            m_triggerEvents = events;
            m_itemID = itemID;
            if (arguments.ContainsKey("Priority"))
            {
                m_priority = BasicFunc.readAsInt(arguments, "Priority", 0);
            }
            if (arguments.ContainsKey("Count"))
            {
                m_triggerRemainCount = BasicFunc.readAsInt(arguments, "Count", 0);
            }
            InitInternal(arguments);
        }
        public abstract void InitInternal(JsonData arguments);
        /// <summary>
        /// Returns true only if the booster is usable, the event is in its list, WillTrigger is
        /// false, Excute succeeds and charges are still above zero after Consume. When WillTrigger
        /// is true, Excute does not run and only the priority is written out.
        /// </summary>
        public bool CheckEvent(BuffTriggerEvent e, object obj,ref int priority)
        {
            //由于回合计算值时不使用Consume函数来消耗道具，故添加此标志位用以确保当道具用尽时不执行逻辑
            bool r = false;

            if (m_canUse)
            {
                if (m_triggerEvents.Contains(e))
                {
                    if (WillTrigger(obj))
                    {
                        priority = m_priority;
                    }
                    else
                    {
                        r = ExcuteOuter(obj);
                    }
                }

                // Checked after Consume. Using the last charge (1 to 0) therefore returns false
                // even though obj was already changed, and so does any booster whose count is zero
                // or below.
                if (m_triggerRemainCount <= 0)
                {
                    r = false;
                }
            }
            return r;
        }
        /// <summary>
        /// Example: a count of 3 drops to 2 and announces 2. A count of 1 drops to 0, disables the
        /// booster and announces 0. A count of 0 or less stays as it is and announces nothing.
        /// </summary>
        private void Consume()
        {
            if (m_triggerRemainCount <= 0)
            {
                m_canUse = true;
            }
            else if (m_triggerRemainCount == 1)
            {
                m_triggerRemainCount = 0;
                m_canUse = false;

                TriggerRemainCountChange(); //当道具一次性使用完时也要通知剩余计数
            }
            else
            {
                m_triggerRemainCount--;
                m_canUse = true;

                TriggerRemainCountChange();
            }

        }
        private void TriggerRemainCountChange()
        {
            // A booster set up without an item ID never announces its count.
            if (!string.IsNullOrEmpty(m_itemID))
            {
                Singleton<EventManager>.GetInstance().SendEvent(EventSignal.BoosterTriggered, new SimpleObject<string, int>(m_itemID, m_triggerRemainCount));
            }
        }
        /// <summary>
        /// Skips the event filter and the m_canUse check. Only a true result from Excute spends a
        /// charge.
        /// </summary>
        public bool ExcuteOuter(object obj)
        {
            bool r = Excute(obj);
            if (r)
            {
                Consume();
            }

            return r;
        }
    }
}
