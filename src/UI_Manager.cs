/*
 * Runs the main menu of a car game from one MonoBehaviour that other scripts reach through a
 * static instance set in Awake. Screens are GameObjects listed in GameScreens, which are shown or
 * hidden by id or name. After most screen changes, the showcase car's ConstantForce is turned on
 * only while screen 0 is the first active screen. Car selection, purchase, colour and boost
 * editing read and write the profile held by ProfileManager, and per-car colours plus the chosen
 * flag are saved as JSON through _CarsRawData. Multiplayer actions branch on _isLocalGame: local
 * play goes to Wlan_management or SystemManager, and online play goes to Photon and NetManOnline.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UI_Manager : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake with no check for an existing instance, so the last UI_Manager to wake is
    /// the one Instance returns.
    /// </summary>
    public static UI_Manager _instance;
    public static UI_Manager Instance { get { return _instance; } }

    /// <summary>
    /// One menu screen: the GameObject to toggle, plus the id and name that EnterScreen, ExitScreen
    /// and CheckActive match against. Nothing here checks that ids or names are unique.
    /// </summary>
    [Serializable]
    public class MadUI_Screen
    {
        public GameObject Screen;
        public string ScreenName;
        public int ScreenId;
    }
    /// <summary>
    /// One selectable car. CarID is 1-based and is what CarActive, CarSelectById1 and the purchase
    /// button match on. Primary, Secondery and BoostColor hold the confirmed colours, while the two
    /// materials hold what is on screen, which may be an unconfirmed preview.
    /// </summary>
    [Serializable]
    public class QuadatecCar
    {
        public GameObject CarGameObject;
        public Material CarMaterialBody;
        public Material CarSeconderyMaterial;
        public string CarName;
        public int CarID;
        public int CarCurrency1, CarCurrency2;
        public Color Primary, Secondery, BoostColor;
        public Texture[] CarSkins;
        public List<ParticleSystem> BoostParicles;
    }
    /// <summary>
    /// A flag entry built by Step2. _FlagName is the key that LoadFlag and FlagOk compare with
    /// JParserClass.SelectedFlag, and _FlagOrignal is the texture put on _FlagMaterial.
    /// </summary>
    [Serializable]
    public class QuadatecFlag
    {
        public Sprite _FlagTex;
        public Texture _FlagOrignal;
        public int _FlagId;
        public string _FlagName;
        public GameObject _FlagButton;
    }
    /// <summary>
    /// The shape written and read by _CarsRawData: the selected flag name and a colour-only copy of
    /// each car.
    /// </summary>
    [Serializable]
    public class JParserClass
    {
        public string SelectedFlag;
        public List<QuadatecCar> _QuadatecCars = new List<QuadatecCar>();
    }
    /// <summary>
    /// A display label paired with a Photon cloud region code.
    /// </summary>
    [Serializable]
    public class Regions
    {
        public string RegionDisplay;
        public CloudRegionCode CRC;
    }

    public GameObject Canvas;
    string str1;
    string str2;
    string roomip;
    public ColorPicker _ColorPicker;
    public ColorPicker _ColorPickerForBoost;
    public GameObject OnlinePlayParent;
    public Scrollbar ScrollHorizontal;
    /// <summary>
    /// 1 means the colour picker edits the body material; any other value edits the secondary
    /// material (see CarColorChanged and SelectColor).
    /// </summary>
    int CarColorChoice;
    /// <summary>
    /// A reused buffer. The _CarsRawData getter clears and refills its car list, and the setter
    /// replaces the whole object with the parsed one, so SelectedFlag is carried between saves only
    /// through this field.
    /// </summary>
    public JParserClass JparserObject;
    public Transform _temParent;
    public Material _FlagMaterial;
    public List<MadUI_Screen> GameScreens = new List<MadUI_Screen>();
    /// <summary>
    /// Stays true until SelectOnlinePlay runs. It decides whether the network methods below call
    /// Wlan_management/SystemManager or Photon/NetManOnline.
    /// </summary>
    public bool _isLocalGame = true;
    public List<QuadatecCar> _QuadatecCars = new List<QuadatecCar>();
    /// <summary>
    /// Set by CarActive and CheckCurrentCar from an element of _QuadatecCars. The colour, boost,
    /// price and name code all act on it, so it must be set before they run; Start sets it through
    /// CarSelectById1.
    /// </summary>
    public QuadatecCar CurrentSelectedCar;
    public Button CarBtnPrimary, CarBtnSecondery;
    public Text CarnameText;
    public List<QuadatecFlag> _QuadatecFlags = new List<QuadatecFlag>();
    public Button BoostBtnMain;
    [Header("Profile")]
    public string Crc_sha;
    public bool TemperedPlayerCanPlay = true;
    public Button[] _GPG_Buttons;
    public GameObject SignIn, SignOUT;
    public Text _GPG_STATUS;
    public Image EnergyBar;
    public GameObject Removeads;
    public List<Texture> Texturelist;
    public List<Sprite> Spritelist;
    public List<Button> buttonlist;
    public Transform holder;
    public GameObject Prefabs;
    public Text[] _RoomSortButtons;
    [Header("CarPurchaseSys")]
    public Button[] _CarButtons;
    public GameObject _CarLockParent;

    public Text _CarPriceText;
    public Button _CarPurchasButton;
    public Sprite[] _ColorCarPhotos;
    public GameObject _ItemPurchasedNotification;
    public Image _ItemColorImage;
    public Text _ItemMessage;
    public AudioSource _ItemPSucessAudio;
    public GameObject CarCCC;
    [Header("QualitySettings")]
    public Toggle LowQulalityOption, HighQualityOption;
    public Text QuickMatchStatus;
    public Image AudioProgreesbar;
    public Dropdown RegionSelectDropDown, RegionSelectDropDown2;
    public GameObject PrivacyPolicy_Gameobject;
    [Header("Garage")]
    public Button[] _GarageButtons;
    public GameObject[] DisableObjects;
    public GameObject[] ActiveGameObjects;
    public Text AchivementClaimTotalText;
    /// <summary>
    /// Refilled with FindObjectsOfType on each Escape press in LateUpdate, and only its last
    /// element is clicked.
    /// </summary>
    public BitNavBack[] BNB;
    /// <summary>
    /// 1-based id of the car on display. CarActive clamps it to 1..7, and a value of 0 makes
    /// CarControl look it up from whichever car GameObject is active.
    /// </summary>
    public int CurrentActiveCar;
    public float Volume = 1f;

    /// <summary>
    /// Reading builds a fresh QuadatecCar per car that carries only CarID and the three colours.
    /// This keeps JsonUtility from writing GameObjects, materials or textures, but every read
    /// rewrites JparserObject's car list.
    /// </summary>
    public string _CarsRawData
    {
        get
        {
            JparserObject._QuadatecCars.Clear();
            foreach (QuadatecCar x in _QuadatecCars)
            {
                QuadatecCar _nmnn = new QuadatecCar();
                _nmnn.CarID = x.CarID;
                _nmnn.Primary = x.Primary;
                _nmnn.Secondery = x.Secondery;
                _nmnn.BoostColor = x.BoostColor;
                JparserObject._QuadatecCars.Add(_nmnn);
            }
            return JsonUtility.ToJson(JparserObject);
        }
        set
        {
            // An empty string leaves the scene colours and the flag as they are.
            if (value != string.Empty)
            {
                JparserObject = JsonUtility.FromJson<JParserClass>(value);
                int x = 0;
                // Entries are applied by position, not by CarID. The saved order must match the
                // order of _QuadatecCars in the scene. Entry 0 goes to the first car, entry 1 to
                // the second, and so on.
                foreach (QuadatecCar _BP in JparserObject._QuadatecCars)
                {
                    _QuadatecCars[x].Primary = _BP.Primary;
                    _QuadatecCars[x].Secondery = _BP.Secondery;
                    _QuadatecCars[x].BoostColor = _BP.BoostColor;
                    // Both the stored colours and the materials are set, so the loaded colours
                    // appear at once and CarColorCancle later reverts to them rather than to scene
                    // defaults.
                    _QuadatecCars[x].CarMaterialBody.color = _BP.Primary;
                    _QuadatecCars[x].CarSeconderyMaterial.color = _BP.Secondery;
                    x++;
                }
                // An empty saved name skips the flag. An unknown name also changes nothing,
                // because LoadFlag finds no match.
                if (JparserObject.SelectedFlag != string.Empty)
                {
                    LoadFlag(JparserObject.SelectedFlag);
                }
            }
        }
    }
    public void ShowEveryPlay()
    {
    }
    /// <summary>
    /// Turns the room-sort label at index i green and the rest white. An index outside the array
    /// leaves every label white.
    /// </summary>
    public void SortRoomButtons(int i)
    {
        for (int x = 0; x < _RoomSortButtons.Length; x++)
        {
            if (i == x)
            {
                _RoomSortButtons[x].color = Color.green;
            }
            else
            {
                _RoomSortButtons[x].color = Color.white;
            }
        }
    }
    /// <summary>
    /// Same pattern as SortRoomButtons, but tints the selected garage button blue.
    /// </summary>
    public void GarageButtons(int i)
    {
        for (int x = 0; x < _GarageButtons.Length; x++)
        {
            if (i == x)
            {
                _GarageButtons[x].image.color = Color.blue;
            }
            else
            {
                _GarageButtons[x].image.color = Color.white;
            }
        }
    }
    /// <summary>
    /// Hides everything in DisableObjects before showing ActiveGameObjects, so an object listed in
    /// both ends up active.
    /// </summary>
    public void OnGarageClick()
    {
        foreach (GameObject obj in DisableObjects)
        {
            obj.SetActive(false);
        }
        foreach (GameObject obj in ActiveGameObjects)
        {
            obj.SetActive(true);
        }
    }

    /// <summary>
    /// Spawns one Prefabs copy under holder for each sprite, one every 0.1 seconds. Each copy is
    /// named after its sprite and given that sprite on its Button image.
    /// </summary>
    IEnumerator Step1()
    {
        foreach (Sprite x in Spritelist)
        {
            yield return new WaitForSeconds(0.1f);
            GameObject go = Instantiate(Prefabs, holder);
            go.transform.localScale = new Vector3(1, 1, 1);
            go.GetComponent<Button>().image.sprite = x;
            go.transform.name = x.name;
            go.SetActive(true);
        }
    }
    /// <summary>
    /// This and AutoRecordON act only for the toggle being switched on. They store 0 or 1 under
    /// "AutoRecord", so the toggle being switched off never overwrites the value.
    /// </summary>
    public void AutoRecordOFF(bool ison)
    {
        if (ison)
        {
            PlayerPrefs.SetInt("AutoRecord", 0);
        }
    }
    public void AutoRecordON(bool ison)
    {
        if (ison)
        {
            PlayerPrefs.SetInt("AutoRecord", 1);
        }
    }
    void Step2()
    {
        // Step2 sorts buttonlist by name and then pairs entry x of Spritelist, Texturelist and
        // buttonlist by index. The three lists must line up in that order, and the other two must
        // be at least as long as Spritelist.
        buttonlist = buttonlist.OrderBy(go => go.name).ToList();
        for (int x = 0; x < Spritelist.Count; x++)
        {
            QuadatecFlag _bp = new QuadatecFlag();
            // Ids count up from the list's current size, so with 3 flags already present the next
            // one gets id 4.
            _bp._FlagId = _QuadatecFlags.Count + 1;
            _bp._FlagName = Spritelist[x].name;
            _bp._FlagTex = Spritelist[x];
            _bp._FlagButton = buttonlist[x].gameObject;
            _bp._FlagOrignal = Texturelist[x];
            _QuadatecFlags.Add(_bp);
        }
    }

    /// <summary>
    /// Turns the third GPG button red, shows the localized "SIGN IN" text, shows SignOUT and hides
    /// SignIn. Gpg_SignedIn does the reverse.
    /// </summary>
    public void Gpg_Signedout()
    {
        _GPG_Buttons[2].image.color = Color.red;
        _GPG_STATUS.text = "" + LocalizationLang.Instance.DynamicString("SIGN IN") + "";
        SignOUT.SetActive(true);
        SignIn.SetActive(false);
    }

    public void Gpg_SignedIn()
    {
        _GPG_Buttons[2].image.color = Color.green;
        _GPG_STATUS.text = "" + LocalizationLang.Instance.DynamicString("SIGN OUT") + "";
        SignOUT.SetActive(false);
        SignIn.SetActive(true);
    }
    /// <summary>
    /// Wires each flag present at this point to FlagSelectButton. If the scene is loaded while
    /// already inside a Photon room, the menu switches straight to online mode.
    /// </summary>
    void Awake()
    {
        _instance = this;

        foreach (QuadatecFlag BP in _QuadatecFlags)
        {
            // Since C# 5 each foreach iteration captures its own BP, so every button keeps its own
            // flag name.
            BP._FlagButton.GetComponent<Button>().onClick.AddListener(() => FlagSelectButton(BP._FlagName));
        }
        if (PhotonNetwork.inRoom)
        {
            SelectOnlinePlay();
        }
    }

    /// <summary>
    /// Sets the quality toggle from the saved profile, shows the saved car, runs the signature
    /// check and starts the ad timer.
    /// </summary>
    void Start()
    {
        if (!ProfileManager.Instance.Pstats.HighGraphics)
        {
            LowQulalityOption.isOn = true;
        }
        else
        {
            HighQualityOption.isOn = true;
        }
        CarSelectById1(ProfileManager.Instance.Pstats.PlayerSelectedCar);
        CurrentActiveCar = ProfileManager.Instance.Pstats.PlayerSelectedCar;
        CarActive(CurrentActiveCar);
        GeneralException();
        StartCoroutine(ShowAds());
    }
    /// <summary>
    /// The first interstitial comes after 80 seconds and then one every 150 seconds. Before each,
    /// the coroutine waits while screen 6 or 4 is open, so an ad is never requested while either of
    /// them is showing. The loop runs for the object's lifetime.
    /// </summary>
    IEnumerator ShowAds()
    {
        yield return new WaitForSeconds(80f);
        yield return new WaitWhile(() => CheckActive(6) || CheckActive(4));
        AdmobManager.Instance.ShowInterstial();
        while (true)
        {
            yield return new WaitForSeconds(150f);
            yield return new WaitWhile(() => CheckActive(6) || CheckActive(4));
            AdmobManager.Instance.ShowInterstial();
        }
    }

    public void FillEnergyBar()
    {
        // Energy is scaled as 0..10: an energy of 7 gives a fill of 0.7 and yellow; 4 or less is
        // red, and 8 or more is green.
        EnergyBar.fillAmount = ProfileManager.Instance.Pstats.Energy * 0.1f;
        if (ProfileManager.Instance.Pstats.Energy <= 4)
        {
            EnergyBar.color = Color.red;
        }
        else if (ProfileManager.Instance.Pstats.Energy <= 7)
        {
            EnergyBar.color = Color.yellow;
        }
        else
        {
            EnergyBar.color = Color.green;
        }
    }

    void LoadLevels()
    {
        StartCoroutine(LoadLevelsAdditive());
    }

    public void QuitApplication()
    {
        ProfileManager.Instance.SaveGame();
        Application.Quit();
    }
    IEnumerator LoadLevelsAdditive()
    {
        // Loads the scene "Level1" additively; the coroutine ends once loading is done.
        AsyncOperation async = Application.LoadLevelAdditiveAsync("Level1");
        yield return new WaitUntil(()=>async.isDone);
    }
    /// <summary>
    /// Runs every frame so the showcase car only drifts under its ConstantForce while the home
    /// screen leads the list. Escape goes back one step on any other screen and asks to quit on the
    /// home screen.
    /// </summary>
    void LateUpdate()
    {
        if (GetActive() == 0)
        {
            CarCCC.GetComponent<ConstantForce>().enabled = true;
        }
        else
        {
            CarCCC.GetComponent<ConstantForce>().enabled = false;
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (!CheckActive(0))
            {
                BNB = FindObjectsOfType<BitNavBack>();
                // If no BitNavBack exists, BNB.Length - 1 is -1 and the index throws; the empty
                // catch makes Escape do nothing in that case.
                try
                {
                    BNB[BNB.Length - 1].ClickMe();
                }
                catch (Exception)
                {
                }
            }
            else
            {
                EnterScreen("Quitapp");
            }
            // After any Escape handling, falls back to the home screen if the press left no screen
            // open.
            SaftyCheck();
        }
    }
    public void BITANALYZE(string Event, string key, string value)
    {
    }
    /// <summary>
    /// Works as an exclusive switch: it shows every screen with id Sid and hides all the others.
    /// Entering 0 also removes the banner ad, re-enables the car force, discards unconfirmed colour
    /// edits and re-shows the selected car.
    /// </summary>
    public void EnterScreen(int Sid)
    {
        foreach (MadUI_Screen uiscreen in GameScreens)
        {
            if (uiscreen.ScreenId == Sid)
            {
                BITANALYZE("MAINMENU", "SCREEN_UX", uiscreen.ScreenName);
                if (Sid == 0)
                {
                    AdmobManager.Instance.DestroyBanerAd();
                    CarCCC.GetComponent<ConstantForce>().enabled = true;
                    CarColorCancle();
                    if (ProfileManager.Instance.Pstats.PlayerPurchasedCars.Contains(ProfileManager.Instance.Pstats.PlayerSelectedCar))
                    {
                        CarSelectById1(ProfileManager.Instance.Pstats.PlayerSelectedCar);
                    }
                    else
                    {
                        // Falls back to the first owned car when the saved one is not owned. This
                        // needs PlayerPurchasedCars to hold at least one id, otherwise the index
                        // throws.
                        CarSelectById1(ProfileManager.Instance.Pstats.PlayerPurchasedCars[0]);
                    }
                }
                uiscreen.Screen.transform.gameObject.SetActive(true);
            }
            else
            {
                uiscreen.Screen.transform.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Returns the id of the first screen, in list order, that is active in the hierarchy, or -1 if
    /// none is. With several screens open, list order decides which id is returned.
    /// </summary>
    public int GetActive()
    {
        foreach (MadUI_Screen uiscreen in GameScreens)
        {
            if (uiscreen.Screen.transform.gameObject.activeInHierarchy)
            {
                return uiscreen.ScreenId;
            }
        }
        return -1;
    }
    /// <summary>
    /// Uses activeSelf, so a screen counts as open even when a parent is inactive; GetActive uses
    /// activeInHierarchy instead.
    /// </summary>
    public bool CheckActive(int id)
    {
        foreach (MadUI_Screen uiscreen in GameScreens)
        {
            if (uiscreen.Screen.transform.gameObject.activeSelf && uiscreen.ScreenId == id)
            {
                return true;
            }
        }
        return false;
    }
    public bool CheckActive(string id)
    {
        foreach (MadUI_Screen uiscreen in GameScreens)
        {
            if (uiscreen.Screen.transform.gameObject.activeSelf && uiscreen.ScreenName == id)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Counts screens that are active both on their own and in the hierarchy. If none are, it calls
    /// ReturnToHome so the menu is never left blank.
    /// </summary>
    public void SaftyCheck()
    {
        int _i = 0;
        foreach (MadUI_Screen uiscreen in GameScreens)
        {
            if (uiscreen.Screen.transform.gameObject.activeSelf)
            {
                if (uiscreen.Screen.activeInHierarchy == true)
                {
                    _i++;
                }
            }
        }
        if (_i == 0)
        {
            ReturnToHome();
        }
    }
    /// <summary>
    /// Shows only screen 0, like EnterScreen(0), but without the banner, colour and car resets that
    /// EnterScreen performs.
    /// </summary>
    public void ReturnToHome()
    {
        foreach (MadUI_Screen uiscreen in GameScreens)
        {
            if (uiscreen.ScreenId == 0)
            {
                uiscreen.Screen.transform.gameObject.SetActive(true);
            }
            else
            {
                uiscreen.Screen.transform.gameObject.SetActive(false);
            }
        }
        if (GetActive() == 0)
        {
            CarCCC.GetComponent<ConstantForce>().enabled = true;
        }
        else
        {
            CarCCC.GetComponent<ConstantForce>().enabled = false;
        }
    }
    /// <summary>
    /// Unlike EnterScreen(int) this is additive. It shows every screen with the given name and
    /// leaves the others alone, which is how overlays such as "LOI" and "E404" open over the
    /// current screen.
    /// </summary>
    public void EnterScreen(string Sname)
    {
        print(Sname);
        foreach (MadUI_Screen uiscreen in GameScreens)
        {
            if (uiscreen.ScreenName == Sname)
            {
                uiscreen.Screen.transform.gameObject.SetActive(true);
            }
        }
        if (GetActive() == 0)
        {
            AdmobManager.Instance.DestroyBanerAd();
            CarCCC.GetComponent<ConstantForce>().enabled = true;
        }
        else
        {
            CarCCC.GetComponent<ConstantForce>().enabled = false;
        }
    }
    /// <summary>
    /// Hides the screens with id Sid. Leaving screen 6 also re-shows the saved car and applies the
    /// garage layout through OnGarageClick.
    /// </summary>
    public void ExitScreen(int Sid)
    {
        foreach (MadUI_Screen uiscreen in GameScreens)
        {
            if (uiscreen.ScreenId == Sid)
            {
                uiscreen.Screen.transform.gameObject.SetActive(false);
                if (Sid == 6)
                {
                    CarSelectById1(ProfileManager.Instance.Pstats.PlayerSelectedCar);
                    OnGarageClick();
                }
            }
        }
        if (GetActive() == 0)
        {
            CarCCC.GetComponent<ConstantForce>().enabled = true;
        }
        else
        {
            CarCCC.GetComponent<ConstantForce>().enabled = false;
        }
    }
    /// <summary>
    /// Name-based counterpart of ExitScreen(int). It removes the banner ad when the home screen is
    /// left leading.
    /// </summary>
    public void ExitScreen(string Sname)
    {
        foreach (MadUI_Screen uiscreen in GameScreens)
        {
            if (uiscreen.ScreenName == Sname)
            {
                uiscreen.Screen.transform.gameObject.SetActive(false);
            }
        }
        if (GetActive() == 0)
        {
            AdmobManager.Instance.DestroyBanerAd();
            CarCCC.GetComponent<ConstantForce>().enabled = true;
        }
        else
        {
            CarCCC.GetComponent<ConstantForce>().enabled = false;
        }
    }
    ///////////////// ONLINE PLAY REGION//////////////

    public void SelectOnlinePlay()
    {
        // SetActiveRecursively is Unity's older API; it sets the active flag on the object and on
        // every child.
        _isLocalGame = false;
        OnlinePlayParent.SetActiveRecursively(true);

    }
    public void SelectLocalPlay()
    {
        // Disconnect runs before _isLocalGame changes, so it stops whichever backend was in use.
        // Afterwards, a player without purchased batteries and with energy below 1 is sent to
        // screen 27.
        DisconnectGame();
        _isLocalGame = true;
        OnlinePlayParent.SetActiveRecursively(false);
        if (!ProfileManager.Instance.Pstats._IsPlayerPurchasedBattries && ProfileManager.Instance.Pstats.Energy<1)
        {
            Instance.EnterScreen(27);
        }
    }
    public void SelectLocalPlayTrainning()
    {
        DisconnectGame();
        _isLocalGame = true;
        OnlinePlayParent.SetActiveRecursively(false);
    }

    /// <summary>
    /// In local mode it broadcasts over the LAN. In online mode it shows the "LOI" overlay and
    /// creates a Photon room once connected.
    /// </summary>
    public void StartAsHost()
    {
        if (_isLocalGame)
        {
            Wlan_management.Instance.StartBroadcasting();
        }
        else
        {
            EnterScreen("LOI");
            StartCoroutine(StartAsHostIE());
        }
    }
    IEnumerator StartAsHostIE()
    {
        // With no network at all, the "LOI" overlay is swapped for "E404" at once.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            EnterScreen("E404");
            ExitScreen("LOI");
        }
        else
        {   
            // Waits with no timeout until Photon is connected and ready, then waits half a second
            // more and checks again, since the connection can drop in that gap.
            yield return new WaitWhile(() => !PhotonNetwork.connectedAndReady);
            yield return new WaitForSeconds(.5f);
            if (!PhotonNetwork.connectedAndReady)
            {
                EnterScreen("E404");
                ExitScreen("LOI");
            }
            else
            {
                NetManOnline.Instance.CreateRoom();
            }
        }
    }
    /// <summary>
    /// In local mode it listens for LAN hosts; online it asks NetManOnline to build the room list.
    /// </summary>
    public void StartAsClient()
    {
        if (_isLocalGame)
        {
            Wlan_management.Instance.StartListning();
        }
        else
        {
            NetManOnline.Instance.CreateRoomList();
        }
    }
    /// <summary>
    /// Any exception is swallowed, so callers can run this in either mode without checks. A failure
    /// in the stop calls also skips the banner-ad removal after them.
    /// </summary>
    public void DisconnectGame()
    {
        try
        {
            if (_isLocalGame)
            {
                Wlan_management.Instance.StopBroadcasting();
            }
            else
            {
				
                PhotonNetwork.Disconnect();
                NetManOnline.Instance.StopAllCoroutines();
                // Hides the parent object of NetManOnline after its coroutines are stopped and
                // Photon is disconnected.
                NetManOnline.Instance.gameObject.transform.parent.gameObject.SetActive(false);
            }
            AdmobManager.Instance.DestroyBanerAd();
        }catch(Exception)
        {
        }
    }
    /// <summary>
    /// Empty names are ignored. Otherwise the name goes to the backend for the current mode and is
    /// saved to the profile.
    /// </summary>
    public void Namechange(string newname)
    {
        if (newname != string.Empty)
        {
            if (_isLocalGame)
            {
                Wlan_management.Instance.NameChange(newname);
            }
            else
            {
                PhotonNetwork.player.name = newname;
            }
            ProfileManager.Instance.Pstats.PlayerName = newname;
            ProfileManager.Instance.SaveSimple();
        }
    }
    /// <summary>
    /// Local mode passes the whole string to SystemManager with 99 as the second argument. Online,
    /// data has the form "prefix$code": "n$mn" calls Stadium(false), "p$mn" calls Stadium(true),
    /// and "mp", "mt" and any other code do nothing. A string without '$' makes vd[1] throw.
    /// </summary>
    public void ItemControl(string data)
    {
        if (_isLocalGame)
        {
            SystemManager.Instance.ItemControl(data, 99);
        }
        else
        {
            string[] vd = data.Split('$');
            if (vd[0] == "n")
            {
                switch (vd[1])
                {
                    case "mp":
                        break;
                    case "mt":
                        break;
                    case "mn":
                        NetManOnline.Instance.Stadium(false);
                        break;
                    default:
                        break;
                }
            }
            else if (vd[0] == "p")
            {
                switch (vd[1])
                {
                    case "mp":
                        break;
                    case "mt":
                        break;
                    case "mn":
                        NetManOnline.Instance.Stadium(true);
                        break;
                    default:
                        break;
                }
            }
        }
    }
    public void ChangeTeam()
    {
        if (_isLocalGame)
        {
            SystemManager.Instance.ChangeTeam();
        }
        else
        {
            NetManOnline.Instance.ChangeTeam();
        }
    }
    /// <summary>
    /// Switches to online mode first, so later calls such as ChangeReady and SendChat go to the
    /// Photon side.
    /// </summary>
    public void QuickMatch()
    {
        SelectOnlinePlay();
        AdvancedQuickPlay.Instance.StartQuickPlay();
    }
    public void StopQuickPlay()
    {
        AdvancedQuickPlay.Instance.StopQuickMatch();
    }
    /// <summary>
    /// cdata is used only by the local branch; online, LobbyChat.Send is called with no argument.
    /// </summary>
    public void SendChat(string cdata)
    {
        if (_isLocalGame)
        {
            Wlan_management.Instance.ServerMsg(cdata);
        }
        else
        {
            FindObjectOfType<LobbyChat>().Send();
        }
    }
    public void ChangeReady()
    {
        if (_isLocalGame)
        {
            SystemManager.Instance.ChangeReady();
        }
        else
        {
            NetManOnline.Instance.ReadyStatusChange();
        }
    }
    /// <summary>
    /// ChangeScreenLerp uses this to stop the running scroll coroutine before starting a new one,
    /// so two lerps never fight over the scrollbar.
    /// </summary>
    public bool _RunningLerp;
    IEnumerator _ScreenLerpCo;
    public void ChangeScreenLerp(int id)
    {
        if (_RunningLerp)
        {
            StopCoroutine(_ScreenLerpCo);
        }
        _ScreenLerpCo = ScreenLearper(id);
        StartCoroutine(_ScreenLerpCo);
    }
    /// <summary>
    /// Scroll target: each page is about 0.3342 of the scrollbar range. For example, page 2 gives
    /// 0.6684, and page 3 gives 1.0 (1.0026, clamped to the scrollbar's range).
    /// </summary>
    IEnumerator ScreenLearper(int target)
    {
        _RunningLerp = true;
        float LearpLHS = Mathf.Clamp01(target * 0.3342f);
        float Learptime = 0;
        while (ScrollHorizontal.value != LearpLHS)
        {
            // Each physics step moves the value by fixedDeltaTime*5 of the remaining gap; with
            // Unity's default 0.02 that is 10%. That can keep approaching the target without ever
            // equalling it, so after 1.8 seconds the value is snapped and the loop ends.
            ScrollHorizontal.value = Mathf.Lerp(ScrollHorizontal.value, LearpLHS, Time.fixedDeltaTime * 5);
            Learptime += Time.fixedDeltaTime;
            if (Learptime > 1.8f)
            {
                ScrollHorizontal.value = LearpLHS;
            }
            yield return new WaitForFixedUpdate();
        }
    }
    /// <summary>
    /// Hides the remove-ads button once that purchase exists, shows the saved volume and re-shows
    /// the saved car.
    /// </summary>
    public void InitSettingsPanel()
    {

        if (ProfileManager.Instance.Pstats._IsPlayerPurchasedRemoveAds)
        {
            Removeads.SetActive(false);
        }
        AudioProgreesbar.fillAmount = ProfileManager.Instance.Pstats._ISSoundOn;
        CarSelectById1(ProfileManager.Instance.Pstats.PlayerSelectedCar);
    }
    /// <summary>
    /// Adds a step to the 0..1 volume and clamps it: at 0.95 a step of +0.1 gives 1.05, which is
    /// stored as 1. The result is applied to AudioListener.volume and the bar, and then saved.
    /// </summary>
    public void AudioEnable(float isone)
    {
        BITANALYZE("MAINMENU", "BUTTON_AUDIO", isone + "");
        ProfileManager.Instance.Pstats._ISSoundOn += isone;
        if (ProfileManager.Instance.Pstats._ISSoundOn >= 1)
        {
            ProfileManager.Instance.Pstats._ISSoundOn = 1;
        }
        if (ProfileManager.Instance.Pstats._ISSoundOn <= 0)
        {
            ProfileManager.Instance.Pstats._ISSoundOn = 0;
        }
        AudioListener.volume = ProfileManager.Instance.Pstats._ISSoundOn;
        AudioProgreesbar.fillAmount = ProfileManager.Instance.Pstats._ISSoundOn;
        ProfileManager.Instance.SaveSimple();
    }
    /// <summary>
    /// Button index is carid - 1 because ids start at 1 and the array at 0. An owned car becomes
    /// the selected car; an unowned one shows the lock panel with its price and a purchase button
    /// bound to it. Unlike CarSelectById, this never saves the profile.
    /// </summary>
    public void CarSelectById1(int carid)
    {

        for (int s = 0; s < _CarButtons.Length; s++)
        {
            if ((carid - 1) == s)
            {
                _CarButtons[s].image.color = Color.gray;
            }
            else
            {
                _CarButtons[s].image.color = Color.white;
            }
        }
        bool _ispurchased = false;
        foreach (int _carid in ProfileManager.Instance.Pstats.PlayerPurchasedCars)
        {
            if (_carid == carid)
            {
                _ispurchased = true;
            }
        }
        CurrentActiveCar = carid;
        // CarActive clamps the id and sets CurrentSelectedCar, so the price and name below come
        // from the car actually shown. An id of 9, for example, shows and prices the car with id
        // 7.
        CarActive(carid);
        if (_ispurchased)
        {
            BITANALYZE("MAINMENU", "BUTTON_CAR", carid + "");
            _CarLockParent.SetActive(false);
            ProfileManager.Instance.Pstats.PlayerSelectedCar = carid;
            if (_isLocalGame)
            {
                SystemManager.Instance.MadCarId = CurrentActiveCar;
            }
            // Discards any unconfirmed colour preview on the newly selected car.
            Instance.CarColorCancle();
        }
        else
        {
            _CarPriceText.text = CurrentSelectedCar.CarCurrency1 + "";
            _CarLockParent.SetActive(true);
            // Listeners are cleared before adding, so one press buys only the car whose price is shown.
            _CarPurchasButton.onClick.RemoveAllListeners();
            QuadatecCar _car = CurrentSelectedCar;
            _CarPurchasButton.onClick.AddListener(() => CarPurchseProcess(_car.CarID, _car.CarCurrency1));
        }
        CarnameText.text = CurrentSelectedCar.CarName;
    }
    /// <summary>
    /// Same flow as CarSelectById1, but it also saves the profile when an owned car is picked more
    /// than 2 seconds after the scene loaded, so selections made during startup do not trigger a
    /// save.
    /// </summary>
    public void CarSelectById(int carid)
    {

        print("Select " + carid);
        for (int s = 0; s < _CarButtons.Length; s++)
        {
            if ((carid - 1) == s)
            {
                _CarButtons[s].image.color = Color.gray;
            }
            else
            {
                _CarButtons[s].image.color = Color.white;
            }
        }
        bool _ispurchased = false;
        foreach (int _carid in ProfileManager.Instance.Pstats.PlayerPurchasedCars)
        {
            if (_carid == carid)
            {
                _ispurchased = true;
            }
        }
        CurrentActiveCar = carid;
        CarActive(carid);
        if (_ispurchased)
        {
            BITANALYZE("MAINMENU", "BUTTON_CAR", carid + "");
            _CarLockParent.SetActive(false);
            ProfileManager.Instance.Pstats.PlayerSelectedCar = carid;
            if (_isLocalGame)
            {
                SystemManager.Instance.MadCarId = CurrentActiveCar;
            }
            if (Time.timeSinceLevelLoad > 2)
            {
                ProfileManager.Instance.SaveGame();
            }
            Instance.CarColorCancle();
        }
        else
        {
            _CarPriceText.text = CurrentSelectedCar.CarCurrency1 + "";
            _CarLockParent.SetActive(true);
            _CarPurchasButton.onClick.RemoveAllListeners();
            // Copied to a local so the listener keeps this car even after CurrentSelectedCar
            // changes.
            QuadatecCar _car = CurrentSelectedCar;
            _CarPurchasButton.onClick.AddListener(() => CarPurchseProcess(_car.CarID, _car.CarCurrency1));
        }
        CarnameText.text = CurrentSelectedCar.CarName;
    }
    /// <summary>
    /// Buys when price &lt;= Currency1: with 500 coins and a price of 300, 200 remain. It then
    /// records the car, saves, reports achievements, selects the car (which hides the lock panel)
    /// and shows the notification for 4 seconds. When funds are short it opens screen 22 instead.
    /// </summary>
    void CarPurchseProcess(int carID, int price)
    {
        if (price <= ProfileManager.Instance.Pstats.Currency1)
        {
                ProfileManager.Instance.Pstats.Currency1 -= price;
                ProfileManager.Instance.Pstats.PlayerPurchasedCars.Add(carID);
                ProfileManager.Instance.SaveGame();
                SocialManager.Instance.ReportAchivements();
                CarSelectById1(carID);
                _ItemMessage.text = "" + LocalizationLang.Instance.DynamicString("Car Purchased") + "";
                // _ColorCarPhotos is indexed by car id minus one, like _CarButtons.
                _ItemColorImage.sprite = _ColorCarPhotos[carID - 1];
                _ItemPSucessAudio.Play();
                _ItemPurchasedNotification.SetActive(true);
                Invoke("DisableItemNotification", 4);
                
                print("CAR PURCHASED ID & PRICE " + price + " : " + carID);
                BITANALYZE("MAINMENU", "PURCHASE", "CAR PURCHASED ID & PRICE " + price + " : " + carID);
        }
        else
        {
            
            print("CAR PURCHASED FAILED ID & PRICE " + price + " : " + carID);
            BITANALYZE("MAINMENU", "PURCHASE", "CAR PURCHASED FAILED ID & PRICE " + price + " : " + carID);
            Instance.EnterScreen(22);
        }

    }
    void DisableItemNotification()
    {
        _ItemPurchasedNotification.SetActive(false);
    }
    /// <summary>
    /// ctr 1 steps to the next car and 2 to the previous one, wrapping at the ends: with 5 cars,
    /// next from 5 gives 1 and previous from 1 gives 5. With fewer than two cars nothing happens.
    /// Only the display changes; ownership and PlayerSelectedCar are left as they are.
    /// </summary>
    public void CarControl(int ctr)
    {
        if (CurrentActiveCar == 0)
        {
            CheckCurrentCar();
        }
        if (_QuadatecCars.Count >= 2)
        {
            if (ctr == 1)
            {
                if (CurrentActiveCar == _QuadatecCars.Count)
                {
                    CurrentActiveCar = 1;
                }
                else
                {
                    CurrentActiveCar = CurrentActiveCar + 1;
                }
                CarActive(CurrentActiveCar);
                if(_isLocalGame)
                {
                    SystemManager.Instance.MadCarId = CurrentActiveCar;
                    print(CurrentActiveCar + " hetty");
                }
            }
            else if (ctr == 2)
            {
                if (CurrentActiveCar == 1)
                {
                    CurrentActiveCar = _QuadatecCars.Count;
                }
                else
                {
                    CurrentActiveCar = CurrentActiveCar - 1;
                }
                CarActive(CurrentActiveCar);
                if (_isLocalGame)
                {
                    SystemManager.Instance.MadCarId = CurrentActiveCar;
                    print(CurrentActiveCar + " hetty prev");
                }
            }
        }

    }
    /// <summary>
    /// The loop does not stop at the first match, so if several car objects are active the last one
    /// in the list wins.
    /// </summary>
    internal void CheckCurrentCar()
    {
        foreach (QuadatecCar bp in _QuadatecCars)
        {
            if (bp.CarGameObject.activeSelf)
            {
                CurrentActiveCar = bp.CarID;
                CurrentSelectedCar = bp;
                CarnameText.text = bp.CarName;
            }
        }
    }
    /// <summary>
    /// Clamps the id to 1..7, writes the clamped value back to CurrentActiveCar, then shows only
    /// the car with that id. If no car has the id, all are hidden and CurrentSelectedCar keeps its
    /// old value.
    /// </summary>
    internal void CarActive(int carid)
    {
        if (carid < 1)
        {
            carid = 1;
            CurrentActiveCar = carid;
        }
        if (carid > 7)
        {
            carid = 7;
            CurrentActiveCar = carid;
        }
        foreach (QuadatecCar bp in _QuadatecCars)
        {
            if (bp.CarID == carid)
            {
                bp.CarGameObject.SetActive(true);
                CurrentSelectedCar = bp;
            }
            else
            {
                bp.CarGameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Builds an Android ACTION_SEND intent with plain text, a subject and the store link for this
    /// app's identifier, and starts it from Unity's current activity through the JNI bridge.
    /// </summary>
    public void ShareText()
    {
        string Message = "https://play.google.com/store/apps/details?id=" + Application.identifier;
        string EmailHead = "HEY TRY THIS AMAZING GAME!!";
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), EmailHead);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), Message);
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
        BITANALYZE("MAINMENU", "BUTTON", "SHARE");
    }
    /// <summary>
    /// Records which part the picker edits and loads that part's current colour into the picker.
    /// </summary>
    public void CarColorChoiceChange(int Ccid)
    {
        CarColorChoice = Ccid;
        SelectColor(Ccid);
    }
    public void CarColorChanged(Color newColor)
    {
        // Forces alpha to 1 so transparency from the picker never reaches the car materials.
        newColor = new Color(newColor.r, newColor.g, newColor.b, 1f);
        if (CarColorChoice == 1)
        {
            CurrentSelectedCar.CarMaterialBody.color = newColor;
            CarBtnPrimary.image.color = CurrentSelectedCar.CarMaterialBody.color;
            CarBtnSecondery.image.color = CurrentSelectedCar.CarSeconderyMaterial.color;
        }
        else
        {
            CurrentSelectedCar.CarSeconderyMaterial.color = newColor;
            CarBtnPrimary.image.color = CurrentSelectedCar.CarMaterialBody.color;
            CarBtnSecondery.image.color = CurrentSelectedCar.CarSeconderyMaterial.color;
        }
        // Only the materials show the preview; the stored colours change in CarColorOk, so
        // CarColorCancle can restore them.
    }
    /// <summary>
    /// Commits the preview: the material colours become the stored Primary and Secondery, the
    /// button swatches are made opaque, the list entry with the same CarID gets the same colours,
    /// and the profile is saved.
    /// </summary>
    public void CarColorOk()
    {
        CurrentSelectedCar.Primary = CurrentSelectedCar.CarMaterialBody.color;
        CurrentSelectedCar.Secondery = CurrentSelectedCar.CarSeconderyMaterial.color;
        CarBtnPrimary.image.color = CurrentSelectedCar.CarMaterialBody.color;
        CarBtnSecondery.image.color = CurrentSelectedCar.CarSeconderyMaterial.color;
        CarBtnSecondery.image.color = new Color(CarBtnSecondery.image.color.r, CarBtnSecondery.image.color.g, CarBtnSecondery.image.color.b, 1f);
        CarBtnPrimary.image.color = new Color(CarBtnPrimary.image.color.r, CarBtnPrimary.image.color.g, CarBtnPrimary.image.color.b, 1f);
        foreach (QuadatecCar _bp in _QuadatecCars)
        {
            if (_bp.CarID == CurrentSelectedCar.CarID)
            {
                _bp.Primary = CurrentSelectedCar.CarMaterialBody.color;
                _bp.Secondery = CurrentSelectedCar.CarSeconderyMaterial.color;
            }
        }
        ProfileManager.Instance.SaveGame();
    }
    /// <summary>
    /// Reverts both materials and swatches to the stored colours. The loop then writes those same
    /// stored colours back, so nothing new is committed.
    /// </summary>
    public void CarColorCancle()
    {
        CurrentSelectedCar.CarMaterialBody.color = CurrentSelectedCar.Primary;
        CurrentSelectedCar.CarSeconderyMaterial.color = CurrentSelectedCar.Secondery;
        CarBtnPrimary.image.color = CurrentSelectedCar.Primary;
        CarBtnSecondery.image.color = CurrentSelectedCar.Secondery;
        CarBtnSecondery.image.color = new Color(CarBtnSecondery.image.color.r, CarBtnSecondery.image.color.g, CarBtnSecondery.image.color.b, 1f);
        CarBtnPrimary.image.color = new Color(CarBtnPrimary.image.color.r, CarBtnPrimary.image.color.g, CarBtnPrimary.image.color.b, 1f);
        foreach (QuadatecCar _bp in _QuadatecCars)
        {
            if (_bp.CarID == CurrentSelectedCar.CarID)
            {
                _bp.Primary = CurrentSelectedCar.CarMaterialBody.color;
                _bp.Secondery = CurrentSelectedCar.CarSeconderyMaterial.color;
            }
        }
    }

    /// <summary>
    /// Puts the full texture of the flag with this name on _FlagMaterial. With duplicate names the
    /// last one wins; with no match the material keeps its texture.
    /// </summary>
    public void LoadFlag(string name)
    {
        foreach (QuadatecFlag bp in _QuadatecFlags)
        {
            if (bp._FlagName == name)
            {
                _FlagMaterial.mainTexture = bp._FlagOrignal;
            }
        }
    }
    /// <summary>
    /// Stores the name as the pending selection and hands over to the store's flag purchase. The
    /// material itself changes only in FlagOk.
    /// </summary>
    public void FlagSelectButton(string od)
    {
        JparserObject.SelectedFlag = od;
        DIgitalStore.Instance.PurchaseCarFlag();
    }
	
    /// <summary>
    /// Applies the pending flag from JparserObject to the material and saves the profile.
    /// </summary>
    public void FlagOk()
    {
        foreach (QuadatecFlag bp in _QuadatecFlags)
        {
            if (bp._FlagName == JparserObject.SelectedFlag)
            {
                _FlagMaterial.mainTexture = bp._FlagOrignal;
            }
        }
        ProfileManager.Instance.SaveGame();
    }
    /// <summary>
    /// Leaves the reset to ProfileManager.LoadStartupData rather than restoring anything here.
    /// </summary>
    public void FlagCancle()
    {
        ProfileManager.Instance.LoadStartupData();
    }
    /// <summary>
    /// Reads the start colour of the boost particle systems (the last one in the list when there
    /// are several, white when there are none). That colour becomes the car's stored boost colour,
    /// is saved per car id through ProfileManager, and tints the boost button.
    /// </summary>
    public void BoostParticlesColorOK()
    {
        Color _col = Color.white;
        foreach (ParticleSystem BP in CurrentSelectedCar.BoostParicles)
        {
            _col = BP.startColor;
        }
        CurrentSelectedCar.BoostColor = _col;
        ProfileManager.Instance.SaveCarBoostColor(CurrentActiveCar, _col);
        BoostBtnMain.image.color = _col;
    }
    /// <summary>
    /// Reverts a boost-colour preview to the stored colour on every particle system and on the
    /// button.
    /// </summary>
    public void BoostParticlesColorReset()
    {
        foreach (ParticleSystem BP in CurrentSelectedCar.BoostParicles)
        {
            BP.startColor = CurrentSelectedCar.BoostColor;
        }
        BoostBtnMain.image.color = CurrentSelectedCar.BoostColor;
    }
    /// <summary>
    /// Preview only: tints the particles, and BoostParticlesColorOK or BoostParticlesColorReset
    /// decides whether the colour is kept.
    /// </summary>
    public void BoostColorChanged(Color newColor)
    {
        foreach (ParticleSystem BP in CurrentSelectedCar.BoostParicles)
        {
            BP.startColor = newColor;
        }
    }
    /// <summary>
    /// Re-selects the saved car first so the particles played belong to it. It then plays them in
    /// the stored boost colour and loads that colour into the boost picker.
    /// </summary>
    public void StartBoostParticles()
    {
        CarSelectById1(ProfileManager.Instance.Pstats.PlayerSelectedCar);
        foreach (ParticleSystem BP in CurrentSelectedCar.BoostParicles)
        {
            BP.startColor = CurrentSelectedCar.BoostColor;
            BP.Play();
        }
        BoostBtnMain.image.color = CurrentSelectedCar.BoostColor;
        _ColorPickerForBoost.CurrentColor = CurrentSelectedCar.BoostColor;
    }
    /// <summary>
    /// Re-selects the saved car before stopping, so the stopped particles belong to the same car
    /// that StartBoostParticles started.
    /// </summary>
    public void StopBoostParticles()
    {
        CarSelectById1(ProfileManager.Instance.Pstats.PlayerSelectedCar);
        foreach (ParticleSystem BP in CurrentSelectedCar.BoostParicles)
        {
            BP.Stop();
        }
    }
    /// <summary>
    /// Copies the current material colours onto the two swatch buttons, including any unconfirmed
    /// preview.
    /// </summary>
    public void SelectCarColorOption()
    {
        CarBtnPrimary.image.color = CurrentSelectedCar.CarMaterialBody.color;
        CarBtnSecondery.image.color = CurrentSelectedCar.CarSeconderyMaterial.color;
    }
    /// <summary>
    /// 1 loads the body colour into the picker; any other value loads the secondary colour.
    /// </summary>
    public void SelectColor(int i)
    {
        if (i == 1)
        {
            _ColorPicker.CurrentColor = CurrentSelectedCar.CarMaterialBody.color;
        }
        else
        {
            _ColorPicker.CurrentColor = CurrentSelectedCar.CarSeconderyMaterial.color;
        }
    }
    /// <summary>
    /// The value is the total player count: 2 for 1v1, 4 for 2v2 and 6 for 3v3. Local mode sends it
    /// as "n$mp" to SystemManager; online mode sets both counts on NetManOnline. Only the toggle
    /// being switched on acts.
    /// </summary>
    public void SelectPlayer1v1(bool ison)
    {
        if (ison)
        {
            if (_isLocalGame)
            {
                SystemManager.Instance.ItemControl("n$mp", 2);
            }
            else
            {
                NetManOnline.Instance.noofplayers = 2;
                NetManOnline.Instance.gsnoofplayers = 2;
            }
        }
    }
    public void SelectPlayer2v2(bool ison)
    {
        if (ison)
        {
            if (_isLocalGame)
            {
                SystemManager.Instance.ItemControl("n$mp", 4);
            }
            else
            {
                NetManOnline.Instance.noofplayers = 4;
                NetManOnline.Instance.gsnoofplayers = 4;
            }
        }
    }
    public void SelectPlayer3v3(bool ison)
    {
        if (ison)
        {
            if (_isLocalGame)
            {
                SystemManager.Instance.ItemControl("n$mp", 6);
            }
            else
            {
                NetManOnline.Instance.noofplayers = 6;
                NetManOnline.Instance.gsnoofplayers = 6;
            }
        }
    }
    /// <summary>
    /// Only the toggle being switched on acts. It saves the graphics flag, which Start reads to
    /// restore the toggles.
    /// </summary>
    public void SwitchToHighQuality(bool a)
    {
        if (a)
        {
            print("HighQUAAA");
            ProfileManager.Instance.Pstats.HighGraphics = true;
            ProfileManager.Instance.SaveSimple();
        }
    }
    public void SwitchToLowQuality(bool a)
    {
        if (a)
        {
            print("LOWQUAAA");
            ProfileManager.Instance.Pstats.HighGraphics = false;
            ProfileManager.Instance.SaveSimple();
        }
    }
    /// <summary>
    /// Switches to local mode and then prepares Wlan_management as server: game time 9999, players
    /// taken from SystemManager.MyFriends with the local one as Mplayer (the last one if several
    /// are local), and the car id. All of this is set before the "Trainning" scene is loaded.
    /// </summary>
    public void StartTrainning()
    {
        SelectLocalPlayTrainning();
        Wlan_management.Instance.StartTraining();
        Wlan_management.Instance.wlanServer = true;
        Wlan_management.Instance.MadGameTime = 9999;
        Wlan_management.Instance.MadPlayers = SystemManager.Instance.MyFriends;
        foreach (SystemManager.madPlayers _mad in SystemManager.Instance.MyFriends)
        {
            if (_mad.islocal)
            {
                Wlan_management.Instance.Mplayer = _mad;
            }
        }
        Wlan_management.Instance.madcarid = SystemManager.Instance.MadCarId;
        Application.LoadLevel("Trainning");
        
    }
    public void GPG_UTILITY()
    {
        if (!_isLocalGame)
        {
        }
    }
    public void FB_UTILITY()
    {
        if (!_isLocalGame)
        {
        }
    }

    /// <summary>
    /// Compares the app signature with Crc_sha. On a mismatch outside the editor it switches to
    /// online mode, replaces NetManOnline.GameVersion, shows "TAPK" and quits after 2 seconds. The
    /// editor is exempt so play mode is unaffected.
    /// </summary>
    public void GeneralException()
    {

        if (AndroidHelper.GetCurrentApplicationSignature() != Crc_sha)
        {
            if (Application.isEditor)
                return;
            Instance.SelectOnlinePlay();
            NetManOnline.Instance.GameVersion = "hacker1.0";
            EnterScreen("TAPK");
            Invoke("TemperedGame", 2);
        }
        else
        {

        }
    }
    void TemperedGame()
    {
        Application.Quit();
    }
    /// <summary>
    /// Maps eu to 1, us to 2 and sa to 3; every other region, or none, gives 0. This is the same
    /// numbering as the cases in ConnectToRegion.
    /// </summary>
    public int GetCurrentRegionId()
    {
        if (PhotonNetwork.CloudRegion == CloudRegionCode.eu)
            return 1;
        if (PhotonNetwork.CloudRegion == CloudRegionCode.us)
            return 2;
        if (PhotonNetwork.CloudRegion == CloudRegionCode.sa)
            return 3;
        return 0;
    }
    public List<Regions> PunRegions = new List<Regions>();
    /// <summary>
    /// Returns early when already connected to the chosen region, or when connected but not yet
    /// ready. For example, connected to eu, picking 1 does nothing and picking 2 reconnects to us.
    /// Because unlisted regions map to 0, picking 0 while connected to one of them also does
    /// nothing. Values outside 0..3 are ignored.
    /// </summary>
    public void ConnectToRegion(int Selected)
    {
        if (Selected == GetCurrentRegionId() && PhotonNetwork.connected)
            return;

        if (!PhotonNetwork.connectedAndReady && PhotonNetwork.connected)
            return;
        switch (Selected)
        {
            case 0:
                StartCoroutine(ConnectToregion());
                break;
            case 1:
                StartCoroutine(ConnectToregion(CloudRegionCode.eu));
                break;
            case 2:
                StartCoroutine(ConnectToregion(CloudRegionCode.us));
                break;
            case 3:
                StartCoroutine(ConnectToregion(CloudRegionCode.sa));
                break;
            default:

                break;
        }
    }
    /// <summary>
    /// Disconnects first and waits briefly before connecting again. The version string comes from
    /// NetManOnline, so a version set in GeneralException carries into this connection.
    /// </summary>
    IEnumerator ConnectToregion(CloudRegionCode crc)
    {
        PhotonNetwork.Disconnect();
        yield return new WaitForSeconds(0.1f);
        PhotonNetwork.ConnectToRegion(crc, NetManOnline.Instance.GameVersion);
    }
    /// <summary>
    /// Case 0: reconnects with the project's Photon settings instead of a fixed region, after a
    /// longer 0.5 second wait.
    /// </summary>
    IEnumerator ConnectToregion()
    {
        PhotonNetwork.Disconnect();
        yield return new WaitForSeconds(0.5f);
        PhotonNetwork.ConnectUsingSettings(NetManOnline.Instance.GameVersion);
    }
    /// <summary>
    /// Only online mode has a room sort; the id is handed to NetManOnline and local mode ignores
    /// it.
    /// </summary>
    public void ChangeRoomSort(int id)
    {
        if (_isLocalGame)
        {
        }
        else
        {
            NetManOnline.Instance.sort = id;
        }
    }
    /// <summary>
    /// Marks the profile as rated and saves before opening this app's store page.
    /// </summary>
    public void RateUs()
    {
        ProfileManager.Instance.Pstats.rateUs = true;
        ProfileManager.Instance.SaveDataSingle(1);
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
    }
    public void UpdateApp()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
    }

    public void PrivacyPolicy()
    {
        BITANALYZE("MAINMENU", "BUTTON", "PRIVACY");
        PrivacyPolicy_Gameobject.transform.gameObject.SetActive(true);
    }
    /// <summary>
    /// Opens the page in the Facebook app when it is installed, otherwise in the browser. If the
    /// install check throws, it also falls back to the browser.
    /// </summary>
    public void LIKEONFB()
    {
        BITANALYZE("MAINMENU", "BUTTON", "LIKEUS");
		try
        {
            if (AndroidHelper.AppInstalled("com.facebook.katana"))
            {
                Application.OpenURL("fb://page/100000000000000");
            }
            else
            {
                Application.OpenURL("https://www.facebook.com/sample-game-page-100000000000000/");
            }
        }
        catch (Exception)
        {
            Application.OpenURL("https://www.facebook.com/sample-game-page-100000000000000/");
        }
    }
}
