/*
 * Exercises the main menu's settings and prompts: player name, graphics quality, volume, language
 * choice, translated strings and the rating prompt. Each test seeds PlayerPrefs, directly or
 * through SavedProfile, before OpenMenu, so the menu starts from that data. It then acts through
 * the UI manager or named button clicks. Results are checked on the live objects and on the
 * profile read back with Reloaded, which shows what was saved.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace Game.Tests
{
    public class ProfileSettingsTests : MenuTest
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void NameChangeIsSavedAndGoesToTheNetworkLayer(bool lan)
        {
            OpenMenu();
            // In LAN mode the name is expected on Scenes.Wlan rather than on the Photon player, so
            // LocalPlayButton is clicked first.
            if (lan) Scenes.Click("LocalPlayButton");
            string old = P.PlayerName;
            // An empty name is not taken: the saved name stays what it was.
            Ui.Namechange("");
            Assert.Equal(old, Reloaded().PlayerName);
            Ui.Namechange("Ann");
            Assert.Equal("Ann", lan ? Scenes.Wlan.PlayerName : PhotonNetwork.player.name);
            Assert.Equal("Ann", Reloaded().PlayerName);
        }

        /// <summary>The graphics toggle saves the choice; a stadium's QuadatecQuality applies it when it starts.</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void GraphicsChoiceIsSavedAndAppliedInStadium(bool high)
        {
            // The opposite choice is saved first, so setting the toggle below really changes the
            // setting.
            SavedProfile(p => p.HighGraphics = !high);
            OpenMenu();
            (high ? Ui.HighQualityOption : Ui.LowQulalityOption).isOn = true;
            Assert.Equal(high, Reloaded().HighGraphics);

            // The curves effect and the quality level start opposite to the choice, so the asserts
            // after the frame show QuadatecQuality changed them. With high, the level goes from 0
            // to 1, the grass shader becomes QuadatecHigh, the trees stay active and the curves
            // are enabled; with low, each goes the other way.
            ColorCorrectionCurves curves = Camera.main.gameObject.AddComponent<ColorCorrectionCurves>();
            curves.enabled = !high;
            QualitySettings.SetQualityLevel(high ? 0 : 1);
            GameObject tree = new GameObject("Trees");
            Material grass = new Material(Shader.Find("Standard"));
            QuadatecQuality q = new GameObject("Quality").AddComponent<QuadatecQuality>();
            q.QuadatecLow = Shader.Find("Mobile/Diffuse");
            q.QuadatecHigh = Shader.Find("Standard");
            q.QualityMaterials = new System.Collections.Generic.List<Material> { grass };
            q.QualityGameObjects = new System.Collections.Generic.List<GameObject> { tree };
            // One frame lets QuadatecQuality's start-up code run.
            EngineHost.Frame();
            Assert.Equal(high ? 1 : 0, QualitySettings.GetQualityLevel());
            Assert.Equal(high ? q.QuadatecHigh : q.QuadatecLow, grass.shader);
            Assert.Equal(high, tree.activeSelf);
            Assert.Equal(high, curves.enabled);
        }

        [Fact]
        public void VolumeStepsAndClampsOnListenerBarAndProfile()
        {
            SavedProfile(p => p._ISSoundOn = 0.8f);
            OpenMenu();
            // Worked: 0.8 plus 0.3 clamps to 1; minus 0.3 gives 0.7, compared to 4 decimals
            // because of float drift. Three more steps give 0.4, 0.1, then -0.2, which clamps to
            // 0, and that 0 is also saved.
            Ui.AudioEnable(0.3f);
            Assert.Equal(1f, AudioListener.volume);
            Assert.Equal(1f, Ui.AudioProgreesbar.fillAmount);
            Ui.AudioEnable(-0.3f);
            Assert.Equal(0.7f, Ui.AudioProgreesbar.fillAmount, 4);
            for (int i = 0; i < 3; i++) Ui.AudioEnable(-0.3f);
            Assert.Equal(0f, AudioListener.volume);
            Assert.Equal(0f, Ui.AudioProgreesbar.fillAmount);
            Assert.Equal(0f, Reloaded()._ISSoundOn);
        }

        /// <summary>The chooser shows on the first start only; the language picked there is saved and labels the next start.</summary>
        [Fact]
        public void LanguageChosenOnFirstStartIsSavedAndLabelsTheMenu()
        {
            OpenMenu();
            // With no language saved yet, the chooser shows.
            Assert.True(Scenes.ChooseLanguage.activeSelf);
            Scenes.Click("Choose_es");
            Assert.Equal("JUGAR", Label("PlayButton"));
            // Choosing a language on first start ends in a quit request within 3 s, and the test
            // waits for it before starting again.
            Assert.True(EngineHost.StepUntil(() => EngineHost.QuitRequested, 3f));

            // A new session over DataDir: PlayerPrefs now holds "es", so the chooser stays hidden
            // and the labels come up in Spanish.
            EngineHost.Reset(DataDir);
            OpenMenu();
            Assert.False(Scenes.ChooseLanguage.activeSelf);
            Assert.Equal("es", PlayerPrefs.GetString("Lang"));
            Assert.Equal("TIENDA", Label("StoreButton"));
            // Switching to English relabels the menu at once, without a restart.
            Scenes.Click("Language_en");
            Assert.Equal("STORE", Label("StoreButton"));
        }

        /// <summary>
        /// Reads the first Text under the named button, which is its visible label.
        /// </summary>
        static string Label(string button)
        {
            return Scenes.Buttons[button].GetComponentInChildren<Text>().text;
        }

        /// <summary>"ext" entries take the additional list's string; the language's own list still wins for its keys.</summary>
        [Fact]
        public void ExtEntriesTakeAdditionalStrings()
        {
            OpenMenu();
            Text title = Scenes.Label("ShopTitle", Ui.Canvas.transform, "SHOP");
            Scenes.Lang.ChildInstance.LocParentHolder.Add(new LocalizationLang.LocalizationSubClass { key = "SHOP!", OrignalText = "ext", TargetText = title });
            Scenes.Lang.SelectLang("es");
            Assert.Equal("¡TIENDA!", title.text);
        }

        /// <summary>DynamicString, seen in the store dialog: English is left alone, a known phrase translated, an unknown one left.</summary>
        [Theory]
        [InlineData("en", "SHOP!")]
        [InlineData("es", "¡TIENDA!")]
        public void InGameStringsAreTranslated(string lang, string price)
        {
            OpenMenu();
            Scenes.Lang.SelectLang(lang);
            Store.PurchaseCarFlag();
            Assert.Equal(price, Store.PriceText.text);
            Assert.Equal("YOU HAVE INSUFFICIENT BALANCE!! \n PLEASE VISIT COIN SHOP!!", Store.GeneralInformation.text);
        }

        /// <summary>
        /// Worked: 8 earlier visits plus this one make 9, so no prompt; 9 make 10, so the prompt
        /// shows unless the saved profile already has rateUs true.
        /// </summary>
        [Theory]
        [InlineData(8, false, false)]
        [InlineData(9, false, true)]
        [InlineData(9, true, false)]
        public void RatingPromptShowsFromTenthVisitUnlessDeclined(int earlierVisits, bool declined, bool shown)
        {
            // Rate counts menu opens, and OpenMenu adds one.
            PlayerPrefs.SetInt("Rate", earlierVisits);
            if (declined) SavedProfile(p => p.rateUs = true);
            OpenMenu();
            Assert.Equal(earlierVisits + 1, PlayerPrefs.GetInt("Rate"));
            Assert.Equal(shown, Scenes.RatingPopUp.activeSelf);
        }

        [Theory]
        [InlineData("RateNever")]
        [InlineData("RateNow")]
        public void RatingAnswerIsSaved(string button)
        {
            // Nine earlier visits make this open the tenth, so the prompt is up and can be
            // answered.
            PlayerPrefs.SetInt("Rate", 9);
            OpenMenu();
            Scenes.Click(button);
            Assert.False(Scenes.RatingPopUp.activeSelf);
            // Either answer saves rateUs, which the test above shows keeps the prompt from
            // appearing.
            Assert.True(Reloaded().rateUs);
        }
    }
}
