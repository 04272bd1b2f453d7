/*
 * Keeps one SaveState in memory and persists the whole object to PlayerPrefs under the key "save".
 * Every setter or adder changes one field and then calls Save, which runs the state through
 * Helper.Serialize and Helper.Encrypt and stores the resulting string. Load reverses that chain,
 * or creates a default SaveState and writes it at once when the key is absent. SaveState is the
 * shape that gets serialized, with best and last stats kept separately per game mode.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;

public class SaveManager : MonoBehaviour
{
    public SaveState state;
    /// <summary>
    /// Scratch reference reused by AddSkinStatus and SetSkinStatus; it keeps pointing at the last
    /// entry they touched.
    /// </summary>
    private SaveState.SkinStatus tempSkinStatus;

    public static SaveManager Instance { get; set; }
    private void Awake()
    {
        // Only the first instance registers and loads; a duplicate destroys this component and
        // never touches the save.
        if (Instance == null)
        {
            Instance = this;
            Load();
        }
        else
            Destroy(this);
    }

    /// <summary>
    /// Every call re-serializes and rewrites the entire state, so each setter below costs a full
    /// write even for one changed field.
    /// </summary>
    public void Save()
    {

        PlayerPrefs.SetString("save", Helper.Encrypt(Helper.Serialize<SaveState>(state)));
    }

    public void Load()
    {

        // On first run the fresh state, with isFirstPlay true and an empty skin list, is saved
        // immediately so the key exists for later loads.
        if (PlayerPrefs.HasKey("save"))
        {
            state = Helper.Deserialize<SaveState>(Helper.Decrypt(PlayerPrefs.GetString("save")));
        }
        else
        {
            state = new SaveState();
            Save();
            Debug.Log("No save file found, creating a new one!");
        }

    }

    public void ResetSave()
    {
        // Deletes the stored string only; the state in memory is kept, and the next Save from any
        // setter writes it back under the key.
        PlayerPrefs.DeleteKey("save");
    }

    //Best stats
    public void SetBestScore(int score)
    {
        // Best values are stored as given; no comparison with the saved best happens here, so
        // callers decide when a value is a new best.
        state.bestScore = score;
        Save();
    }
    public void SetBestKill(int kill)
    {
        state.bestKill = kill;
        Save();
    }
    public void SetBestSurviveTime(int time)
    {
        state.bestSurviveTime = time;
        Save();
    }

    //Last stats

    public void SetLastScore(int score)
    {
        state.lastScore = score;
        Save();
    }
    public void SetLastKill(int kill)
    {
        state.lastKill = kill;
        Save();
    }
    public void SetLastSurviveTime(int time)
    {
        state.lastSurviveTime = time;
        Save();
    }

    public void AddTotalKillCount(int kill)
    {
        // Adds to the running total rather than replacing it, e.g. 12 stored plus 3 gives 15.
        state.totalKillCount += kill;
        Save();
    }

    public void SetFirstPlay(bool setBool)
    {
        state.isFirstPlay = setBool;
        Save();
    }

    //Skin
    public void AddSkinStatus(string skinName)
    {
        // Always appends a new locked entry without checking for an existing one of the same name;
        // with duplicates, the Find in SetSkinStatus updates only the first match.
        tempSkinStatus = new SaveState.SkinStatus();

        tempSkinStatus.name = skinName;
        tempSkinStatus.isLocked = true;

        state.skinsStatus.Add(tempSkinStatus);

        Save();
    }

    public void SetSkinStatus(string skinName, bool isLocked)
    {      
        // An unknown name changes nothing, but the state is still saved.
        tempSkinStatus = state.skinsStatus.Find(x => x.name == skinName);

        if (tempSkinStatus != null)
        {
            tempSkinStatus.isLocked = isLocked;
        }

        Save();
    }

    public void SetEquippedSkinName(string skinName)
    {
        state.equippedSkinName = skinName;
        Save();
    }

    public void SetDefaultSkinColor(int colorId)
    {
        state.defaultSkinColorId = colorId;
        Save();
    }

    public void SetTwoKill(bool hasTwoKill)
    {
        // Each kill-count flag is stored and saved on its own; setting one does not touch the
        // others.
        state.hasTwoKill = hasTwoKill;
        Save();
    }
    public void SetThreeKill(bool hasThreeKill)
    {
        state.hasThreeKill = hasThreeKill;
        Save();
    }
    public void SetFourKill(bool hasFourKill)
    {
        state.hasFourKill = hasFourKill;
        Save();
    }
    public void SetFiveKill(bool hasFiveKill)
    {
        state.hasFiveKill = hasFiveKill;
        Save();
    }
    public void SetSixKill(bool hasSixKill)
    {
        state.hasSixKill = hasSixKill;
        Save();
    }
    public void SetSevenKill(bool hasSevenKill)
    {
        state.hasSevenKill = hasSevenKill;
        Save();
    }
    public void SetEightKill(bool hasEightKill)
    {
        state.hasEightKill = hasEightKill;
        Save();
    }
    public void SetNineKill(bool hasNineKill)
    {
        state.hasNineKill = hasNineKill;
        Save();
    }
    public void SetTenKill(bool hasTenKill)
    {
        state.hasTenKill = hasTenKill;
        Save();
    }


    public void SetSocialButtonNextId(int id)
    {
        state.socialButtonNextId = id;
        Save();
    }

    //Progress Bar
    public void AddSlimeKillProgressCount(int count)
    {
        state.slimeKillProgressCount += count;
        Save();
    }

    public void AddCollectPieceProgressCount(int count)
    {
        // Progress counters accumulate across sessions; Piece adds 1 here for each pickup the
        // player makes.
        state.collectPieceProgressCount += count;
        Save();
    }

    public void AddHitDummyProgressCount(int count)
    {
        state.hitDummyProgressCount += count;
        Save();
    }

    public void SetBestSlimeKillCount(int count)
    {
        state.bestSlimeKillCount = count;
        Save();
    }

    public void SetBestCollectPieceCount(int count)
    {
        state.bestCollectPieceCount = count;
        Save();
    }

    public void SetBestHitDummyCount(int count)
    {
        state.bestHitDummyCount = count;
        Save();
    }

    public void SetGameMode(int gameModeIndex)
    {
        // The mode is kept as a plain int index with no range check.
        state.gameMode = gameModeIndex;
        Save();
    }

    public void SetTeamModeMaxPercentage(int percentage)
    {
        // The int percentage is stored in a float field, e.g. 75 becomes 75f.
        state.teamModeMaxPercentage = percentage;
        Save();
    }

    //Hold The Flag Mode
    public void SetBestFlagHoldTime(int time)
    {
        state.bestFlagHoldTime = time;
        Save();
    }

    public void SetLastFlagHoldTime(int time)
    {
        state.lastFlagHoldTime = time;
        Save();
    }

    public void SetBestScoreFlag(int score)
    {
        state.bestScoreFlag = score;
        Save();
    }
    public void SetBestKillFlag(int kill)
    {
        state.bestKillFlag = kill;
        Save();
    }
    public void SetBestSurviveTimeFlag(int time)
    {
        state.bestSurviveTimeFlag = time;
        Save();
    }

    //Last stats

    public void SetLastScoreFlag(int score)
    {
        state.lastScoreFlag = score;
        Save();
    }
    public void SetLastKillFlag(int kill)
    {
        state.lastKillFlag = kill;
        Save();
    }
    public void SetLastSurviveTimeFlag(int time)
    {
        state.lastSurviveTimeFlag = time;
        Save();
    }


    //Default Mode 
    public void SetBestScoreClassic(int score)
    {
        state.bestScoreClassic = score;
        Save();
    }
    public void SetBestKillClassic(int kill)
    {
        state.bestKillClassic = kill;
        Save();
    }
    public void SetBestSurviveTimeClassic(int time)
    {
        state.bestSurviveTimeClassic = time;
        Save();
    }

    //Last stats

    public void SetLastScoreClassic(int score)
    {
        state.lastScoreClassic = score;
        Save();
    }
    public void SetLastKillClassic(int kill)
    {
        state.lastKillClassic = kill;
        Save();
    }
    public void SetLastSurviveTimeClassic(int time)
    {
        state.lastSurviveTimeClassic = time;
        Save();
    }

    //Team Mode
    public void SetBestScoreTeam(int score)
    {
        state.bestScoreTeam = score;
        Save();
    }
    public void SetBestKillTeam(int kill)
    {
        state.bestKillTeam = kill;
        Save();
    }
    public void SetBestSurviveTimeTeam(int time)
    {
        state.bestSurviveTimeTeam = time;
        Save();
    }


    //Last stats Team Mode

    public void SetLastScoreTeam(int score)
    {
        state.lastScoreTeam = score;
        Save();
    }
    public void SetLastKillTeam(int kill)
    {
        state.lastKillTeam = kill;
        Save();
    }
    public void SetLastSurviveTimeTeam(int time)
    {
        state.lastSurviveTimeTeam = time;
        Save();
    }
}


/// <summary>
/// Plain data serialized as a whole by Helper; the field initializers give the defaults for a newly
/// created save.
/// </summary>
public class SaveState
{
    public int bestKill;
    public int bestScore;
    public int bestSurviveTime;
    public int lastKill;
    public int lastScore;
    public int lastSurviveTime;
    public int totalKillCount;


    public int socialButtonNextId;

    /// <summary>
    /// Starts true, so a newly created save reports a first play until SetFirstPlay changes it.
    /// </summary>
    public bool isFirstPlay = true;

    //progression bar
    public int slimeKillProgressCount;
    public int collectPieceProgressCount;
    public int hitDummyProgressCount;

    public int bestSlimeKillCount;
    public int bestCollectPieceCount;
    public int bestHitDummyCount;


    //Selected game mode
    public int gameMode;


    //Flag Mode
    public int bestFlagHoldTime;
    public int lastFlagHoldTime;
    public int bestKillFlag;
    public int bestScoreFlag;
    public int bestSurviveTimeFlag;
    public int lastKillFlag;
    public int lastScoreFlag;
    public int lastSurviveTimeFlag;

    //Team Mode
    public int bestKillTeam;
    public int bestScoreTeam;
    public int bestSurviveTimeTeam;
    public int lastKillTeam;
    public int lastScoreTeam;
    public int lastSurviveTimeTeam;

    //Classic
    public int bestKillClassic;
    public int bestScoreClassic;
    public int bestSurviveTimeClassic;
    public int lastKillClassic;
    public int lastScoreClassic;
    public int lastSurviveTimeClassic;

    public float teamModeMaxPercentage;

    //Skin
    public List<SkinStatus> skinsStatus = new List<SkinStatus>();

    /// <summary>
    /// One flag per kill count from two to ten, each written by its own SaveManager setter.
    /// </summary>
    public bool hasTwoKill;
    public bool hasThreeKill;
    public bool hasFourKill;
    public bool hasFiveKill;
    public bool hasSixKill;
    public bool hasSevenKill;
    public bool hasEightKill;
    public bool hasNineKill;
    public bool hasTenKill;
    public string equippedSkinName;

    public int defaultSkinColorId;

    /// <summary>
    /// One entry per skin added through AddSkinStatus; under XmlSerializer the XmlAttribute writes
    /// name as an attribute of the element instead of a child element, and isLocked defaults to
    /// true.
    /// </summary>
    public class SkinStatus
    {
        [XmlAttribute("name")]
        public string name;
        public bool isLocked = true;
    }
}
