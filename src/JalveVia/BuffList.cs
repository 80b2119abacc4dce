/*
 * List of buffs that keeps two newline-joined texts: each buff's description, and a
 * name-plus-percentage line per buff for the avatar UI. Both are rebuilt only by updateSummary,
 * which coalition also calls after it merges single-value buffs that share an ID.
 */
using System.Collections.Generic;
using System.Linq;

namespace JalveVia
{
	public class BuffList : List<BuffData> {
		public string Summary { get; private set; }
        public const string UI_AVATAR_EACH_BUFF = "{0}：<size=44><color=#A6CD38FF>+{1:P1}</color></size>";
	    public string SummaryForAvatarUI { get; private set; }

		public void updateSummary() {
			string sep = "\n";
			Summary = string.Join (sep, (from x in this select x.Desc).ToArray());
            // {1:P1} shows FirstValue as a percentage with one decimal, so 0.125 shows as 12.5
            // percent. Buffs with more than one value show 0.
            SummaryForAvatarUI = string.Join(sep, (from x in this select string.Format(UI_AVATAR_EACH_BUFF, x.Name, x.FirstValue())).ToArray());
		}

		public BuffData getBuffByID(string buffID) {
			for (int i = 0; i < this.Count; i++) {
				if (this[i].ID == buffID) {
					return this[i];
				}
			}
			return null;
		}

        /// <summary>
        /// Scratch collections shared by every BuffList and cleared at the start of each coalition
        /// call.
        /// </summary>
        private static Dictionary<string, BuffData> s_shrinkBuffDict = new Dictionary<string, BuffData>();
	    private static List<BuffData> s_shrinkBuffs = new List<BuffData>();

        public void coalition()
        {
            s_shrinkBuffDict.Clear();
            s_shrinkBuffs.Clear();
            foreach (var buff in this)
            {
                // Single-value buffs with the same ID collapse into one new buff whose values are
                // the per-key sums. All other buffs are kept unchanged and placed after the merged
                // ones.
                if (buff.OriginalValues.Count == 1)
                {
                    if (!s_shrinkBuffDict.ContainsKey(buff.ID))
                    {
                        s_shrinkBuffDict[buff.ID] = new BuffData(buff.setting);
                    }
                    foreach (var key in buff.OriginalValues.Keys)
                    {
                        var value = BasicFunc.readAsDouble(s_shrinkBuffDict[buff.ID].OriginalValues, key);
                        value += BasicFunc.readAsDouble(buff.OriginalValues, key);
                        s_shrinkBuffDict[buff.ID].OriginalValues[key] = value;
                    }
                }
                else
                {
                    s_shrinkBuffs.Add(buff);
                }
            }
            this.Clear();
            {
                foreach (var pair in s_shrinkBuffDict)
                {
                    this.Add(pair.Value);
                    // The merged buff's values changed after it was built, so its effective values
                    // and description are recomputed here.
                    pair.Value.updateValues();
                    pair.Value.updateDesc();
                }
                this.AddRange(s_shrinkBuffs);
                updateSummary();
            }
        }
    }
}
