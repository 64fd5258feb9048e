/// <summary>
/// Holds the game's data tables as one shared instance, loads them in two phases and then links
/// their records to each other. LoadDataFromResource parses the localization mapping and a few
/// local string tables from Resources. LoadDataFromCache renames every queued table through that
/// mapping, reads the files through ABAssetModel and parses them. It then wires together cards,
/// level groups, levels, rounds, surpass materials and skills, sets CachedDataLoaded and raises
/// OnLoadTableFinish. A later LoadDataFromCache first replaces the tables with fresh instances. The
/// remaining members read GameSettings JSON, pick tips and map payment kinds to UI strings.
/// </summary>
public class CommonData {
    /// <summary>
    /// Set only by _OnLoadTableCompletely after a table pass. When true, the next LoadDataFromCache
    /// rebuilds every cache table before queuing them.
    /// </summary>
    private bool _cachedDataLoaded;
    /// <summary>
    /// Tables queued for the current cache load. LoadDataFromCache fills it and _LocalizeTables
    /// renames its entries. _StartLoadTable and _OnLoadTableCompletely then both walk it in the
    /// same order.
    /// </summary>
    private System.Collections.Generic.List<GUtTable> m_LoadingTask;
    /// <summary>
    /// Raised after the tables are parsed and linked. It is not raised when the asset bundle load
    /// reports an error.
    /// </summary>
    public CommonData.LoadTableCallBack OnLoadTableFinish;
    /// <summary>
    /// Raised from the asset bundle listener's error path. The load stops there, so
    /// CachedDataLoaded stays false and the linking steps never run.
    /// </summary>
    public CommonData.LoadTableCallBack OnLoadTableError;
    public CommonData.LoadTableCallBack OnLoadFinishProcess;
    /// <summary>
    /// Guards LoadDataFromResource. It becomes true once that method finishes, whether or not each
    /// table file was found.
    /// </summary>
    private bool _resourceDataLoaded;
    /// <summary>
    /// Exists only between _StartLoadTable and the end of _OnLoadTableCompletely, which reads the
    /// loaded assets from it and then drops it.
    /// </summary>
    private ABAssetModel assetModelTabel;
    /// <summary>
    /// Maps a language and a bare table file name to the file name to load. LoadDataFromResource
    /// parses it, and ResetCacheTables never replaces it, so every later rename uses this same
    /// mapping.
    /// </summary>
    private LocalizationTable _tableLocalization = new LocalizationTable("Table/TableLocalization");
    private CPoseTable _poseTable = new CPoseTable("Table/pose");
    private CPoseTable _sobjPosTable = new CPoseTable("Table/pose_obj");
    private Game.CardTable _cardTable = new Game.CardTable("Table/CardData");
    private Game.CardAppearanceTable _cardAppearanceTable = new Game.CardAppearanceTable("Table/CardDetail");
    private Game.CardLevelDataTable _cardLevelTable = new Game.CardLevelDataTable("Table/CardLevelData");
    private StringTable _stringTable = new StringTable("Table/UIContent");
    private StringTable _tipTable = new StringTable("Table/Tip");
    private StringTable _leaveBattleTexTable = new StringTable("Table/LeaveBattleTex");
    /// <summary>
    /// _localStringTable and _loadingTipTable are filled only by LoadDataFromResource and are not
    /// recreated by ResetCacheTables.
    /// </summary>
    private StringTable _localStringTable = new StringTable("Table/UIContentLocal");
    private StringTable _loadingTipTable = new StringTable("Table/LoadingTip");
    private Game.PlayerLevelDataTable _playerLevelDataTable = new Game.PlayerLevelDataTable("Table/PlayerLevelData");
    private Game.LevelGroupTable _levelGroupTable = new Game.LevelGroupTable("Table/LevelGroup");
    private Game.LevelTable _levelTable = new Game.LevelTable("Table/Level");
    private Game.RoundTable _roundTable = new Game.RoundTable("Table/Round");
    private AVGTable _avgTable = new AVGTable("Table/AVG");
    private TutorialTable _tutorialTable = new TutorialTable("Table/Tutorial");
    private StringTable _avgTextTabe = new StringTable("Table/AVGText");
    private Game.EnemyTable _enemyTable = new Game.EnemyTable("Table/Enemy");
    private Game.MonsterInfoTable _monsterTable = new Game.MonsterInfoTable("Table/MonsterTable");
    private Game.MonsterArtTable _monsterArtTable = new Game.MonsterArtTable("Table/MonsterArt");
    private Game.SceneSpecialTable _sceneSpecialTable = new Game.SceneSpecialTable("Table/SceneSpecial");
    private Game.SkillLvTable _skillLvTable = new Game.SkillLvTable("Table/Skill");
    private Game.ActivityTable _activityTable = new Game.ActivityTable("Table/Activity");
    private AnnouncementTable _announcementTable = new AnnouncementTable("Table/Announcement");
    private Game.RankupDataTable _rankupDataTable = new Game.RankupDataTable("Table/Composite");
    private Game.OnlineGiftTable _onlineGiftTable = new Game.OnlineGiftTable("Table/OnlineGift");
    private GameSettings _gameSettings = new GameSettings("Table/GameSetting");
    private AITable _aiTable = new AITable("Table/ai");
    private AIBehaviorTable _aiBehaviorTable = new AIBehaviorTable("Table/ai_behavior");
    private AIStateTable _aiStateTable = new AIStateTable("Table/ai_state_change");
    private SceneRenderTable _sceneRenderTable = new SceneRenderTable("Table/Scene");
    private TrapTable _trapTable = new TrapTable("Table/Trap");
    private PlayerTrainingDataTable _playerTrainingDataTable = new PlayerTrainingDataTable("Table/PlayerTraining");
    private PlayerTrainingDataTable _playerTrainingDataV2Table = new PlayerTrainingDataTable("Table/PlayerTrainingV2");
    private OptionInfoTable _optionInfoTable = new OptionInfoTable("Table/OptionInfo");
    private Game.CardGoldPriceTable _cardGoldPriceTable = new Game.CardGoldPriceTable("Table/CardGoldPrice");
    private Game.SurpassDataTable _surpassDataTable = new Game.SurpassDataTable("Table/CardSurpass");
    private Game.SurpassGroupTable _surpassGroupTable = new Game.SurpassGroupTable("Table/SurpassGroup");
    private Game.ReikiUpgradeTable _reikiUpgradeTable = new Game.ReikiUpgradeTable("Table/ReikiUpgrade");
    private Game.ReikiChargeTable _reikiChargeTable = new Game.ReikiChargeTable("Table/ReikiCharge");
    /// <summary>
    /// Built without a file. On every cache load, _SetupSkillTable hands it the current skill level
    /// and reiki upgrade tables, and ResetCacheTables keeps this same instance.
    /// </summary>
    private Game.SkillTable _skillTable = new Game.SkillTable();
    private PyroblastTable _pyroblastTable = new PyroblastTable("Table/Pyroblast");
    private Game.LevelMappingTable _levelMappingTable = new Game.LevelMappingTable("Table/LevelMapping");
    private DataVersionTable _dataVersionTable = new DataVersionTable("Table/DataVersion");
    /// <summary>
    /// Filled by _LoadBSC from a bundled container, outside the table queue. ResetCacheTables swaps
    /// in a new parser, so repeated loads do not pile up parsed text in one object.
    /// </summary>
    private BscDataParser _bscData = new BscDataParser();
    private CommonData() {
    }
    /// <summary>
    /// Created once when the type initializes. Its constructor runs the field initializers above,
    /// which build every table with its base path.
    /// </summary>
    private static readonly CommonData _instance = new CommonData();
    public static CommonData Instance {
        get {
            return _instance;
        }
    }
    /// <summary>
    /// Casts the stored PlayerPrefs int without a range check. A missing key gives TW, and a stored
    /// 7 gives a Lang value with no named member. Table localization uses
    /// Game.GameApp.Instance.Language instead of this value.
    /// </summary>
    public static CommonData.Lang lang {
        get {
            return (CommonData.Lang)UnityEngine.PlayerPrefs.GetInt("My_Language", 0);
        }
    }
    public CPoseTable PoseTable {
        get {
            return _poseTable;
        }
    }
    public CPoseTable SObjPosTable {
        get {
            return _sobjPosTable;
        }
    }
    public Game.CardTable CardInfoTable {
        get {
            return _cardTable;
        }
    }
    public Game.CardAppearanceTable CardAppearanceTable {
        get {
            return _cardAppearanceTable;
        }
    }
    public Game.CardLevelDataTable CardLevelTable {
        get {
            return _cardLevelTable;
        }
    }
    public Game.PlayerLevelDataTable PlayerLevelDataTable {
        get {
            return _playerLevelDataTable;
        }
    }
    public Game.LevelGroupTable LevelGroupTable {
        get {
            return _levelGroupTable;
        }
    }
    public Game.LevelTable LevelTable {
        get {
            return _levelTable;
        }
    }
    public Game.RoundTable RoundTable {
        get {
            return _roundTable;
        }
    }
    public AVGTable AVGTable {
        get {
            return _avgTable;
        }
    }
    public TutorialTable TutorialTable {
        get {
            return _tutorialTable;
        }
    }
    public StringTable AVGTextTable {
        get {
            return _avgTextTabe;
        }
    }
    public Game.EnemyTable EnemyTable {
        get {
            return _enemyTable;
        }
    }
    public Game.MonsterInfoTable MonsterTable {
        get {
            return _monsterTable;
        }
    }
    public Game.MonsterArtTable MonsterArtTable {
        get {
            return _monsterArtTable;
        }
    }
    public Game.SceneSpecialTable SceneSpecialTable {
        get {
            return _sceneSpecialTable;
        }
    }
    public Game.SkillLvTable SkillLvTable {
        get {
            return _skillLvTable;
        }
    }
    public Game.ActivityTable ActivityTable {
        get {
            return _activityTable;
        }
    }
    public AnnouncementTable AnnouncementTable {
        get {
            return _announcementTable;
        }
    }
    public Game.RankupDataTable RankupDataTable {
        get {
            return _rankupDataTable;
        }
    }
    public Game.OnlineGiftTable OnlineGiftTable {
        get {
            return _onlineGiftTable;
        }
    }
    public GameSettings GameSettings {
        get {
            return _gameSettings;
        }
    }
    public AITable AITable {
        get {
            return _aiTable;
        }
    }
    public AIBehaviorTable AIBehaviorTable {
        get {
            return _aiBehaviorTable;
        }
    }
    public AIStateTable AIStateTable {
        get {
            return _aiStateTable;
        }
    }
    public SceneRenderTable ScenerenderTable {
        get {
            return _sceneRenderTable;
        }
    }
    public TrapTable TrapTable {
        get {
            return _trapTable;
        }
    }
    public PlayerTrainingDataTable PlayertrainingDataTable {
        get {
            return _playerTrainingDataTable;
        }
    }
    public PlayerTrainingDataTable PlayertrainingDataV2Table {
        get {
            return _playerTrainingDataV2Table;
        }
    }
    public OptionInfoTable OptionInfoTable {
        get {
            return _optionInfoTable;
        }
    }
    public Game.CardGoldPriceTable CardGoldPriceTable {
        get {
            return _cardGoldPriceTable;
        }
    }
    public Game.SurpassDataTable SurpassDataTable {
        get {
            return _surpassDataTable;
        }
    }
    public Game.SurpassGroupTable SurpassGroupTable {
        get {
            return _surpassGroupTable;
        }
    }
    public Game.ReikiUpgradeTable ReikiUpgradeTable {
        get {
            return _reikiUpgradeTable;
        }
    }
    public Game.ReikiChargeTable ReikiChargeTable {
        get {
            return _reikiChargeTable;
        }
    }
    public Game.SkillTable SkillTable {
        get {
            return _skillTable;
        }
    }
    public PyroblastTable PyroblastTable {
        get {
            return _pyroblastTable;
        }
    }
    public Game.LevelMappingTable LevelMappingTable {
        get {
            return _levelMappingTable;
        }
    }
    public DataVersionTable DataVersionTable {
        get {
            return _dataVersionTable;
        }
    }
    public BscDataParser BscData {
        get {
            return _bscData;
        }
    }
    public bool CachedDataLoaded {
        get {
            return _cachedDataLoaded;
        }
    }
    public bool ResourceDataLoaded {
        get {
            return _resourceDataLoaded;
        }
        private set {
            _resourceDataLoaded = value;
        }
    }
    /// <summary>
    /// Runs once per process. The flag is set even when a file is missing, so a failed table is
    /// only logged and never retried.
    /// </summary>
    public void LoadDataFromResource() {
        if (ResourceDataLoaded) {
            return;
        }
        UnityEngine.Debug.Log("ABCommonData::LoadDataFromResource");
        // The localization table must be parsed first, because _LocalizeTables below renames the
        // other three tables through it.
        UnityEngine.TextAsset textAsset = UnityEngine.Resources.Load(_tableLocalization.FileName) as UnityEngine.TextAsset;
        if (textAsset != null) {
            _tableLocalization.ParseText(textAsset.text);
        } else {
            UnityEngine.Debug.Log("Failed to load table " + _tableLocalization.FileName);
        }
        System.Collections.Generic.List<GUtTable> tables = new System.Collections.Generic.List<GUtTable>();
        tables.Add(_localStringTable);
        tables.Add(_tipTable);
        tables.Add(_loadingTipTable);
        // Renames the three tables before they are loaded, so Resources.Load receives the mapped
        // names.
        _LocalizeTables(tables);
        foreach (GUtTable table in tables) {
            textAsset = UnityEngine.Resources.Load(table.FileName) as UnityEngine.TextAsset;
            if (textAsset != null) {
                table.ParseText(textAsset.text);
                UnityEngine.Resources.UnloadAsset(textAsset);
            } else {
                UnityEngine.Debug.Log("Failed to load table " + table.FileName);
            }
        }
        ResourceDataLoaded = true;
    }
    /// <summary>
    /// Swaps in fresh table objects carrying their base, unlocalized paths. Without this, the next
    /// _LocalizeTables would map an already mapped name a second time. Code that kept a table
    /// reference obtained through a property still holds the old object and its old data.
    /// _tableLocalization, _localStringTable, _loadingTipTable and _skillTable are left unchanged.
    /// </summary>
    public void ResetCacheTables() {
        _stringTable = new StringTable("Table/UIContent");
        _poseTable = new CPoseTable("Table/pose");
        _sobjPosTable = new CPoseTable("Table/pose_obj");
        _cardTable = new Game.CardTable("Table/CardData");
        _cardLevelTable = new Game.CardLevelDataTable("Table/CardLevelData");
        _gameSettings = new GameSettings("Table/GameSetting");
        _playerLevelDataTable = new Game.PlayerLevelDataTable("Table/PlayerLevelData");
        _cardAppearanceTable = new Game.CardAppearanceTable("Table/CardDetail");
        _skillLvTable = new Game.SkillLvTable("Table/Skill");
        _levelGroupTable = new Game.LevelGroupTable("Table/LevelGroup");
        _levelTable = new Game.LevelTable("Table/Level");
        _roundTable = new Game.RoundTable("Table/Round");
        _avgTable = new AVGTable("Table/AVG");
        _tutorialTable = new TutorialTable("Table/Tutorial");
        _enemyTable = new Game.EnemyTable("Table/Enemy");
        _monsterTable = new Game.MonsterInfoTable("Table/MonsterTable");
        _monsterArtTable = new Game.MonsterArtTable("Table/MonsterArt");
        _sceneSpecialTable = new Game.SceneSpecialTable("Table/SceneSpecial");
        _aiTable = new AITable("Table/ai");
        _aiBehaviorTable = new AIBehaviorTable("Table/ai_behavior");
        _aiStateTable = new AIStateTable("Table/ai_state_change");
        _sceneRenderTable = new SceneRenderTable("Table/Scene");
        _trapTable = new TrapTable("Table/Trap");
        _rankupDataTable = new Game.RankupDataTable("Table/Composite");
        _playerTrainingDataTable = new PlayerTrainingDataTable("Table/PlayerTraining");
        _playerTrainingDataV2Table = new PlayerTrainingDataTable("Table/PlayerTrainingV2");
        _optionInfoTable = new OptionInfoTable("Table/OptionInfo");
        _tipTable = new StringTable("Table/Tip");
        _leaveBattleTexTable = new StringTable("Table/LeaveBattleTex");
        _avgTextTabe = new StringTable("Table/AVGText");
        _cardGoldPriceTable = new Game.CardGoldPriceTable("Table/CardGoldPrice");
        _surpassDataTable = new Game.SurpassDataTable("Table/CardSurpass");
        _surpassGroupTable = new Game.SurpassGroupTable("Table/SurpassGroup");
        _reikiUpgradeTable = new Game.ReikiUpgradeTable("Table/ReikiUpgrade");
        _reikiChargeTable = new Game.ReikiChargeTable("Table/ReikiCharge");
        _pyroblastTable = new PyroblastTable("Table/Pyroblast");
        _levelMappingTable = new Game.LevelMappingTable("Table/LevelMapping");
        _dataVersionTable = new DataVersionTable("Table/DataVersion");
        _bscData = new BscDataParser();
    }
    /// <summary>
    /// Steps run in a fixed order: reset if already loaded, queue the cache tables, rename them for
    /// the current language, start the table load, then start the BSC load on its own. Nothing here
    /// waits for the BSC data before OnLoadTableFinish fires. The renaming depends on the
    /// localization table that LoadDataFromResource parses.
    /// </summary>
    public void LoadDataFromCache() {
        if (_cachedDataLoaded) {
            ResetCacheTables();
        }
        UnityEngine.Debug.Log("ABCommonData::LoadDataFromCache");
        // The list starts anew on each load, so tables swapped out by ResetCacheTables are not
        // parsed again.
        m_LoadingTask = null;
        // The queue order is the order in which files are requested and then parsed in
        // _OnLoadTableCompletely.
        _AddTableLoadingTask(_stringTable);
        _AddTableLoadingTask(_poseTable);
        _AddTableLoadingTask(_sobjPosTable);
        _AddTableLoadingTask(_cardTable);
        _AddTableLoadingTask(_cardLevelTable);
        _AddTableLoadingTask(_gameSettings);
        _AddTableLoadingTask(_playerLevelDataTable);
        _AddTableLoadingTask(_cardAppearanceTable);
        _AddTableLoadingTask(_skillLvTable);
        _AddTableLoadingTask(_levelGroupTable);
        _AddTableLoadingTask(_levelTable);
        _AddTableLoadingTask(_roundTable);
        _AddTableLoadingTask(_avgTable);
        _AddTableLoadingTask(_tutorialTable);
        _AddTableLoadingTask(_enemyTable);
        _AddTableLoadingTask(_monsterTable);
        _AddTableLoadingTask(_monsterArtTable);
        _AddTableLoadingTask(_sceneSpecialTable);
        _AddTableLoadingTask(_aiTable);
        _AddTableLoadingTask(_aiBehaviorTable);
        _AddTableLoadingTask(_aiStateTable);
        _AddTableLoadingTask(_sceneRenderTable);
        _AddTableLoadingTask(_trapTable);
        _AddTableLoadingTask(_rankupDataTable);
        _AddTableLoadingTask(_playerTrainingDataTable);
        _AddTableLoadingTask(_playerTrainingDataV2Table);
        _AddTableLoadingTask(_optionInfoTable);
        _AddTableLoadingTask(_leaveBattleTexTable);
        _AddTableLoadingTask(_avgTextTabe);
        _AddTableLoadingTask(_cardGoldPriceTable);
        _AddTableLoadingTask(_surpassDataTable);
        _AddTableLoadingTask(_surpassGroupTable);
        _AddTableLoadingTask(_reikiUpgradeTable);
        _AddTableLoadingTask(_reikiChargeTable);
        _AddTableLoadingTask(_pyroblastTable);
        _AddTableLoadingTask(_levelMappingTable);
        _AddTableLoadingTask(_dataVersionTable);
        _LocalizeTables(m_LoadingTask);
        _StartLoadTable();
        _LoadBSC();
    }
    /// <summary>
    /// Rewrites each table's FileName in place. Only the last path segment is looked up, and
    /// string.Replace then swaps every occurrence of that segment in the path. For Table/Round, the
    /// lookup key is Round. If the mapping returns another name, that name takes Round's place in
    /// the path; if it returns Round, the path is left as it is.
    /// </summary>
    private void _LocalizeTables(System.Collections.Generic.List<GUtTable> tables) {
        foreach (GUtTable table in tables) {
            string fileName = System.IO.Path.GetFileName(table.FileName);
            string language = Game.GameApp.Instance.Language;
            string mappedName = _tableLocalization.Mapping(language, fileName);
            if (fileName != mappedName) {
                table.FileName = table.FileName.Replace(fileName, mappedName);
            }
        }
    }
    /// <summary>
    /// Does the same lookup as _LocalizeTables for any path, but returns the result instead of
    /// changing a table. The input comes back unchanged when the mapping gives the same name.
    /// </summary>
    public string GetLocalizedFile(string path) {
        string fileName = System.IO.Path.GetFileName(path);
        string language = Game.GameApp.Instance.Language;
        string mappedName = _tableLocalization.Mapping(language, fileName);
        if (fileName != mappedName) {
            path = path.Replace(fileName, mappedName);
        }
        return path;
    }
    /// <summary>
    /// Logs every system time zone. Only out-of-memory and security exceptions are caught here; any
    /// other exception reaches the caller.
    /// </summary>
    private void DisplayTimeZone() {
        try {
            UnityEngine.Debug.Log("Display the infomation of all time zone.");
            System.Collections.ObjectModel.ReadOnlyCollection<System.TimeZoneInfo> zones = System.TimeZoneInfo.GetSystemTimeZones();
            foreach (System.TimeZoneInfo zone in zones) {
                UnityEngine.Debug.Log(zone.ToString());
            }
        } catch (System.OutOfMemoryException) {
            UnityEngine.Debug.Log("Failed to display the infomation of all time zone.");
        } catch (System.Security.SecurityException) {
            UnityEngine.Debug.Log("Failed to display the infomation of all time zone.");
        }
    }
    /// <summary>
    /// Makes a new model for each load. With asset bundles on, the queued file names go to
    /// InceptTask, and parsing waits for the listener, whose index arguments are ignored. With them
    /// off, parsing starts in this same call and reads each table through GetAsset on the fresh
    /// model.
    /// </summary>
    private void _StartLoadTable() {
        assetModelTabel = new ABAssetModel();
        if (Game.GameApp.Instance.IsAssetBundleEnabled) {
            ABAssetModel.Listener listener = new ABAssetModel.Listener();
            listener.onLoadComplete = (int index) => {
                _OnLoadTableCompletely();
            };
            listener.onLoadError = (int index, string error) => {
                if (OnLoadTableError != null) {
                    OnLoadTableError();
                }
            };
            System.Collections.Generic.List<string> fileNames = new System.Collections.Generic.List<string>();
            // File names are read after _LocalizeTables has run, so the mapped names are the ones
            // requested.
            foreach (GUtTable table in m_LoadingTask) {
                fileNames.Add(table.FileName);
            }
            assetModelTabel.InceptTask(fileNames, listener);
        } else {
            _OnLoadTableCompletely();
        }
    }
    /// <summary>
    /// Parses each queued table from its loaded TextAsset. A missing asset is logged and that table
    /// stays unparsed. The pass still goes on to link the tables, set CachedDataLoaded and raise
    /// OnLoadTableFinish.
    /// </summary>
    private void _OnLoadTableCompletely() {
        UnityEngine.Debug.Log("ABCommonData::_OnLoadTableCompletely");
        foreach (GUtTable table in m_LoadingTask) {
            UnityEngine.TextAsset textAsset = assetModelTabel.GetAsset(table.FileName) as UnityEngine.TextAsset;
            if (textAsset == null) {
                UnityEngine.Debug.Log("Failed to load table " + table.FileName);
            } else {
                table.ParseText(textAsset.text);
            }
        }
        // Dropped before linking, so the loaded assets are no longer reachable through this class.
        assetModelTabel = null;
        _MakeAssociation();
        _cachedDataLoaded = true;
        if (OnLoadTableFinish != null) {
            OnLoadTableFinish();
        }
    }
    /// <summary>
    /// Linking runs only after every queued table is parsed. The level mapping step goes last
    /// because it copies groups, levels and rounds through the m_Levels and m_Rounds lists that the
    /// two setup calls before it fill.
    /// </summary>
    private void _MakeAssociation() {
        // A single shared placeholder holding as many empty strings as the appearance table has
        // columns. Every card without an appearance row gets this same instance, so a change made
        // through one such card shows on all of them.
        Game.CardAppearance emptyAppearance = new Game.CardAppearance();
        emptyAppearance.Data.AddRange(System.Linq.Enumerable.Repeat(string.Empty, CardAppearanceTable.m_iColumn));
        // After this loop, every card has a non-null Appearance, matched by the card's ID in the
        // appearance table.
        foreach (Game.CardInfo card in CardInfoTable.Data.Values) {
            Game.CardAppearance appearance;
            if (_cardAppearanceTable.Data.TryGetValue(card.ID, out appearance)) {
                card.Appearance = appearance;
            } else {
                UnityEngine.Debug.LogWarning(string.Format("CardAppearance not found. CardID = {0}", card.ID));
                card.Appearance = emptyAppearance;
            }
        }
        _SetupLevelGroupInfo(LevelGroupTable.Data);
        _SetupRoundGroupInfo(LevelTable.Data);
        _SetupSurpassData();
        _SetupSkillTable();
        _SetupLevelMapping();
    }
    /// <summary>
    /// Orders pairs by key alone. It serves as the comparison for sorting the level and round lists
    /// by ID.
    /// </summary>
    private int CompareKeyValuePair<A, B>(System.Collections.Generic.KeyValuePair<A, B> a, System.Collections.Generic.KeyValuePair<A, B> b) where A : System.IComparable {
        return a.Key.CompareTo(b.Key);
    }
    /// <summary>
    /// Gives each group in levelGroupData a fresh m_Levels list. Each list is filled with the
    /// levels whose IDs fall from MakeID(group, 0) up to, but not including, MakeID(group, MAX_ID).
    /// </summary>
    private void _SetupLevelGroupInfo(System.Collections.Generic.Dictionary<int, Game.LevelGroupInfo> levelGroupData) {
        System.Collections.Generic.List<CommonData._LevelRangeData> ranges = new System.Collections.Generic.List<CommonData._LevelRangeData>();
        foreach (System.Collections.Generic.KeyValuePair<int, Game.LevelGroupInfo> pair in levelGroupData) {
            CommonData._LevelRangeData range = new CommonData._LevelRangeData();
            range.id = pair.Key;
            range.min = Game.LevelInfo.MakeID(pair.Key, 0);
            range.max = Game.LevelInfo.MakeID(pair.Key, Game.LevelInfo.MAX_ID);
            range.levels = new System.Collections.Generic.List<Game.LevelInfo>();
            pair.Value.m_Levels = range.levels;
            ranges.Add(range);
        }
        // Both sides are sorted so that a single forward pass can match them: ranges by group ID
        // and levels by level ID. The pass relies on MakeID keeping group order, so a higher group
        // ID yields higher bounds.
        ranges.Sort();
        System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, Game.LevelInfo>> levels = System.Linq.Enumerable.ToList(LevelTable.Data);
        levels.Sort(CompareKeyValuePair<int, Game.LevelInfo>);
        int rangeIndex = 0;
        // For each level, first skip every range whose max is at or below the level's ID. If no
        // range remains, no later level can match, so the loop ends. A level below the current
        // range's min lies between ranges and is left out. A level whose ID equals a range's max
        // is never added to that range.
        foreach (System.Collections.Generic.KeyValuePair<int, Game.LevelInfo> level in levels) {
            while (rangeIndex < ranges.Count && level.Key >= ranges[rangeIndex].max) {
                rangeIndex++;
            }
            if (rangeIndex >= ranges.Count) {
                break;
            }
            if (level.Key >= ranges[rangeIndex].min) {
                ranges[rangeIndex].levels.Add(level.Value);
            }
        }
    }
    /// <summary>
    /// Works like _SetupLevelGroupInfo one layer down. Ranges come from every entry of
    /// LevelTable.Data, each level gets a new m_Rounds list, and rounds are matched to levels by ID
    /// in one sorted pass.
    /// </summary>
    private void _SetupRoundGroupInfo(System.Collections.Generic.Dictionary<int, Game.LevelInfo> levelData) {
        System.Collections.Generic.List<CommonData._LevelRangeData> ranges = new System.Collections.Generic.List<CommonData._LevelRangeData>();
        foreach (System.Collections.Generic.KeyValuePair<int, Game.LevelInfo> pair in LevelTable.Data) {
            CommonData._LevelRangeData range = new CommonData._LevelRangeData();
            range.id = pair.Key;
            range.min = Game.RoundInfo.MakeID(pair.Key, 0);
            range.max = Game.RoundInfo.MakeID(pair.Key, Game.RoundInfo.MAX_ID);
            range.rounds = new System.Collections.Generic.List<Game.RoundInfo>();
            pair.Value.m_Rounds = range.rounds;
            ranges.Add(range);
        }
        ranges.Sort();
        System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, Game.RoundInfo>> rounds = System.Linq.Enumerable.ToList(RoundTable.Data);
        rounds.Sort(CompareKeyValuePair<int, Game.RoundInfo>);
        int rangeIndex = 0;
        foreach (System.Collections.Generic.KeyValuePair<int, Game.RoundInfo> round in rounds) {
            while (rangeIndex < ranges.Count && round.Key >= ranges[rangeIndex].max) {
                rangeIndex++;
            }
            if (rangeIndex >= ranges.Count) {
                break;
            }
            if (round.Key >= ranges[rangeIndex].min) {
                ranges[rangeIndex].rounds.Add(round.Value);
            }
        }
    }
    /// <summary>
    /// Replaces each surpass entry's MaterialIDs with the IDs of its groups, joined in GroupIDs
    /// order. An unknown group ID adds nothing, and repeated groups or material IDs are kept as
    /// they are, not merged.
    /// </summary>
    private void _SetupSurpassData() {
        foreach (Game.SurpassData surpass in SurpassDataTable.Data.Values) {
            System.Collections.Generic.List<int> materialIDs = new System.Collections.Generic.List<int>();
            foreach (int groupID in surpass.GroupIDs) {
                if (SurpassGroupTable.Data.ContainsKey(groupID)) {
                    materialIDs.AddRange(SurpassGroupTable.Data[groupID]);
                }
            }
            surpass.MaterialIDs = materialIDs;
        }
    }
    /// <summary>
    /// Runs on every cache load, so the skill table points at the table instances just parsed,
    /// including any that ResetCacheTables swapped in.
    /// </summary>
    private void _SetupSkillTable() {
        _skillTable.m_SkillLVTable = _skillLvTable;
        _skillTable.m_ReikiUpgradeTable = _reikiUpgradeTable;
    }
    /// <summary>
    /// Creates a group for each mapping entry by copying the group named by m_MappingID under the
    /// new ID m_GroupID. If the new ID already exists in LevelGroupTable, including one added by an
    /// earlier entry in this loop, it is only listed in the warning. An entry whose source group is
    /// missing is skipped without a log.
    /// </summary>
    private void _SetupLevelMapping() {
        System.Collections.Generic.List<string> duplicateIDs = new System.Collections.Generic.List<string>();
        System.Collections.Generic.Dictionary<int, Game.LevelGroupInfo> newGroups = new System.Collections.Generic.Dictionary<int, Game.LevelGroupInfo>();
        System.Collections.Generic.Dictionary<int, Game.LevelInfo> newLevels = new System.Collections.Generic.Dictionary<int, Game.LevelInfo>();
        foreach (Game.LevelMappingInfo mapping in LevelMappingTable.Data) {
            if (LevelGroupTable.Data.ContainsKey(mapping.m_GroupID)) {
                duplicateIDs.Add(mapping.m_GroupID.ToString());
            } else {
                Game.LevelGroupInfo sourceGroup;
                if (LevelGroupTable.Data.TryGetValue(mapping.m_MappingID, out sourceGroup)) {
                    Game.LevelGroupInfo group = sourceGroup.Copy();
                    group.m_ID = mapping.m_GroupID;
                    // Each level and round copy keeps its sequence number but gets an ID built
                    // from its new parent ID. It then overwrites any entry with that ID in
                    // LevelTable or RoundTable.
                    foreach (Game.LevelInfo sourceLevel in group.m_Levels) {
                        int levelNo = Game.LevelInfo.ToSquenceNO(sourceLevel.m_ID);
                        Game.LevelInfo level = sourceLevel.Copy();
                        level.m_ID = Game.LevelInfo.MakeID(group.m_ID, levelNo);
                        foreach (Game.RoundInfo sourceRound in level.m_Rounds) {
                            int roundNo = Game.RoundInfo.ToSquenceNO(sourceRound.m_ID);
                            Game.RoundInfo round = sourceRound.Copy();
                            round.m_ID = Game.RoundInfo.MakeID(level.m_ID, roundNo);
                            RoundTable.Data[round.m_ID] = round;
                        }
                        LevelTable.Data[level.m_ID] = level;
                        newLevels[level.m_ID] = level;
                    }
                    LevelGroupTable.Data[mapping.m_GroupID] = group;
                    newGroups[mapping.m_GroupID] = group;
                }
            }
        }
        // Rebuilds the level lists of the new groups and the round lists from the updated tables.
        // This links the copies to the renumbered levels and rounds instead of to whatever lists
        // Copy carried over.
        _SetupLevelGroupInfo(newGroups);
        _SetupRoundGroupInfo(newLevels);
        if (duplicateIDs.Count > 0) {
            UnityEngine.Debug.LogWarning("Duplicate Mapping Group ID :" + string.Join(", ", duplicateIDs.ToArray()));
        }
    }
    /// <summary>
    /// Creates the list on first use after LoadDataFromCache has cleared it.
    /// </summary>
    private void _AddTableLoadingTask(GUtTable table) {
        if (m_LoadingTask == null) {
            m_LoadingTask = new System.Collections.Generic.List<GUtTable>();
        }
        m_LoadingTask.Add(table);
    }
    /// <summary>
    /// Loads the BSC container outside the table queue. The loaded object must be a GameObject
    /// carrying TextAssetCollector. Each collected text is passed to Parse on the same _bscData, in
    /// list order. A missing component only logs a warning.
    /// </summary>
    private void _LoadBSC() {
        ABAssetModel assetModel = new ABAssetModel();
        System.Action<UnityEngine.Object> onLoaded = (UnityEngine.Object asset) => {
            TextAssetCollector collector = ((UnityEngine.GameObject)asset).GetComponent<TextAssetCollector>();
            if (collector != null) {
                foreach (UnityEngine.TextAsset textAsset in collector.textCollects) {
                    _bscData.Parse(textAsset.text);
                }
            } else {
                UnityEngine.Debug.LogWarning("Failed to load bsc!!!!");
            }
            assetModel = null;
        };
        assetModel.GetAsset("Table/BscContainer", onLoaded);
    }
    /// <summary>
    /// Reads the UIContent table queued by LoadDataFromCache. TranslatedLocalString instead reads
    /// the local table that LoadDataFromResource parses.
    /// </summary>
    public string TranslatedString(int key) {
        return _stringTable.GetString(key);
    }
    public string TranslatedLocalString(int key) {
        return _localStringTable.GetString(key);
    }
    /// <summary>
    /// Returns null for an unknown ID instead of throwing.
    /// </summary>
    public Game.CardInfo FindCardInfo(int id) {
        return _cardTable.Data.ContainsKey(id) ? _cardTable.Data[id] : null;
    }
    /// <summary>
    /// Both outputs are reset to 0 first. So a missing or non-object AssistReward, or a field that
    /// is absent or not a number, yields 0. Convert.ToInt32 rounds a fractional n to the nearest
    /// integer, with ties going to even: 2.5 gives 2 and 3.5 gives 4.
    /// </summary>
    public void GetAssitReward(ref int friendValue, ref int strangerValue) {
        friendValue = strangerValue = 0;
        JSONObject reward = this.GameSettings.Get("AssistReward");
        if (reward != null && reward.IsObject()) {
            JSONObject friend = reward.GetField("friend");
            friendValue = friend != null && friend.IsNumber() ? System.Convert.ToInt32(friend.n) : 0;
            JSONObject stranger = reward.GetField("stranger");
            strangerValue = stranger != null && stranger.IsNumber() ? System.Convert.ToInt32(stranger.n) : 0;
        }
    }
    /// <summary>
    /// This getter and the single-value getters below convert the setting's n directly, without the
    /// fallbacks GetAssitReward uses. A fractional n is rounded to the nearest integer rather than
    /// truncated.
    /// </summary>
    public int GetCardCapacityMax() {
        JSONObject setting = this.GameSettings.Get("MaxCardCapacity");
        return System.Convert.ToInt32(setting.n);
    }
    public int ExtendingCardCapacityPrice() {
        JSONObject setting = this.GameSettings.Get("CardCapacityPrice");
        return System.Convert.ToInt32(setting.n);
    }
    public int GetCardExtendingCapacity() {
        JSONObject setting = this.GameSettings.Get("CardCapacityExtension");
        return System.Convert.ToInt32(setting.n);
    }
    public int GetFriendNumMax() {
        JSONObject setting = this.GameSettings.Get("MaxFriendCapacity");
        return System.Convert.ToInt32(setting.n);
    }
    public int GetExtendingFriendNumPrice() {
        JSONObject setting = this.GameSettings.Get("FriendCapacityPrice");
        return System.Convert.ToInt32(setting.n);
    }
    public int GetFriendExtendingNum() {
        JSONObject setting = this.GameSettings.Get("FriendCapacityExtension");
        return System.Convert.ToInt32(setting.n);
    }
    /// <summary>
    /// Finds the first GachaSetting entry whose Type string equals the enum name of type, compared
    /// case-sensitively. Entries with names outside Game.GachaType, or for other types, are
    /// skipped. Null comes back when nothing matches.
    /// </summary>
    public GachaItemData GetGachaData(Game.GachaType type) {
        JSONObject gachaSetting = this.GameSettings.Get("GachaSetting");
        string[] typeNames = System.Enum.GetNames(typeof(Game.GachaType));
        // Enum.GetNames and Enum.GetValues list the members in the same order, so a given index
        // picks the value named at that same index.
        Game.GachaType[] typeValues = (Game.GachaType[])System.Enum.GetValues(typeof(Game.GachaType));
        GachaItemData result = null;
        foreach (JSONObject entry in gachaSetting.list) {
            string typeName = entry.GetField("Type").str;
            int typeIndex = -1;
            for (int k = 0; k < typeNames.Length; k++) {
                if (typeNames[k] == typeName) {
                    typeIndex = k;
                    break;
                }
            }
            if (typeIndex == -1 || typeValues[typeIndex] != type) {
                continue;
            }
            result = new GachaItemData();
            result.type = typeValues[typeIndex];
            // The cast truncates toward zero, unlike the Convert.ToInt32 getters: an n of 2.7
            // gives 2 here but 3 there.
            result.gachaID = (int)entry.GetField("GachaID").n;
            result.feeType = entry.GetField("FeeType").str;
            JSONObject fees = entry.GetField("Fees");
            // Each key of Fees is a count, parsed with int.Parse, which throws on a non-numeric
            // key. Its value's n, truncated, is the price. Fees are added in the object's key
            // order. For example, keys 1 and 10 with values 300 and 2800 give FeeData(1, 300) and
            // then FeeData(10, 2800).
            foreach (string feeKey in fees.keys) {
                int count = int.Parse(feeKey);
                int price = (int)fees.GetField(feeKey).n;
                GachaItemData.FeeData fee = new GachaItemData.FeeData(count, price);
                result.fees.Add(fee);
            }
            break;
        }
        return result;
    }
    public int StaminaPrice() {
        JSONObject setting = this.GameSettings.Get("StaminaRecoveryPrice");
        return System.Convert.ToInt32(setting.n);
    }
    public int StaminaRecovery() {
        JSONObject setting = this.GameSettings.Get("StaminaRecovery");
        return System.Convert.ToInt32(setting.n);
    }
    public int StaminaRecoveryLowerBound() {
        JSONObject setting = this.GameSettings.Get("StaminaRecoveryLowerBound");
        return System.Convert.ToInt32(setting.n);
    }
    public int StaminaMax() {
        JSONObject setting = this.GameSettings.Get("StaminaMax");
        return System.Convert.ToInt32(setting.n);
    }
    public int GetFriendshipValueMax() {
        JSONObject setting = this.GameSettings.Get("MaxFriendshipValue");
        return System.Convert.ToInt32(setting.n);
    }
    public int GetRevivePrice() {
        JSONObject setting = this.GameSettings.Get("ReviveFee");
        return System.Convert.ToInt32(setting.n);
    }
    /// <summary>
    /// Picks a uniform index in [0, Count) over a fresh array copy of the table's values. An empty
    /// table yields string.Empty. The next two methods do the same on their own tables.
    /// </summary>
    public string GetRandomTip() {
        if (_tipTable.Data.Values.Count > 0) {
            System.Random random = new System.Random();
            return System.Linq.Enumerable.ToArray(_tipTable.Data.Values)[random.Next(0, _tipTable.Data.Values.Count)];
        }
        return string.Empty;
    }
    public string GetRandomLeaveBattleTex() {
        if (_leaveBattleTexTable.Data.Values.Count > 0) {
            System.Random random = new System.Random();
            return System.Linq.Enumerable.ToArray(_leaveBattleTexTable.Data.Values)[random.Next(0, _leaveBattleTexTable.Data.Values.Count)];
        }
        return string.Empty;
    }
    public string GetRandomLoadingTip() {
        if (_loadingTipTable.Data.Values.Count > 0) {
            System.Random random = new System.Random();
            return System.Linq.Enumerable.ToArray(_loadingTipTable.Data.Values)[random.Next(0, _loadingTipTable.Data.Values.Count)];
        }
        return string.Empty;
    }
    /// <summary>
    /// Returns the tips sorted by ascending integer key, not in dictionary enumeration order. An
    /// empty table gives an empty list.
    /// </summary>
    public System.Collections.Generic.List<string> GetSortedLoadingTip() {
        System.Collections.Generic.List<string> tips = new System.Collections.Generic.List<string>();
        if (_loadingTipTable.Data.Values.Count > 0) {
            System.Collections.Generic.List<int> keys = new System.Collections.Generic.List<int>(_loadingTipTable.Data.Keys);
            keys.Sort();
            for (int i = 0; i < keys.Count; i++) {
                tips.Add(_loadingTipTable.Data[keys[i]]);
            }
        }
        return tips;
    }
    /// <summary>
    /// Produces one name per payment kind, in input order.
    /// </summary>
    public System.Collections.Generic.List<string> PaymentToString(System.Collections.Generic.List<Game.PaymentKind> _lisPayment) {
        System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
        foreach (Game.PaymentKind payment in _lisPayment) {
            names.Add(PaymentToString(payment));
        }
        return names;
    }
    /// <summary>
    /// A kind not listed in the switch keeps the starting key, which is the same as the AppStore
    /// key, so it gets the AppStore text.
    /// </summary>
    public string PaymentToString(Game.PaymentKind _ePayment) {
        int stringKey = 5000671;
        switch (_ePayment) {
        case Game.PaymentKind.AppStore:
            stringKey = 5000671;
            break;
        case Game.PaymentKind.Google:
            stringKey = 5000672;
            break;
        case Game.PaymentKind.Hami:
            stringKey = 5000673;
            break;
        case Game.PaymentKind.TWM:
            stringKey = 5000674;
            break;
        case Game.PaymentKind.Gateway:
            stringKey = 5000675;
            break;
        }
        return TranslatedString(stringKey);
    }
    /// <summary>
    /// Describes one group or level: its ID bounds and the list to fill. The group pass uses levels
    /// and the round pass uses rounds, leaving the other list null.
    /// </summary>
    private class _LevelRangeData : System.IComparable {
        public int id;
        public int min;
        public int max;
        public System.Collections.Generic.List<Game.LevelInfo> levels;
        public System.Collections.Generic.List<Game.RoundInfo> rounds;

        public _LevelRangeData() {
        }

        /// <summary>
        /// Sorts by id ascending through subtraction. The order holds while the difference of two
        /// ids fits in an int; for example, ids 5 and 3 give 2, so 5 sorts after 3.
        /// </summary>
        public int CompareTo(object d) {
            return id - ((CommonData._LevelRangeData)d).id;
        }
    }
    /// <summary>
    /// These values match the ints stored under My_Language, which the lang property casts to this
    /// type.
    /// </summary>
    public enum Lang : int {
        TW = 0,
        CN = 1,
        EN = 2,
        Count = 3,
    }
    /// <summary>
    /// Shared signature for the three load events, which pass no arguments.
    /// </summary>
    public delegate void LoadTableCallBack();
}
