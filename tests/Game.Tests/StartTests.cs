/*
 * Holds MenuTest, the shared base for the menu tests, and the start-up tests built on it.
 * MenuTest's helpers seed a saved profile, load the main menu, read the saved profile back, and
 * report which screens and which car are shown. The start-up tests follow the game from the
 * loading scene into the menu, and check that a saved profile's values appear there.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The main menu as the engine loads it; every test runs inside the 2 s the signature check leaves.</summary>
    public abstract class MenuTest : EngineTest
    {
        protected static UI_Manager Ui { get { return Scenes.Ui; } }
        protected static DIgitalStore Store { get { return Scenes.Store; } }
        /// <summary>
        /// Read through ProfileManager.Instance on each access, so it returns whatever profile the
        /// manager holds at that moment.
        /// </summary>
        protected static ProfileManager.PlayerProfile P { get { return ProfileManager.Instance.Pstats; } }

        /// <summary>A returning player's profile, saved as an earlier session left it.</summary>
        protected static void SavedProfile(Action<ProfileManager.PlayerProfile> edit)
        {
            // The fixed name "Bob" lets tests see that the saved profile, not a new one, was
            // loaded.
            ProfileManager.PlayerProfile p = new ProfileManager.PlayerProfile { PlayerName = "Bob" };
            edit(p);
            PlayerPrefs.SetString("Pstats", JsonUtility.ToJson(p));
        }

        /// <summary>Loads the menu and runs its first frames (Start, the profile refresh, the store's set-up).</summary>
        protected static void OpenMenu()
        {
            Scenes.Register();
            EngineHost.LoadScene(Scenes.MainMenu);
            // A 0.1 s step runs the first frames; the check after it confirms the test starts
            // inside the menu's quit window.
            EngineHost.Step(0.1f);
            Assert.False(EngineHost.QuitRequested);
        }

        /// <summary>The profile as saved: loaded afresh from PlayerPrefs.</summary>
        protected static ProfileManager.PlayerProfile Reloaded()
        {
            ProfileManager.Instance.LoadStartupData();
            return P;
        }

        protected static int[] Screens()
        {
            // Ids come in GameScreens order, so the asserts compare ordered arrays such as {0,
            // 30}.
            return Ui.GameScreens.Where(s => s.Screen.activeSelf).Select(s => s.ScreenId).ToArray();
        }

        protected static int ShownCar()
        {
            // Single throws unless exactly one car is active, so this also checks that only one
            // car is shown.
            return Ui._QuadatecCars.Single(c => c.CarGameObject.activeSelf).CarID;
        }
    }

    public class StartTests : MenuTest
    {
        [Fact]
        public void StartReachesMenuCountsVisitShowsTamperScreenAndQuits()
        {
            Scenes.Register();
            EngineHost.LoadScene(Scenes.Loading);
            EngineHost.Step(0.1f);
            // After 0.1 s the loading bar is partly filled, neither empty nor full.
            Assert.InRange(Scenes.LoadingBar.fillAmount, 0.01f, 0.99f);
            Assert.True(EngineHost.StepUntil(() => EngineHost.ActiveSceneIndex == Scenes.MainMenu, 2f));
            Assert.Equal(1f, Scenes.LoadingBar.fillAmount);
            EngineHost.Step(0.1f);
            // The first menu open counts one visit.
            Assert.Equal(1, PlayerPrefs.GetInt("Rate"));
            Assert.Equal(new[] { 0, 30 }, Screens());
            // Worked: 0.1 plus 1.8 s after reaching the menu there is no quit yet; 0.2 s more
            // brings it.
            EngineHost.Step(1.8f);
            Assert.False(EngineHost.QuitRequested);
            EngineHost.Step(0.2f);
            Assert.True(EngineHost.QuitRequested);
        }

        [Theory]
        [InlineData(4, 0)]
        [InlineData(7, 1)]
        [InlineData(8, 2)]
        public void SavedProfileIsShownOnStart(int energy, int band)
        {
            SavedProfile(p => { p.Energy = energy; p.HighGraphics = true; p.PlayerPurchasedCars.Add(3); p.PlayerSelectedCar = 3; });
            OpenMenu();
            Assert.Equal("Bob", P.PlayerName);
            Assert.True(Ui.HighQualityOption.isOn);
            Assert.False(Ui.LowQulalityOption.isOn);
            Assert.Equal("TITAN", Ui.CarnameText.text);
            Assert.Equal(3, ShownCar());
            // Worked: energy 4 fills 0.4 and shows red, 7 fills 0.7 and shows yellow, 8 fills 0.8
            // and shows green.
            Assert.Equal(energy * 0.1f, Ui.EnergyBar.fillAmount, 3);
            Assert.Equal(new[] { Color.red, Color.yellow, Color.green }[band], Ui.EnergyBar.color);
        }
    }
}
