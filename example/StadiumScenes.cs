// The stadiums (build indexes 2-5, LAN or online) and the training ground (6) as the engine loads them: the managers
// and the objects and references their scripts use. Orange defends the goal at +z ("GoalPostOrange", TeamId 1: blue
// scores there), blue the goal at -z ("GoalPostPurple", TeamId 0). Register: EngineHost.RegisterScene(i, name, Stadium(i)).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using static Scenes;

public static partial class StadiumScenes
{
    public const float Half = 100f, Width = 70f;

    public static Action Stadium(int scene)
    {
        return () => { if (PhotonNetwork.inRoom) BuildOnlineStadium(scene); else BuildLanStadium(scene); };
    }

    public static void BuildLanStadium(int map)
    {
        Transform c = World(map, false);
        LanManagers(c, false);
        ServerHandle sh = Make<ServerHandle>("ServerHandle", null);
        sh.OTscore = Txt("OrangeScore", c, "0");
        sh.BTscore = Txt("BlueScore", c, "0");
        Pads(false);
    }

    public static void BuildTraining()
    {
        Transform c = World(6, false);
        LanManagers(c, true);
        UnityEngine.Object.FindObjectOfType<AwardsPlayer>().isTraining = true;
        Pads(false);
        TrainingManager tm = Make<TrainingManager>("TrainingManager", null);
        tm.WaveTxt = Txt("Wave", c);
        tm.TimerTx = Txt("DrillTimer", c);
        tm.ScreeNcompleted = Obj("TrainingCompleted", c, false);
        tm.PerTXT = Txt("Percent", tm.ScreeNcompleted.transform);
        Btn("AttackButton", c, () => tm.SelectMode(1));
        Btn("DefenceButton", c, () => tm.SelectMode(2));
        Btn("FreeplayButton", c, tm.SelectFreeplay);
        Btn("RestartTrainingButton", tm.ScreeNcompleted.transform, tm.RestartTrainning);
        Btn("ExitTrainingButton", c, tm.ExitTraining);
        Transform drills = Obj("Drills", null).transform;
        tm.Ballpos = new GameObject[20];
        tm.Targets = new GameObject[20];
        for (int i = 0; i < 20; i++)
        {
            tm.Ballpos[i] = Obj("BallPos" + i, drills);
            tm.Targets[i] = Obj("Target" + i, drills);
            tm.AttackRecord.Add(new TrainingManager.metarecord());
        }
        tm.Filldata();
        for (int i = 0; i < 10; i++)
        {
            float s = i / 9f - 0.5f, side = i % 2 == 0 ? -1f : 1f;
            tm.AttackRecord[i].Force = Drill(tm.AttackRecord[i], new Vector3(side * 50f, 8f, -70f), new Vector3(-side * i * 1.5f, BallRadius, 14f - Half), 2f);
            tm.AttackRecord[i + 10].Force = Drill(tm.AttackRecord[i + 10], new Vector3(s * 100f, 8f, 20f), new Vector3(-s * 12f, 4f, Half + 2f), 1.5f);
        }
    }

    // Aimed for half the ball's float: only a ball that has left the floor floats (NetworkSphere), and a drill ball
    // respawned at its start spot has not, so each drill reaches its goal either way.
    static float Drill(TrainingManager.metarecord r, Vector3 from, Vector3 to, float t)
    {
        Vector3 v = (to - from) / t - Physics.gravity * (1f - BallFloat * 0.5f) * (0.5f * t);
        r.BallPosition.position = from;
        r.TargetPosition.position = from + v.normalized * 10f;
        return v.magnitude * BallMass;
    }

