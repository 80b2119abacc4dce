/*
 * Holds buff definitions keyed by ID, built from the Buffs object of a JSON config. Init clears
 * the table and creates one BuffSetting for each key, with that key as the buff's ID, so calling
 * it again replaces the previous set. GetBuffByID returns null for an unknown ID rather than
 * throwing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace JalveVia
{
    public class BuffManager : Singleton<BuffManager>
    {
        private Dictionary<string, BuffSetting> m_buffList = new Dictionary<string, BuffSetting>();

        public BuffManager() { }

        public void Init(LitJson.JsonData js)
        {
            m_buffList.Clear();
            LitJson.JsonData BuffJs = js["Buffs"];
            string[] keys = new string[BuffJs.Keys.Count];
            BuffJs.Keys.CopyTo(keys, 0);
            for (int i = 0; i < keys.Length; i++)
            {
                BuffSetting buff = new BuffSetting(keys[i], BuffJs[keys[i]]);
                // Add throws if two entries produce the same ID, which would stop Init partway
                // through with only the earlier buffs stored.
                m_buffList.Add(buff.BuffID, buff);
            }
        }

        /// <summary>
        /// 根据ID获取Buff
        /// </summary>
        /// <param name="buffID"></param>
        /// <returns></returns>
        public BuffSetting GetBuffByID(string buffID)
        {
            if (m_buffList.ContainsKey(buffID))
            {
                return m_buffList[buffID];
            }
            return null;
        }

        public const string AVATAR_BUFF_HP = "Buff_Hp_Addition";
        public const string AVATAR_BUFF_SCORE = "Buff_Score_Addition";
        public const string BUFF_MISS_TO_OK = "Buff_Miss_To_OK";
        public const string BUFF_MISS_REMOVE = "Buff_Miss_Remove";
    }
}
