using System;
using System.IO;
using Shared;
using SQLite;
using Toy_Blast;

namespace DBHelper
{
    /// <summary>
    /// One saved value. Type picks the kind: 0 coins (Id 0) and newest level (Id 1), 1 best
    /// stars per level, 2 board powers, 3 level page boosters, 4 boosters unlocked, 5 level page
    /// chests (Id 0 star chest, 1 bunny chest, 5 collected stars), 7 settings.
    /// </summary>
    public class PowerInfo
    {
        [PrimaryKey]
        public int Key { get; set; }
        public int Id { get; set; }
        public int Type { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The saved progress, in a SQLite file in the app's personal folder.
    /// </summary>
    internal class DatabaseHelperClass
    {
        public static string db_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "progress.db3");

        SQLiteConnection Connect()
        {
            SQLiteConnection connection = new SQLiteConnection(db_path);
            connection.CreateTable<PowerInfo>();
            return connection;
        }

        public void UpdatePowerInfo(int id, int type, string value)
        {
            using (SQLiteConnection connection = Connect())
            {
                connection.InsertOrReplace(new PowerInfo { Key = type * 1000 + id, Id = id, Type = type, Value = value });
            }
        }

        /// <summary>
        /// The three level page boosters unlocked, one of each.
        /// </summary>
        public void EnableLevelPagePowers()
        {
            for (int i = 0; i < 3; i++)
            {
                UpdatePowerInfo(i, 4, "1");
                UpdatePowerInfo(i, 3, LevelPage.Instance._power_count[i] + "");
            }
        }

        /// <summary>
        /// The coins and every power count, as a chest claim leaves them.
        /// </summary>
        public void UpdateAllPower()
        {
            UpdatePowerInfo(0, 0, MainPage.TotalCoins + "");
            for (int i = 0; i < MainPage._power_count.Length; i++)
            {
                UpdatePowerInfo(i, 2, MainPage._power_count[i] + "");
            }
            for (int i = 0; i < LevelPage.Instance._power_count.Length; i++)
            {
                UpdatePowerInfo(i, 3, LevelPage.Instance._power_count[i] + "");
            }
        }

        /// <summary>
        /// Loads everything saved back into the game; a new player keeps the starting values.
        /// </summary>
        public void LoadDatabaseInfo()
        {
            MainPage.LevelNumber = 1;
            MainPage.TotalCoins = LevelPage.collected_star = 0;
            LevelPage.isStarChestOpen = LevelPage.isToonChestOpen = false;
            Array.Clear(MainPage.Instance.adventure_starList_);
            Array.Clear(MainPage._power_count);
            Array.Clear(MainPage.settingArray);
            Array.Clear(LevelPage.Instance._power_count);
            Array.Clear(LevelPage.Instance.is_active_power);
            using (SQLiteConnection connection = Connect())
            {
                foreach (PowerInfo info in connection.Table<PowerInfo>())
                {
                    int value = int.Parse(info.Value);
                    switch (info.Type)
                    {
                        case 0:
                            if (info.Id == 0) MainPage.TotalCoins = value; else MainPage.LevelNumber = value;
                            break;
                        case 1:
                            MainPage.Instance.adventure_starList_[info.Id] = value;
                            break;
                        case 2:
                            MainPage._power_count[info.Id] = value;
                            break;
                        case 3:
                            LevelPage.Instance._power_count[info.Id] = value;
                            break;
                        case 4:
                            LevelPage.Instance.is_active_power[info.Id] = value == 1;
                            break;
                        case 5:
                            if (info.Id == 0) LevelPage.isStarChestOpen = value == 1;
                            else if (info.Id == 1) LevelPage.isToonChestOpen = value == 1;
                            else LevelPage.collected_star = value;
                            break;
                        case 7:
                            MainPage.settingArray[info.Id] = value;
                            break;
                    }
                }
            }
        }
    }
}