    public static void BuildOnlineStadium(int map)
    {
        Transform c = World(map, true);
        GameManagerOnline g = Make<GameManagerOnline>("GameManagerOnline", null);
        g.gameObject.AddComponent<PhotonView>();
        Src(g.gameObject, "Countdown");
        Set(g, "clips", new[] { Clip("Beep"), Clip("Go") });
        Set(g, "Cars", OnlineCars);
        Set(g, "orangeSpawn", Spawns("Orange", 1));
        Set(g, "purpleSpawn", Spawns("Purple", -1));
        g.WaitingForPlayers = Obj("WaitingForPlayers", c, false);
        Txt("Text", g.WaitingForPlayers.transform, "WAITING FOR PLAYERS");
        Set(g, "countDown", Panel("Countdown", c));
        GameObject note = Panel("Notification", c);
        note.AddComponent<Image>();
        Set(g, "notification", note);
        Set(g, "sprt_not", Sprites("Notification", 3));
        Set(g, "txt_orangeTeamScore", Txt("OrangeScore", c, "0"));
        Set(g, "txt_purpleTeamScore", Txt("PurpleScore", c, "0"));
        GameObject board = Obj("ScoreBoard", c, false);
        Set(g, "scoreBoardPanel", board);
        Set(g, "orangeScoreInfoHolder", Make<RectTransform>("OrangeRows", board.transform));
        Set(g, "purpleScoreInfoHolder", Make<RectTransform>("PurpleRows", board.transform));
        Set(g, "matchOverScorePrefab", ScoreRow);
        GameObject over = Obj("MatchOver", c, false);
        Set(g, "matchOverScoreBoardPanel", over);
        Set(g, "txt_orangeTotalScore", Txt("OrangeTotal", over.transform, "0"));
        Set(g, "txt_purpleTotalScore", Txt("PurpleTotal", over.transform, "0"));
        GameObject quit = Obj("QuitPanel", c, false);
        Set(g, "quitPanel", quit);
        Btn("QuitYes", quit.transform, g.Quit);
        Btn("QuitNo", quit.transform, () => quit.SetActive(false));
        Btn("QuitButton", c, () => quit.SetActive(true));
        GameChat chat = Make<GameChat>("GameChat", c);
        chat.gameObject.AddComponent<PhotonView>();
        InputField input = Make<InputField>("ChatInput", chat.transform);
        Set(chat, "if_chat", input);
        Image bg = Make<Image>("ChatBackground", chat.transform);
        bg.enabled = false;
        Set(chat, "img_chatBG", bg);
        Set(chat, "txt_chatHistory", Txt("ChatHistory", bg.transform));
        g.AfterGameDisableButtons = new[] { Btn("ChatSend", c, () => { chat.Send(); input.text = ""; }), Btn("CameraButton", c, g.ChangeCamera),
            Btn("ScoreBoardButton", c, () => board.SetActive(!board.activeSelf)) };
        NetworkTimerOnline t = Make<NetworkTimerOnline>("NetworkTimer", null);
        t.gameObject.AddComponent<PhotonView>();
        Src(t.gameObject, "Tick");
        Set(t, "ui", new[] { Clip("Tick") });
        Set(t, "minuteText", Txt("Minutes", c));
        Set(t, "secondText", Txt("Seconds", c));
        Make<Ping>("Ping", null);
        Image lag = Make<Image>("PingWarning", c);
        lag.gameObject.AddComponent<Animator>();
        lag.gameObject.AddComponent<pingAnimation>();
        Make<Canvas>("HUDCanvas", null);
        Pads(true);
    }

