/*
 * Tests small scene components one at a time, each added by hand to a bare GameObject with its
 * fields set as a scene would set them. EngineTest's Rig and EngineHost supply the network room,
 * UI objects, registered scenes and time steps. Each test steps the host just far enough for the
 * component's callbacks to run, then checks the resulting activity, parenting, text, colours or
 * values. Where a component acts when it is enabled, its object is kept inactive until its fields
 * are set.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests;

public class SceneHelperTests : EngineTest
{
    /// <summary>
    /// With Attack set, these cases show the asset when TeamID differs from the player's team and
    /// hide it when they match; the one case without Attack has equal teams and shows it. For
    /// example, offline on team 1 with TeamID 0 and Attack: the teams differ, so it is shown.
    /// </summary>
    [Theory]
    [InlineData(true, 1, 1, true, false)]
    [InlineData(true, 0, 1, true, true)]
    [InlineData(false, 1, 0, true, true)]
    [InlineData(false, 0, 0, true, false)]
    [InlineData(false, 1, 1, false, true)]
    public void TeamAssetShowsBySideAndAttackFlag(bool online, int myTeam, int teamId, bool attack, bool shown)
    {
        if (online)
        {
            Rig.Room();
            // Team 1 maps to Photon's blue team, and any other value to red.
            PhotonNetwork.player.SetTeam(myTeam == 1 ? PunTeams.Team.blue : PunTeams.Team.red);
        }
        else
        {
            Wlan_management wlan = Rig.Ui<Wlan_management>("Wlan_Management");
            // Disabled so it gets no Start or Update of its own; only its Mplayer.PlayerTeam
            // matters here.
            wlan.enabled = false;
            wlan.Mplayer = new SystemManager.madPlayers { PlayerTeam = myTeam };
        }
        GameObject asset = new GameObject("GoalSign");
        // The object stays inactive while TeamID and Attack are set, so the component's activation
        // code runs with both in place.
        asset.SetActive(false);
        TeameBasedAsset t = asset.AddComponent<TeameBasedAsset>();
        t.TeamID = teamId;
        t.Attack = attack;
        asset.SetActive(true);
        Assert.Equal(shown, asset.activeSelf);
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(1, true)]
    public void LevelLoaderReleasesItsChildrenOutsideTheFirstScene(int scene, bool released)
    {
        GameObject child = null;
        // The builder runs when the scene loads, and child is captured so the test can inspect it
        // afterwards.
        EngineHost.RegisterScene(scene, "S" + scene, () =>
        {
            GameObject loader = new GameObject("SmartLevelLoader", typeof(SmartLevelLoader));
            child = new GameObject("Lights");
            child.transform.SetParent(loader.transform);
            child.SetActive(false);
        });
        EngineHost.LoadScene(scene);
        EngineHost.Step(0.1f);
        // In scene 1 the loader activates its child and detaches it to the root; in scene 0 both
        // stay as built.
        Assert.Equal(released, child.activeSelf);
        Assert.Equal(released, child.transform.parent == null);
    }

    [Fact]
    public void SmartSwitchDropsItsListAfterTheMenuAndItselfWhenBack()
    {
        SmartSwitch sw = null;
        GameObject menuOnly = null, kept = null;
        EngineHost.RegisterScene(0, "Loading", () =>
        {
            // Scene 0 is loaded twice, and this guard keeps the second load from building a second
            // switch and a second set of children.
            if (sw != null) return;
            sw = new GameObject("SmartSwitch").AddComponent<SmartSwitch>();
            menuOnly = new GameObject("MenuMusic"); kept = new GameObject("Settings");
            menuOnly.transform.SetParent(sw.transform); kept.transform.SetParent(sw.transform);
            sw._DestroyOnload = new System.Collections.Generic.List<GameObject> { menuOnly };
            sw._DontDestroyOnload = new System.Collections.Generic.List<GameObject> { kept };
        });
        EngineHost.RegisterScene(1, "MainMenu", () => new GameObject("Menu"));
        EngineHost.LoadScene(0);
        EngineHost.Step(0.1f);
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
        EngineHost.Step(0.1f);
        // Unity's overloaded == reports destroyed objects as null, so this checks that MenuMusic
        // was destroyed by the move to the menu while the switch and Settings lived through the
        // load.
        Assert.True(menuOnly == null);
        Assert.True(sw != null && kept != null);
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        EngineHost.Step(0.1f);
        // Going back to scene 0 destroys the switch, while Settings, on its keep list, survives
        // detached at the root.
        Assert.True(sw == null);
        Assert.True(kept != null && kept.transform.parent == null);
    }

    [Fact]
    public void AchievementRowShowsOneStateAndNoClaimWithoutSignedInUser()
    {
        IVAHolder row = Rig.Ui<IVAHolder>("Achievement");
        row.ProgressBar = Rig.Ui<Image>("Progress");
        row.ProgressBar.fillAmount = 0.3f;
        // The states are in the order in-progress, completed, claim; the asserts check which of
        // the three are active after each call.
        row.States = new[] { new GameObject("InProgress"), new GameObject("Completed"), new GameObject("Claim") };
        row.IStateProgress();
        Assert.Equal(new[] { true, false, false }, row.States.Select(s => s.activeSelf));
        row.IStateCompleted();
        Assert.Equal(new[] { false, true, false }, row.States.Select(s => s.activeSelf));
        // Completion also fills the bar, here from 0.3 to 1.
        Assert.Equal(1, row.ProgressBar.fillAmount);
        // With no user signed in, as the test's name puts it, the claim state leaves all three
        // hidden.
        row.IStateClaim();
        Assert.DoesNotContain(true, row.States.Select(s => s.activeSelf));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LeaderboardRowFillsWhatItHas(bool hasRankText)
    {
        IPlayerData row = Rig.Ui<IPlayerData>("LeaderboardRow");
        row._IUserName = Rig.Ui<Text>("Name");
        row._IUserScore = Rig.Ui<Text>("Score");
        // The rank Text is optional: without it, the name and score are still filled and an "Error
        // at Ifill" line is logged.
        if (hasRankText) row._IUserProfile = Rig.Ui<Text>("Rank");
        row.IFillData(3, "Ann", "1200");
        Assert.Equal(new[] { "Ann", "1200" }, new[] { row._IUserName.text, row._IUserScore.text });
        Assert.True(hasRankText ? row._IUserProfile.text == "3" : EngineHost.Log.Any(l => l.Contains("Error at Ifill")));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AfterGameRowShowsTheMvpBadge(bool mvp)
    {
        GameObject go = new GameObject("ScoreRow");
        // The object is inactive while IsMVP is set; one frame after activation, the badge's
        // enabled state matches IsMVP.
        go.SetActive(false);
        ScoreDataAfterGame row = go.AddComponent<ScoreDataAfterGame>();
        row.IMG_MVP = Rig.Ui<Image>("MvpBadge");
        row.IMG_MVP.enabled = false;
        row.IsMVP = mvp;
        go.SetActive(true);
        EngineHost.Frame();
        Assert.Equal(mvp, row.IMG_MVP.enabled);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void InGameRowTakesItsTeamsColours(bool blue)
    {
        ScoreDataIngame row = Rig.Ui<ScoreDataIngame>("InGameRow");
        row.PlayerBG = Rig.Ui<Image>("Background");
        row.BorderColor = Rig.Ui<Image>("Border");
        row.BlueColor = Color.blue; row.OrangeColor = new Color(1, 0.5f, 0);
        row.BlueBorder = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        row.OrangeBorder = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        // Each call sets both the background colour and the border sprite; Assert.Same checks for
        // the very sprite assigned, not an equal one.
        if (blue) row.ChangeTOblue(); else row.ChangeTOorange();
        Assert.Equal(blue ? row.BlueColor : row.OrangeColor, row.PlayerBG.color);
        Assert.Same(blue ? row.BlueBorder : row.OrangeBorder, row.BorderColor.sprite);
    }

    [Fact]
    public void PingWarningAfterFiveHighPingSeconds()
    {
        Rig.Room();
        GameObject icon = new GameObject("PingWarning", typeof(Image), typeof(Animator), typeof(pingAnimation));
        Image img = icon.GetComponent<Image>();
        // Worked: at 300 ms the icon is still hidden after 4 s and shows, animated, once 5.1 s
        // have passed. Back at 50 ms it stays up through 4 s and is gone, with its animator off,
        // after 5.1 s.
        PhotonNetwork.simulatedPing = 300;
        EngineHost.Step(4);
        Assert.False(img.enabled);
        EngineHost.Step(1.1f);
        Assert.True(img.enabled && icon.GetComponent<Animator>().enabled);
        PhotonNetwork.simulatedPing = 50;
        EngineHost.Step(4);
        Assert.True(img.enabled);
        EngineHost.Step(1.1f);
        Assert.False(img.enabled || icon.GetComponent<Animator>().enabled);
    }

    [Fact]
    public void AwardZoneEnteredSetsItsDigitAndOthersReset()
    {
        // The Rigidbody2D lets the marker receive trigger callbacks from the zones.
        GameObject marker = new GameObject("Marker", typeof(BoxCollider2D), typeof(Rigidbody2D));
        AwardDetector d = marker.AddComponent<AwardDetector>();
        // Zone3 sits at the origin on top of the marker, so the first step enters it and
        // CurrentAward becomes 3.
        new GameObject("Zone3", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().isTrigger = true;
        GameObject plain = new GameObject("Zone9", typeof(BoxCollider2D));
        plain.GetComponent<BoxCollider2D>().isTrigger = true;
        plain.transform.position = new Vector3(5, 0, 0);
        EngineHost.Step(0.05f);
        Assert.Equal(3, d.CurrentAward);
        marker.transform.position = new Vector3(5, 0, 0);
        // After the marker moves into Zone9, CurrentAward reads 0, not 9.
        EngineHost.Step(0.05f);
        Assert.Equal(0, d.CurrentAward);
    }
}
