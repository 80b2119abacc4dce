/*
 * Parses one buff definition from JSON. Name, description and function ID default to empty
 * strings, Values is kept as raw JSON, and each integer in the Triggers array is cast to a
 * BuffTriggerEvent in order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JalveVia{
    public class BuffSetting
    {
        public string BuffID;
        public string BuffName;
        public string Desc;
        public string FunctionID;
        public LitJson.JsonData BuffValues;

        public List<BuffTriggerEvent> TriggerEvents = new List<BuffTriggerEvent>();

        public BuffSetting(string key, LitJson.JsonData js)
        {
            BuffID = key;
            BuffName = BasicFunc.readAsString(js, "Name", "");
            Desc = BasicFunc.readAsString(js, "Desc", "");
            FunctionID = BasicFunc.readAsString(js, "FunctionID", "");
            BuffValues = js["Values"];
            // Triggers must be present as an array; its integers become enum values without any
            // range check.
            for (int i = 0; i < js["Triggers"].Count; i++)
            {
                TriggerEvents.Add((BuffTriggerEvent)BasicFunc.readAsInt(js["Triggers"], i));
            }
        }

    }
}
