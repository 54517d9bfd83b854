/*
 * Checks that the database helper round-trips the player's saved state. The first test writes
 * powers, chests, stars, coins and booster counts through several save calls, zeroes the in-memory
 * copies, then reloads and compares. The second shows that pointing the helper at a new database
 * path resets progress. Both start from NewPlayer and work on static fields of MainPage and
 * LevelPage, which LoadDatabaseInfo overwrites.
 */
using DBHelper;
using Shared;
using Xunit;
using static Toy_Blast.Tests.TestGame;

namespace Toy_Blast.Tests
{
    public class DatabaseTests
    {
        [Fact]
        public void What_the_level_page_saves_is_there_after_a_fresh_load()
        {
            NewPlayer(MainPage.Instance);
            DatabaseHelperClass db = new DatabaseHelperClass();
            LevelPage.Instance._power_count[0] = 1;
            db.EnableLevelPagePowers();
            db.UpdatePowerInfo(0, 5, "1");
            db.UpdatePowerInfo(1, 5, "1");
            db.UpdatePowerInfo(5, 5, "13");
            MainPage.TotalCoins = 40;
            MainPage._power_count[2] = 3;
            LevelPage.Instance._power_count[2] = 2;
            db.UpdateAllPower();
            MainPage.UpdateDatabaseInfo(1, 4, 3, 0);
            // Zeroing these after the saves means the 40 coins, the count of 3 and the second
            // level-page count of 4 asserted below can only come from LoadDatabaseInfo.
            MainPage.TotalCoins = 0;
            MainPage._power_count[2] = 0;
            LevelPage.Instance._power_count[1] = 0;
            db.LoadDatabaseInfo();
            Assert.Equal(new[] { true, true, true }, LevelPage.Instance.is_active_power);
            Assert.True(LevelPage.isStarChestOpen && LevelPage.isToonChestOpen);
            Assert.Equal(13, LevelPage.collected_star);
            Assert.Equal(40, MainPage.TotalCoins);
            Assert.Equal(3, MainPage._power_count[2]);
            Assert.Equal(new[] { 1, 4, 2 }, LevelPage.Instance._power_count);
        }

        [Fact]
        public void A_new_database_starts_a_new_player()
        {
            NewPlayer(MainPage.Instance);
            new DatabaseHelperClass().UpdatePowerInfo(1, 0, "9");
            new DatabaseHelperClass().UpdatePowerInfo(0, 1, "3");
            new DatabaseHelperClass().LoadDatabaseInfo();
            Assert.Equal(9, MainPage.LevelNumber);
            // The new path replaces the one where level 9 was just saved, so the load after it
            // must give level 1, no stars and no active boosters.
            DatabaseHelperClass.db_path = NewDatabase();
            new DatabaseHelperClass().LoadDatabaseInfo();
            Assert.Equal(1, MainPage.LevelNumber);
            Assert.Equal(0, MainPage.Instance.adventure_starList_[0]);
            Assert.Equal(new[] { false, false, false }, LevelPage.Instance.is_active_power);
        }
    }
}
