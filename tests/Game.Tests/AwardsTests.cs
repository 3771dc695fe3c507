/*
 * Checks the in-game award pop-up and the after-game result board. Each test builds one fully
 * wired board, drives it through its public calls, steps simulated engine time and reads back
 * texts, counters, queue contents, bar fills and which objects are active. The tests get their
 * expected numbers from the point values set in Board and its one-second pop-up Duration. Timings
 * are checked by stepping to just before and just after the expected moment rather than exactly on
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests;

public class AwardsTests : EngineTest
{
    /// <summary>The in-game award pop-up and the after-game result board, wired as the stadium holds them.</summary>
    public static AwardsPlayer Board()
    {
        Rig.Ui<LocalizationLang>("Localization");
        AwardsPlayer a = Rig.Ui<AwardsPlayer>("AwardsPlayer");
        a.AwardImage = Rig.Ui<Image>("AwardImage"); a.AwardText = Rig.Ui<Text>("AwardText"); a.AwardAmountText = Rig.Ui<Text>("AwardAmount");
        a.AwardPlayer = Rig.Ui<Animator>("AwardAnimation"); a.AwardSoundPlayer = Rig.Ui<AudioSource>("AwardSound"); a.AwardSoundPlayer.clip = Rig.Clip("award");
        // The tests below take their numbers from these values: a save shows as "+ 30", and the
        // round-trip score 410 is 3×100 + 30 + 2×20 + 40. Changing any of them changes the
        // expected results.
        a.Duration = 1; a.GoalScore = 100; a.SaveGoal = 30; a.ShotOnGoalGoalScore = 20; a.ArialGoal = 40; a.ClearBall = 10; a.FirstTouchScore = 5;
        a._Heading = Rig.Ui<Text>("Heading"); a._CurrentXp = Rig.Ui<Text>("Xp"); a._OurText = Rig.Ui<Text>("Our"); a._EnemyText = Rig.Ui<Text>("Enemy");
        a._CurrentLevelTXT = Rig.Ui<Text>("Level"); a._NextLevelTXT = Rig.Ui<Text>("NextLevel"); a._LevelUpText = Rig.Ui<Text>("LevelUp");
        a._OurTeamImage = Rig.Ui<Image>("OurTeam"); a._EnemyTeamImage = Rig.Ui<Image>("EnemyTeam");
        a._ProgressBarCurrent = Rig.Ui<Image>("Bar"); a._ProgressBarProgressive = Rig.Ui<Image>("BarProgress");
        a._levelup = Rig.Ui<AudioSource>("LevelUpSound"); a._ProgressTick = Rig.Ui<AudioSource>("Tick");
        a._levelup.clip = Rig.Clip("levelup", 5); a._ProgressTick.clip = Rig.Clip("tick", 30);
        a.AfterGameScore = new GameObject("AfterGame"); a.LevelUpObject = new GameObject("LevelUpPopup");
        // Both start hidden so the tests can see SetAwardsData and a level-up turn them on and the
        // timers turn them off again.
        a.AfterGameScore.SetActive(false); a.LevelUpObject.SetActive(false);
        // Three result rows in this order. The reveal test reads them by index and expects the
        // goal count, the XP gain and the total in rows 0, 1 and 2.
        foreach (int id in new[] { 0, 3, 5 })
        {
            GameObject row = new GameObject("Award" + id);
            row.SetActive(false);
            a.Awards.Add(new AwardsPlayer.AwardClass { ID = id, AwardObject = row, AwardText = row.AddComponent<Text>() });
        }
        return a;
    }

    [Fact]
    public void AwardsShowOneAtATimeForTheirDurationAndAreCounted()
    {
        AwardsPlayer a = Board();
        EngineHost.Step(3.5f);
        a.ShowSaveGoal();
        a.ShowGoal();
        // The save and goal awards were called back to back. The save shows first with its 30
        // points while the goal waits. At 1.0 s the save is still up and by 1.6 s the goal has
        // replaced it. By 2.6 s the pop-up is hidden and each award has been counted once.
        EngineHost.Step(0.5f);
        Assert.Equal("Save", a.AwardText.text);
        Assert.Equal("+ 30", a.AwardAmountText.text);
        Assert.True(a.AwardImage.gameObject.activeSelf && a.AwardSoundPlayer.isPlaying);
        EngineHost.Step(0.5f);
        Assert.Equal("Save", a.AwardText.text);
        EngineHost.Step(0.6f);
        Assert.Equal("Goal", a.AwardText.text);
        EngineHost.Step(1);
        Assert.False(a.AwardImage.gameObject.activeSelf);
        Assert.Equal(1, a.SaveGoal_Count);
        Assert.Equal(1, a.GoalScore_Count);
    }

    [Fact]
    public void ThrottledAwardsNeedThreeQuietSecondsAndTheQueueIsCapped()
    {
        AwardsPlayer a = Board();
        a.isTraining = true;
        EngineHost.Step(3.5f);
        // In training, a clear-ball award straight after the first is dropped, and so is one 2 s
        // later. Only the one after a further 3.1 s is queued, which is why 6 appears twice in the
        // queue.
        a.ShowClearBall();
        a.ShowClearBall();
        EngineHost.Step(2);
        a.ShowClearBall();
        EngineHost.Step(3.1f);
        a.ShowClearBall();
        // Three goals bring the queue to five entries, so the save that follows is not added. The
        // first clear-ball entry is still there more than five seconds on, so the queue has not
        // been drained.
        a.ShowGoal(); a.ShowGoal(); a.ShowGoal();
        a.ShowSaveGoal();
        Assert.Equal(new[] { 6, 6, 2, 2, 2 }, a.TaskQueue.ToArray());
        EngineHost.RegisterScene(2, "Stadium", () => a = Board()); // the next match
        EngineHost.LoadScene(2);
        EngineHost.Step(3.5f);
        // The freshly built board of the reloaded scene holds only this new entry, so nothing
        // queued in the previous match remains.
        a.ShowClearBall();
        Assert.Equal(new[] { 6 }, a.TaskQueue.ToArray());
    }

    [Theory]
    [InlineData(true, true, 99, 325)]
    [InlineData(false, false, 99, 225)]
    [InlineData(false, false, 1, 200)]
    public void MatchScoreAddsWinMvpAndConsolation(bool winner, bool mvp, int final, int score)
    {
        AwardsPlayer a = Board();
        a.GoalScore_Count = 2;
        a.iswinner = winner;
        a.ismvp = mvp;
        // Every case starts from two goals, worth 200. A loss with final 99 gives 225, a loss with
        // final 1 gives 200, and a win with MVP at final 99 gives 325, which is 100 more than the
        // loss at the same final.
        Assert.Equal(score, a.CalculateCurrentScore(final));
    }

    [Theory]
    [InlineData(true, false, 0, "VICTORY")]
    [InlineData(false, false, 1, "DEFEAT")]
    [InlineData(false, true, 0, "DRAW")]
    public void ResultBoardHeadingAndTeamColours(bool winner, bool draw, int team, string heading)
    {
        AwardsPlayer a = Board();
        // With winner false, isDraw alone decides between DRAW and DEFEAT.
        a.isDraw = draw;
        a.SetAwardsData(false, winner, "1", "2", team, 1, 0);
        Assert.True(a.AfterGameScore.activeSelf);
        Assert.Equal(heading, a._Heading.text);
        Color orange = ProfileManager.Instance.HexToColor("FFB900FF");
        // Team 0 paints our side with the orange from hex FFB900FF and the enemy side blue; team 1
        // swaps them. Our side's text shows the fourth argument, "2", for either team, and the
        // board is off again after 15 s.
        Assert.Equal(team == 0 ? orange : Color.blue, a._OurTeamImage.color);
        Assert.Equal(team == 0 ? Color.blue : orange, a._EnemyTeamImage.color);
        Assert.Equal("2", a._OurText.text);
        EngineHost.Step(15);
        Assert.False(a.AfterGameScore.activeSelf);
    }

    [Fact]
    public void ResultBoardRevealsRowsHalfASecondApartThenFillsTheXpBarWithLevelUp()
    {
        AwardsPlayer a = Board();
        ProfileManager.Instance.Pstats.PlayerScore = 900;
        a.GoalScore_Count = 2;
        a.iswinner = true;
        // The profile score and the last argument are both 900, so the bar starts from 900 points.
        // Row 1 later shows +75xp and row 2 the total 275, which is 200 for the two goals plus
        // those 75.
        a.SetAwardsData(false, true, "0", "2", 0, 1, 900);
        Assert.Equal(new[] { true, false, false }, a.Awards.Select(r => r.AwardObject.activeSelf));
        Assert.Equal("X 2", a.Awards[0].AwardText.text);
        EngineHost.Step(0.5f);
        Assert.Equal("+75xp", a.Awards[1].AwardText.text);
        Assert.False(a.Awards[2].AwardObject.activeSelf);
        EngineHost.Step(0.5f);
        Assert.Equal("275", a.Awards[2].AwardText.text);
        // The XP bar fills 0.6 s after the last row: 0.9 for the starting 900 points, with 2 shown
        // as the next level. Within a second the level-up pop-up shows 2 and the progressive bar
        // restarts from 0. Three seconds later the pop-up is gone and that bar has refilled to
        // between 0.15 and 0.2.
        EngineHost.Step(0.6f);
        Assert.Equal(0.9f, a._ProgressBarCurrent.fillAmount, 3);
        Assert.Equal("2", a._NextLevelTXT.text);
        Assert.True(EngineHost.StepUntil(() => a.LevelUpObject.activeSelf, 1));
        Assert.Equal("2", a._LevelUpText.text);
        Assert.Equal(0, a._ProgressBarProgressive.fillAmount);
        EngineHost.Step(3);
        Assert.False(a.LevelUpObject.activeSelf);
        Assert.InRange(a._ProgressBarProgressive.fillAmount, 0.15f, 0.2f);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ScoreDataRoundTripsThroughItsString(bool online)
    {
        AwardsPlayer a = Board();
        string id;
        // Online, the id is the Photon player ID and the team reads back as 0. Offline, the id is
        // the IP of the Wlan_management player, whose team 1 should come back in the JSON.
        if (online) { Rig.Room(); id = PhotonNetwork.player.ID.ToString(); }
        else
        {
            Rig.Host();
            Wlan_management wlan = Rig.Ui<Wlan_management>("Wlan_Management");
            // Disabled, so Unity calls none of its update methods; the test only sets its client
            // and player.
            wlan.enabled = false;
            wlan.myClient = NetworkManager.singleton.client;
            wlan.Mplayer = new SystemManager.madPlayers { PlayerIp = id = "127.0.1.9", PlayerTeam = 1 };
        }
        a.GoalScore_Count = 3; a.SaveGoal_Count = 1; a.ShotOnGoalGoalScore_Count = 2; a.ArialGoal_Count = 1;
        string data = a.GetDataString(), name, pid, goals, saves, shots, score;
        // The five-out overload gives name, id, goals, saves and shots. Shots comes back as 3,
        // which is the two shots on goal plus the one aerial goal.
        a.ExtractDataFromString(data, out name, out pid, out goals, out saves, out shots);
        Assert.Equal(new[] { ProfileManager.Instance.Pstats.PlayerName, id, "3", "1", "3" }, new[] { name, pid, goals, saves, shots });
        // The three-out overload reuses saves and shots and adds the score: 3 goals × 100 + 1 save
        // × 30 + 2 shots × 20 + 1 aerial × 40 = 410.
        a.ExtractDataFromString(data, out saves, out shots, out score);
        Assert.Equal((300 + 30 + 40 + 40).ToString(), score);
        // The data string is JSON that JsonUtility reads back into PlayerScore.
        Assert.Equal(online ? 0 : 1, JsonUtility.FromJson<AwardsPlayer.PlayerScore>(data).team);
    }
}
