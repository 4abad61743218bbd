/*
 * Calls ShopPage's crystal purchase directly, with no menu, from crystals 10 and shop counter 5.
 * It checks that billing leaves the crystals uncredited, and reads the counter to see whether a
 * buy reached the server.
 */
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    public class ShopPageTests
    {
        [Fact]
        public void CrystalPurchaseEndsUnpaidWithNoCrystalsCredited()
        {
            Engine.Reset();
            CoreMenu.userData = new UserData("{\"playerInfo\":{\"crystals\":10},\"playerUnits\":[],\"playerRaces\":[]}");
            CoreMenu.shopData = new ShopData("{\"counter\":5,\"chests\":[],\"golds\":[],\"crystals\":[{\"id\":2,\"position\":0,\"rewardCrystals\":100}]}");
            ShopPage shop = null;
            Engine.Build(() => shop = new GameObject("ShopPage").AddComponent<ShopPage>());
            // Billing is set up and given half a second of frames before the purchase starts.
            GoogleBillingManager.init();
            Engine.Run(0.5f);

            // Buys the only crystal pack, which rewards 100 crystals, through the same path the
            // shop's popup uses.
            shop.BuyForPreparation(CoreMenu.shopData.crystals[0], "100", null);
            Engine.Run(1f);

            Assert.Equal(10, CoreMenu.userData.playerInfo.crystals);
            // A paid purchase would have sent the buy to the server, which takes the shop's next counter (6).
            Assert.Equal(6, CoreMenu.shopData.GetCounter);
            Assert.Empty(Engine.Errors);
        }
    }
}