    static Transform World(int map, bool online)
    {
        EnsurePrefabs();
        SoundHolder sound = Make<SoundHolder>("SoundHolder", null);
        sound.Am = new AudioMixerGroup { name = "Cars" };
        sound.Am1 = new AudioMixerGroup { name = "Crowd" };
        sound.Crowd = Clip("Crowd", 3f);
        sound.CarEngineLoop = Clips("Engine", 7);
        sound.CarBoostSounds = Clips("Boost", 3);
        sound.JumpSounds = Clips("Jump", 2);
        Camera cam = Make<Camera>("Main Camera", null);
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 15f, -40f);
        cam.gameObject.AddComponent<AudioListener>();
        cam.gameObject.AddComponent<RLCamera>();
        cam.gameObject.AddComponent<ColorCorrectionCurves>();
        Transform arena = Obj("Arena", null).transform;
        Material turf = Mat("Turf" + map, new Color(0.1f, 0.4f + map * 0.05f, 0.1f));
        BoxCollider floor = Make<BoxCollider>("Floor", arena);
        floor.tag = "Ground";
        floor.size = new Vector3(Width * 2f, 1f, Half * 2f + 20f);
        floor.center = new Vector3(0, -0.5f, 0);
        floor.gameObject.AddComponent<MeshRenderer>().sharedMaterial = turf;
        GameObject crowd = Obj("Crowd", arena);
        Goal("GoalPostOrange", 1, Half, online);
        Goal("GoalPostPurple", 0, -Half, online);
        GameObject aero = Make<BallGuidedAero>("BallGuidedAero", null).gameObject;
        Obj("Arrow", aero.transform);
        for (int i = 0; i < 4; i++)
        {
            TeameBasedAsset a = Make<TeameBasedAsset>((i < 2 ? "Orange" : "Blue") + (i % 2 == 0 ? "AttackSign" : "DefendSign"), arena);
            a.TeamID = i / 2;
            a.Attack = i % 2 == 0;
            a.transform.position = new Vector3(0, 10f, (i < 2 ? 1 : -1) * (i % 2 == 0 ? -Half : Half));
        }
        QuadatecQuality q = Make<QuadatecQuality>("Quality", null);
        q.QualityMaterials = new List<Material> { turf };
        q.QualityGameObjects = new List<GameObject> { crowd };
        q.QuadatecLow = Shader.Find("Quadatec/Low");
        q.QuadatecHigh = Shader.Find("Quadatec/High");
        Make<LocalizationLang>("LocalizationLang", null);
        Transform c = Make<Canvas>("Canvas", null).transform;
        Awards(c);
        return c;
    }

    static AudioClip[] Clips(string name, int n)
    {
        AudioClip[] a = new AudioClip[n];
        for (int i = 0; i < n; i++) a[i] = Clip(name + i);
        return a;
    }

    static GameObject Panel(string name, Transform parent)
    {
        GameObject g = Obj(name, parent, false);
        Txt("Text", g.transform);
        return g;
    }

    static Transform[] Spawns(string team, int side)
    {
        Transform[] t = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            t[i] = Obj(team + "Spawn" + i, null).transform;
            t[i].position = new Vector3((i - 1) * 20f, 0, side * (Half * 0.6f + (i == 1 ? 10f : 0)));
        }
        return t;
    }

    static void Goal(string name, int team, float z, bool online)
    {
        GameObject g = Obj(name, null);
        g.tag = "Target";
        g.transform.position = new Vector3(0, 4f, z);   // the middle of the goal mouth, where shots on goal are aimed
        BoxCollider box = g.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(24f, 12f, 8f);
        box.center = new Vector3(0, 0, Mathf.Sign(z) * 4f);
        Src(g, "GoalHorn");
        GoalPost p = g.AddComponent<GoalPost>();
        p.TeamId = team;
        Set(p, "wave", GoalWave);
        if (!online) return;
        p.enabled = false;
        g.AddComponent<PhotonView>();
        Set(g.AddComponent<GoalPost1>(), "wave", GoalWave);
    }

    static void Pads(bool online)
    {
        for (int i = 0; i < 6; i++)
        {
            GameObject g = Obj("BoostPad" + i, null);
            g.transform.position = new Vector3((i % 2 == 0 ? -1 : 1) * (Width - 10f), 0.5f, (i / 2 - 1) * Half * 0.5f);
            SphereCollider s = g.AddComponent<SphereCollider>();
            s.isTrigger = true;
            s.radius = 2f;
            Src(g, "PowerUp");
            Make<ParticleSystem>("Glow", g.transform);
            if (online) { g.AddComponent<PhotonView>(); g.AddComponent<PowerupsSync>(); }
            else g.AddComponent<powerupID>().UniqueId = i;
        }
    }

    static GameManager LanManagers(Transform c, bool training)
    {
        GameManager gm = Make<GameManager>("GameManager", null);
        gm.IsTrainning = training;
        Src(gm.gameObject, "Countdown");
        gm.AC_TimerSounds = new[] { Clip("Beep"), Clip("Go") };
        gm.RegisterdCars = LanCars;
        gm.OrangePosition = Spawns("Orange", 1);
        gm.BluePosition = Spawns("Blue", -1);
        GameObject count = Panel("Countdown", c);
        gm.Txt_Timer = count.GetComponentInChildren<Text>(true);
        gm.Anim_Timer = count.AddComponent<Animator>();
        gm.NotificationObject = Panel("Notification", c);
        gm.NotificationText = gm.NotificationObject.GetComponentInChildren<Text>(true);
        gm.Chat_Bg = Make<Image>("ChatBackground", c);
        gm.Chat_Bg.enabled = false;
        gm.ChatHistory = Txt("ChatHistory", gm.Chat_Bg.transform);
        InputField input = Make<InputField>("ChatInput", c);
        gm.AfterGameDisableButtons = new[] { Btn("ChatSend", c, () => { gm.ChatSend(input.text); input.text = ""; }), Btn("CameraButton", c, gm.CameraChange) };
        Btn("ExitButton", c, gm.ExitRoom);
        gm.SCREEN_AFTER_GAME_SCORE = Obj("AfterGameScore", c, false);
        gm.InGameScorePosOrange = Obj("OrangeRows", gm.SCREEN_AFTER_GAME_SCORE.transform).transform;
        gm.InGameScorePosBlue = Obj("BlueRows", gm.SCREEN_AFTER_GAME_SCORE.transform).transform;
        gm.InGameScorePref = ScoreRow;
        NetworkTimer t = Make<NetworkTimer>("NetworkTimer", null);
        Set(t, "minuteText", Txt("Minutes", c));
        Set(t, "secondText", Txt("Seconds", c));
        return gm;
    }

    static void Awards(Transform c)
    {
        AwardsPlayer a = Make<AwardsPlayer>("AwardsPlayer", null);
        a.AwardImage = Make<Image>("AwardImage", c, false);
        a.AwardText = Txt("AwardText", c, "", false);
        a.AwardAmountText = Txt("AwardAmount", c, "", false);
        a.AwardPlayer = a.AwardImage.gameObject.AddComponent<Animator>();
        a.AwardSoundPlayer = Src(a.gameObject, "Award");
        Sprite[] s = Sprites("Award", 6);
        a.GoalScore_S = s[0]; a.ShotOnGoalGoalScore_S = s[1]; a.FirstTouchScore_S = s[2]; a.ArialGoal_s = s[3]; a.ClearBall_S = s[4]; a.SaveGoal_s = s[5];
        a.GoalScore = 100; a.ShotOnGoalGoalScore = 20; a.FirstTouchScore = 10; a.ArialGoal = 50; a.ClearBall = 30; a.SaveGoal = 60;
        a.Duration = 2f;
        a._ClearBallAwardDistance = 120f;
        a._ShotOnBallAwardDistance = 550f;
        Transform b = Obj("AwardsBoard", c, false).transform;
        a.AfterGameScore = b.gameObject;
        a._Heading = Txt("Heading", b);
        a._OurTeamImage = Make<Image>("OurTeam", b);
        a._EnemyTeamImage = Make<Image>("EnemyTeam", b);
        a._OurText = Txt("OurGoals", b);
        a._EnemyText = Txt("EnemyGoals", b);
        a._CurrentXp = Txt("XP", b);
        a._CurrentLevelTXT = Txt("Level", b);
        a._NextLevelTXT = Txt("NextLevel", b);
        a._ProgressBarCurrent = Make<Image>("XPBar", b);
        a._ProgressBarProgressive = Make<Image>("XPBarGain", b);
        a.LevelUpObject = Obj("LevelUp", b, false);
        a._LevelUpText = Txt("Text", a.LevelUpObject.transform);
        a._levelup = Src(b.gameObject, "LevelUp");
        a._ProgressTick = Src(b.gameObject, "Tick");
        string[] names = { "Goals", "ShotsOnGoal", "Saves", "Win", "MVP", "TotalXP" };
        for (int i = 0; i < names.Length; i++)
        {
            GameObject o = Obj(names[i] + "Award", b, false);
            a.Awards.Add(new AwardsPlayer.AwardClass { ID = i, name = names[i], AwardObject = o, AwardText = Txt("Text", o.transform) });
        }
    }
}
