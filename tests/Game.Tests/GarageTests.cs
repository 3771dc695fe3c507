/*
 * Tests garage car browsing and buying. Each test seeds the saved profile, opens the menu and
 * clicks named buttons. It compares P, the live profile, with Reloaded, the saved one, to tell
 * what was shown from what was stored. ShownCar and the Ui fields expose which car the garage
 * displays.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GarageTests : MenuTest
    {
        /// <summary>Selecting an owned car shows it; in the menu's first 2 s the choice is not saved yet.</summary>
        [Fact]
        public void SelectingOwnedCarShowsItButDoesNotSaveInFirstTwoSeconds()
        {
            // Car 3 is added to the owned cars so that selecting it needs no purchase.
            SavedProfile(p => p.PlayerPurchasedCars.Add(3));
            OpenMenu();
            Scenes.Click("GarageButton");
            Scenes.Click("Car3Button");
            Assert.Equal(3, ShownCar());
            Assert.Equal("TITAN", Ui.CarnameText.text);
            Assert.False(Ui._CarLockParent.activeSelf);
            Assert.Equal(3, P.PlayerSelectedCar);
            // The saved profile still holds the default car 1.
            Assert.Equal(1, Reloaded().PlayerSelectedCar);
        }

        /// <summary>The buy button buys the car whose price it shows, only when the coins cover it.</summary>
        [Theory]
        [InlineData(6000, true)]
        [InlineData(5999, false)]
        public void LockedCarIsBoughtFromItsLockPanel(int coins, bool bought)
        {
            SavedProfile(p => p.Currency1 = coins);
            OpenMenu();
            Scenes.Click("GarageButton");
            Scenes.Click("Car5Button");
            // Going from car 5 to car 4 leaves car 4's lock panel showing its price of 6000.
            Scenes.Click("Car4Button");
            Assert.True(Ui._CarLockParent.activeSelf);
            // 6000 coins exactly covers this price; the 5999 row is one coin short.
            Assert.Equal("6000", Ui._CarPriceText.text);
            for (int i = 0; i < 3; i++) Scenes.Click("PreviousCar"); // to the owned car 1, the panel left as it was
            // The buy button buys car 4 from the panel, even though car 1 is now on display.
            Scenes.Click("BuyCarButton");
            Assert.Equal(bought ? 4 : 1, P.PlayerSelectedCar);
            ProfileManager.PlayerProfile saved = Reloaded();
            if (bought)
            {
                // 6000 - 6000 leaves 0 coins.
                Assert.Equal(0, saved.Currency1);
                Assert.Equal(new[] { 1, 4 }, saved.PlayerPurchasedCars.ToArray());
                Assert.Equal(4, ShownCar());
                Assert.False(Ui._CarLockParent.activeSelf);
                Assert.Equal("Car Purchased", Ui._ItemMessage.text);
                Assert.Equal("VIPER", Ui._ItemColorImage.sprite.name);
                // The purchase notification is expected to be active after 1.5 s, with its hiding
                // queued by Invoke.
                EngineHost.Step(1.5f);
                Assert.True(Ui._ItemPurchasedNotification.activeSelf);
                Assert.True(Ui.IsInvoking("DisableItemNotification"));
            }
            else
            {
                Assert.Equal(new[] { 22 }, Screens());
                Assert.Equal(coins, saved.Currency1);
                Assert.Equal(new[] { 1 }, saved.PlayerPurchasedCars.ToArray());
                Assert.False(Ui._ItemPurchasedNotification.activeSelf);
            }
        }

        [Fact]
        public void NextAndPreviousCarWrapAround()
        {
            OpenMenu();
            Scenes.Click("GarageButton");
            Scenes.Click("PreviousCar");
            // Going back from car 1 wraps to car 7, and going forward from 7 wraps to 1.
            Assert.Equal(7, ShownCar());
            Scenes.Click("NextCar");
            Assert.Equal(1, ShownCar());
            Scenes.Click("NextCar");
            Assert.Equal(2, ShownCar());
        }
    }
}
