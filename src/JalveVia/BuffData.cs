/*
 * Pairs a BuffSetting, looked up by ID through BuffManager, with raw values read from JSON,
 * derives the effective values and renders a description from the setting's template. The
 * description is formatted from the effective values, so code that edits OriginalValues must call
 * updateValues and then updateDesc, in that order. readBuffs turns a JSON array into a BuffList
 * and refreshes its summary.
 */
using LitJson;
using System;
using StringLib;

namespace JalveVia
{
	public class BuffData {

		public BuffData (BuffSetting setting) {
			m_setting = setting;
			m_valuesJson = new JsonData ();
			m_originalValues = new JsonData ();
		}

		public BuffData(JsonData json) {
			string ID = BasicFunc.readAsString (json, "ID");
			JsonData originalValue = BasicFunc.readJson (json, "Values");
			m_originalValues = originalValue;

			m_setting = Singleton<BuffManager>.GetInstance ().GetBuffByID (ID);
			// With an unknown ID the constructor stops here, leaving the effective values and the
			// description null.
			if (m_setting == null) {
				UnityEngine.Debug.LogWarning ("invalid buff id [" + ID + "]");
				return;
			}
			updateValues ();
			updateDesc ();
		}
		

		public static BuffList readBuffs(JsonData data) {
			BuffList returnList = new BuffList ();
			if (data != null) {
				for (int i = 0; i < data.Count; i++) {
					returnList.Add (new BuffData (BasicFunc.readJson (data, i)));
				}
			}
			returnList.updateSummary ();
			return returnList;
		}

		/// <summary>
		/// Reuses the passed list when one is given, clearing it first. Null data yields an empty
		/// list with a refreshed summary.
		/// </summary>
		public static BuffList readBuffs(JsonData data, BuffList inout) {
			if (inout == null) {
				inout = new BuffList ();
			} else {
				inout.Clear ();
			}
			if (data != null) {
				for (int i = 0; i < data.Count; i++) {
					inout.Add (new BuffData (BasicFunc.readJson (data, i)));
				}
			}
			inout.updateSummary ();
			return inout;
		}

		//用原始数据中应当存在的值刷新Buff的值（忽略废键并补齐漏键）
		public void updateValues() {
			if (m_setting == null) {
				return;
			}
			if (m_valuesJson == null) {
				m_valuesJson = new JsonData ();
			}
			m_valuesJson.Clear();
			var filtered_value_json = m_originalValues;
			// Keys absent from the setting are dropped. For example, setting keys {A:1, B:null}
			// with original {A:5, C:2} give {A:5}: A comes from the original, B is skipped because
			// its default is null, and C is ignored.
			foreach (var k in m_setting.BuffValues.Keys) {
				if (filtered_value_json.ContainsKey (k)) {
					m_valuesJson [k] = filtered_value_json [k];
				} else if (m_setting.BuffValues[k] != null) {
					m_valuesJson [k] = m_setting.BuffValues [k];
				}
			}
		}

		/// <summary>
		/// Evaluator handed to NamedFormat. A placeholder naming a key present in the values is
		/// formatted as a double with the given format. Anything else comes back as the trimmed
		/// name.
		/// </summary>
		static string _evalFunc(string expression, object o, string format) {
			expression = expression.Trim ();
			format = format.Trim ();
			JsonData data = o as JsonData;
			if (data == null) {
				return expression;
			}
			if (data.ContainsKey (expression)) {
				return String.Format ("{0:"+format+"}", BasicFunc.readAsDouble(data, expression));
			}
			return expression;
		}

		public string Name {
			get {
				return m_setting.BuffName;
			}
		}

		public string ID {
			get {
				return m_setting.BuffID;
			}
		}

		public void updateDesc() {
			string desc = m_setting.Desc;
			m_desc = StringLib.StringFormat.NamedFormat(desc, m_valuesJson, _evalFunc);
		}

		public string Desc {
			get {
				return m_desc;
			}
		}

		public JsonData ValuesJson {
			get {
				return m_valuesJson;
			}
		}

		public JsonData OriginalValues {
			get {
				return m_originalValues;
			}
		}

        public BuffSetting setting
        {
            get { return m_setting; }
        }

	    public double FirstValue()
	    {
	        // Only a buff with exactly one original value has a first value; otherwise the result
	        // is 0.
	        if (OriginalValues.Count == 1)
	        {
	            foreach (string key in OriginalValues.Keys)
	            {
	                return BasicFunc.readAsDouble(OriginalValues, key);
	            }
	        }
	        return 0;
	    }

        private BuffSetting m_setting;
		private JsonData m_valuesJson;
		private JsonData m_originalValues;
		private string m_desc;
	}
}
