/*
 * Drives the main menu's Barrack tab through the Menu helper, starting each test from PlayerPrefs
 * given as JSON and reading the screen back with Menu.Seen, where quoted strings are texts,
 * bracketed names are images and "(button)" marks a button. Some tests change CoreMenu.userData
 * between clicks to set gold, talismans or a unit's colour and level, and then check that the unit
 * window follows.
 */
using Xunit;

namespace Game.Tests
{
    [Collection(nameof(GameServerFixture))]
    public class BarrackTests
    {
        /// <summary>
        /// Four wins over three games: the prefs that every test here starts from.
        /// </summary>
        const string FourWins = "{\"Statistic_CountOfWins\":4,\"Statistic_GameCount\":3}";

        [Fact]
        public void BarracksShowTheRaceUnitsWithTheirCostsAndTheLockedOnes()
        {
            Menu.Start(FourWins);
            Menu.Click("Tabs/Barrack");

            Assert.Equal("\"300/25\"", Menu.Seen("Units/1/Progress/Golds/Count"));
            Assert.Equal("\"30/3\"", Menu.Seen("Units/1/Progress/Talismans/Count"));
            Assert.Equal("[upgrade]", Menu.Seen("Units/1/Level/Upgrade"));
            Assert.Equal("[card_locked]", Menu.Seen("Units/2/Card/Locked"));
        }

        [Fact]
        public void AnUpgradeRaisesTheLevelAndStatsAndItsColourAfterTheColoursLastLevel()
        {
            Menu.Start(FourWins);
            Menu.Click("Tabs/Barrack");
            Menu.Click("Units/0");
            Menu.Click("LevelUp");

            Assert.Equal("\"Level 2\"", Menu.Seen("UPUnit/Level"));
            // The header had 300 gold, so this first upgrade cost 20.
            Assert.Equal("\"280\"", Menu.Seen("Canvas/Header/Golds"));
            // The "+" is what the next level adds: 20-26 becomes 21-28 (coefficients 10 %, then 15 %).
            Assert.Equal("\"20-26  <color=#4BD61DFF>+2</color>\"", Menu.Seen("Stats/Damage/Value"));
            Assert.Equal("\"462  <color=#4BD61DFF>+21</color>\"", Menu.Seen("Stats/Health/Value"));
            Menu.Click("LevelUp");
            Menu.Click("LevelUp");
            // Three upgrades reach level 4, which is the first Green level, so the card's frame
            // turns green.
            Assert.Equal("[frame_Green]", Menu.Seen("UPUnit/Card/Frame"));
            Assert.Equal("\"Level 4\"", Menu.Seen("UPUnit/Level"));
        }

        [Fact]
        public void AfterAUnitAtItsCapTheNextUnitsWindowOffersItsUpgrade()
        {
            Menu.Start(FourWins);
            Menu.Click("Tabs/Barrack");
            var capped = CoreMenu.userData.GetUnits(UserData.RaceType.Human)[0];
            (capped.color, capped.lvl) = ("Red", capped.lvlToNextColor);
            Menu.Click("Units/0");
            Assert.Equal("", Menu.Seen("UPUnit/LevelUp"));
            Menu.Click("UPUnit/Close");
            Menu.Click("Units/1");

            Assert.Equal("(button)", Menu.Seen("UPUnit/LevelUp"));
        }

        [Fact]
        public void AnUpgradeIsRefusedWhenGoldOrTalismansAreShort()
        {
            Menu.Start(FourWins);
            Menu.Click("Tabs/Barrack");
            Menu.Click("Units/0");
            // One gold short of the 20 that the first upgrade costs.
            CoreMenu.userData.playerInfo.golds = 19;
            Menu.Click("LevelUp");
            CoreMenu.userData.playerInfo.golds = 300;
            CoreMenu.userData.playerInfo.talismans = 1;
            Menu.Click("LevelUp");

            // Neither press spent anything, and the unit is still at level 1.
            Assert.Equal(1, CoreMenu.userData.GetUnits(UserData.RaceType.Human)[0].lvl);
            Assert.Equal("\"Level 1\"", Menu.Seen("UPUnit/Level"));
        }
    }
}
