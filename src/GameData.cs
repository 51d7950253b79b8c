/*
 * Loads the game's tab-separated tables from Resources and turns each row into the typed entries
 * held in these dictionaries and fields. ParseTables drives everything: read loads one table's
 * text and splits it into Row objects keyed by the header's column names, the parsers copy the
 * cells they need, and RefreshStatusValues then derives the level-dependent values.
 * RefreshStatusValues and the two Get methods index these dictionaries, so ParseTables has to
 * succeed before any of them is called. Any failure is caught in ParseTables, which then returns
 * false, and the entries stored before the failure stay in place.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's tables. Each table is a tab-separated text shipped under Resources/Tables, found by
/// its two address strings in ParseInfo.AddressDic; its first line names the columns. Values that
/// depend on the user's levels are worked out again by RefreshStatusValues.
/// </summary>
public class GameData
{
    /// <summary>
    /// Unlike the other dictionaries, which are filled in place, the two stage dictionaries are
    /// replaced by new ones that parseStages returns.
    /// </summary>
    public Dictionary<int, StageInfoLevelDB> StageDic = new Dictionary<int, StageInfoLevelDB>();
    public Dictionary<int, StageInfoLevelDB> ShowdownDic = new Dictionary<int, StageInfoLevelDB>();
    public Dictionary<int, MonsterStatusDB> MonsterDic = new Dictionary<int, MonsterStatusDB>();
    public Dictionary<int, ZombieStatusDB> ZombieDic = new Dictionary<int, ZombieStatusDB>();
    /// <summary>
    /// Holds entries only for zombie rows whose SetReward is above 0.
    /// </summary>
    public Dictionary<int, int> ZombieSetReward = new Dictionary<int, int>();
    public Dictionary<int, BattleFactorDB> BattleFactorDic = new Dictionary<int, BattleFactorDB>();
    public Dictionary<int, BattleFactorGemDB> BattleFactorGemDic = new Dictionary<int, BattleFactorGemDB>();
    public Dictionary<int, AutoAttackTimeDB> AutoAttackTimeDic = new Dictionary<int, AutoAttackTimeDB>();
    public Dictionary<int, ProductTableDB> ProductDic = new Dictionary<int, ProductTableDB>();
    public Dictionary<int, ProductAutoDB> ProductAutoDic = new Dictionary<int, ProductAutoDB>();
    public Dictionary<int, UpgradeChanceDB> UpgradeChanceDic = new Dictionary<int, UpgradeChanceDB>();
    public Dictionary<int, DispatchDB> DispatchDic = new Dictionary<int, DispatchDB>();
    public Dictionary<int, AccountDB> AccountDic = new Dictionary<int, AccountDB>();
    public Dictionary<string, CandyShopDB> CandyShopDic = new Dictionary<string, CandyShopDB>();
    public Dictionary<eAchieveItem, AchievementDB> AchieveDic = new Dictionary<eAchieveItem, AchievementDB>();
    public Dictionary<eTraitType, TraitDB> TraitDic = new Dictionary<eTraitType, TraitDB>();
    public Dictionary<int, TraitGemCostDB> TraitGemCostDic = new Dictionary<int, TraitGemCostDB>();
    public Dictionary<eInvention, InventionDB> InventionDic = new Dictionary<eInvention, InventionDB>();
    public Dictionary<eInvention, int> InventionPickBasePercentDic = new Dictionary<eInvention, int>();
    public Dictionary<int, LocalizeDB> LocalizeDic = new Dictionary<int, LocalizeDB>();
    /// <summary>
    /// Holds one entry for each eCoolTime value, read from the index row named "CoolTime" followed
    /// by that value's name and given in minutes.
    /// </summary>
    public Dictionary<eCoolTime, TimeSpan> CoolTimeADBuff = new Dictionary<eCoolTime, TimeSpan>();

    public int NewbieID;
    public int InventionPickGemCost;
    public int OverloadGemCost;
    public float DispatchGetCandyDefaultChance;
    public TimeSpan ShowdownOpenDuration;
    public TimeSpan ShowdownCoolTime;
    public TimeSpan OverloadDuration;
    public float OverloadCompositeTime;
    public double ProductExp;
    /// <summary>
    /// These three hold the highest IDs found after all tables are read; Max throws on an empty
    /// set, so an empty zombie table, or no monster in a range, makes ParseTables fail.
    /// </summary>
    public int MaxZombieID;
    public int MaxNormalMonsterID;
    public int MaxBossMonsterID;

    // ----- worked out from the user's levels by RefreshStatusValues -----
    public Dictionary<eBattleStatus, float> BattleStatusDic = new Dictionary<eBattleStatus, float>();
    public Dictionary<eLobbyStatus, float> LobbyStatusDic = new Dictionary<eLobbyStatus, float>();
    public int MaxZombieInvenCount;
    public int MaxZombieStackCount;
    public float NewbieProductTime;
    public float UpgradeChance;
    public float AutoLaunchTime;

    /// <summary>
    /// These unscaled index values are kept apart so that each RefreshStatusValues call starts from
    /// them again rather than shrinking the previous result.
    /// </summary>
    float baseNewbieProductTime;
    float baseAutoLaunchTime;

    /// <summary>
    /// Reads every table; false when one is missing or does not parse.
    /// </summary>
    public bool ParseTables()
    {
        // A missing table, a missing column or key, a bad number, a duplicate index key or an
        // unknown enum name all throw, and the catch below turns each of them into false.
        try
        {
            // The words come first, so that the check-data popup's exit window has them when another table fails.
            foreach (var r in read(eTable.Localize))
            {
                var word = new LocalizeDB();
                // Each eLang value needs a column with exactly its name; the two characters
                // backslash and n in a cell become a real line break.
                foreach (eLang lang in Enum.GetValues(typeof(eLang)))
                    word.Word[lang] = r[lang.ToString()].Replace("\\n", "\n");
                // When two rows share an ID, the later row wins; the other tables keyed by ID or
                // Level behave the same way.
                LocalizeDic[r.Int("ID")] = word;
            }
            parseIndex(read(eTable.Index));
            StageDic = parseStages(read(eTable.Stage));
            ShowdownDic = parseStages(read(eTable.Showdown));
            foreach (var r in read(eTable.Monster))
                MonsterDic[r.Int("ID")] = new MonsterStatusDB
                {
                    NameID = r.Int("NameID"), Class = r["Class"], MaxHP = r.Float("MaxHP"), MaxShield = r.Float("MaxShield"),
                    Reward = r.Long("Reward"), GemReward = r.Int("GemReward"), LibKillReward = r.Long("LibKillReward"),
                    MoveSpeed = r.Float("MoveSpeed"), StateDuration = r.Float("StateDuration"), PushDist = r.Float("PushDist"),
                };
            foreach (var r in read(eTable.Zombie))
            {
                var z = new ZombieStatusDB
                {
                    NameID = r.Int("NameID"), MoveSpeed = r.Float("MoveSpeed"), AttackPowerPerLv = r.Float("AttackPowerPerLv"),
                    MoneySeedCost = r.Long("MoneySeedCost"), CompositeCost = r.Long("CompositeCost"), Dispatch1mReward = r.Int("Dispatch1mReward"),
                    FirstCompositeReward = r.Int("FirstCompositeReward"), LvRewardSeed = r.Int("LvRewardSeed"),
                };
                // The zombie's per-level data is built from the row's MaxLevel, attack power per
                // level and seed cost before the entry is stored; GetZombieStatus later looks
                // levels up in LevelProperty.
                z.MakeZombieLevelDB(r.Int("MaxLevel"), z.AttackPowerPerLv, z.MoneySeedCost);
                ZombieDic[r.Int("ID")] = z;
                if (r.Int("SetReward") > 0)
                    ZombieSetReward[r.Int("ID")] = r.Int("SetReward");
            }
            // The level tables are keyed by level, and RefreshStatusValues looks up level 0 when
            // there is no user or a level is 0, so each of them needs a row for level 0.
            foreach (var r in read(eTable.BattleFactor))
                BattleFactorDic[r.Int("Level")] = new BattleFactorDB
                {
                    AddAttackPowerRatio = r.Float("AddAttackPowerRatio"), CriticalChance = r.Float("CriticalChance"),
                    CriticalRatio = r.Float("CriticalRatio"), AddMoney = r.Float("AddMoney"), Cost = r.Long("Cost"),
                };
            foreach (var r in read(eTable.BattleFactorGem))
                BattleFactorGemDic[r.Int("Level")] = new BattleFactorGemDB
                {
                    AddAttackPowerRatio = r.Float("AddAttackPowerRatio"), CriticalChance = r.Float("CriticalChance"),
                    CriticalRatio = r.Float("CriticalRatio"), AddMoney = r.Float("AddMoney"), GemCost = r.Int("GemCost"),
                };
            foreach (var r in read(eTable.AutoAttackTime))
                AutoAttackTimeDic[r.Int("Level")] = new AutoAttackTimeDB { ReduceRatio = r.Float("ReduceRatio"), GemCost = r.Int("GemCost") };
            foreach (var r in read(eTable.ProductFactor))
                ProductDic[r.Int("Level")] = new ProductTableDB
                {
                    MaxZombieCount = r.Int("MaxZombieCount"), MZCGemCost = r.Long("MZCGemCost"), MaxStackCount = r.Int("MaxStackCount"),
                    MSCGemCost = r.Long("MSCGemCost"), ReduceProductTime = r.Float("ReduceProductTime"), RPTGemCost = r.Long("RPTGemCost"),
                };
            foreach (var r in read(eTable.ProductAutoFactor))
                ProductAutoDic[r.Int("Level")] = new ProductAutoDB
                {
                    AutoCompositeTime = r.Float("AutoCompositeTime"), AutoProductTime = r.Float("AutoProductTime"), GemCost = r.Int("GemCost"),
                };
            foreach (var r in read(eTable.UpgradeChance))
                UpgradeChanceDic[r.Int("Level")] = new UpgradeChanceDB { UpgradeChance = r.Float("UpgradeChance"), GemCost = r.Int("GemCost") };
            foreach (var r in read(eTable.Dispatch))
                DispatchDic[r.Int("AccountLevel")] = new DispatchDB
                {
                    Minutes = r.Int("Minutes"), MaxAllowZombieID = r.Int("MaxAllowZombieID"), AllowCount = r.Int("AllowCount"),
                };
            foreach (var r in read(eTable.AccountLevel))
                AccountDic[r.Int("Level")] = new AccountDB { EXP = r.Double("EXP"), Gold = r.Long("Gold"), Gem = r.Int("Gem") };
            // Keyed by the ProductID text exactly as written in the table.
            foreach (var r in read(eTable.CandyShop))
                CandyShopDic[r["ProductID"]] = new CandyShopDB { GoodsCount = r.Int("GoodsCount"), GoodsBonusCount = r.Int("GoodsBonusCount") };
            foreach (var r in read(eTable.Achievement))
                AchieveDic[r.Enum<eAchieveItem>("Item")] = new AchievementDB
                {
                    DiscriptStringID = r.Int("DiscriptStringID"), Count = r.Long("Count"), GemReward = r.Int("GemReward"),
                };
            foreach (var r in read(eTable.Trait))
            {
                var trait = new TraitDB { PickChance = r.Int("PickChance") };
                // The list is comma-separated and read with the invariant culture, so "1.5,2,2.5"
                // gives three factors: 1.5, 2 and 2.5.
                trait.LevelFactor.AddRange(r.List("LevelFactor").Select(v => float.Parse(v, CultureInfo.InvariantCulture)));
                TraitDic[r.Enum<eTraitType>("Type")] = trait;
            }
            foreach (var r in read(eTable.Invention))
            {
                var invention = new InventionDB();
                var factors = r.List("Factor");
                // Invention levels start at 1: "5,10,15" stores Value[1]=5, Value[2]=10 and
                // Value[3]=15, and level 0 gets no entry, which RefreshStatusValues handles by
                // reading level 0 as a factor of 0.
                for (int lv = 1; lv <= factors.Length; lv++)
                    invention.Value[lv] = new InventionLvDB { Factor = float.Parse(factors[lv - 1], CultureInfo.InvariantCulture) };
                InventionDic[r.Enum<eInvention>("Type")] = invention;
                InventionPickBasePercentDic[r.Enum<eInvention>("Type")] = r.Int("PickPercent");
            }

            MaxZombieID = ZombieDic.Keys.Max();
            // Normal monster IDs are those below 2000; the boss maximum counts only IDs below 3000
            // that CommonResources.IsBossID accepts.
            MaxNormalMonsterID = MonsterDic.Keys.Where(id => id < 2000).Max();
            MaxBossMonsterID = MonsterDic.Keys.Where(id => CommonResources.IsBossID(id) && id < 3000).Max();
            // Running inside the try means a level missing from a table during this first refresh
            // also makes ParseTables return false.
            RefreshStatusValues();
            return true;
        }
        catch (Exception e)
        {
            // Only the message is logged, not the stack; the caller learns of the failure from the
            // false return value alone.
            Debug.LogWarning("Game data did not parse: " + e.Message);
            return false;
        }
    }

    void parseIndex(List<Row> rows)
    {
        // The index table is read as key and value pairs; a duplicate Key makes ToDictionary
        // throw, and each lookup below needs its key to be present.
        var index = rows.ToDictionary(r => r["Key"], r => r);
        NewbieID = index["NewbieID"].Int("Value");
        baseNewbieProductTime = index["NewbieProductTime"].Float("Value");
        InventionPickGemCost = index["InventionPickGemCost"].Int("Value");
        OverloadGemCost = index["OverloadGemCost"].Int("Value");
        DispatchGetCandyDefaultChance = index["DispatchGetCandyDefaultChance"].Float("Value");
        // Durations in the index are in minutes, so a value of 30 becomes a 30-minute TimeSpan.
        ShowdownOpenDuration = TimeSpan.FromMinutes(index["ShowdownOpenDuration"].Double("Value"));
        ShowdownCoolTime = TimeSpan.FromMinutes(index["ShowdownCoolTime"].Double("Value"));
        OverloadDuration = TimeSpan.FromMinutes(index["OverloadDuration"].Double("Value"));
        OverloadCompositeTime = index["OverloadCompositeTime"].Float("Value");
        ProductExp = index["ProductExp"].Double("Value");
        baseAutoLaunchTime = index["AutoLaunchTime"].Float("Value");
        foreach (eCoolTime type in Enum.GetValues(typeof(eCoolTime)))
            CoolTimeADBuff[type] = TimeSpan.FromMinutes(index["CoolTime" + type].Double("Value"));
        // Costs are keyed by their position from 0: a Value of "10,20,40" gives 0→10, 1→20 and
        // 2→40.
        var traitCosts = index["TraitGemCost"].List("Value");
        for (int i = 0; i < traitCosts.Length; i++)
            TraitGemCostDic[i] = new TraitGemCostDB { GemCost = int.Parse(traitCosts[i]) };
    }

    Dictionary<int, StageInfoLevelDB> parseStages(List<Row> rows)
    {
        var stages = new Dictionary<int, StageInfoLevelDB>();
        foreach (var r in rows)
            stages[r.Int("Stage")] = new StageInfoLevelDB { StageSpeed = r.Float("StageSpeed"), MonsterList = r.List("Monsters").Select(int.Parse).ToList() };
        return stages;
    }

    /// <summary>
    /// Works out the values that follow the user's firming levels and inventions.
    /// </summary>
    public void RefreshStatusValues()
    {
        var up = App.Instance.UserProperty;
        // With no user property loaded, every level reads as 0, so the level-0 rows give the
        // values; with a user, a type missing from its level dictionaries throws.
        Func<eProductFirmType, int> product = type => up == null ? 0 : up.ProductLevelDic[type];
        Func<eBattleFirmType, int> battle = type => up == null ? 0 : up.BattleLevelDic[type];
        // Level 0 returns 0 without any table lookup, because the invention table has no entry for
        // level 0.
        Func<eInvention, float> invention = type => up == null || up.InventionLevelDic[type] == 0 ? 0f : InventionDic[type].Value[up.InventionLevelDic[type]].Factor;
        // The invention table holds what the descriptions show: a percent, read here as a fraction.
        Func<eInvention, float> percent = type => invention(type) / 100f;

        // Each firming level picks a row of the production table: product level 3 takes
        // ProductDic[3].MaxZombieCount.
        MaxZombieInvenCount = ProductDic[product(eProductFirmType.MaxZombieInven)].MaxZombieCount;
        MaxZombieStackCount = ProductDic[product(eProductFirmType.MaxNewbieStack)].MaxStackCount;
        // The production tables hold what the research rows show: percents, read here as fractions.
        NewbieProductTime = baseNewbieProductTime * (1f - ProductDic[product(eProductFirmType.NewbieReduceProductTime)].ReduceProductTime / 100f);
        // A table chance of 35 becomes 0.35.
        UpgradeChance = UpgradeChanceDic[product(eProductFirmType.UpgradeChance)].UpgradeChance / 100f;

        var gold = BattleFactorDic;
        var gem = BattleFactorGemDic;
        // Each battle status is the sum of its gold-bought and gem-bought tiers, each looked up in
        // its own table by its own level.
        BattleStatusDic[eBattleStatus.AtkPower] = gold[battle(eBattleFirmType.AttackPowerGold)].AddAttackPowerRatio + gem[battle(eBattleFirmType.AttackPowerGem)].AddAttackPowerRatio;
        BattleStatusDic[eBattleStatus.CriChance] = gold[battle(eBattleFirmType.CriticalChanceGold)].CriticalChance + gem[battle(eBattleFirmType.CriticalChanceGem)].CriticalChance;
        BattleStatusDic[eBattleStatus.CriRatio] = gold[battle(eBattleFirmType.CriticalRatioGold)].CriticalRatio + gem[battle(eBattleFirmType.CriticalRatioGem)].CriticalRatio;
        BattleStatusDic[eBattleStatus.GoldReward] = gold[battle(eBattleFirmType.AddGoldGold)].AddMoney + gem[battle(eBattleFirmType.AddGoldGem)].AddMoney;
        // ReduceRatio is used as a fraction without dividing by 100: a base of 5 and a ratio of
        // 0.2 give 4.
        AutoLaunchTime = baseAutoLaunchTime * (1f - AutoAttackTimeDic[battle(eBattleFirmType.ReduceAutoAttackGem)].ReduceRatio);
        // The extra attack count is taken as the raw factor, not as a percent, so a factor of 2
        // adds 2.
        BattleStatusDic[eBattleStatus.AtkCount] = invention(eInvention.AddAttCount);
        BattleStatusDic[eBattleStatus.MoveSpeed] = percent(eInvention.MoveSpeed);
        BattleStatusDic[eBattleStatus.DeriveChance] = percent(eInvention.DeriveChance);
        BattleStatusDic[eBattleStatus.DeathCandy] = percent(eInvention.DeathCandy);

        LobbyStatusDic[eLobbyStatus.AddAccountLvExp] = percent(eInvention.AddAccountLvExp);
        // The discount is stored as a cost multiplier: a factor of 15 gives 1 − 0.15 = 0.85.
        LobbyStatusDic[eLobbyStatus.DiscountComposite] = 1f - percent(eInvention.DiscountComposite);
        LobbyStatusDic[eLobbyStatus.AddDispatchReward] = percent(eInvention.AddDispatchReward);
    }

    /// <summary>
    /// A new status of the zombie at the given level.
    /// </summary>
    public ZombieStatus GetZombieStatus(int id, int level)
    {
        // An unknown id or level throws here; nothing in this method catches it.
        var db = ZombieDic[id];
        var info = db.LevelProperty[level];
        // Each call builds a new status; the prefab comes from App.Instance.ZomElements, and the
        // trait always starts as NoTrait.
        return new ZombieStatus
        {
            ID = id, Level = level, Prefab = App.Instance.ZomElements.GetPrefab(id).gameObject,
            MoveSpeed = db.MoveSpeed, AttackPower = info.AttackPower, AttackCount = info.AttackCount, TraitType = eTraitType.NoTrait,
        };
    }

    public MonsterStatus GetMonsterStatus(int id)
    {
        // The name, gem reward, library reward and class in the row are not copied into the
        // status.
        var db = MonsterDic[id];
        var elements = App.Instance.MonElements;
        return new MonsterStatus
        {
            ID = id, MaxHP = db.MaxHP, MaxShield = db.MaxShield, Reward = db.Reward,
            MoveSpeed = db.MoveSpeed, StateDuration = db.StateDuration, PushDist = db.PushDist,
            Prefab = (CommonResources.IsBossID(id) ? elements.GetBossPrefab(id) : elements.GetPrefab(id)).gameObject,
        };
    }

    // ----- reading the shipped tables -----
    List<Row> read(eTable table)
    {
        // The two address strings form the asset path: an address of "A" and "B" loads Tables/A-B.
        var address = ParseInfo.AddressDic[table];
        var asset = Resources.Load<TextAsset>("Tables/" + address[0] + "-" + address[1]);
        // A missing asset throws, so ParseTables returns false rather than continuing with an
        // empty table.
        if (asset == null)
            throw new Exception("table " + table + " is missing");

        // Carriage returns are stripped so that CRLF files split cleanly, and empty lines are
        // dropped, so a trailing newline adds no row; a file with no lines fails at lines[0].
        var lines = asset.text.Replace("\r", "").Split('\n').Where(l => l.Length > 0).ToArray();
        var columns = lines[0].Split('\t');
        var rows = new List<Row>();
        for (int i = 1; i < lines.Length; i++)
        {
            var cells = lines[i].Split('\t');
            if (cells.Length != columns.Length)
                throw new FormatException(table + " line " + (i + 1) + " has " + cells.Length + " cells, not " + columns.Length);
            rows.Add(new Row(table, columns, cells));
        }
        return rows;
    }

    /// <summary>
    /// Maps one row's column names to their cell text and gives typed, culture-independent access
    /// to them.
    /// </summary>
    class Row
    {
        readonly eTable table;
        readonly Dictionary<string, string> cells = new Dictionary<string, string>();

        public Row(eTable table, string[] columns, string[] values)
        {
            this.table = table;
            // If the header repeats a column name, the later cell overwrites the earlier one.
            for (int i = 0; i < columns.Length; i++)
                cells[columns[i]] = values[i];
        }

        public string this[string column]
        {
            get
            {
                string v;
                // A missing column throws with the table's name, so a renamed header shows up as a
                // parse failure and not as a default value.
                if (!cells.TryGetValue(column, out v))
                    throw new FormatException(table + " has no column " + column);
                return v;
            }
        }

        /// <summary>
        /// The invariant culture makes "1.5" parse the same way on a device whose locale uses a
        /// comma as the decimal mark.
        /// </summary>
        public int Int(string column) { return int.Parse(this[column], CultureInfo.InvariantCulture); }
        public long Long(string column) { return long.Parse(this[column], CultureInfo.InvariantCulture); }
        public float Float(string column) { return float.Parse(this[column], CultureInfo.InvariantCulture); }
        public double Double(string column) { return double.Parse(this[column], CultureInfo.InvariantCulture); }
        /// <summary>
        /// Enum.Parse is case-sensitive here and also accepts a numeric string.
        /// </summary>
        public T Enum<T>(string column) where T : struct { return (T)System.Enum.Parse(typeof(T), this[column]); }
        /// <summary>
        /// Nothing is trimmed, and an empty cell gives a single empty string, which then fails any
        /// number parsing.
        /// </summary>
        public string[] List(string column) { return this[column].Split(','); }
    }
}
