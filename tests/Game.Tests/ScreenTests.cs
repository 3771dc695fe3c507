using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ScreenTests : MenuTest
    {
        static bool ShowcaseTurns { get { return Ui.CarCCC.GetComponent<ConstantForce>().enabled; } }

        static void Back()
        {
            Input.PressKey(KeyCode.Escape);
            EngineHost.Frame();
        }

        /// <summary>A screen by id shows alone; one by name opens over it and closes again.</summary>
        [Fact]
        public void ScreenByIdShowsAloneAndByNameOpensOverIt()
        {
            OpenMenu();
            Assert.Equal(new[] { 0, 30 }, Screens());
            Scenes.Click("GarageButton");
            Assert.Equal(new[] { 6 }, Screens());
            Ui.EnterScreen("LOI");
            Assert.Equal(new[] { 6, 28 }, Screens());
            Ui.ExitScreen("LOI");
            Assert.Equal(new[] { 6 }, Screens());
            EngineHost.Frame();
            Assert.False(ShowcaseTurns);
        }

        /// <summary>The back key presses the last back button shown; leaving the garage shows the saved car and turns the showcase again.</summary>
        [Fact]
        public void BackKeyPressesLastBackButtonAndHomeRestoresSavedCar()
        {
            OpenMenu();
            Scenes.Click("GarageButton");
            Scenes.Click("NextCar");
            Assert.Equal(2, ShownCar());
            Ui.EnterScreen("E404");
            Back();
            Assert.Equal(new[] { 6 }, Screens());
            Back();
            Assert.Equal(new[] { 0 }, Screens());
            Assert.Equal(1, ShownCar());
            Assert.Equal("STRIKER", Ui.CarnameText.text);
            Assert.True(ShowcaseTurns);
        }

        [Fact]
        public void BackKeyOnHomeAsksToQuit()
        {
            OpenMenu();
            Back();
            Assert.Equal(new[] { 0, 30, 31 }, Screens());
            Assert.False(EngineHost.QuitRequested);
        }

        /// <summary>The page scroll ends at the last page and leaves the scrollbar to the player.</summary>
        [Fact]
        public void PageScrollEndsAtTheLastPage()
        {
            OpenMenu();
            Ui.ChangeScreenLerp(3);
            EngineHost.Step(1.86f); // the snap comes after 1.8 s, before the menu quits at 2 s
            Assert.Equal(1, Ui.ScrollHorizontal.value);
            Ui.ScrollHorizontal.value = 0.5f;
            EngineHost.Frame();
            Assert.Equal(0.5f, Ui.ScrollHorizontal.value);
        }

        /// <summary>When a back action leaves no screen shown, the menu returns home.</summary>
        [Fact]
        public void NoScreenLeftReturnsHome()
        {
            OpenMenu();
            Ui.EnterScreen(29);
            Assert.Equal(new[] { 29 }, Screens());
            Back();
            Assert.Equal(new[] { 0 }, Screens());
            Assert.True(ShowcaseTurns);
        }
    }
}
