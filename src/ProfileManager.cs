using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The player's profile, kept across scenes and saved in PlayerPrefs as JSON ("Pstats"); the car
/// colours and flag are saved beside it ("CarsData", UI_Manager._CarsRawData).
/// </summary>
public class ProfileManager : MonoBehaviour
{
    const string ProfileKey = "Pstats", CarsKey = "CarsData";

    [Serializable]
    public class PlayerProfile
    {
        public string PlayerName = string.Empty;
        public string PlayerProfileURL = string.Empty;
        public int Currency1;
        public int Energy = 10;
        public int RefillBatteries;
        public int PlayerSelectedCar = 1;
        public List<int> PlayerPurchasedCars = new List<int> { 1 };
        public int CarCustCounter;
        public float _ISSoundOn = 1;
        public bool HighGraphics;
        public bool rateUs;
        public bool _IsPlayerPurchasedRemoveAds, _IsPlayerPurchasedBattries, _IsPlayerLeftMatch;
        // Level starts at 1; PlayerScore is the XP earned inside the current level.
        public int PlayerLevel = 1;
        public int PlayerScore;
        public int PlayerMatchPlayed, PlayerMatchWins, PlayerMatchLoses, PlayerMVP, PlayerGoals, PlayerHigenstGoal, GoalSaves;
        public int PlayerLocalMatchPlayed, PlayerLocalMatchWins, PlayerLocalMatchLoses, PlayerLocalMVP, PlayerLocalGoals, PlayerLocalHigenstGoal, GoalLocalSaves;
        public int PlayerBoosts;
        public int Attack, Defence;
    }

    static ProfileManager _instance;
    public static ProfileManager Instance
    {
        get
        {
            if (!_instance)
                new GameObject("ProfileManager").AddComponent<ProfileManager>();
            return _instance;
        }
    }

    public PlayerProfile Pstats;

    void Awake()
    {
        if (_instance && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
        LoadStartupData();
    }

    void Start()
    {
        if (_instance == this)
            StartCoroutine(MenuRefresh());
    }

    void OnLevelWasLoaded(int level)
    {
        if (_instance == this)
            StartCoroutine(MenuRefresh());
    }

    /// <summary>
    /// One frame after a scene starts (the menu's own Start has run), the saved car colours and
    /// flag go back onto the menu's cars and the menu shows the profile.
    /// </summary>
    IEnumerator MenuRefresh()
    {
        yield return null;
        if (UI_Manager.Instance)
        {
            ApplyCarData(UI_Manager.Instance);
            InitializeProfile();
        }
    }

    /// <summary>
    /// Reads the profile back from PlayerPrefs (a first start gets a new one) and re-applies the
    /// saved car colours and flag; with no saved car data the flag choice is cleared.
    /// </summary>
    public void LoadStartupData()
    {
        string json = PlayerPrefs.GetString(ProfileKey, string.Empty);
        Pstats = json != string.Empty ? JsonUtility.FromJson<PlayerProfile>(json) : null;
        if (Pstats == null)
        {
            Pstats = new PlayerProfile();
            Pstats.PlayerName = "Player" + UnityEngine.Random.Range(1000, 10000);
            SaveSimple();
        }
        AudioListener.volume = Pstats._ISSoundOn;
        if (UI_Manager.Instance)
            ApplyCarData(UI_Manager.Instance);
    }

    void ApplyCarData(UI_Manager ui)
    {
        if (ui.JparserObject == null)
            ui.JparserObject = new UI_Manager.JParserClass();
        string cars = PlayerPrefs.GetString(CarsKey, string.Empty);
        if (cars == string.Empty)
            ui.JparserObject.SelectedFlag = string.Empty;
        ui._CarsRawData = cars;
    }

    /// <summary>
    /// Refreshes the menu from the profile: energy bar, remove-ads button, sound level and bar.
    /// </summary>
    public void InitializeProfile()
    {
        AudioListener.volume = Pstats._ISSoundOn;
        UI_Manager ui = UI_Manager.Instance;
        if (!ui)
            return;
        ui.FillEnergyBar();
        ui.InitSettingsPanel();
    }

    /// <summary>Saves the profile and, while the menu is loaded, the car colours and flag.</summary>
    public void SaveGame()
    {
        UI_Manager ui = UI_Manager.Instance;
        if (ui)
        {
            if (ui.JparserObject == null)
                ui.JparserObject = new UI_Manager.JParserClass();
            PlayerPrefs.SetString(CarsKey, ui._CarsRawData);
        }
        SaveSimple();
    }

    public void SaveSimple()
    {
        PlayerPrefs.SetString(ProfileKey, JsonUtility.ToJson(Pstats));
    }

    /// <summary>Part 1 is the profile alone; any other part saves the car data with it.</summary>
    public void SaveDataSingle(int part)
    {
        if (part == 1)
            SaveSimple();
        else
            SaveGame();
    }

    public void SaveCarBoostColor(int carid, Color col)
    {
        if (UI_Manager.Instance)
        {
            foreach (UI_Manager.QuadatecCar car in UI_Manager.Instance._QuadatecCars)
            {
                if (car.CarID == carid)
                    car.BoostColor = col;
            }
        }
        SaveGame();
    }

    /// <summary>"RRGGBBAA" (a leading '#' and a missing alpha are accepted) to a colour.</summary>
    public Color HexToColor(string hex)
    {
        hex = hex.TrimStart('#');
        float[] c = { 1, 1, 1, 1 };
        for (int i = 0; i < 4 && i * 2 + 2 <= hex.Length; i++)
            c[i] = int.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f;
        return new Color(c[0], c[1], c[2], c[3]);
    }

    /// <summary>A colour to "RRGGBBAA", each channel rounded to 0..255.</summary>
    public string ColorToHex(Color col)
    {
        string hex = string.Empty;
        foreach (float v in new[] { col.r, col.g, col.b, col.a })
            hex += Mathf.RoundToInt(Mathf.Clamp01(v) * 255).ToString("X2");
        return hex;
    }

    /// <summary>
    /// Level curve: reaching level n from level n - 1 takes 500 * n XP (level 2 needs 1000).
    /// </summary>
    public int GetNextLevelScore(int level)
    {
        return 500 * level;
    }

    /// <summary>
    /// The XP bar's fill: XP in this level over what the next level needs (400 of 1000 gives 0.4),
    /// the same ratio AwardsPlayer advances; it reaches 1 exactly when SetCurrentLevel levels up.
    /// </summary>
    public float GetCurrentFillAmount()
    {
        return Mathf.Clamp01((float)Pstats.PlayerScore / GetNextLevelScore(Pstats.PlayerLevel + 1));
    }

    /// <summary>
    /// Turns full levels of XP into levels; what is left over stays as XP toward the next one.
    /// </summary>
    public void SetCurrentLevel()
    {
        int need = GetNextLevelScore(Pstats.PlayerLevel + 1);
        while (need > 0 && Pstats.PlayerScore >= need)
        {
            Pstats.PlayerScore -= need;
            Pstats.PlayerLevel++;
            need = GetNextLevelScore(Pstats.PlayerLevel + 1);
        }
    }
}
