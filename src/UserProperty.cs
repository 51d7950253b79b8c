/*
 * Keeps one player's save state in memory and moves it between typed fields, one JSON file per
 * section on the device, and a single cloud record. Each section is serialized with MiniJSON and
 * encrypted by setSaveData, which writes it to its own file and records its hash in hashDic. The
 * Version file stores the user ID, the device ID and those hashes, so it must be read before every
 * other section and written after them. Loading first decides from the Version data whether the
 * save belongs to this user and device. It then loads every section, starts a fresh game or shows
 * a choice popup, and a cloud copy can be compared with the local one and adopted in its place.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using MiniJSON;
using Encryption;
using UniRx;
using UniRx.Triggers;
using VoxelBusters.NativePlugins;

public class UserProperty
{
    /// <summary>
    /// Result of matching a save's user and device against this phone. LoadUserProperty picks its
    /// next step from it, and only Player and Offline go on to load the saved sections.
    /// </summary>
    public enum LoadType
    {
        Player,
        Offline,
        NewPlayer,
        NewGuest,
        DiffPlayer,
        DiffGuest,
        FileError,
    }
    /// <summary>
    /// Each member name below is the JSON key of one stored field. Renaming a member changes the
    /// key that is written and read, so saves that already exist can no longer be read under that
    /// field.
    /// </summary>
    private enum eZombie { Serial, ID, IsLock, IsDispatched }
    private enum eZomFirm { Level, Trait, TraitLock }
    private enum eDispatch { IsDispatched, FinishTime, LastFinishTime, Duration, GoldReward }
    private enum eProperty { ZombieLastSerial, Gold, Candy, EXP, StackedEXP, AccountLv, RemoveAD, Tutorial }
    private enum eResearch { Firm_Battle, Firm_Product, Firm_Invention, Date_Invention, Achivement, NewbieStackCount }
    private enum eTime { CoolTime, OverloadRemainTime, NewbieTimer, AutoCompositeTimer, AutoProductNewbieTimer, ShowdownClearTime, SavedTime }
    private enum eScore {
        ZombieMakeCount, CompositeCount,
        Lib_Zom_Set, Lib_Zom_Lv, Lib_Mon_Kill,
        MonsterKillCount, MaxCleardStage, HighestBattleReward,
    }
    private enum eOption {
        PauseAutoProduct,
        PauseAutoComposite,
        BGM,
        SFX,
        EnergySave,
        PreventSleep,
        DidRating,
        PushNotice,
    }
    /// <summary>
    /// The members after DeviceID have the same names as the eFile sections, which lets SaveVersion
    /// look up each section's hash in hashDic by name.
    /// </summary>
    private enum eVersion { UserID, DeviceID, Lobby, GroupInfo, Research, Time, Property, Send, Score, Option }

    // Crypt Key
    private static bool isOldType = false;
    /// <summary>
    /// Two keys per section, passed as the two key arguments of every encrypt and decrypt call for
    /// that file. Changing a pair makes files written with the old pair fail the first decryption
    /// attempt in getDecryptData.
    /// </summary>
    private static Dictionary<eFile, string[]> cryptKeyDic = new Dictionary<eFile, string[]>()
    {
        { eFile.Lobby,      new string[2]{ "LOBBY_KEY_1", "LOBBY_KEY_2" } },
        { eFile.GroupInfo,  new string[2]{ "GROUPINFO_KEY_1", "GROUPINFO_KEY_2" } },
        { eFile.Research,   new string[2]{ "RESEARCH_KEY_1", "RESEARCH_KEY_2" } },
        { eFile.Time,       new string[2]{ "TIME_KEY_1", "TIME_KEY_2" } },
        { eFile.Property,   new string[2]{ "PROPERTY_KEY_1", "PROPERTY_KEY_2" } },
        { eFile.Send,       new string[2]{ "SEND_KEY_1", "SEND_KEY_2" } },
        { eFile.Score,      new string[2]{ "SCORE_KEY_1", "SCORE_KEY_2" } },
        { eFile.Option,     new string[2]{ "OPTION_KEY_1", "OPTION_KEY_2" } },
        { eFile.Version,    new string[2]{ "VERSION_KEY_1", "VERSION_KEY_2" } },
    };

    // Contents Dictionary
    private static Dictionary<string, string> hashDic = new Dictionary<string, string>()
    {
        { eFile.Lobby.ToString(), string.Empty },
        { eFile.GroupInfo.ToString(), string.Empty },
        { eFile.Research.ToString(), string.Empty },
        { eFile.Time.ToString(), string.Empty },
        { eFile.Property.ToString(), string.Empty },
        { eFile.Send.ToString(), string.Empty },
        { eFile.Score.ToString(), string.Empty },
        { eFile.Option.ToString(), string.Empty },
    };
    /// <summary>
    /// The record uploaded to the cloud: five plain summary fields plus the encrypted content of
    /// every section. setSaveData and getLoadData keep the section entries equal to the file
    /// contents. SetLoadData overwrites entries from a downloaded record, so after a download these
    /// entries describe the cloud copy, not the files.
    /// </summary>
    private static Dictionary<string, string> dataForCloudDic = new Dictionary<string, string>() 
    {
        { "Device", string.Empty },
        { "Level", string.Empty },
        { "Gold", string.Empty },
        { "Candy", string.Empty },
        { "DateTime", string.Empty },
        { eFile.Version.ToString(), string.Empty },
        { eFile.Lobby.ToString(), string.Empty },
        { eFile.GroupInfo.ToString(), string.Empty },
        { eFile.Research.ToString(), string.Empty },
        { eFile.Time.ToString(), string.Empty },
        { eFile.Property.ToString(), string.Empty },
        { eFile.Send.ToString(), string.Empty },
        { eFile.Score.ToString(), string.Empty },
        { eFile.Option.ToString(), string.Empty },
    };

    /// <summary>
    /// Inverse view of removeTopAD, the field that is saved under RemoveAD.
    /// </summary>
    public bool AllowTopADBanner
    {
        get { return !removeTopAD; }
        set { removeTopAD = !value; }
    }
    private bool removeTopAD;
    /// <summary>
    /// Set true only when a load path has finished filling the fields. It stays false while a
    /// new-game or file-error popup is waiting for the player.
    /// </summary>
    public bool IsLoadProcessFinished { get; set; }
    /// <summary>
    /// Holds either the signed-in game-service ID or the literal "Guest". SaveAllData replaces
    /// "Guest" with the signed-in ID when one is available.
    /// </summary>
    public string UserID = string.Empty;
    public string UserDevice = string.Empty;
    public TimeSpan OverloadRemainTime = TimeSpan.Zero;
    /// <summary>
    /// InitializeUserProperty replaces this list and the dictionaries below with new instances, so
    /// references taken before a load point at the discarded ones.
    /// </summary>
    public List<ZombieLobbyData> ZombieList;
    public Dictionary<int, int> ZombieLevelDic;
    public Dictionary<int, eTraitType> ZombieTraitDic;
    public Dictionary<int, bool> ZombieTraitLockDic;
    public Dictionary<eBattleFirmType, int> BattleLevelDic;
    public Dictionary<eProductFirmType, int> ProductLevelDic;
    public Dictionary<eInvention, int> InventionLevelDic;
    public Dictionary<eInvention, DateTime> InventionDateDic;
    public Dictionary<eAchieveItem, long> AchievementStatusDic;
    public Dictionary<eCoolTime, DateTime> CoolTimeDic;
    public Dictionary<int, bool> LibZomSetRewardAcceptDic;
    public Dictionary<int, int> LibZomLvRewardAcceptDic;
    public Dictionary<int, long> ZombieMakeCountDic;
    public Dictionary<int, int> LibMonKillRewardAcceptDic;
    public Dictionary<int, int> MonsterKillCountDic;
    public Dictionary<int, DateTime> ShowdownClearDateDic;
    public DispatchInfo Dispatch;
    public long CompositeCount;
    /// <summary>
    /// Gold and Gem are held in SimpleLongEncrypt wrappers. Gem is saved, and sent to the cloud,
    /// under the key Candy.
    /// </summary>
    public SimpleLongEncrypt Gold;
    public SimpleLongEncrypt Gem;
    public double EXP;
    public double StackedEXP;
    /// <summary>
    /// Highest zombie ID owned. checkMaxGradeZombie only ever raises it, so it never goes below
    /// this starting value.
    /// </summary>
    public int MaxGradeZombieID = 101;
    public int AccountLevel;
    public bool DidRating;
    public bool PushNotice = true;
    /// <summary>
    /// SetUserToNewPlayer forces -1 for a fresh game; a loaded save restores its stored value.
    /// </summary>
    public int Tutorial = -1;
    public int MaxClearedStage = 1;
    public bool BGM = true;
    public bool SFX = true;
    /// <summary>
    /// 3 is also the value LoadOptionData restores when option data is missing.
    /// </summary>
    public int EnergySave = 3;
    /// <summary>
    /// Last serial handed out by AddZombie. It is saved as ZombieLastSerial, so serials keep
    /// counting up across sessions instead of restarting.
    /// </summary>
    private long zombieSerial;
    public int NewbieStackCount;
    /// <summary>
    /// These timers are saved as whole numbers (cast to int), so any fraction is dropped on every
    /// save.
    /// </summary>
    public float NewbieTimer;
    public float AutoCompositeTimer;
    public float AutoProductNewbieTimer;
    public bool PauseAutoProduct;
    public bool PauseAutoComposite;
    public long HighestBattleReward;
    public DateTime LastSavedTime;
    public bool PreventSleep = false;
    
    /// <summary>
    /// Builds the default containers at once, so App.Instance.GameData must already be loaded.
    /// LoadUserProperty or LoadUserPropertyFromCloud is what fills them afterwards.
    /// </summary>
    public UserProperty()
    {
        IsLoadProcessFinished = false;

        InitializeUserProperty();
    }

    /// <summary>
    /// Reads each section file. With isNewPlayer it instead passes null for every section, so each
    /// Load method takes its empty-input default branch. For a new player the user becomes the
    /// signed-in ID, or "Guest" when offline or when the service reports no ID, and the device
    /// becomes this phone's UID.
    /// </summary>
    void LoadAllUserDataLocal(bool isNewPlayer)
    {
        if (isNewPlayer)
        {
            if (App.Instance.GameServiceMgr.IsConnected)
                UserID = string.IsNullOrEmpty(PhoneInfo.UserID) ? "Guest" : PhoneInfo.UserID;
            else
                UserID = "Guest";

            UserDevice = PhoneInfo.UID;
        }

        var dic = new Dictionary<eFile, string>();
        foreach (var type in Enum.GetValues(typeof(eFile)))
        {
            // Version is skipped because LoadVersionData has already consumed it and filled
            // hashDic, which the section reads below need for their hash checks.
            if ((eFile)type == eFile.Version)
                continue;

            if (isNewPlayer)
                dic.Add((eFile)type, null);
            else
                dic.Add((eFile)type, getLoadData((eFile)type));
        }

        // Each Load method writes into the containers made by InitializeUserProperty and assumes
        // those defaults already hold every key.
        LoadZombieData(dic[eFile.Lobby]);
        LoadZombieFirmData(dic[eFile.GroupInfo]);
        LoadResearchData(dic[eFile.Research]);
        LoadTimeData(dic[eFile.Time]);
        LoadPropertyData(dic[eFile.Property]);
        LoadDispatchData(dic[eFile.Send]);
        LoadScoreData(dic[eFile.Score]);
        LoadOptionData(dic[eFile.Option]);
    }

    LoadType LoadAllUserDataCloud()
    {
        // The cloud Version entry is decrypted and run through the same user and device checks as
        // a local load. The other files are loaded only when the result is Player; otherwise this
        // phone's user and device stay as they were.
        string localUserID = UserID;
        string localDevice = UserDevice;
        // Decrypting Version from the cloud record also sets isOldType. LoadVersionData reads that
        // flag to decide whether to copy the cloud hashes into hashDic.
        var type = LoadVersionData(getDecryptData(eFile.Version, dataForCloudDic[eFile.Version.ToString()]));
        if (type == LoadType.Player)
        {
            // Emptying the containers first keeps local zombies and counters from mixing into the
            // adopted cloud state.
            InitializeUserProperty();

            foreach (var file in Enum.GetValues(typeof(eFile)))
            {
                if ((eFile)file == eFile.Version)
                    continue;

                // Replaces each encrypted entry in place with its decrypted JSON, checked against
                // the cloud hashes just read. An entry that fails comes back null, and that
                // section then loads its defaults.
                dataForCloudDic[((eFile)file).ToString()] = getDecryptData((eFile)file, dataForCloudDic[((eFile)file).ToString()]);
            }

            LoadZombieData(dataForCloudDic[eFile.Lobby.ToString()]);
            LoadZombieFirmData(dataForCloudDic[eFile.GroupInfo.ToString()]);
            LoadResearchData(dataForCloudDic[eFile.Research.ToString()]);
            LoadTimeData(dataForCloudDic[eFile.Time.ToString()]);
            LoadPropertyData(dataForCloudDic[eFile.Property.ToString()]);
            LoadDispatchData(dataForCloudDic[eFile.Send.ToString()]);
            LoadScoreData(dataForCloudDic[eFile.Score.ToString()]);
            LoadOptionData(dataForCloudDic[eFile.Option.ToString()]);
            // Writes the adopted state to the device files and uploads it, which also puts
            // encrypted content back into dataForCloudDic.
            SaveAllData();
        }
        else
        {
            // LoadVersionData overwrote UserID and UserDevice with the cloud values, so they are
            // restored when the record is rejected.
            UserID = localUserID;
            UserDevice = localDevice;
        }
        return type;
    }

    /// <summary>
    /// Copies the downloaded record's known keys into dataForCloudDic and ignores any others. Input
    /// that does not deserialize to a JSON object makes the loop throw, so the method returns
    /// false. Entries copied before a failure stay changed.
    /// </summary>
    public bool SetLoadData(string savedData)
    {
        try
        {
            // Deserialize로 언패킹
            var dic = (Dictionary<string, object>)Json.Deserialize(savedData);
            foreach (var key in dic.Keys)
            {
                if (dataForCloudDic.ContainsKey(key))
                {
                    // Each value is kept as its string form. Level, Gold, Candy and DateTime are
                    // parsed back only when LoadUserPropertyFromCloud shows them.
                    dataForCloudDic[key] = dic[key].ToString();
                    if (dataForCloudDic[key] == null)
                        throw new ArgumentException("서버 저장 데이터 로드 실패", key);
                }
            }
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Classifies a decrypted Version record and, as a side effect, sets UserID, UserDevice and,
    /// for an encrypted record, hashDic. Null or empty input means no save exists. A missing key or
    /// non-object JSON ends in FileError.
    /// </summary>
    public LoadType LoadVersionData(string loadedData)
    {
        if (string.IsNullOrEmpty(loadedData))
        {
            if (App.Instance.GameServiceMgr.IsConnected)
                return LoadType.NewPlayer;
            else
                return LoadType.NewGuest;
        }

        string savedUserID = string.Empty;
        string savedDevice = string.Empty;

        try
        {
            // Deserialize로 언패킹
            var dic = (Dictionary<string, object>)Json.Deserialize(loadedData);
            savedUserID = dic[eVersion.UserID.ToString()].ToString();
            savedDevice = dic[eVersion.DeviceID.ToString()].ToString();
            // A plain-JSON Version record (isOldType set by the preceding getDecryptData call)
            // carries no hashes, so hashDic keeps its current values.
            if (!isOldType)
            {
                foreach (var file in Enum.GetValues(typeof(eFile)))
                {
                    if ((eFile)file == eFile.Version)
                        continue;
                    // A record that lacks one section's hash throws here, and the whole load
                    // becomes FileError.
                    hashDic[((eFile)file).ToString()] = (string)dic[((eFile)file).ToString()];
                }
            }
        }
        catch (Exception)
        {
            return LoadType.FileError;
        }

        UserID = savedUserID;
        UserDevice = savedDevice;

        // 시나리오
        // 1. Player
        //   1-1. State : 파일에 로드된게 있음. 로컬과 게임서비스 모두 로그인. id 일치.
        //   1-2. LogicType : id와 uid는 파일에서 갖고온 값 그대로 사용
        // 2. Offline
        //   2-1. State : 파일에 로드된게 있음. 로컬 로그인 + 게임서비스 로그인 X. UID만 일치.
        //   2-2. LogicType : id는 파일에서 갖고온 값 그대로 사용. uid는 PhoneInfo에서 가져옴(화면출력용으로)
        // 3. New Player
        //   3-1. State : 파일에 로드된게 없음. 로컬과 게임서비스 모두 로그인.
        //   3-2. LogicType : Guest로 신규게임 시작. 로컬, 게임서비스 로그인을 시도. 로그인 시도 실패시 offline으로...
        // 4. New Guest
        //   4-1. State : 파일에 로드된게 없음. 로컬 로그인 + 게임서비스 로그인 X.
        //   4-2. LogicType : Guest 모드로 신규게임 시작. 게임서비스 로그인을 시도. 로그인 시도 성공시에는 bNewpalyer = true로 1번 로직 수행. 실패시 재로그인 팝업..
        // 5. Diff Player
        //   5-1. State : 파일에 로드된게 있음. 로컬과 게임서비스 모두 로그인. id 불일치.
        //   5-2. LogicType : 신규게임 or 게스트로그인 선택 팝업...
        // 6. Diff Guest
        //   6-1. State : 파일에 로드된게 있음. 로컬 로그인 + 게임서비스 로그인 X. 로드된파일 id는 guest. database UID와 불일치.
        //   6-2. LogicType : 신규게임 or 게스트로그인 선택 팝업...
        // 7. File Error
        //   7-1. State : 로컬 파일은 있는데 내용물이 없거나, 형식에 어긋나게 되어있는 경우
        //   7-2. LogicType : 신규게임 or 게스트로그인 선택 팝업...

        LoadType type = LoadType.Player;
        // Being signed in but reporting an empty service ID is handled as offline by clearing
        // isConnected.
        bool isConnected = App.Instance.GameServiceMgr.IsConnected;
        if (isConnected)
        {
            string userID = PhoneInfo.UserID;
            if (string.IsNullOrEmpty(userID))
                isConnected = false;
            else
            {
                // Signed in, but the saved record has an empty user ID that cannot be matched, so
                // the result is FileError.
                if (string.IsNullOrEmpty(UserID))
                {
                    type = LoadType.FileError;
                    return type;
                }

                if (UserID.Equals(userID))
                {
                    type = LoadType.Player;
                    return type;
                }
                else
                {
                    // A guest save made on this same device is claimed by the signed-in player.
                    // For example, a save stored as Guest with a matching UID, while signed in as
                    // abc, gives UserID abc and Player. A guest save from another device, or
                    // another named player's save, gives DiffPlayer.
                    if (UserID == "Guest")
                    {
                        if (UserDevice.Equals(PhoneInfo.UID))
                        {
                            UserID = userID;
                            type = LoadType.Player;
                            return type;
                        }
                        else
                        {
                            type = LoadType.DiffPlayer;
                            return type;
                        }
                    }
                    else
                    {
                        type = LoadType.DiffPlayer;
                        return type;
                    }
                }
            }
        }

        if (!isConnected)
        {
            // Offline, only the device decides. The same UID keeps the saved ID and gives Offline.
            // A different UID resets the user to Guest on this phone's UID and gives DiffGuest.
            if (UserDevice.Equals(PhoneInfo.UID))
            {
                type = LoadType.Offline;
                return type;
            }
            else
            {
                UserID = "Guest";
                UserDevice = PhoneInfo.UID;
                type = LoadType.DiffGuest;
                return type;
            }
        }

        type = LoadType.DiffPlayer;
        return type;
    }

    /// <summary>
    /// Appends to ZombieList rather than replacing it, so it relies on InitializeUserProperty
    /// having emptied the list, and a second call duplicates every zombie. Serial goes through
    /// Convert.ToInt64, which accepts any boxed numeric type.
    /// </summary>
    public void LoadZombieData(string loadedData)
    {
        if (string.IsNullOrEmpty(loadedData))
            return;

        // Deserialize로 언패킹
        var json = (IList)Json.Deserialize(loadedData);
        for (int i = 0; i < json.Count; ++i)
        {
            var dic = (Dictionary<string, object>)json[i];
            var zdata = new ZombieLobbyData((int)dic[eZombie.ID.ToString()], Convert.ToInt64(dic[eZombie.Serial.ToString()]),
                                            (bool)dic[eZombie.IsLock.ToString()], (bool)dic[eZombie.IsDispatched.ToString()]);
            ZombieList.Add(zdata);
        }
    }

    /// <summary>
    /// Empty input sets every known zombie to level 1 with no trait, replacing the level 0 that
    /// InitializeUserProperty seeds. Otherwise every ID in the game data must appear in both Level
    /// and Trait, or the lookup throws.
    /// </summary>
    public void LoadZombieFirmData(string loadedData)
    {
        if (string.IsNullOrEmpty(loadedData))
        {
            var ids = new List<int>(ZombieLevelDic.Keys);
            foreach (var id in ids)
            {
                ZombieLevelDic[id] = 1;
                ZombieTraitDic[id] = eTraitType.NoTrait;
            }
            return;
        }

        var groupDic = (Dictionary<string, object>)Json.Deserialize(loadedData);

        // Level
        var lvDic = (Dictionary<string, object>)groupDic[eZomFirm.Level.ToString()];
        // Trait
        var trDic = (Dictionary<string, object>)groupDic[eZomFirm.Trait.ToString()];
        // TraiLock
        var trlDic = groupDic.ContainsKey(eZomFirm.TraitLock.ToString()) ? (Dictionary<string, object>)groupDic[eZomFirm.TraitLock.ToString()] : null;

        // TraitLock is optional, so a save without it loads with every lock left false.
        foreach (var id in App.Instance.GameData.ZombieDic.Keys)
        {
            ZombieLevelDic[id] = (int)lvDic[id.ToString()];
            var trString = trDic[id.ToString()].ToString();
            // The trait is matched by enum name. A stored name that is no longer in eTraitType
            // leaves both the trait and its lock at their defaults.
            foreach (var type in Enum.GetValues(typeof(eTraitType)))
            {
                if (trString == ((eTraitType)type).ToString())
                {
                    ZombieTraitDic[id] = (eTraitType)type;
                    if (trlDic != null)
                        ZombieTraitLockDic[id] = (bool)trlDic[id.ToString()];
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Empty input gives a fresh player a newbie stack of 3. Inventions missing from the saved
    /// levels get level 0 and DateTime.MinValue, so inventions added later still load from older
    /// saves. Battle, product and achievement keys must all be present.
    /// </summary>
    public void LoadResearchData(string loadedData)
    {
        if (string.IsNullOrEmpty(loadedData))
        {
            NewbieStackCount = 3;
            return;
        }

        var groupDic = (Dictionary<string, object>)Json.Deserialize(loadedData);

        var battleLvDic = (Dictionary<string, object>)groupDic[eResearch.Firm_Battle.ToString()];
        var productLvDic = (Dictionary<string, object>)groupDic[eResearch.Firm_Product.ToString()];
        var invesLvDic = (Dictionary<string, object>)groupDic[eResearch.Firm_Invention.ToString()];
        var invesEndDateDic = (Dictionary<string, object>)groupDic[eResearch.Date_Invention.ToString()];
        var achieveStatusDic = (Dictionary<string, object>)groupDic[eResearch.Achivement.ToString()];
        var newbieStackCount = (int)groupDic[eResearch.NewbieStackCount.ToString()];

        foreach (var type in Enum.GetValues(typeof(eBattleFirmType)))
            BattleLevelDic[(eBattleFirmType)type] = (int)battleLvDic[type.ToString()];
        foreach (var type in Enum.GetValues(typeof(eProductFirmType)))
            ProductLevelDic[(eProductFirmType)type] = (int)productLvDic[type.ToString()];
        foreach (var type in Enum.GetValues(typeof(eInvention)))
        {
            if (!invesLvDic.ContainsKey(type.ToString()))
            {
                InventionLevelDic[(eInvention)type] = 0;
                InventionDateDic[(eInvention)type] = DateTime.MinValue;
                continue;
            }
            InventionLevelDic[(eInvention)type] = (int)invesLvDic[type.ToString()];
            // The end date is read only for inventions that have a level entry, and in that case
            // it must exist too.
            InventionDateDic[(eInvention)type] = DateTime.Parse(invesEndDateDic[type.ToString()].ToString());
        }
        foreach (var type in Enum.GetValues(typeof(eAchieveItem)))
            AchievementStatusDic[(eAchieveItem)type] = Convert.ToInt64(achieveStatusDic[type.ToString()]);

        NewbieStackCount = newbieStackCount;
    }

    /// <summary>
    /// Empty input resets every cooldown to the fixed default date and stamps LastSavedTime with
    /// the current time.
    /// </summary>
    public void LoadTimeData(string loadedData)
    {
        if (string.IsNullOrEmpty(loadedData))
        {
            foreach (var type in Enum.GetValues(typeof(eCoolTime)))
            {
                CoolTimeDic[(eCoolTime)type] = new DateTime(2017, 10, 1, 0, 0, 0);
            }
            LastSavedTime = App.Instance.CurrentTime;
            return;
        }

        var app = App.Instance;
        var groupDic = (Dictionary<string, object>)Json.Deserialize(loadedData);

        var ctDic = (Dictionary<string, object>)groupDic[eTime.CoolTime.ToString()];
        var overloadTS = TimeSpan.Parse(groupDic[eTime.OverloadRemainTime.ToString()].ToString());
        var newbieTimer = Convert.ToInt32(groupDic[eTime.NewbieTimer.ToString()]);
        var autoCompositeTimer = Convert.ToInt32(groupDic[eTime.AutoCompositeTimer.ToString()]);
        var autoProductTimer = Convert.ToInt32(groupDic[eTime.AutoProductNewbieTimer.ToString()]);
        var savedTime = DateTime.Parse(groupDic[eTime.SavedTime.ToString()].ToString());
        var showdownClearDic = (Dictionary<string, object>)groupDic[eTime.ShowdownClearTime.ToString()];

        foreach (var type in Enum.GetValues(typeof(eCoolTime)))
        {
            var coolTime = (eCoolTime)type;

            CoolTimeDic[coolTime] = DateTime.Parse(ctDic[coolTime.ToString()].ToString());

            // Each stored cooldown end is clamped to at most the AD-buff maximum ahead of now.
            // With a 30 minute maximum and an end 2 hours ahead, the end becomes now plus 30
            // minutes. An end whose year is earlier than the default date's year is raised to that
            // default.
            var ctTS = CoolTimeDic[coolTime] - app.CurrentTime;
            var maxCoolTime = app.GameData.CoolTimeADBuff[coolTime];
            if (ctTS > maxCoolTime)
                CoolTimeDic[coolTime] = app.CurrentTime + maxCoolTime;
            else if (CoolTimeDic[coolTime].Year < 2017)
                CoolTimeDic[coolTime] = new DateTime(2017, 10, 1, 0, 0, 0);
        }

        var stageDic = App.Instance.GameData.ShowdownDic;
        foreach (var stageID in stageDic.Keys)
        {
            // Only stage IDs ending in 1 (11, 21, 31 and so on) keep clear dates, matching the
            // keys InitializeUserProperty creates. A stage missing from the save keeps
            // DateTime.MinValue.
            if (stageID % 10 != 1)
                continue;

            var stageKey = stageID.ToString();
            ShowdownClearDateDic[stageID] = DateTime.MinValue;

            if (!showdownClearDic.ContainsKey(stageKey))
                continue;

            ShowdownClearDateDic[stageID] = DateTime.Parse(showdownClearDic[stageKey].ToString());
        }

        // These fields are assigned only after all parsing above, so a parse failure leaves them
        // as they were.
        OverloadRemainTime = overloadTS;
        NewbieTimer = newbieTimer;
        AutoCompositeTimer = autoCompositeTimer;
        AutoProductNewbieTimer = autoProductTimer;
        LastSavedTime = savedTime;
    }

    /// <summary>
    /// Empty input starts a player with 100 gold and no gems, and the other fields keep their
    /// defaults. All eight keys are read before any field changes, so a missing key changes
    /// nothing.
    /// </summary>
    public void LoadPropertyData(string loadedData)
    {
        if (string.IsNullOrEmpty(loadedData))
        {
            Gold.Value = 100;
            Gem.Value = 0;
            return;
        }

        var groupDic = (Dictionary<string, object>)Json.Deserialize(loadedData);

        var lastSerial = Convert.ToInt64(groupDic[eProperty.ZombieLastSerial.ToString()]);
        var exp = Convert.ToDouble(groupDic[eProperty.EXP.ToString()]);
        var stackedExp = Convert.ToDouble(groupDic[eProperty.StackedEXP.ToString()]);
        var accountLv = (int)groupDic[eProperty.AccountLv.ToString()];
        var removeAD = (bool)groupDic[eProperty.RemoveAD.ToString()];
        var tutorial = (int)groupDic[eProperty.Tutorial.ToString()];
        var gold = Convert.ToInt64(groupDic[eProperty.Gold.ToString()]);
        var candy = Convert.ToInt64(groupDic[eProperty.Candy.ToString()]);

        zombieSerial = lastSerial;
        Gold.Value = gold;
        Gem.Value = candy;
        EXP = exp;
        StackedEXP = stackedExp;
        AccountLevel = accountLv;
        removeTopAD = removeAD;
        Tutorial = tutorial;
    }

    /// <summary>
    /// Empty input leaves Dispatch as it was constructed. GoldReward is read only while dispatched,
    /// so a record saved while idle need not hold a usable reward.
    /// </summary>
    public void LoadDispatchData(string loadedData)
    {
        if (string.IsNullOrEmpty(loadedData))
        {
            return;
        }

        var groupDic = (Dictionary<string, object>)Json.Deserialize(loadedData);

        var isDispatched = (bool)groupDic[eDispatch.IsDispatched.ToString()];
        var finishTime = DateTime.Parse(groupDic[eDispatch.FinishTime.ToString()].ToString());
        var lastFinishTime = DateTime.Parse(groupDic[eDispatch.LastFinishTime.ToString()].ToString());
        var duration = (int)groupDic[eDispatch.Duration.ToString()];
        var goldReward = isDispatched ? (int)groupDic[eDispatch.GoldReward.ToString()] : 0;

        // When not dispatched and the stored finish is earlier than the LastFinishTime already in
        // memory, both stored times are raised to the in-memory value. This way the loaded record
        // never moves LastFinishTime backwards.
        if (!isDispatched && finishTime < Dispatch.LastFinishTime)
        {
            finishTime = Dispatch.LastFinishTime;
            lastFinishTime = Dispatch.LastFinishTime;
        }

        Dispatch.IsDispatched = isDispatched;
        Dispatch.ScheduledFinishTime = finishTime;
        Dispatch.LastFinishTime = lastFinishTime;
        Dispatch.Duration = duration;
        Dispatch.GoldReward = goldReward;
    }

    /// <summary>
    /// Empty input only resets MaxClearedStage to 1. All zombie keys must be present; monster keys
    /// may be missing.
    /// </summary>
    public void LoadScoreData(string loadedData)
    {
        if (string.IsNullOrEmpty(loadedData))
        {
            MaxClearedStage = 1;
            return;
        }

        var groupDic = (Dictionary<string, object>)Json.Deserialize(loadedData);

        var zomCountDic = (Dictionary<string, object>)groupDic[eScore.ZombieMakeCount.ToString()];
        var zomSetDic = (Dictionary<string, object>)groupDic[eScore.Lib_Zom_Set.ToString()];
        var zomLvDic = (Dictionary<string, object>)groupDic[eScore.Lib_Zom_Lv.ToString()];
        var monKillDic = (Dictionary<string, object>)groupDic[eScore.Lib_Mon_Kill.ToString()];
        var monCountDic = (Dictionary<string, object>)groupDic[eScore.MonsterKillCount.ToString()];
        var comCount = Convert.ToInt64(groupDic[eScore.CompositeCount.ToString()]);
        var maxStage = (int)groupDic[eScore.MaxCleardStage.ToString()];
        var highestReward = Convert.ToInt64(groupDic[eScore.HighestBattleReward.ToString()]);

        foreach (var id in App.Instance.GameData.ZombieDic.Keys)
        {
            ZombieMakeCountDic[id] = Convert.ToInt64(zomCountDic[id.ToString()]);
            LibZomLvRewardAcceptDic[id] = (int)zomLvDic[id.ToString()];
            // Set-reward flags exist only for IDs where id minus 100 is a multiple of 5 (100, 105,
            // 110), the same keys InitializeUserProperty creates.
            if ((id - 100) % 5 == 0)
                LibZomSetRewardAcceptDic[id] = (bool)zomSetDic[id.ToString()];
        }

        foreach (var id in App.Instance.GameData.MonsterDic.Keys)
        {
            // Monster ID 0 has no library entries here or in InitializeUserProperty.
            if (id == 0)
                continue;

            bool containsNew = false;
            var key = id.ToString();
            if (!monKillDic.ContainsKey(key))
            {
                LibMonKillRewardAcceptDic[id] = 0;
                containsNew = true;
            }
            if (!monCountDic.ContainsKey(key))
            {
                MonsterKillCountDic[id] = 0;
                containsNew = true;
            }

            // A monster missing from either dictionary stays at its initial zero in both, instead
            // of reading the half that does exist.
            if (containsNew)
                continue;

            LibMonKillRewardAcceptDic[id] = (int)monKillDic[id.ToString()];
            MonsterKillCountDic[id] = (int)monCountDic[id.ToString()];
        }

        CompositeCount = comCount;
        MaxClearedStage = maxStage;
        HighestBattleReward = highestReward;
    }

    /// <summary>
    /// Empty input resets sound, sleep and energy options. The pause, rating and push flags keep
    /// whatever they held.
    /// </summary>
    public void LoadOptionData(string loadedData)
    {
        if (string.IsNullOrEmpty(loadedData))
        {
            BGM = true;
            SFX = true;
            PreventSleep = false;
            EnergySave = 3;
            return;
        }

        var groupDic = (Dictionary<string, object>)Json.Deserialize(loadedData);

        PauseAutoProduct = (bool)groupDic[eOption.PauseAutoProduct.ToString()];
        PauseAutoComposite = (bool)groupDic[eOption.PauseAutoComposite.ToString()];
        BGM = (bool)groupDic[eOption.BGM.ToString()];
        SFX = (bool)groupDic[eOption.SFX.ToString()];
        EnergySave = (int)groupDic[eOption.EnergySave.ToString()];
        PreventSleep = (bool)groupDic[eOption.PreventSleep.ToString()];
        DidRating = (bool)groupDic[eOption.DidRating.ToString()];
        PushNotice = (bool)groupDic[eOption.PushNotice.ToString()];
    }

    /// <summary>
    /// Returns null when no Version file exists, even for the other sections, so a missing Version
    /// makes every section load as new. A read failure also returns null and leaves that section's
    /// cloud entry unchanged.
    /// </summary>
    static string getLoadData(eFile type)
    {
        if (!File.Exists(PhoneInfo.GetSavePath(eFile.Version)))
        {
            return null;
        }

        string str = null;
        try
        {
            byte[] read = File.ReadAllBytes(PhoneInfo.GetSavePath(type));
            str = Encoding.Default.GetString(read);
            // The file as read is its cloud copy too, as setSaveData keeps it on a save.
            dataForCloudDic[type.ToString()] = str;
        }
        catch (Exception)
        {
            return null;
        }
        return getDecryptData(type, str);
    }

    /// <summary>
    /// Tries the current per-file keys, then the legacy keys, then takes the given text as plain
    /// JSON. A result only counts as decrypted if it is non-empty and starts with '{' or '[' and
    /// ends with '}' or ']'.
    /// </summary>
    static string getDecryptData(eFile type, string encStr)
    {
        string result = string.Empty;
        // isOldType is reset on every call, so it only describes the most recent decryption.
        // LoadVersionData relies on reading it straight after the Version file is decrypted.
        isOldType = false;

        // 현재 방식으로 우선 복호화
        try
        {
            result = Encrypt.DecryptAES(encStr, cryptKeyDic[type][0], cryptKeyDic[type][1], false);
        }
        catch (Exception)
        {
        }
        // A throwing decrypt leaves result as it was (empty on this first try), and the shape test
        // below treats that as failure.
        int lastIndex = result.Length - 1;
        if (!(!string.IsNullOrEmpty(result) && ((result[0] == '{' || result[0] == '[') && (result[lastIndex] == '}' || result[lastIndex] == ']'))))
        {
            // 구버전 복호화
            try
            {
                result = Encrypt.DecryptAES(encStr, "LEGACY_KEY_1", "LEGACY_KEY_2", false); // 옛날방식 복호화
            }
            catch (Exception)
            {
            }
            lastIndex = result.Length - 1;
            if (!(!string.IsNullOrEmpty(result) && ((result[0] == '{' || result[0] == '[') && (result[lastIndex] == '}' || result[lastIndex] == ']'))))
            {
                // 언패킹만
                result = encStr; // 값만 받아오기
                lastIndex = result.Length - 1;
                if (!string.IsNullOrEmpty(result) && (result[0] == '{' || result[0] == '[') && (result[lastIndex] == '}' || result[lastIndex] == ']')) // 제이슨 형식
                    isOldType = true;
                else
                    return null;
            }
        }

        // Sections read with the current or legacy keys must match the hash held in hashDic for
        // that section, or null is returned. Version itself is never hash-checked, and a section
        // read as plain JSON is accepted as it is.
        if (!isOldType && type != eFile.Version)
        {
            if (Encrypt.VerifySHA1Hash(result, hashDic[type.ToString()]))
                return result;
        }
        else
        {
            if (type == eFile.Version)
                return result;
            else
            {
                if (isOldType)
                    return result;
            }
        }
        return null;
    }

    /// <summary>
    /// Before writing, a signed-in player's ID is reconciled. A Guest save takes the signed-in ID.
    /// A save owned by a different signed-in ID is not written at all; instead a popup is shown
    /// whose button quits the app.
    /// </summary>
    public void SaveAllData()
    {
        var app = App.Instance;
        if (app.GameServiceMgr.IsConnected)
        {
            string userID = PhoneInfo.UserID;
            if (!string.IsNullOrEmpty(userID))
            {
                if (!string.IsNullOrEmpty(UserID))
                {
                    if (UserID == "Guest")
                    {
                        UserID = userID;
                    }
                    else if (!UserID.Equals(userID))
                    {
                        App.Instance.ShowOneButtonPopup(
                            App.Instance.Lang.Word(90090040), App.Instance.Lang.Word(89000001), App.Instance.Lang.Word(90000003),
                            () =>
                            {
                                Application.Quit();
                            }, true, 120);
                        return;
                    }
                }
            }
        }

        SaveZombieData();
        SaveZombieFirmData();
        SaveResearchData();
        SaveTimeData();
        SavePropertyData();
        SaveDispatchData();
        SaveScoreData();
        SaveOptionData();
        // Version is written last because it records the hashes that the eight section saves above
        // have just put into hashDic.
        SaveVersion();

        // Only a signed-in player's save goes to the cloud; a guest could never take it back.
        if (!app.GameServiceMgr.IsConnected)
            return;
        // The upload reuses the encrypted contents that setSaveData left in dataForCloudDic, so it
        // matches the files just written.
        app.CloudSaveMgr.SetString(GetSaveDataForCloud());
        app.CloudSaveMgr.SynchroniseManually();
    }

    /// <summary>
    /// Refreshes the summary entries shown in the cloud-versus-local chooser, then serializes the
    /// whole dictionary. The section contents are whatever the last save, read or download left
    /// there.
    /// </summary>
    public string GetSaveDataForCloud()
    {
        dataForCloudDic["Device"] = PhoneInfo.Model;
        dataForCloudDic["Level"] = AccountLevel.ToString();
        dataForCloudDic["Gold"] = Gold.Value.ToString();
        dataForCloudDic["Candy"] = Gem.Value.ToString();
        // Written with the default DateTime.ToString format and parsed back with DateTime.Parse in
        // LoadUserPropertyFromCloud, so both sides depend on the same culture settings.
        dataForCloudDic["DateTime"] = LastSavedTime.ToString();

        return Json.Serialize(dataForCloudDic);
    }

    /// <summary>
    /// Stores each zombie as its ID, serial and two flags, the same four keys LoadZombieData reads
    /// back.
    /// </summary>
    public void SaveZombieData()
    {
        var list = new List<Dictionary<eZombie, object>>();
        for (int i = 0; i < ZombieList.Count; ++i)
        {
            list.Add(new Dictionary<eZombie, object>
            {
                { eZombie.Serial, ZombieList[i].Serial },
                { eZombie.ID, ZombieList[i].ID },
                { eZombie.IsLock, ZombieList[i].IsLock },
                { eZombie.IsDispatched, ZombieList[i].IsDispatched },
            });
        }
        var serialized = Json.Serialize(list);
        setSaveData(eFile.Lobby, serialized);
    }

    public void SaveZombieFirmData()
    {
        // The dictionaries are handed to the serializer whole, and LoadZombieFirmData reads them
        // back by zombie ID text.
        Dictionary<eZomFirm, object> dic = new Dictionary<eZomFirm, object>
        {
            { eZomFirm.Level, ZombieLevelDic },
            { eZomFirm.Trait, ZombieTraitDic },
            { eZomFirm.TraitLock, ZombieTraitLockDic },
        };

        var serialized = Json.Serialize(dic);
        setSaveData(eFile.GroupInfo, serialized);
    }

    public void SaveResearchData()
    {
        Dictionary<eResearch, object> dic = new Dictionary<eResearch, object>
        {
            { eResearch.Firm_Battle, BattleLevelDic },
            { eResearch.Firm_Product, ProductLevelDic },
            { eResearch.Firm_Invention, InventionLevelDic },
            { eResearch.Date_Invention, InventionDateDic },
            { eResearch.Achivement, AchievementStatusDic },
            { eResearch.NewbieStackCount, NewbieStackCount },
        };

        var serialized = Json.Serialize(dic);
        setSaveData(eFile.Research, serialized);
    }

    public void SaveTimeData()
    {
        // The save time is stamped here, so each save records when it happened.
        // GetSaveDataForCloud and the chooser window both show this value.
        LastSavedTime = App.Instance.CurrentTime;
        // The timers are cast to int before storing, matching the Convert.ToInt32 reads in
        // LoadTimeData.
        Dictionary<eTime, object> dic = new Dictionary<eTime, object>
        {
            { eTime.CoolTime, CoolTimeDic },
            { eTime.OverloadRemainTime, OverloadRemainTime },
            { eTime.NewbieTimer, (int)NewbieTimer },
            { eTime.AutoCompositeTimer, (int)AutoCompositeTimer },
            { eTime.AutoProductNewbieTimer, (int)AutoProductNewbieTimer },
            { eTime.ShowdownClearTime, ShowdownClearDateDic },
            { eTime.SavedTime, LastSavedTime },
        };

        var serialized = Json.Serialize(dic);
        setSaveData(eFile.Time, serialized);
    }

    public void SavePropertyData()
    {
        // Gem goes out under Candy, the same key that the cloud summary and LoadPropertyData use.
        Dictionary<eProperty, object> dic = new Dictionary<eProperty, object>
        {
            { eProperty.ZombieLastSerial, zombieSerial },
            { eProperty.Gold, Gold.Value },
            { eProperty.Candy, Gem.Value },
            { eProperty.EXP, EXP },
            { eProperty.StackedEXP, StackedEXP },
            { eProperty.AccountLv, AccountLevel },
            { eProperty.RemoveAD, removeTopAD },
            { eProperty.Tutorial, Tutorial },
        };

        var serialized = Json.Serialize(dic);
        setSaveData(eFile.Property, serialized);
    }

    public void SaveDispatchData()
    {
        Dictionary<eDispatch, object> dic = new Dictionary<eDispatch, object>
        {
            { eDispatch.IsDispatched, Dispatch.IsDispatched },
            { eDispatch.FinishTime, Dispatch.ScheduledFinishTime },
            { eDispatch.LastFinishTime, Dispatch.LastFinishTime },
            { eDispatch.Duration, Dispatch.Duration },
            { eDispatch.GoldReward, Dispatch.GoldReward },
        };

        var serialized = Json.Serialize(dic);
        setSaveData(eFile.Send, serialized);
    }

    public void SaveScoreData()
    {
        Dictionary<eScore, object> dic = new Dictionary<eScore, object>
        {
            { eScore.ZombieMakeCount, ZombieMakeCountDic },
            { eScore.CompositeCount, CompositeCount },
            { eScore.Lib_Zom_Set, LibZomSetRewardAcceptDic },
            { eScore.Lib_Zom_Lv, LibZomLvRewardAcceptDic },
            { eScore.Lib_Mon_Kill, LibMonKillRewardAcceptDic },
            { eScore.MonsterKillCount, MonsterKillCountDic },
            { eScore.MaxCleardStage, MaxClearedStage },
            { eScore.HighestBattleReward, HighestBattleReward },
        };

        var serialized = Json.Serialize(dic);
        setSaveData(eFile.Score, serialized);
    }

    public void SaveOptionData()
    {
        Dictionary<eOption, object> dic = new Dictionary<eOption, object>
        {
            { eOption.PauseAutoProduct, PauseAutoProduct },
            { eOption.PauseAutoComposite, PauseAutoComposite },
            { eOption.BGM, BGM },
            { eOption.SFX, SFX },
            { eOption.EnergySave, EnergySave },
            { eOption.PreventSleep, PreventSleep },
            { eOption.DidRating, DidRating },
            { eOption.PushNotice, PushNotice },
        };

        var serialized = Json.Serialize(dic);
        setSaveData(eFile.Option, serialized);
    }

    /// <summary>
    /// Records the user ID and this phone's UID (not the UserDevice field). Every eVersion member
    /// not yet added then takes its hash from hashDic by name.
    /// </summary>
    public void SaveVersion()
    {
        Dictionary<eVersion, object> dic = new Dictionary<eVersion, object>
        {
            { eVersion.UserID, UserID },
            { eVersion.DeviceID, PhoneInfo.UID },
        };

        foreach (var type in Enum.GetValues(typeof(eVersion)))
        {
            if (dic.ContainsKey((eVersion)type))
                continue;

            dic.Add((eVersion)type, hashDic[((eVersion)type).ToString()]);
        }

        var serialized = Json.Serialize(dic);
        setSaveData(eFile.Version, serialized);
    }

    /// <summary>
    /// Encrypts a section with its key pair and keeps the returned hash in hashDic for the next
    /// SaveVersion. It also keeps the encrypted content for the cloud record and writes it as UTF-8
    /// to that section's file, replacing what was there.
    /// </summary>
    static void setSaveData(eFile type, string data)
    {
        var encryptedData = Encrypt.EncodeEncrypt(data, cryptKeyDic[type][0], cryptKeyDic[type][1]);
        hashDic[type.ToString()] = encryptedData[ENCODEKEY.Hash];
        dataForCloudDic[type.ToString()] = encryptedData[ENCODEKEY.Content];
        byte[] buffer = Encoding.UTF8.GetBytes(encryptedData[ENCODEKEY.Content]);
        File.WriteAllBytes(PhoneInfo.GetSavePath(type), buffer);
    }

    /// <summary>
    /// Replaces every container with a new one holding a default entry for each key the game data
    /// and enums define; the Load methods index these keys directly. Called from the constructor
    /// and before adopting a cloud save. It discards everything in memory except plain value fields
    /// such as EXP, AccountLevel and the options.
    /// </summary>
    public void InitializeUserProperty()
    {
        ZombieList = new List<ZombieLobbyData>();
        ZombieLevelDic = new Dictionary<int, int>();
        ZombieTraitDic = new Dictionary<int, eTraitType>();
        ZombieTraitLockDic = new Dictionary<int, bool>();
        BattleLevelDic = new Dictionary<eBattleFirmType, int>();
        ProductLevelDic = new Dictionary<eProductFirmType, int>();
        AchievementStatusDic = new Dictionary<eAchieveItem, long>();
        CoolTimeDic = new Dictionary<eCoolTime, DateTime>();
        InventionLevelDic = new Dictionary<eInvention, int>();
        InventionDateDic = new Dictionary<eInvention, DateTime>();
        ZombieMakeCountDic = new Dictionary<int, long>();
        LibZomLvRewardAcceptDic = new Dictionary<int, int>();
        LibZomSetRewardAcceptDic = new Dictionary<int, bool>();
        LibMonKillRewardAcceptDic = new Dictionary<int, int>();
        MonsterKillCountDic = new Dictionary<int, int>();
        ShowdownClearDateDic = new Dictionary<int, DateTime>();
        Dispatch = new DispatchInfo();
        Gold = new SimpleLongEncrypt();
        Gem = new SimpleLongEncrypt();

        foreach (var id in App.Instance.GameData.ZombieDic.Keys)
        {
            // Zombie levels start at 0 here; LoadZombieFirmData sets 1 for a new player.
            ZombieLevelDic.Add(id, 0);
            ZombieTraitDic.Add(id, eTraitType.NoTrait);
            ZombieTraitLockDic.Add(id, false);
        }

        foreach (var type in Enum.GetValues(typeof(eBattleFirmType)))
        {
            BattleLevelDic.Add((eBattleFirmType)type, 0);
        }

        foreach (var type in Enum.GetValues(typeof(eProductFirmType)))
        {
            ProductLevelDic.Add((eProductFirmType)type, 0);
        }

        foreach (var type in Enum.GetValues(typeof(eAchieveItem)))
        {
            AchievementStatusDic.Add((eAchieveItem)type, 0);
        }

        foreach (var type in Enum.GetValues(typeof(eCoolTime)))
        {
            // Every cooldown starts at the fixed default date, which LoadTimeData also uses as its
            // lower bound.
            CoolTimeDic.Add((eCoolTime)type, new DateTime(2017, 10, 1, 0, 0, 0));
        }

        foreach (var type in Enum.GetValues(typeof(eInvention)))
        {
            InventionLevelDic.Add((eInvention)type, 0);
            InventionDateDic.Add((eInvention)type, DateTime.MinValue);
        }

        foreach (var id in App.Instance.GameData.ZombieDic.Keys)
        {
            ZombieMakeCountDic.Add(id, 0);
            LibZomLvRewardAcceptDic.Add(id, 0);
            if ((id - 100) % 5 == 0)
                LibZomSetRewardAcceptDic.Add(id, false);
        }

        foreach (var id in App.Instance.GameData.MonsterDic.Keys)
        {
            if (id == 0)
                continue;
            LibMonKillRewardAcceptDic.Add(id, 0);
            MonsterKillCountDic.Add(id, 0);
        }

        var stageDic = App.Instance.GameData.ShowdownDic;
        foreach (var id in stageDic.Keys)
        {
            if (id % 10 != 1)
                continue;
            ShowdownClearDateDic.Add(id, DateTime.MinValue);
        }
    }

    /// <summary>
    /// Entry point for a local load. The Version file is read first so that its hashes exist before
    /// the sections are verified. Player and Offline load the saved data, and the two New types
    /// start fresh. Mismatches and file errors wait on a popup whose new-game button calls
    /// SetUserToNewPlayer.
    /// </summary>
    public void LoadUserProperty()
    {
        var versionData = getLoadData(eFile.Version);
        var type = LoadVersionData(versionData);
        if (type == LoadType.Player || type == LoadType.Offline)
        {
            LoadAllUserDataLocal(false);
            // Runs after loading so that MaxGradeZombieID reflects every owned zombie.
            checkMaxGradeZombie();
            IsLoadProcessFinished = true;
        }
        else if (type == LoadType.NewPlayer || type == LoadType.NewGuest)
        {
            SetUserToNewPlayer();
        }
        else if (type == UserProperty.LoadType.DiffPlayer || type == LoadType.DiffGuest)
        {
            ShowNewGamePopup();
        }
        else if (type == LoadType.FileError)
        {
            ShowFileErrorPopup();
        }
    }

    /// <summary>
    /// Loads every section from its defaults and marks loading as done. The existing files stay on
    /// disk until the next SaveAllData overwrites them.
    /// </summary>
    void SetUserToNewPlayer()
    {
        LoadAllUserDataLocal(true);
        Tutorial = -1;
        checkMaxGradeZombie();
        IsLoadProcessFinished = true;
    }

    public void AddNewbieStack(TimeSpan duration)
    {
        var time = App.Instance.GameData.NewbieProductTime;
        int maxStack = App.Instance.GameData.MaxZombieStackCount;

        // A negative gap is treated as zero, so time running backwards never removes stacks.
        if (duration <= TimeSpan.Zero)
            duration = TimeSpan.Zero;

        // Example with a production time of 60, NewbieTimer at 20 and a 130 second gap: (130 + 20)
        // / 60 = 2.5, which truncates to 2 stacks, and the total is then capped at
        // MaxZombieStackCount.
        int addCount = (int)((duration.TotalSeconds + NewbieTimer) / time);
        addCount = addCount < 0 ? 0 : addCount;

        NewbieStackCount += addCount;
        NewbieStackCount = NewbieStackCount > maxStack ? maxStack : NewbieStackCount;
        // Once any stack is added the timer restarts at 0, so the 30 seconds left over in the
        // example are dropped. When none is added the partial timer is kept.
        NewbieTimer = addCount > 0 ? 0 : NewbieTimer;
    }

    /// <summary>
    /// The serial is incremented before use, so after a fresh start the first zombie gets serial 1,
    /// and serials do not repeat within a save.
    /// </summary>
    public ZombieLobbyData AddZombie(int id)
    {
        zombieSerial++;
        ZombieLobbyData data = new ZombieLobbyData(id, zombieSerial);
        ZombieList.Add(data);
        return data;
    }

    /// <summary>
    /// Removes only the first zombie with that serial; an unknown serial does nothing.
    /// </summary>
    public void RemoveZombie(long _serial)
    {
        for (int i = 0; i < ZombieList.Count; ++i)
        {
            if (ZombieList[i].Serial == _serial)
            {
                ZombieList.Remove(ZombieList[i]);
                break;
            }
        }
    }

    /// <summary>
    /// Only raises MaxGradeZombieID, starting from its value of 101, never lowers it.
    /// </summary>
    void checkMaxGradeZombie()
    {
        for (int i = 0; i < ZombieList.Count; ++i)
        {
            if (ZombieList[i].ID > MaxGradeZombieID)
                MaxGradeZombieID = ZombieList[i].ID;
        }
    }

    /// <summary>
    /// Counts inventions with a level above 0; level-0 inventions are treated as inactive.
    /// </summary>
    public int GetActiveInventionCount()
    {
        int count = 0;
        foreach (var type in InventionLevelDic.Keys)
        {
            if (InventionLevelDic[type] > 0)
                count++;
        }
        return count;
    }

    /// <summary>
    /// Returns the highest monster ID from 2000 to 3000 inclusive that has at least one kill, or 0
    /// when none does.
    /// </summary>
    public int GetKnownMaxMonsterID()
    {
        int result = 0;
        var dic = MonsterKillCountDic;
        foreach (var id in dic.Keys)
        {
            if (id < 2000)
                continue;
            if (id > 3000)
                continue;

            if (dic[id] > 0)
            {
                if (result < id)
                    result = id;
            }
        }
        return result;
    }

    /// <summary>
    /// Asks what to do with a save that belongs to another player or device. The blocker stays on
    /// until the new-game button is pressed, and no quit button is shown on iPhone. Back opens the
    /// exit window, which can reopen this popup.
    /// </summary>
    private void ShowNewGamePopup()
    {
        App.Instance.BlockerNoIndicator.SetActive(true);

        string titleStr = App.Instance.Lang.Word(89000010);
        string contentStr = App.Instance.Lang.Word(89000012);

        UIWindowInfo info = new UIWindowInfo()
        {
            Title = titleStr,
            Content = contentStr,
        };

        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            info.LBttnText = App.Instance.Lang.Word(90000003);
            info.LBActive = true;
            info.LBttnAction = () =>
            {
                Application.Quit();
            };
            info.UseMargin = true;
        }
        else
        {
            info.LBActive = false;
        }

        info.MBActive = true;
        info.MBttnText = App.Instance.Lang.Word(600200);
        info.MBttnAction = () =>
        {
            // Opens the support page in Korean or English depending on the phone language.
            if (PhoneInfo.Language == eLang.KR)
            {
                Application.OpenURL("https://support.example/hc/ko");
            }
            else
            {
                Application.OpenURL("https://support.example/hc/en-us");
            }
        };

        info.RBActive = true;
        info.RBttnText = App.Instance.Lang.Word(600054);
        info.RBttnAction = () =>
        {
            App.Instance.BlockerNoIndicator.SetActive(false);

            // Starting a new game here discards the mismatched save in memory; its files are
            // overwritten at the next save.
            SetUserToNewPlayer();
        };
        info.BackAction = () => { App.Instance.ShowGameExitWindow(ShowNewGamePopup, false); };
        info.WidthSize = 155;
        info.HeightSize = 100;

        App.Instance.ShowPopupWindow(info);
    }

    /// <summary>
    /// Same layout and buttons as ShowNewGamePopup but with file-error text. It is shown when the
    /// Version record cannot be read or holds no user ID.
    /// </summary>
    private void ShowFileErrorPopup()
    {
        App.Instance.BlockerNoIndicator.SetActive(true);

        string titleStr = App.Instance.Lang.Word(89000000);
        string contentStr = App.Instance.Lang.Word(89000020);

        UIWindowInfo info = new UIWindowInfo()
        {
            Title = titleStr,
            Content = contentStr,
        };

        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            info.LBttnText = App.Instance.Lang.Word(90000003);
            info.LBActive = true;
            info.LBttnAction = () =>
            {
                Application.Quit();
            };
            info.UseMargin = true;
        }
        else
        {
            info.LBActive = false;
        }

        info.MBActive = true;
        info.MBttnText = App.Instance.Lang.Word(600200);
        info.MBttnAction = () =>
        {
            if (PhoneInfo.Language == eLang.KR)
            {
                Application.OpenURL("https://support.example/hc/ko");
            }
            else
            {
                Application.OpenURL("https://support.example/hc/en-us");
            }
        };
        info.RBActive = true;
        info.RBttnText = App.Instance.Lang.Word(600054);
        info.RBttnAction = () =>
        {
            App.Instance.BlockerNoIndicator.SetActive(false);

            SetUserToNewPlayer();
        };
        info.BackAction = () => { App.Instance.ShowGameExitWindow(ShowFileErrorPopup, false); };
        info.WidthSize = 155;
        info.HeightSize = 100;

        App.Instance.ShowPopupWindow(info);
    }

    /// <summary>
    /// Shows the downloaded cloud summary next to the local one and lets the player pick. A record
    /// that does not parse gets an error popup whose button removes the blocker. The blocker stays
    /// on while the chooser is open.
    /// </summary>
    public void LoadUserPropertyFromCloud(string dataFromCloud)
    {
        var isSuccess = SetLoadData(dataFromCloud);

        var app = App.Instance;
        app.Blocker.SetActive(true);

        if (isSuccess)
        {
            var window = app.SelectDataWindow;

            window.ServerInfo.text = string.Format(app.Lang.Word(90091041), dataForCloudDic["Device"], DateTime.Parse(dataForCloudDic["DateTime"]), dataForCloudDic["Level"]);
            window.ServerGold.text = string.Format("{0:#,##0}", Int64.Parse(dataForCloudDic["Gold"]));
            window.ServerCandy.text = string.Format("{0:#,##0}", Int64.Parse(dataForCloudDic["Candy"]));
            window.LocalInfo.text = string.Format(app.Lang.Word(90091041), PhoneInfo.Model, LastSavedTime, AccountLevel);
            window.LocalGold.text = string.Format("{0:#,##0}", Gold.Value);
            window.LocalCandy.text = string.Format("{0:#,##0}", Gem.Value);

            // Both button subscriptions share one list, so whichever button fires first disposes
            // both. First() makes each fire at most once.
            List<IDisposable> disposer = new List<IDisposable>();
            app.FadeInWindow(window.gameObject, 16, true)
            .Subscribe(_ =>
            {
                disposer.Add(window.SelectServer.OnClickAsObservable().First().Subscribe(s =>
                {
                    // Adopting the cloud record re-checks its user and device. Any result other
                    // than Player keeps the local data and shows an error popup.
                    var loadType = LoadAllUserDataCloud();
                    if (loadType == LoadType.Player)
                    {
                        // After saving, the cloud record is replaced with the text Empty, and the
                        // popup that follows has only a button that quits the app.
                        SaveAllData();

                        setCloudDataToEmpty(() =>
                        {
                            app.RequestWaitBackkey++;
                            app.ShowOneButtonPopup(
                                app.Lang.Word(90091011), app.Lang.Word(90091012), app.Lang.Word(90000003), 
                                () => 
                                {
                                    UnityEngine.Application.Quit();
                                }, true, 120);
                        });
                    }
                    else
                    {
                        app.ShowOneButtonPopup(
                            app.Lang.Word(90091020), app.Lang.Word(90091031), app.Lang.Word(90004), 
                            () => 
                            {
                                App.Instance.Blocker.SetActive(false);
                            }, false, 120);
                    }

                    // Disposing both subscriptions keeps the other button from acting after this
                    // choice.
                    for (int i = 0; i < disposer.Count; ++i)
                    {
                        disposer[i].Dispose();
                    }

                    window.gameObject.SetActive(false);
                }));

                disposer.Add(window.SelectLocal.OnClickAsObservable().First().Subscribe(s =>
                {
                    app.Blocker.SetActive(false);
                    for (int i = 0; i < disposer.Count; ++i)
                    {
                        disposer[i].Dispose();
                    }

                    window.gameObject.SetActive(false);
                }));
            });
        }
        else
        {
            app.ShowOneButtonPopup(
                app.Lang.Word(90091020), app.Lang.Word(90091031), app.Lang.Word(90004), 
                () => 
                {
                    App.Instance.Blocker.SetActive(false);
                }, false, 120);
        }
    }

    /// <summary>
    /// Uploads the marker text Empty. Because the sync result arrives by callback, a flag is polled
    /// every frame on a temporary GameObject. Success and failure both count as finished, after
    /// which onComplete runs and the object is destroyed, which ends its update stream.
    /// </summary>
    private void setCloudDataToEmpty(Action onComplete)
    {
        bool isFinished = false;
        App.Instance.CloudSaveMgr.SetSynchroniseCallback(
        (isSuccess) =>
        {
            isFinished = true;
        },
        (errorCode, msg) =>
        {
            isFinished = true;
        });

        App.Instance.CloudSaveMgr.SetString("Empty");
        App.Instance.CloudSaveMgr.SynchroniseManually();

        var waitObj = new GameObject("Wait Upload UI");

        waitObj.UpdateAsObservable().Subscribe(_ =>
        {
            if (isFinished)
            {
                onComplete();
                UnityEngine.Object.Destroy(waitObj);
            }
        });
    }

    /// <summary>
    /// Hides the top banner. The change is stored through RemoveAD at the next SavePropertyData.
    /// </summary>
    public void SetRemoveBanner()
    {
        removeTopAD = true;
    }

    public void SetRestoreBanner()
    {
        removeTopAD = false;
    }

    /// <summary>
    /// The mode that the challenge mission popup has selected.
    /// </summary>
    public eGameMode CurrentGameMode { get; set; }

    /// <summary>
    /// Whether each toggle of the challenge mission popup is unlocked, one per mode.
    /// </summary>
    public bool[] NationalTitleToggleUnlock = new bool[Enum.GetValues(typeof(eGameMode)).Length];
}
