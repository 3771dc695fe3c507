/*
 * Builds the main-menu scene in code. BuildMainMenu creates the manager objects, the canvas and
 * the online parent, then calls one builder per screen group; each builder makes GameObjects,
 * registers screens with UI_Manager under numeric ids and wires their buttons to manager methods.
 * The builders share the static fields here (Ui, Lan, Wlan, Online, Chat, Store, Lang, Rating and
 * the canvas), so those must be set before any builder runs. BuildLocalization runs last because
 * it looks up home-screen buttons by name. The fixed tables of cars, prices, flags and store items
 * feed the showcase, the garage and the store.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// The main menu (build index 1): the managers, the showcase cars, every screen UI_Manager switches between
/// (GameScreens) and the prefabs its lists instantiate. Buttons call what their screens' scripts offer.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// Set by BuildMainMenu before any builder runs; the builders and the button lambdas read these
    /// statics, so replacing one later changes what every wired lambda calls.
    /// </summary>
    public static UI_Manager Ui;
    public static SystemManager Lan;
    public static Wlan_management Wlan;
    public static NetManOnline Online;
    public static LobbyChat Chat;
    public static LocalizationLang Lang;
    public static MainMenuRating Rating;
    public static DIgitalStore Store;
    public static GameObject ChooseLanguage, RatingPopUp;
    public static InputField ChatInput, PlayerNameInput, RoomNameInput;
    /// <summary>
    /// Parallel to CarPrices and to the seven paint colours in BuildShowcase: index i is car id i +
    /// 1, so a name added here needs a price and a colour too, or BuildShowcase indexes past the
    /// colour array.
    /// </summary>
    public static readonly string[] CarNames = { "STRIKER", "BOLT", "TITAN", "VIPER", "FALCON", "RAPTOR", "PHANTOM" };
    /// <summary>
    /// Coin price per car, same index as CarNames; STRIKER at index 0 costs 0.
    /// </summary>
    public static readonly int[] CarPrices = { 0, 2000, 4000, 6000, 8000, 10000, 15000 };
    /// <summary>
    /// Order fixes the flag ids: BuildGarage numbers them 1 to 6 in this order.
    /// </summary>
    public static readonly string[] FlagNames = { "Brazil", "France", "Germany", "India", "Japan", "Spain" };
    /// <summary>Store items by id (101 battery, 201 boost colour, 202 car colour, 301 flag) and their coin prices.</summary>
    public static readonly int[] StoreItems = { 101, 200, 201, 500, 202, 500, 301, 300 };

    /// <summary>
    /// Parent of every screen made by Screen; assigned in BuildMainMenu before the first builder,
    /// so no Screen call may come earlier.
    /// </summary>
    static Transform canvas;

    /// <summary>
    /// Creates a screen under the canvas and registers it in Ui.GameScreens under id, which
    /// EnterScreen and ExitScreen take. Screens start inactive unless active is passed, and only
    /// Home does.
    /// </summary>
    static GameObject Screen(int id, string name, bool active = false)
    {
        GameObject s = Obj(name, canvas, active);
        Ui.GameScreens.Add(new UI_Manager.MadUI_Screen { Screen = s, ScreenName = name, ScreenId = id });
        return s;
    }

    /// <summary>
    /// Order matters: Ui must exist before the Regions dropdowns and tabs wire to it, Online and
    /// Chat before any Set call on them, Store and Lang before the garage, store and settings
    /// builders use them, and BuildHome before BuildLocalization.
    /// </summary>
    public static void BuildMainMenu()
    {
        // Emptied first because BuildLocalization later indexes Buttons by the names BuildHome
        // gives its buttons.
        Buttons.Clear();
        Make<ProfileManager>("ProfileManager", null);
        AdmobManager ads = Make<AdmobManager>("AdmobManager", null);
        ads.BannerUnitId = "banner-unit";
        ads.InterstitialUnitId = "interstitial-unit";
        Camera cam = Make<Camera>("Main Camera", null);
        cam.tag = "MainCamera";
        cam.gameObject.AddComponent<AudioListener>();
        Make<NetworkManager>("NetworkManager", null);
        Ui = Make<UI_Manager>("UI_Manager", null);
        Ui.JparserObject = new UI_Manager.JParserClass();
        Lan = Make<SystemManager>("SystemManager", null);
        Wlan = Make<Wlan_management>("Wlan_management", null);
        // The broadcaster component sits on the Wlan_management object itself.
        Wlan.Radio_Broadcaster = Wlan.gameObject.AddComponent<wwiii_wifi_client>();
        Wlan.Mplayer = new SystemManager.madPlayers();
        Lang = Make<LocalizationLang>("LocalizationLang", null);
        Rating = Make<MainMenuRating>("MainMenuRating", null);
        Store = Make<DIgitalStore>("DIgitalStore", null);
        // StoreItems is read in (id, price) pairs, stepping by two: i = 0 gives id 101 at 200
        // coins, i = 2 gives 201 at 500, i = 4 gives 202 at 500, i = 6 gives 301 at 300, so four
        // items. An odd-length table would index past its end.
        for (int i = 0; i < StoreItems.Length; i += 2)
            Store.Items.Add(new DIgitalStore.Digital_Item { ItemID = StoreItems[i], ItemQuadatecPrice = StoreItems[i + 1], _itemtype = ItemType(StoreItems[i]) });
        Ui.Canvas = Make<Canvas>("Canvas", null).gameObject;
        // Cached for Screen and for the dialogs that BuildGarage, BuildStore, BuildPrompts and
        // BuildLocalization parent directly to the canvas.
        canvas = Ui.Canvas.transform;
        // NetManOnline and LobbyChat live under this parent, which starts inactive and is kept on
        // Ui as OnlinePlayParent.
        GameObject online = Ui.OnlinePlayParent = Obj("OnlinePlay", null, false);
        Online = Make<NetManOnline>("NetManOnline", online.transform);
        Online.gameObject.AddComponent<Ping>();
        Chat = Make<LobbyChat>("LobbyChat", online.transform);
        Chat.gameObject.AddComponent<PhotonView>();
        // NetManOnline gets a direct reference to the chat component; the builders below also hand
        // both of them the same chat views.
        Online.LobbyChatObject = Chat;

        BuildShowcase();
        BuildHome();
        BuildPlayScreens();
        BuildLobby();
        BuildSettings();
        BuildGarage();
        BuildStore();
        BuildPrompts();
        BuildLocalization();
    }

    /// <summary>
    /// Maps a store id to its type: 101 battery, 201 boost, 202 car colour; any other id, such as
    /// 301, falls through to flagchange.
    /// </summary>
    static DIgitalStore.Digital_Item.ItemType ItemType(int id)
    {
        return id == 101 ? DIgitalStore.Digital_Item.ItemType.BatteryRecharger : id == 201 ? DIgitalStore.Digital_Item.ItemType.BoostChange
            : id == 202 ? DIgitalStore.Digital_Item.ItemType.CarColorChange : DIgitalStore.Digital_Item.ItemType.flagchange;
    }

    /// <summary>The turntable (CarCCC, spun by its ConstantForce) with the seven cars, their materials and boost particles.</summary>
    static void BuildShowcase()
    {
        // The turntable gets a Rigidbody without gravity so the ConstantForce can turn it without
        // dropping it.
        GameObject ccc = Ui.CarCCC = Obj("CarCCC", null);
        ccc.AddComponent<Rigidbody>().useGravity = false;
        ccc.AddComponent<ConstantForce>();
        // Seven colours, one per car; the primary is paint[i] and the boost colour is the entry
        // three steps further, wrapping: car 0 gets paint[3] (green), car 5 gets paint[(5 + 3) %
        // 7] = paint[1] (blue).
        Color[] paint = { new Color(1f, 0.45f, 0f), new Color(0.2f, 0.4f, 1f), Color.red, Color.green, Color.yellow, Color.cyan, Color.magenta };
        Ui._ColorCarPhotos = new Sprite[CarNames.Length];
        for (int i = 0; i < CarNames.Length; i++)
        {
            UI_Manager.QuadatecCar car = new UI_Manager.QuadatecCar
            {
                CarID = i + 1, CarName = CarNames[i], CarCurrency1 = CarPrices[i], Primary = paint[i],
                Secondery = new Color(0.1f, 0.1f, 0.1f), BoostColor = paint[(i + 3) % paint.Length],
                CarSkins = new Texture[0], BoostParicles = new List<ParticleSystem>()
            };
            // Only the first car starts active, matching CurrentSelectedCar below.
            car.CarGameObject = Obj("Car" + car.CarID, ccc.transform, i == 0);
            car.CarMaterialBody = Mat(car.CarName + " Body", car.Primary);
            car.CarSeconderyMaterial = Mat(car.CarName + " Trim", car.Secondery);
            ParticleSystem boost = Make<ParticleSystem>("Boost", car.CarGameObject.transform);
            boost.startColor = car.BoostColor;
            car.BoostParicles.Add(boost);
            Ui._QuadatecCars.Add(car);
            Ui._ColorCarPhotos[i] = Spr(car.CarName);
        }
        // The showcase starts on STRIKER, the free car.
        Ui.CurrentSelectedCar = Ui._QuadatecCars[0];
        Ui._FlagMaterial = Mat("Flag", Color.white);
    }

    static void BuildHome()
    {
        Transform home = Screen(0, "Home", true).transform;
        // Each button's target screen id is one registered by a Screen call in another builder: 1
        // mode choice, 5 settings, 6 garage, 7 store.
        Btn("PlayButton", home, () => Ui.EnterScreen(1));
        Btn("QuickMatchButton", home, () => Ui.QuickMatch());
        Btn("StopQuickMatchButton", home, () => Ui.StopQuickPlay());
        Ui.QuickMatchStatus = Label("QuickMatchStatus", home);
        Btn("TrainingButton", home, () => Ui.StartTrainning());
        Btn("GarageButton", home, () => Ui.EnterScreen(6));
        Btn("SettingsButton", home, () => Ui.EnterScreen(5));
        Btn("StoreButton", home, () => Ui.EnterScreen(7));
        Ui.EnergyBar = Make<Image>("EnergyBar", home);
        Btn("BatteryButton", home, () => Store.PurchaseBattery());
        Btn("ShareButton", home, () => Ui.ShareText());
        Btn("RateUsButton", home, () => Ui.RateUs());
        Btn("LikeUsButton", home, () => Ui.LIKEONFB());
        Ui.AchivementClaimTotalText = Label("AchievementClaimTotal", home, "0");
        Ui.ScrollHorizontal = Make<Scrollbar>("Pages", home);
        // page copies p so each lambda keeps its own value 0, 1 or 2; capturing the shared loop
        // variable would hand every button 3.
        for (int p = 0; p < 3; p++) { int page = p; Btn("PageButton" + p, home, () => Ui.ChangeScreenLerp(page)); }
    }

    /// <summary>Mode choice (1), host or join (2) and the room list (3), shared by LAN (SystemManager) and online (NetManOnline) play.</summary>
    static void BuildPlayScreens()
    {
        Transform mode = Screen(1, "SelectMode").transform;
        // Both modes go to the same host-or-join screen; only the Select call afterwards differs.
        Btn("LocalPlayButton", mode, () => { Ui.EnterScreen(2); Ui.SelectLocalPlay(); });
        Btn("OnlinePlayButton", mode, () => { Ui.EnterScreen(2); Ui.SelectOnlinePlay(); });
        Back(mode, () => Ui.EnterScreen(0));

        Transform host = Screen(2, "JoinORHostPanel").transform;
        // One input is shared by SystemManager, Wlan_management and, through Set, NetManOnline, so
        // both play modes read the same room name.
        RoomNameInput = Lan.IF_RoomName = Wlan.IF_RoomName = Make<InputField>("RoomNameInput", host);
        Set(Online, "if_roomName", RoomNameInput);
        Btn("HostButton", host, () => Ui.StartAsHost());
        Btn("JoinButton", host, () => { Ui.EnterScreen(3); Ui.StartAsClient(); });
        ToggleGroup size = Make<ToggleGroup>("TeamSize", host);
        Tog("1v1", host, size, false, Ui.SelectPlayer1v1);
        Tog("2v2", host, size, false, Ui.SelectPlayer2v2);
        // 3v3 is the toggle that starts on; all three share the TeamSize group.
        Tog("3v3", host, size, true, Ui.SelectPlayer3v3);
        // The label starts as DENNFIELD, the entry at index 2 of _MapNameCollection set further
        // down.
        Text stadium = Lan.madRoom_txt_MapName = Label("StadiumName", host, "DENNFIELD");
        Image stadiumImage = Lan.madRoom_img_MapImage = Make<Image>("StadiumImage", host);
        Set(Online, "txt_stadium", stadium);
        Set(Online, "hostsett", stadiumImage);
        // Ui.ItemControl takes the same strings here as the first two host setting buttons in the
        // lobby.
        Btn("StadiumPrev", host, () => Ui.ItemControl("p$mn"));
        Btn("StadiumNext", host, () => Ui.ItemControl("n$mn"));
        // Leaving this screen disconnects first, then returns to mode choice; the room list's back
        // button does the same.
        Back(host, () => { Ui.DisconnectGame(); Ui.EnterScreen(1); });

        Transform list = Screen(3, "RoomList").transform;
        RectTransform rooms = Make<RectTransform>("RoomListContent", list);
        Lan.RoomSpanParent = rooms;
        Set(Online, "roomInfoHolder", rooms);
        Set(Online, "if_searchRoom", Make<InputField>("SearchRoom", list));
        string[] sorts = { "NAME", "STADIUM", "PLAYERS", "FREE", "PING" };
        Ui._RoomSortButtons = new Text[sorts.Length];
        for (int i = 0; i < sorts.Length; i++)
        {
            // id copies i so each sort button passes its own index 0 to 4, in the order NAME,
            // STADIUM, PLAYERS, FREE, PING.
            int id = i;
            // The text of each sort button is kept in the same order; GetComponentInChildren with
            // true also finds the text on an inactive child.
            Ui._RoomSortButtons[i] = Btn("Sort" + sorts[i], list, () => { Ui.ChangeRoomSort(id); Ui.SortRoomButtons(id); }).GetComponentInChildren<Text>(true);
        }
        Ui.RegionSelectDropDown2 = Regions("RegionSelect2", list);
        Back(list, () => { Ui.DisconnectGame(); Ui.EnterScreen(1); });

        // Five map names against five map sprites; the name list starts with an empty entry.
        Lan._MapNameCollection = new[] { "", "MOSAIC PARK", "DENNFIELD", "MOONLIGHT", "CLOUD MATRIX" };
        Lan._MapImageCollection = Sprites("Map", 5);
        // Player counts per team size: 2 for 1v1, 4 for 2v2, 6 for 3v3.
        Lan._MapMaxPlayerCollection = new[] { 2, 4, 6 };
        Lan._MapTimeCollection = new[] { 3, 5, 7, 8 };
        Lan.pointers = new[] { 2, 1, 2 };
        Lan.CurrentRoom = new SystemManager.madRoom();
        Set(Online, "stadiumImages", Sprites("Stadium", 7));
        // LAN and online rows are built by the same RoomRow; only the LAN one wires its join
        // button.
        Lan.RoomObject = RoomRow("RoomRow", true);
        Set(Online, "roomInfoPrefab", RoomRow("OnlineRoomRow", false));
        Set(Online, "emptyRoomPrefab", Prefab(() => { GameObject g = new GameObject("EmptyRoomRow"); Label("Message", g.transform); return g; }));
    }

    /// <summary>
    /// Region dropdown built the same way for the room list and for settings; index 0 is AUTO, and
    /// Ui.ConnectToRegion receives the chosen index.
    /// </summary>
    static Dropdown Regions(string name, Transform parent)
    {
        Dropdown d = Make<Dropdown>(name, parent);
        foreach (string r in new[] { "AUTO", "EUROPE", "USA", "SOUTH AMERICA" }) d.options.Add(new Dropdown.OptionData(r));
        d.onValueChanged.AddPersistentListener(Ui.ConnectToRegion);
        return d;
    }

    /// <summary>A room row: the LAN one joins through its own join button, the online one through the row's button.</summary>
    static GameObject RoomRow(string name, bool lan)
    {
        return Prefab(() =>
        {
            // The row's children are all filled into roomdata fields, so the LAN and online rows
            // share one layout.
            GameObject g = new GameObject(name);
            g.AddComponent<Image>();
            g.AddComponent<Button>();
            roomdata rd = g.AddComponent<roomdata>();
            rd.RoomLable = Label("RoomName", g.transform);
            rd.StadiumLabel = Label("Stadium", g.transform);
            rd.PlayersText = Label("Players", g.transform);
            rd.PingText = Label("Ping", g.transform);
            rd.MapTimeText = Label("MapTime", g.transform);
            rd.Locked = Make<Image>("Locked", g.transform);
            rd.PingSignal = Make<Image>("PingSignal", g.transform);
            rd.join_btn = Btn("JoinButton", g.transform);
            if (lan) rd.join_btn.onClick.AddPersistentListener(rd.JoinRoom);
            return g;
        });
    }

    /// <summary>The lobby (4): players, chat, ready and team buttons, game settings and the host's setting buttons.</summary>
    static void BuildLobby()
    {
        // Many views are given to both SystemManager and NetManOnline so that the LAN and online
        // lobbies draw into the same objects.
        Transform lobby = Screen(4, "WaitingLobbyPanel").transform;
        Text owner = Lan.madRoom_txt_MasterClient = Label("RoomOwner", lobby);
        Set(Online, "txt_roomOwner", owner);
        RectTransform players = Make<RectTransform>("PlayerListContent", lobby);
        Lan.PlayerSpanParent = players;
        Set(Online, "playerInfoHolder", players);
        ScrollRect chat = Make<ScrollRect>("Chat", lobby);
        chat.verticalScrollbar = Make<Scrollbar>("ChatScrollbar", chat.transform);
        // The chat history text and scroll view go to SystemManager, NetManOnline and LobbyChat
        // alike, so all three write one history.
        Text history = Lan._chathistory = Label("ChatHistory", chat.transform);
        ChatInput = Make<InputField>("ChatInput", lobby);
        Set(Online, "sv_chat", chat);
        Set(Online, "txt_chatHistory", history);
        Set(Chat, "sv_chat", chat);
        Set(Chat, "txt_chatHistory", history);
        Set(Chat, "if_chat", ChatInput);
        Btn("SendChatButton", lobby, () => Ui.SendChat(ChatInput.text));
        SmartButton smart = Make<SmartButton>("SmartButtons", lobby);
        smart.TGT_LIST = new List<SmartButton.ButtonProp>();
        string[] names = { "ReadyButton", "NotReadyButton", "JoinBlueButton", "JoinOrangeButton" };
        for (int i = 0; i < names.Length; i++)
        {
            // The cast gives the conditional operator a type, since two method groups have none.
            // Indexes 0 and 1 call ChangeReady, 2 and 3 ChangeTeam.
            Button b = Btn(names[i], lobby, i < 2 ? (UnityEngine.Events.UnityAction)Ui.ChangeReady : Ui.ChangeTeam);
            // Each entry pairs a button with its kind and parity: Ready is status/true, NotReady
            // status/false, JoinBlue team/true, JoinOrange team/false.
            smart.TGT_LIST.Add(new SmartButton.ButtonProp { SBT = i < 2 ? SmartButton.SmartButtonType.PlayerStatus : SmartButton.SmartButtonType.PlayerTeam, ParityBool = i % 2 == 0, TargetButton = b });
        }
        Text map = Lan.madRoom_txtGS_MapName = Label("GameSettingsMap", lobby);
        Image mapImage = Lan.madRoom_imgGS_MapImage = Make<Image>("GameSettingsMapImage", lobby);
        Set(Online, "txt_gameSettings", new[] { map, Label("GameSettingsPlayers", lobby), Label("GameSettingsTime", lobby) });
        Set(Online, "gamsett", mapImage);
        string[] settings = { "p$mn", "n$mn", "p$mt", "n$mt" };
        Lan.Host_setting_buttons = new Button[settings.Length];
        // s is a per-iteration copy passed raw to ItemControl; the button name only drops the $,
        // so "p$mn" becomes HostSettingpmn.
        for (int i = 0; i < settings.Length; i++) { string s = settings[i]; Lan.Host_setting_buttons[i] = Btn("HostSetting" + s.Replace("$", ""), lobby, () => Ui.ItemControl(s)); }
        // NetManOnline gets the same four buttons as GameObjects, in the same order as
        // SystemManager's array.
        Set(Online, "hostSettingBtns", System.Array.ConvertAll(Lan.Host_setting_buttons, b => b.gameObject));
        // Each foreach iteration has its own g, so each button sends its own string to
        // GameSettingsChange.
        foreach (string g in new[] { "00", "01", "10", "11", "20", "21" }) Btn("GameSetting" + g, lobby, () => Online.GameSettingsChange(g));
        Btn("KickPlayer", lobby, () => Online.PlayerOption(0));
        Btn("MakeHost", lobby, () => Online.PlayerOption(1));
        Back(lobby, () => { Ui.DisconnectGame(); Ui.EnterScreen(0); });

        // Four sprites taken by index below: 0 orange team, 1 blue team, 2 ready, 3 not ready.
        Sprite[] lan = Sprites("LanPlayer", 4);
        Lan.PlayerObject = Prefab(() =>
        {
            GameObject g = new GameObject("PlayerRow");
            playerdata p = g.AddComponent<playerdata>();
            p.PlayerName = Label("Name", g.transform);
            p.Host = Label("Host", g.transform);
            p.ping = PingLabel(g.transform);
            p.Team = Make<Image>("Team", g.transform);
            p.Ready = Make<Image>("Ready", g.transform);
            // The divider starts hidden.
            p.Divider = Make<Image>("Divider", g.transform, false);
            p.TeamOrange = lan[0]; p.TeamBlue = lan[1]; p.stReady = lan[2]; p.stNotReady = lan[3];
            return g;
        });
        // The online row gets no script and no field references here, only children in this order
        // under one image and button.
        Set(Online, "playerInfoPrefab", Prefab(() =>
        {
            GameObject g = new GameObject("OnlinePlayerRow");
            g.AddComponent<Image>();
            g.AddComponent<Button>();
            Make<Image>("Platform", g.transform);
            Label("Name", g.transform);
            Make<Image>("TeamCar", g.transform);
            Make<Image>("ReadyLight", g.transform);
            PingLabel(g.transform);
            Make<Image>("Marker", g.transform, false);
            return g;
        }));
        Set(Online, "sprt_plateforms", Sprites("Platform", 4));
        Set(Online, "sprt_lights", Sprites("Light", 2));
        Set(Online, "orangeCar", Spr("OrangeCar"));
        Set(Online, "purpleCar", Spr("PurpleCar"));
        // Notifications are parented to the canvas, not the lobby screen, so they do not depend on
        // that screen being active.
        Set(Online, "notificationHolder", Make<RectTransform>("Notifications", canvas));
        Set(Online, "notificationPrefab", Prefab(() => { GameObject g = new GameObject("Notification", typeof(Image)); Label("Message", g.transform); return g; }));
    }

    /// <summary>A ping text whose second child is the signal bar the lists colour.</summary>
    static Text PingLabel(Transform parent)
    {
        Text t = Label("Ping", parent);
        Make<Image>("SignalBack", t.transform);
        Make<Image>("Signal", t.transform);
        return t;
    }

    static void BuildSettings()
    {
        Transform set = Screen(5, "Settings").transform;
        ToggleGroup quality = Make<ToggleGroup>("Quality", set);
        // Both quality toggles start off, in one group.
        Ui.LowQulalityOption = Tog("LowQuality", set, quality, false, Ui.SwitchToLowQuality);
        Ui.HighQualityOption = Tog("HighQuality", set, quality, false, Ui.SwitchToHighQuality);
        // Each press moves the volume by a tenth, down or up.
        Btn("VolumeDown", set, () => Ui.AudioEnable(-0.1f));
        Btn("VolumeUp", set, () => Ui.AudioEnable(0.1f));
        Ui.AudioProgreesbar = Make<Image>("VolumeBar", set);
        PlayerNameInput = Make<InputField>("PlayerNameInput", set);
        // The name is passed to Namechange when editing ends, not on every keystroke.
        PlayerNameInput.onEndEdit.AddPersistentListener(Ui.Namechange);
        foreach (string id in new[] { "en", "es" })
        {
            Btn("Language_" + id, set, () => Lang.SelectLang(id));
            // Each language gets a hidden marker object that LocalizationLang can show for the
            // chosen language.
            Lang.SelectedLan.Add(new LocalizationLang.Selector { Lanid = id, Selected = Obj("Selected_" + id, set, false) });
        }
        Ui.RegionSelectDropDown = Regions("RegionSelect", set);
        Btn("PrivacyButton", set, () => Ui.PrivacyPolicy());
        Ui.PrivacyPolicy_Gameobject = Obj("PrivacyPolicy", set, false);
        // The close button lives inside the privacy panel and just hides it again.
        Btn("ClosePrivacy", Ui.PrivacyPolicy_Gameobject.transform, () => Ui.PrivacyPolicy_Gameobject.SetActive(false));
        Back(set, () => Ui.EnterScreen(0));
    }

    /// <summary>The garage (6): car choice and purchase, and the colour, boost and flag tabs.</summary>
    static void BuildGarage()
    {
        Transform garage = Screen(6, "Garage").transform;
        Ui.CarnameText = Label("CarName", garage);
        // CarControl takes 1 for next and 2 for previous.
        Btn("NextCar", garage, () => Ui.CarControl(1));
        Btn("PreviousCar", garage, () => Ui.CarControl(2));
        string[] tabs = { "Cars", "Color", "Boost", "Flag" };
        GameObject[] panels = new GameObject[tabs.Length];
        Ui._GarageButtons = new Button[tabs.Length];
        for (int i = 0; i < tabs.Length; i++)
        {
            int tab = i;
            // Only the Cars panel starts active; ActiveGameObjects and DisableObjects below record
            // the same split.
            panels[i] = Obj(tabs[i] + "Panel", garage, i == 0);
            Ui._GarageButtons[i] = Btn(tabs[i] + "Tab", garage, () =>
            {
                // tab is a copy of i, so each tab keeps its own index. Clicking Boost (2), for
                // example, shows only panel 2 and starts the boost particles; every other tab
                // stops them, and Color (1) also calls SelectCarColorOption.
                Ui.GarageButtons(tab);
                for (int p = 0; p < panels.Length; p++) panels[p].SetActive(p == tab);
                if (tab == 1) Ui.SelectCarColorOption();
                if (tab == 2) Ui.StartBoostParticles(); else Ui.StopBoostParticles();
            });
        }
        Ui.ActiveGameObjects = new[] { panels[0] };
        Ui.DisableObjects = new[] { panels[1], panels[2], panels[3] };
        Transform cars = panels[0].transform;
        Ui._CarButtons = new Button[CarNames.Length];
        // Buttons pass ids 1 to 7, the CarID values BuildShowcase gave the cars.
        for (int i = 0; i < CarNames.Length; i++) { int id = i + 1; Ui._CarButtons[i] = Btn("Car" + id + "Button", cars, () => Ui.CarSelectById(id)); }
        // The lock panel starts hidden and holds the price text and the buy button.
        Ui._CarLockParent = Obj("CarLock", cars, false);
        Ui._CarPriceText = Label("CarPrice", Ui._CarLockParent.transform);
        Ui._CarPurchasButton = Btn("BuyCarButton", Ui._CarLockParent.transform);

        Transform color = panels[1].transform;
        Ui._ColorPicker = Make<ColorPicker>("ColorPicker", color);
        Ui._ColorPicker.onValueChanged.AddPersistentListener(Ui.CarColorChanged);
        Ui.CarBtnPrimary = Btn("PrimaryColorButton", color, () => Ui.CarColorChoiceChange(1));
        Ui.CarBtnSecondery = Btn("SecondaryColorButton", color, () => Ui.CarColorChoiceChange(2));
        Btn("ColorOk", color, () => Store.PurchaseCarColor());
        Btn("ColorCancel", color, () => Ui.CarColorCancle());

        Transform boost = panels[2].transform;
        Ui._ColorPickerForBoost = Make<ColorPicker>("BoostColorPicker", boost);
        Ui._ColorPickerForBoost.onValueChanged.AddPersistentListener(Ui.BoostColorChanged);
        // The boost colour button gets no listener here.
        Ui.BoostBtnMain = Btn("BoostColorButton", boost);
        Btn("BoostOk", boost, () => Store.PurchaseCarBoost());
        Btn("BoostCancel", boost, () => Ui.BoostParticlesColorReset());

        foreach (string flag in FlagNames)
        {
            Texture2D tex = new Texture2D(64, 40) { name = flag };
            Ui._QuadatecFlags.Add(new UI_Manager.QuadatecFlag
            {
                _FlagId = Ui._QuadatecFlags.Count + 1, _FlagName = flag, _FlagTex = Spr(flag), _FlagOrignal = tex,
                _FlagButton = Btn("Flag_" + flag, panels[3].transform).gameObject
            });
        }
        // The garage is exited explicitly before home is entered, unlike most back buttons that
        // only enter screen 0.
        Back(garage, () => { Ui.ExitScreen(6); Ui.EnterScreen(0); });

        // The purchase notification sits on the canvas and starts hidden.
        Ui._ItemPurchasedNotification = Obj("ItemPurchased", canvas, false);
        Ui._ItemColorImage = Make<Image>("ItemImage", Ui._ItemPurchasedNotification.transform);
        Ui._ItemMessage = Label("ItemMessage", Ui._ItemPurchasedNotification.transform);
        Ui._ItemPSucessAudio = Audio("ItemSound", Ui._ItemPurchasedNotification.transform);
    }

    /// <summary>The coin shop (7) and the store's dialogs: confirm, success, battery refill and the purchase result.</summary>
    static void BuildStore()
    {
        Transform shop = Screen(7, "Store").transform;
        Ui.Removeads = Btn("RemoveAdsButton", shop, () => Store.PurchaseRealItem("quadatec.removeads")).gameObject;
        foreach (string pack in new[] { "SmallPack", "MediumPack", "LargePack", "LifetimeBattery" })
        {
            // Product id is a fixed prefix plus the lowercased pack name, so SmallPack gives the
            // prefix plus smallpack and LifetimeBattery the prefix plus lifetimebattery.
            string id = "quadatec." + pack.ToLower();
            Btn(pack + "Button", shop, () => Store.PurchaseRealItem(id));
        }
        Btn("RefillBatteryButton", shop, () => Store.PurchaseBattery());
        Back(shop, () => Ui.EnterScreen(0));

        Transform confirm = (Store.ConformPurchase = Obj("ConfirmPurchase", canvas, false)).transform;
        Store.GeneralInformation = Label("Information", confirm);
        Store.PriceText = Label("Price", confirm);
        Store.Button_Ok = Btn("ConfirmOk", confirm);
        Store.Button_Cancle = Btn("ConfirmCancel", confirm);
        // Set in the scene (it stays when the store swaps the button's listeners): Cancel closes the dialog.
        Store.Button_Cancle.onClick.AddPersistentListener(() => Store.ConformPurchase.SetActive(false));
        Store.Screen_Success = Obj("PurchaseSuccess", canvas, false);
        // Both store sounds are placed on the store object itself, not on its dialogs.
        Store.AS_success = Audio("SuccessSound", Store.transform);
        // The battery-full notice, the battery refill screen and the result popup all start hidden
        // on the canvas.
        Store.BattryFullMsg = Obj("BatteryFull", canvas, false);
        Btn("BatteryFullOk", Store.BattryFullMsg.transform, () => Store.BattryFullMsg.SetActive(false));
        Transform battery = (Store.Screen_Battry = Obj("BatteryRefill", canvas, false)).transform;
        Store.Battry_fill = Make<Image>("BatteryFill", battery);
        Store.Battry_PER = Label("BatteryPercent", battery);
        Store.AS_Loop = Audio("BatteryLoop", Store.transform);
        Transform popup = (Store.POPUP_SUCCESS = Obj("PurchasePopup", canvas, false)).transform;
        Store._HeaderText = Label("Header", popup);
        Store._MessageText = Label("Message", popup);
        Btn("PurchasePopupOk", popup, () => Store.POPUP_SUCCESS.SetActive(false));
    }

    /// <summary>The error and notice screens (22, 26, 27) and the overlays entered by name (LOI, E404, TAPK, Quitapp).</summary>
    static void BuildPrompts()
    {
        // These screens use ids 22 and 26 to 31; the first three return home through their back
        // buttons.
        Transform coins = Screen(22, "NotEnoughCoins").transform;
        Label("Message", coins, "YOU HAVE INSUFFICIENT BALANCE!!");
        Btn("GoToShop", coins, () => Ui.EnterScreen(7));
        Back(coins, () => Ui.EnterScreen(0));
        Transform lost = Screen(26, "Disconnected").transform;
        Label("Message", lost, "DISCONNECTED FROM HOST");
        Back(lost, () => Ui.EnterScreen(0));
        Transform empty = Screen(27, "BatteryEmpty").transform;
        Label("Message", empty, "YOUR BATTERY IS EMPTY");
        Btn("BatteryEmptyRefill", empty, () => Store.PurchaseBattery());
        Back(empty, () => Ui.EnterScreen(0));
        Label("Message", Screen(28, "LOI").transform, "LOADING...");
        Transform error = Screen(29, "E404").transform;
        Label("Message", error, "CONNECTION ERROR");
        // E404 and Quitapp are left by name through ExitScreen rather than by entering home.
        Back(error, () => Ui.ExitScreen("E404"));
        Label("Message", Screen(30, "TAPK").transform, "THIS COPY OF THE GAME HAS BEEN TAMPERED WITH");
        Transform quit = Screen(31, "Quitapp").transform;
        Label("Message", quit, "QUIT THE GAME?");
        Btn("QuitYes", quit, () => Ui.QuitApplication());
        Back(quit, () => Ui.ExitScreen("Quitapp"));

        // The same popup is kept on Scenes and on MainMenuRating.
        RatingPopUp = Rating.ratingPopUp = Obj("RatingPopUp", canvas, false);
        // All three choices hide the popup; RateNow also opens the rating and RateNever also tells
        // MainMenuRating.
        Btn("RateNow", RatingPopUp.transform, () => { Ui.RateUs(); RatingPopUp.SetActive(false); });
        Btn("RateNever", RatingPopUp.transform, () => { Rating.Never(); RatingPopUp.SetActive(false); });
        Btn("RateLater", RatingPopUp.transform, () => RatingPopUp.SetActive(false));
    }

    /// <summary>English and Spanish labels for the home screen, the phrases scripts translate, and the first-start picker.</summary>
    static void BuildLocalization()
    {
        string[] keys = { "PLAY", "GARAGE", "SETTINGS", "STORE" };
        // Parallel to keys: index i is the Spanish text for keys[i].
        string[] es = { "JUGAR", "GARAJE", "AJUSTES", "TIENDA" };
        LocalizationLang.LanguageHolderParent en = new LocalizationLang.LanguageHolderParent { LanguageTitle = "English", LangShotID = "en" };
        LocalizationLang.LanguageHolderParent sp = new LocalizationLang.LanguageHolderParent { LanguageTitle = "Español", LangShotID = "es" };
        for (int i = 0; i < keys.Length; i++)
        {
            // Builds the home button name from the key: "PLAY" gives 'P' + "lay" + "Button" =
            // PlayButton, and "SETTINGS" gives SettingsButton. Renaming a home button breaks this
            // lookup.
            string button = keys[i][0] + keys[i].Substring(1).ToLower() + "Button";
            // Each entry keeps the untranslated text and the label it rewrites.
            Lang.ChildInstance.LocParentHolder.Add(new LocalizationLang.LocalizationSubClass { key = keys[i], OrignalText = keys[i], TargetText = Buttons[button].GetComponentInChildren<Text>() });
            en.IKeyValueList.Add(new LocalizationLang.LanguageCell { key = keys[i], LocalString = keys[i] });
            sp.IKeyValueList.Add(new LocalizationLang.LanguageCell { key = keys[i], LocalString = es[i] });
        }
        Lang.BitLocalization.Add(en);
        Lang.BitLocalization.Add(sp);
        // A second Spanish table for phrases that scripts translate, separate from the button
        // labels.
        LocalizationLang.LanguageHolderParent extra = new LocalizationLang.LanguageHolderParent { LanguageTitle = "Español", LangShotID = "es" };
        string[] phrases = { "Car Purchased", "COCHE COMPRADO", "LET'S PLAY", "¡A JUGAR!", "'s Room", " - Sala", "SHOP!", "¡TIENDA!" };
        // Read in (English, Spanish) pairs: i = 0 maps "Car Purchased" to "COCHE COMPRADO", i = 2
        // maps "LET'S PLAY" to "¡A JUGAR!".
        for (int i = 0; i < phrases.Length; i += 2) extra.IKeyValueList.Add(new LocalizationLang.LanguageCell { key = phrases[i], LocalString = phrases[i + 1] });
        Lang.BitAdditional.Add(extra);
        Lang.BitKeyValuePair = new LocalizationLang.ExportingData();
        // The first-start picker starts hidden.
        ChooseLanguage = Lang.ChooseLanguage = Obj("ChooseLanguage", canvas, false);
        // Each choice selects its language, then hides the picker.
        foreach (string id in new[] { "en", "es" }) Btn("Choose_" + id, ChooseLanguage.transform, () => { Lang.SelectLang(id); ChooseLanguage.SetActive(false); });
    }
}
