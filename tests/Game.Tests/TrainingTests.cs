using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Game.Tests
{
    /// <summary>J13: training from the menu's button (behind the signature check). The drills' balls are played by
    /// the player's shots and saves: the test sets the ball's velocity and plain physics carries it.</summary>
    public class TrainingTests : EngineTest
    {
        static TrainingManager Tm { get { return TrainingManager.Instance; } }
        static GameObject Ball { get { return GameObject.FindGameObjectWithTag("Ball"); } }
        static ProfileManager.PlayerProfile Saved { get { return JsonUtility.FromJson<ProfileManager.PlayerProfile>(PlayerPrefs.GetString("Pstats")); } }

        static void Open(int attack = 0)
        {
            if (attack > 0) PlayerPrefs.SetString("Pstats", JsonUtility.ToJson(new ProfileManager.PlayerProfile { PlayerName = "Ann", Attack = attack }));
            Scenes.Register();
            EngineHost.LoadScene(Scenes.MainMenu);
            EngineHost.Frame();
            Assert.True(Scenes.Ui.IsInvoking("TemperedGame"));
            Scenes.Click("TrainingButton");
            EngineHost.Frame();
        }

        /// <summary>Waits for the wave's ball to be launched (its countdown showing from) and returns it.</summary>
        static Rigidbody Launched(int wave, string from)
        {
            Assert.True(EngineHost.StepUntil(() => Tm.BallAlive && Tm.WaveTxt.text == wave + "/10" && Tm.TimerTx.text == from && Ball && !Ball.GetComponent<Rigidbody>().isKinematic, 20f), "wave " + wave + " not launched");
            return Ball.GetComponent<Rigidbody>();
        }

        /// <summary>The player's shot into the attack goal (z = -Half): the ball flies there in 0.8 s.</summary>
        static void Score(Rigidbody b)
        {
            b.velocity = (new Vector3(0, 4f, -StadiumScenes.Half - 4f) - b.position) / 0.8f + new Vector3(0, 4f, 0);
            Assert.True(EngineHost.StepUntil(() => !b, 2f), "the shot missed");
            Assert.False(Tm.BallAlive);
        }

        /// <summary>StartTrainning: a local host with the local player, the Trainning scene at once (the menu's quit
        /// cancelled with it), free play, no energy spent; ExitTraining stops the host and opens the menu.</summary>
        [Fact]
        public void TrainingOpensInFreePlayAndExitsToTheMenu()
        {
            Open();
            Assert.Equal(Scenes.Training, EngineHost.ActiveSceneIndex);
            EngineHost.Step(3f);
            Assert.False(EngineHost.QuitRequested); // the menu's scheduled quit went with the menu
            Assert.True(Scenes.Ui == null);
            Assert.True(NetworkServer.active);
            GameObject car = GameObject.Find("Player");
            Assert.Same(car, GameManager.Instance.Player);
            Assert.Equal(99, Tm.TrainingMode);
            Assert.False(Ball.GetComponent<Rigidbody>().isKinematic);
            Assert.Equal(10, ProfileManager.Instance.Pstats.Energy);
            Scenes.Click("ExitTrainingButton");
            EngineHost.Frame();
            Assert.Equal(Scenes.MainMenu, EngineHost.ActiveSceneIndex);
            Assert.False(NetworkServer.active);
        }

        /// <summary>Ten attack waves from records 0-9, each completed by a goal: 100 %, green, saved to Attack and
        /// reported, unless Attack was already 100.</summary>
        [Theory]
        [InlineData(0, 1)]
        [InlineData(100, 0)]
        public void PerfectAttackIsSavedAndReportedOnce(int before, int reports)
        {
            Open(before);
            EngineHost.Step(1f);
            int reported = SocialManager.Instance.Reported;
            Scenes.Click("AttackButton");
            for (int wave = 0; wave < 10; wave++)
            {
                Rigidbody b = Launched(wave + 1, "12");
                Assert.Equal(Tm.AttackRecord[wave].BallPosition.position, b.position);
                Score(b);
            }
            Assert.True(EngineHost.StepUntil(() => Tm.ScreeNcompleted.activeSelf, 3f));
            Assert.Equal(("100%", Color.green), (Tm.PerTXT.text, Tm.PerTXT.color));
            Assert.Equal(100, Saved.Attack);
            Assert.Equal(reports, SocialManager.Instance.Reported - reported);
        }

        /// <summary>An attack wave missed twice (its 12 s countdown run out each time, the ball put back) is skipped;
        /// the other nine scored make 90 %, green, not saved. RestartTrainning reloads the ground in free play.</summary>
        [Fact]
        public void AttackWaveMissedTwiceIsSkipped()
        {
            Open();
            EngineHost.Step(1f);
            Scenes.Click("AttackButton");
            string countdown = "";
            for (int tries = 0; tries < 2; tries++)
            {
                Launched(1, "12");
                for (int i = 0; i < 700 && Tm.TimerTx.text != "0"; i++) { EngineHost.Frame(); if (!countdown.EndsWith(" " + Tm.TimerTx.text)) countdown += " " + Tm.TimerTx.text; }
                EngineHost.Step(1.1f);
                Assert.True(GameManager.Instance.gamePause);
                Assert.True(Ball.GetComponent<Rigidbody>().isKinematic);
                Assert.Equal(Tm.AttackRecord[tries].BallPosition.position, Ball.transform.position);
            }
            Assert.Equal(" 12 11 10 9 8 7 6 5 4 3 2 1 0", countdown.Substring(0, 29));
            for (int wave = 2; wave <= 10; wave++) Score(Launched(wave, "12"));
            Assert.True(EngineHost.StepUntil(() => Tm.ScreeNcompleted.activeSelf, 3f));
            Assert.Equal(("90%", Color.green), (Tm.PerTXT.text, Tm.PerTXT.color));
            Assert.Equal(0, Saved.Attack);
            Scenes.Click("RestartTrainingButton");
            EngineHost.Frame();
            EngineHost.Frame();
            Assert.Equal(Scenes.Training, EngineHost.ActiveSceneIndex);
            Assert.False(Tm.ScreeNcompleted.activeSelf);
            Assert.Equal(99, Tm.TrainingMode);
            Assert.True(NetworkServer.active);
        }

        /// <summary>Defence waves from records 10-19 with a 6 s countdown: a saved ball that survives completes the
        /// wave, one that goes in twice skips it; five of ten make 50 %, red. A goal after the last wave brings a ball
        /// aimed as that wave's.</summary>
        [Fact]
        public void DefenceWavesCompleteBySurviving()
        {
            Open();
            EngineHost.Step(1f);
            Scenes.Click("DefenceButton");
            for (int wave = 1; wave <= 10; wave++)
                for (int tries = wave > 5 ? 1 : 2; tries > 0; tries--)
                {
                    Rigidbody b = Launched(wave, "6");
                    Assert.Equal(Tm.AttackRecord[wave + 9].BallPosition.position, b.position);
                    if (wave > 5) b.velocity = -b.velocity; // the save
                    Assert.True(EngineHost.StepUntil(() => wave > 5 ? Tm.TimerTx.text == "0" : !b, 8f));
                }
            Assert.True(EngineHost.StepUntil(() => Tm.ScreeNcompleted.activeSelf, 8f));
            Assert.Equal(("50%", Color.red), (Tm.PerTXT.text, Tm.PerTXT.color));
            Assert.Equal(0, Saved.Defence);
            Rigidbody last = Ball.GetComponent<Rigidbody>();
            last.velocity = (new Vector3(0, 4f, StadiumScenes.Half + 4f) - last.position) / 0.8f + new Vector3(0, 4f, 0);
            Assert.True(EngineHost.StepUntil(() => !last && Ball && Ball.GetComponent<Balltraining>(), 5f));
            Assert.True((Ball.transform.forward - (Tm.AttackRecord[19].TargetPosition.position - Ball.transform.position).normalized).magnitude < 0.01f);
        }

        /// <summary>Free play picked during a drill ends the drill: no more waves, the ball left to the player.</summary>
        [Fact]
        public void FreeplayEndsTheDrill()
        {
            Open();
            EngineHost.Step(1f);
            Scenes.Click("AttackButton");
            Launched(1, "12");
            Scenes.Click("FreeplayButton");
            EngineHost.Step(30f);
            Assert.Equal(99, Tm.TrainingMode);
            Assert.False(Tm.ScreeNcompleted.activeSelf);
            Assert.True(Tm.WaveTxt.text == "1/10", "the drill went on in free play: wave " + Tm.WaveTxt.text);
        }
    }
}
