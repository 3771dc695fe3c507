using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class TrainingTests : EngineTest
    {
        readonly ITestOutputHelper o;
        public TrainingTests(ITestOutputHelper o) { this.o = o; }

        [Fact]
        public void Explore()
        {
            Scenes.Register();
            EngineHost.LoadScene(Scenes.MainMenu);
            EngineHost.Frame();
            Scenes.Click("TrainingButton");
            EngineHost.Step(0.1f);
            o.WriteLine("scene " + EngineHost.ActiveSceneIndex + " quit " + EngineHost.QuitRequested);
            EngineHost.Step(3f);
            o.WriteLine("scene " + EngineHost.ActiveSceneIndex + " quit " + EngineHost.QuitRequested);
            GameObject p = GameObject.Find("Player");
            o.WriteLine("player " + (p ? p.transform.position.ToString() : "none") + " ball " + GameObject.FindGameObjectsWithTag("Ball").Length);
            Scenes.Click("AttackButton");
            TrainingManager tm = TrainingManager.Instance;
            for (int i = 0; i < 80; i++)
            {
                GameObject b = GameObject.FindGameObjectWithTag("Ball");
                o.WriteLine(Time.time.ToString("0.0") + " wave " + tm.WaveTxt.text + " t " + tm.TimerTx.text + " id " + tm.WaveID + " ball " + (b ? b.transform.position + " k" + b.GetComponent<Rigidbody>().isKinematic + " v" + b.GetComponent<Rigidbody>().velocity : "none") + " done " + tm.ScreeNcompleted.activeSelf + " " + tm.PerTXT.text);
                EngineHost.Step(0.5f);
            }
            foreach (string l in EngineHost.Log) o.WriteLine(l);
        }
    }
}
