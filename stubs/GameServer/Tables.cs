// Part of the stand-in of the game's server (stubs/GameServer): it stands in for the game's real
// server, which is not part of this project.
//
// The client's data tables (src/Resources/Table), read so that replies use the same ids: TSV text,
// a header row of column names, then one row a line with the key in column 0 (see the top comment
// of src/GLib/GUtTable.cs); GameSetting holds lines of "Key",<JSON value>. A missing table reads as
// a table without rows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// One table: its column names and rows, looked up by the key in column 0.
    /// </summary>
    public sealed class Table
    {
        private readonly List<string> m_Columns = new List<string>();
        private readonly List<string[]> m_Rows = new List<string[]>();
        private readonly Dictionary<int, string[]> m_ByKey = new Dictionary<int, string[]>();

        public List<string[]> Rows
        {
            get { return m_Rows; }
        }

        public static Table Load(string folder, string name)
        {
            Table table = new Table();
            string path = Path.Combine(folder, name + ".txt");
            if (!File.Exists(path))
            {
                return table;
            }
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.TrimEnd('\r');
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                string[] cells = line.Split('\t');
                if (table.m_Columns.Count == 0)
                {
                    for (int i = 0; i < cells.Length; i++)
                    {
                        table.m_Columns.Add(_Normalize(cells[i]));
                    }
                    continue;
                }
                table.m_Rows.Add(cells);
                int key;
                if (int.TryParse(cells[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out key) && !table.m_ByKey.ContainsKey(key))
                {
                    table.m_ByKey.Add(key, cells);
                }
            }
            return table;
        }

        /// <summary>
        /// "m_SalePrice", "Sale_Price" and "saleprice" name the same column.
        /// </summary>
        private static string _Normalize(string name)
        {
            string text = name.Trim().ToLowerInvariant();
            if (text.StartsWith("m_"))
            {
                text = text.Substring(2);
            }
            return text.Replace("_", string.Empty).Replace(" ", string.Empty);
        }

        /// <summary>
        /// The index of the column so named; else fallback, the index the client reads it at.
        /// </summary>
        public int Column(string name, int fallback)
        {
            int index = m_Columns.IndexOf(_Normalize(name));
            return index >= 0 ? index : fallback;
        }

        public string[] Row(int key)
        {
            string[] row;
            return m_ByKey.TryGetValue(key, out row) ? row : null;
        }

        public bool Has(int key)
        {
            return m_ByKey.ContainsKey(key);
        }

        /// <summary>
        /// True when the key is in the table, or when the table has no rows (not written yet).
        /// </summary>
        public bool Known(int key)
        {
            return m_ByKey.Count == 0 || m_ByKey.ContainsKey(key);
        }

        public List<int> Keys()
        {
            return new List<int>(m_ByKey.Keys);
        }

        public int Int(string[] row, string column, int fallback, int def)
        {
            return Cell(row, Column(column, fallback), def);
        }

        /// <summary>
        /// The cell of the keyed row and named column as an int, or def.
        /// </summary>
        public int Value(int key, string column, int fallback, int def)
        {
            return Cell(Row(key), Column(column, fallback), def);
        }

        public static int Cell(string[] row, int column, int def)
        {
            if (row == null || column < 0 || column >= row.Length)
            {
                return def;
            }
            int value;
            if (int.TryParse(row[column], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            double number;
            if (double.TryParse(row[column], NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return (int)number;
            }
            return def;
        }
    }

    /// <summary>
    /// The tables the server reads, and GameSetting.
    /// </summary>
    public sealed class GameData
    {
        public readonly Table CardData;
        public readonly Table CardLevelData;
        public readonly Table PlayerLevelData;
        public readonly Table Level;
        public readonly Table Round;
        public readonly Table CardDrop;
        public readonly Table Skill;
        public readonly Table ReikiUpgrade;
        public readonly Table Composite;
        public readonly Table CardGoldPrice;
        public readonly Table CardSurpass;
        public readonly Table SurpassGroup;
        public readonly Table ReikiCharge;
        public readonly Table OnlineGift;
        public readonly Table Activity;
        public readonly Table PrepaidEvent;
        public readonly Table PrepaidReward;
        /// <summary>
        /// The Activity table as text: activity/getEvents sends it to the client.
        /// </summary>
        public readonly string ActivityText = string.Empty;
        private readonly Dictionary<string, JsonNode> m_Settings = new Dictionary<string, JsonNode>();

        public GameData(string folder)
        {
            CardData = Table.Load(folder, "CardData");
            CardLevelData = Table.Load(folder, "CardLevelData");
            PlayerLevelData = Table.Load(folder, "PlayerLevelData");
            Level = Table.Load(folder, "Level");
            Round = Table.Load(folder, "Round");
            CardDrop = Table.Load(folder, "CardDrop");
            Skill = Table.Load(folder, "Skill");
            ReikiUpgrade = Table.Load(folder, "ReikiUpgrade");
            Composite = Table.Load(folder, "Composite");
            CardGoldPrice = Table.Load(folder, "CardGoldPrice");
            CardSurpass = Table.Load(folder, "CardSurpass");
            SurpassGroup = Table.Load(folder, "SurpassGroup");
            ReikiCharge = Table.Load(folder, "ReikiCharge");
            OnlineGift = Table.Load(folder, "OnlineGift");
            Activity = Table.Load(folder, "Activity");
            PrepaidEvent = Table.Load(folder, "PrepaidEvent");
            PrepaidReward = Table.Load(folder, "PrepaidReward");
            if (File.Exists(Path.Combine(folder, "Activity.txt")))
            {
                ActivityText = File.ReadAllText(Path.Combine(folder, "Activity.txt"));
            }
            _LoadSettings(Path.Combine(folder, "GameSetting.txt"));
        }

        private void _LoadSettings(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.TrimEnd('\r');
                if (line.Length == 0 || line[0] != '"')
                {
                    continue;
                }
                string[] parts = line.Split(new char[] { ',' }, 2);
                if (parts.Length < 2)
                {
                    continue;
                }
                string key = parts[0].Trim(',', '"');
                string text = parts[1].Trim(',');
                JsonNode value;
                try
                {
                    value = JsonNode.Parse(text);
                }
                catch (Exception)
                {
                    value = JsonValue.Create(text.Trim('"'));
                }
                m_Settings[key] = value;
            }
        }

        /// <summary>
        /// A GameSetting value, or null.
        /// </summary>
        public JsonNode Setting(string key)
        {
            JsonNode value;
            return m_Settings.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// A number of GameSetting (the value itself, or a field of it), or def.
        /// </summary>
        public int SettingInt(string key, string field, int def)
        {
            JsonNode node = Setting(key);
            if (node != null && field != null)
            {
                node = node is JsonObject ? node[field] : null;
            }
            return Wire.ToInt(node, def);
        }

        // Card data, in the order CardInfo.Serialize reads the columns.

        public bool IsCard(int infoID)
        {
            return CardData.Has(infoID);
        }

        public int CardInt(int infoID, string column, int fallback)
        {
            return CardData.Value(infoID, column, fallback, 0);
        }

        public List<int> CardIDs()
        {
            return CardData.Keys();
        }

        /// <summary>
        /// Exp a card of this exp type needs at this level to reach the next (CardLevelDataTable:
        /// row = level, cell = exp type); 0 when the table has no such cell.
        /// </summary>
        public int CardRequiredExp(int level, int expType)
        {
            List<string[]> rows = CardLevelData.Rows;
            if (level < 0 || level >= rows.Count)
            {
                return 0;
            }
            return Table.Cell(rows[level], expType, 0);
        }

        // Player level data (PlayerLevelData), with plain defaults while the table is missing.

        public int PlayerLevelInt(int level, string column, int def)
        {
            return PlayerLevelData.Value(level, column, -1, def);
        }

        public int MaxPlayerLevel()
        {
            int max = 1;
            foreach (int key in PlayerLevelData.Keys())
            {
                if (key > max)
                {
                    max = key;
                }
            }
            return max;
        }

        /// <summary>
        /// The ids of the skills a reiki can hold: the skills of the reiki type in ReikiUpgrade
        /// (and Skill).
        /// </summary>
        public List<int> ReikiSkillIDs()
        {
            List<int> ids = new List<int>();
            Table[] tables = { ReikiUpgrade, Skill };
            foreach (Table table in tables)
            {
                int typeColumn = table.Column("Type", 2);
                foreach (string[] row in table.Rows)
                {
                    int id = Table.Cell(row, 0, 0);
                    if (id > 0 && Table.Cell(row, typeColumn, -1) == TableValues.SkillTypeReiki && !ids.Contains(id))
                    {
                        ids.Add(id);
                    }
                }
            }
            return ids;
        }

        /// <summary>
        /// True when ReikiUpgrade has the level of the reiki skill, or has no row of that skill.
        /// </summary>
        public bool HasReikiLevel(int skillID, int level)
        {
            bool known = false;
            int levelColumn = ReikiUpgrade.Column("Level", 1);
            foreach (string[] row in ReikiUpgrade.Rows)
            {
                if (Table.Cell(row, 0, 0) == skillID)
                {
                    known = true;
                    if (Table.Cell(row, levelColumn, 0) == level)
                    {
                        return true;
                    }
                }
            }
            return !known;
        }
    }
}
