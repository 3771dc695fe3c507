/*
 * Tests the garage's coin-priced customisation dialog, the battery refill and the real-money store
 * purchases. Each test seeds a saved profile with SavedProfile, opens the menu and drives the UI
 * by clicking named buttons through Scenes.Click. It then checks the live UI on Store and Ui
 * against the profile read back with Reloaded. Change, Seen and Saved share one kind string, so a
 * single theory row runs the same customisation through preview, display and save data. Store
 * tests advance the engine briefly before reading the popup.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Xunit;

namespace Game.Tests
{
    public class CustomiseStoreTests : MenuTest
    {
        /// <summary>In the garage: colours are previewed through the pickers, then the store dialog opens; a flag button opens it at once.</summary>
        static void Change(string kind)
        {
            Scenes.Click("GarageButton");
            // Any kind other than "color" or "boost" takes the flag branch, so a mistyped kind in
            // a data row silently tests the flag path.
            if (kind == "color")
            {
                Scenes.Click("ColorTab");
                Scenes.Click("PrimaryColorButton");
                // The colour is set on the picker directly instead of being dragged; blue is the
                // value the purchase test later expects from both Seen and Saved.
                Ui._ColorPicker.CurrentColor = Color.blue;
                Scenes.Click("ColorOk");
            }
            else if (kind == "boost")
            {
                Scenes.Click("BoostTab");
                // Unlike the primary colour, the boost tab needs no extra picker button click
                // before its picker is set.
                Ui._ColorPickerForBoost.CurrentColor = Color.blue;
                Scenes.Click("BoostOk");
            }
            else
            {
                Scenes.Click("FlagTab");
                // France is the flag whose name the purchase test expects, both as the texture
                // name and as SelectedFlag.
                Scenes.Click("Flag_France");
            }
        }

        /// <summary>What the player sees of it on the selected car (the flag: its texture / the flag chosen).</summary>
        static string Seen(string kind)
        {
            // Only the first entry of _QuadatecCars is inspected for colour and boost.
            UI_Manager.QuadatecCar car = Ui._QuadatecCars[0];
            if (kind == "color") return car.CarMaterialBody.color.ToString();
            if (kind == "boost") return car.BoostParicles[0].startColor.ToString();
            Texture t = Ui._FlagMaterial.mainTexture;
            // With no texture the left part is empty, giving for example "/France" instead of
            // throwing; a bought France flag reads "France/France".
            return (t ? t.name : "") + "/" + Ui.JparserObject.SelectedFlag;
        }

        /// <summary>What the saved car data holds for it.</summary>
        static string Saved(string kind)
        {
            // The persisted car data is parsed from the "CarsData" PlayerPrefs string with
            // JsonUtility, apart from the profile that Reloaded returns.
            UI_Manager.JParserClass data = JsonUtility.FromJson<UI_Manager.JParserClass>(PlayerPrefs.GetString("CarsData"));
            if (kind == "flag") return data.SelectedFlag;
            // Both colours are compared as Color.ToString() text, so the check against
            // Color.blue.ToString() is an exact string match.
            Color c = kind == "color" ? data._QuadatecCars[0].Primary : data._QuadatecCars[0].BoostColor;
            return c.ToString();
        }

        /// <summary>
        /// Colour and boost cost 500 and a flag costs 300; the 800 starting coins cover every row.
        /// </summary>
        [Theory]
        [InlineData("color", 500)]
        [InlineData("boost", 500)]
        [InlineData("flag", 300)]
        public void CustomisationBoughtWithCoinsIsKeptCountedAndSaved(string kind, int price)
        {
            SavedProfile(p => p.Currency1 = 800);
            OpenMenu();
            string before = Seen(kind);
            Change(kind);
            // The preview must already differ before confirming, which shows the change is
            // displayed before any payment.
            Assert.NotEqual(before, Seen(kind));
            Assert.True(Store.ConformPurchase.activeSelf);
            Assert.Equal(price.ToString(), Store.PriceText.text);
            Scenes.Click("ConfirmOk");
            Assert.False(Store.ConformPurchase.activeSelf);
            Assert.True(Store.Screen_Success.activeSelf);
            // The success screen is expected to close itself through a pending HidePurchse invoke;
            // only that the call is queued is checked.
            Assert.True(Store.IsInvoking("HidePurchse"));
            string kept = kind == "flag" ? "France" : Color.blue.ToString();
            // For a flag, Seen joins texture name and selected flag ("France/France"), while Saved
            // holds only "France".
            Assert.Equal(kind == "flag" ? "France/France" : kept, Seen(kind));
            Assert.Equal(kept, Saved(kind));
            ProfileManager.PlayerProfile saved = Reloaded();
            // For example, a flag leaves 800 - 300 = 500 coins, and a colour leaves 300.
            Assert.Equal(800 - price, saved.Currency1);
            Assert.Equal(1, saved.CarCustCounter);
        }

        /// <summary>Cancel, or OK with too few coins (which opens screen 22), puts back what the car showed.</summary>
        [Theory]
        [InlineData("color", true)]
        [InlineData("color", false)]
        [InlineData("boost", true)]
        [InlineData("boost", false)]
        [InlineData("flag", true)]
        [InlineData("flag", false)]
        public void CancelOrTooFewCoinsRevertsCustomisation(string kind, bool cancel)
        {
            // 100 coins is below both the 300 flag price and the 500 colour and boost price, so OK
            // takes the insufficient-balance path.
            int coins = cancel ? 800 : 100;
            SavedProfile(p => p.Currency1 = coins);
            OpenMenu();
            string before = Seen(kind);
            Change(kind);
            Assert.NotEqual(before, Seen(kind));
            // The balance warning is already in the dialog before the player presses anything.
            if (!cancel) Assert.StartsWith("YOU HAVE INSUFFICIENT BALANCE!!", Store.GeneralInformation.text);
            Scenes.Click(cancel ? "ConfirmCancel" : "ConfirmOk");
            Assert.False(Store.ConformPurchase.activeSelf);
            // Both exits restore the value from before the change, even though no coins moved.
            Assert.Equal(before, Seen(kind));
            if (!cancel) Assert.Equal(new[] { 22 }, Screens());
            ProfileManager.PlayerProfile saved = Reloaded();
            Assert.Equal(coins, saved.Currency1);
            Assert.Equal(0, saved.CarCustCounter);
        }

        [Fact]
        public void BatteryRefillAddsOneEnergyAndAnimatesFromOldLevel()
        {
            // 500 coins minus the 200 refill price leaves the 300 checked at the end.
            SavedProfile(p => { p.Energy = 8; p.Currency1 = 500; });
            OpenMenu();
            Scenes.Click("BatteryButton");
            Assert.Equal("DO YOU WANT TO FILL 10% BATTERY?", Store.GeneralInformation.text);
            Assert.Equal("200", Store.PriceText.text);
            Scenes.Click("ConfirmOk");
            Assert.False(Store.ConformPurchase.activeSelf);
            Assert.True(Store.Screen_Battry.activeSelf);
            Assert.Equal("81%", Store.Battry_PER.text);
            Assert.Equal(Color.green, Store.Battry_fill.color);
            EngineHost.Step(0.3f);
            // After 0.3 s the fill sits at about 0.9, the new energy 9 out of the 10 that the
            // refused-when-full test treats as full, with a small tolerance for frame timing.
            Assert.InRange(Store.Battry_fill.fillAmount, 0.899f, 0.911f);
            Assert.False(Store.AS_Loop.isPlaying);
            // At 0.9 s in total the battery screen has closed on its own.
            EngineHost.Step(0.6f);
            Assert.False(Store.Screen_Battry.activeSelf);
            ProfileManager.PlayerProfile saved = Reloaded();
            Assert.Equal(9, saved.Energy);
            Assert.Equal(300, saved.Currency1);
            Assert.Equal(1, saved.RefillBatteries);
        }

        /// <summary>A full battery shows the full message; too few coins lead to screen 22; neither takes anything.</summary>
        [Theory]
        [InlineData(10, 500)]
        [InlineData(8, 199)]
        public void BatteryRefillRefusedWhenFullOrTooFewCoins(int energy, int coins)
        {
            SavedProfile(p => { p.Energy = energy; p.Currency1 = coins; });
            OpenMenu();
            Scenes.Click("BatteryButton");
            // Energy 10 counts as full, so no confirm dialog opens.
            if (energy == 10)
            {
                Assert.True(Store.BattryFullMsg.activeSelf);
                Assert.False(Store.ConformPurchase.activeSelf);
            }
            else
            {
                // With 199 coins, one short of the 200 price, the price label reads "SHOP!"
                // instead of a number.
                Assert.Equal("SHOP!", Store.PriceText.text);
                Scenes.Click("ConfirmOk");
                Assert.Equal(new[] { 22 }, Screens());
            }
            Assert.False(Store.Screen_Battry.activeSelf);
            ProfileManager.PlayerProfile saved = Reloaded();
            Assert.Equal(energy, saved.Energy);
            Assert.Equal(coins, saved.Currency1);
            Assert.Equal(0, saved.RefillBatteries);
        }

        /// <summary>Only a receipt the test marks paid is granted (the store stand-in answers unpaid).</summary>
        [Theory]
        [InlineData("RemoveAdsButton", 0, "ADS REMOVED!!")]
        [InlineData("LifetimeBatteryButton", 0, "THANK YOU \n NOW YOU CAN ENJOY UNLIMITED BATTERY FOR LIFE!")]
        [InlineData("SmallPackButton", 8000, "8000COINS ADDED TO ACCOUNT!")]
        [InlineData("MediumPackButton", 22500, "22500COINS ADDED TO ACCOUNT!")]
        [InlineData("LargePackButton", 150000, "150000COINS ADDED TO ACCOUNT! ")]
        public void PaidRealMoneyPurchaseIsGrantedAndSaved(string button, int coins, string message)
        {
            OpenMenu();
            Scenes.Click("StoreButton");
            Scenes.Click(button);
            // The receipt exists only after the button click, so it is marked paid between the
            // click and the engine step that follows.
            CrossPlatformValidator.MarkPaid(StandInStore.LastReceipt);
            EngineHost.Step(0.05f);
            Assert.True(Store.POPUP_SUCCESS.activeSelf);
            Assert.Equal("PURCHASE SUCCESS!", Store._HeaderText.text);
            Assert.Equal(message, Store._MessageText.text);
            // Only the remove-ads purchase hides the Removeads object.
            Assert.Equal(button == "RemoveAdsButton", !Ui.Removeads.activeSelf);
            ProfileManager.PlayerProfile saved = Reloaded();
            // No coins are seeded here, so the saved balance equals the pack size, for example
            // 8000 for the small pack.
            Assert.Equal(coins, saved.Currency1);
            Assert.Equal(button == "RemoveAdsButton", saved._IsPlayerPurchasedRemoveAds);
            Assert.Equal(button == "LifetimeBatteryButton", saved._IsPlayerPurchasedBattries);
        }

        [Theory]
        [InlineData(false, "INTERNAL ERROR!")]
        [InlineData(true, "USERCANCELLED")]
        public void UnpaidOrFailedPurchaseGrantsNothing(bool fail, string message)
        {
            OpenMenu();
            // The false row leaves the receipt unpaid and expects "INTERNAL ERROR!"; the true row
            // fails with UserCancelled and expects "USERCANCELLED".
            if (fail) StandInStore.FailNextPurchase(PurchaseFailureReason.UserCancelled);
            Scenes.Click("LargePackButton");
            EngineHost.Step(0.05f);
            // The same POPUP_SUCCESS object shows failures, with its header switched to "ERROR!".
            Assert.True(Store.POPUP_SUCCESS.activeSelf);
            Assert.Equal("ERROR!", Store._HeaderText.text);
            Assert.Equal(message, Store._MessageText.text);
            Assert.Equal(0, Reloaded().Currency1);
        }
    }
}
