/*
 * Parses one avatar's configuration JSON into plain fields. These are id, name, alias and quality,
 * plus three rank entries each with an optional skill, the unlock cost, a level table indexed by
 * level, and skins keyed by SkinID. AvatarManager builds one instance per configured avatar, and
 * AvatarHelper uses AvatarAlias to build resource paths. getRankUpCost reads the rank table by
 * index.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace JalveVia
{
    public class AvatarSetting
    {
        public int AvatarID;
        public string AvatarName;
        /// <summary>
        /// Resource paths are built from this value, so it must match the asset file names.
        /// </summary>
        public string AvatarAlias;
        public QualityEnum Quality;
        public CostData UnlockRequirement;

        public class SkillSetting
        {
            public string Name;
            public string Description;
            public BuffList Buffs;
        }

        public class RankSetting
        {
            public CostData UnlockPrice;
            /// <summary>
            /// The default of 20 is kept only when the rank data is null. Otherwise a missing
            /// "MaxLevel" reads as 0.
            /// </summary>
            public int MaxLevel = 20;
            public SkillSetting skill;

            public RankSetting(JsonData data)
            {
                // For null data, UnlockPrice stays null and MaxLevel stays 20.
                if (data == null)
                    return;

                MaxLevel = BasicFunc.readAsInt(data, "MaxLevel", 0);
                UnlockPrice = new CostData(BasicFunc.readJson(data, "RankUpRequirement"));
            }
        }

        // Ranks: Rank1,2,3
        public List<RankSetting> Ranks = new List<RankSetting>();

        public class LevelData
        {
            /// <summary>
            /// Used for level 0, which has no level-up cost and an empty buff list.
            /// </summary>
            public LevelData()
            {
                Buffs = new BuffList();
            }

            public LevelData(JsonData data)
            {
                var costData = BasicFunc.readJson(data, "LevelUpRequirement");
                // LevelUpCost stays null when the entry has no "LevelUpRequirement".
                if (costData != null)
                    LevelUpCost = new CostData(costData);
                Buffs = BuffData.readBuffs(BasicFunc.readJson(data, "Buffs"), Buffs);
            }

            public BuffList Buffs { get; private set; }
            public CostData LevelUpCost;
        }

        // avatar level:0,1,2,3
        public List<LevelData> Levels = new List<LevelData>();

        // avatar skins
        public Dictionary<int, SkinSetting> Skins = new Dictionary<int, SkinSetting>();

        public class SkinSetting
        {
            public int SkinID { get; private set; }
            public string SkinName { get; private set; }
            public CostData SkinCost { get; private set; }
            public BuffList Effects { get; private set; }

            public SkinSetting(JsonData data)
            {
                SkinID = (int)data["SkinID"];
                SkinName = data["SkinName"].ToString();
                SkinCost = new CostData(BasicFunc.readJson(data, "UnlockRequirement"));
                Effects = BuffData.readBuffs(data["Buffs"]);
            }
        }

        public AvatarSetting(JsonData data)
        {
            AvatarID = BasicFunc.readAsInt(data, "AvatarID", 0);
            AvatarName = BasicFunc.readAsString(data, "AvatarName", string.Empty);
            AvatarAlias = BasicFunc.readAsString(data, "Alias", string.Empty);

            // fix config error
            if (AvatarAlias == "sexygril")
            {
                AvatarAlias = "sexygirl";
            }

            string quality = BasicFunc.readAsString(data, "Quality", string.Empty);
            // A missing or unknown quality letter falls back to C. For example, "SS" maps to SS,
            // and "D" or "" maps to C.
            switch (quality)
            {
                case "C":
                    Quality = QualityEnum.C;
                    break;
                case "B":
                   Quality = QualityEnum.B;
                    break;
                case "A":
                   Quality = QualityEnum.A;
                    break;
                case "S":
                    Quality = QualityEnum.S;
                    break;
                case "SS":
                    Quality = QualityEnum.SS;
                    break;
                case "SSS":
                    Quality = QualityEnum.SSS;
                    break;
                default:
                    Quality = QualityEnum.C;
                    break;
            }

            // Ranks always has exactly three entries. Index 0 holds config rank "1" and index 2
            // holds rank "3".
            Ranks.Clear();
            var jsonRanks = BasicFunc.readJson(data, "Ranks");
            Ranks.Add(new RankSetting(BasicFunc.readJson(jsonRanks, "1")));
            Ranks.Add(new RankSetting(BasicFunc.readJson(jsonRanks, "2")));
            Ranks.Add(new RankSetting(BasicFunc.readJson(jsonRanks, "3")));

            var jsonSkills = BasicFunc.readJson(data, "Skills");
            if (jsonSkills != null)
            {
                // Skill i goes to Ranks[i], so "Skills" may have at most three entries.
                for (int i = 0; i < jsonSkills.Count; i++)
                {
                    SkillSetting skill = new SkillSetting();
                    skill.Name = BasicFunc.readAsString(jsonSkills[i], "SkillID", string.Empty);
                    skill.Description = BasicFunc.readAsString(jsonSkills[i], "Description", string.Empty);
                    skill.Buffs = BuffData.readBuffs(BasicFunc.readJson(jsonSkills[i], "Buffs"));
                    Ranks[i].skill = skill;
                }
            }
            UnlockRequirement = new CostData(data["UnlockRequirement"]);

            Levels.Clear();
            // Entry 0 is a default level. A "0" key in the config replaces it.
            Levels.Add(new LevelData());
            foreach (var key in BasicFunc.readJson(data, "Levels").Keys)
            {
                int index = Int32.Parse(key);
                if (index >= Levels.Count)
                {
                    // Gaps are filled with null entries. For example, with Count 1 and key "3",
                    // three nulls are added, giving Count 4. Levels[3] is then set, and slots 1
                    // and 2 stay null until their own keys are read.
                    Levels.AddRange(new LevelData[index - Levels.Count + 1]);
                }
                Levels[index] = new LevelData(data["Levels"][key]);
            }

            JsonData jsonSkins = data["Skins"];
            for (int i = 0; i < jsonSkins.Count; i++)
            {
                var jsonSkin = jsonSkins[i];
                SkinSetting skin = new SkinSetting(jsonSkin);
                // Skins are keyed by SkinID, and a duplicate id overwrites the earlier skin.
                Skins[skin.SkinID] = skin;
            }
        }

        public CostData getRankUpCost(int curRank)
        {
            // Indexed by the current rank. For example, curRank 0 returns config rank "1"'s
            // RankUpRequirement. Values outside 0..2 return null.
            if (curRank >= 0 && curRank < Ranks.Count)
                return Ranks[curRank].UnlockPrice;
            return null;
        }
    }
}
