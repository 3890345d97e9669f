/*
 * Registers an achievements entry under key "A" with the database options. Reading a key gives 1
 * if that achievement is unlocked and 0 if not. Writing a value only logs an error, so
 * achievements cannot be unlocked through this entry.
 */
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.Achievements;
using UnityEngine;

namespace Game.Achievements
{
    public class AchievementsDatabaseOptions : IDatabaseOptions
    {
        public void Init()
        {
            DatabaseOptions.RegisterEntry("A", new DatabaseOptionEntry
            {
                Key = "A",
                Name = "Achievements",
                GetDatabase = () => InventoryDatabase.Instance.Achievements,
                GetValue = (key) => Global<AchievementsManager>.Instance.Has(key) ? 1 : 0,
                SetValue = (key, value) => Debug.LogError("Can't unlock achievements")
            });
        }
    }
}
