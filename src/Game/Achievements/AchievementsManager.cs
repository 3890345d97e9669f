/*
 * Keeps the set of unlocked achievement names in an XML file loaded at Awake, and unlocks
 * achievements when Collectible events arrive. Each collectible maps to a database achievement
 * through its AchievementID. Unlocks are stored by achievement Name, while outside callers look
 * them up by numeric ID. Each new unlock saves the whole file and dispatches an Achievement event.
 * EnsureUnlocked replays every saved unlock with "forced" set, and Reset clears and saves the set
 * before dispatching ResetAchievements.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using UnityEngine;

namespace Game.Achievements
{
    [XmlRoot("Achievements")]
    public class AchievementsFile : IEnumerable<string>
    {
        /// <summary>
        /// Holds achievement names, not IDs; since it is a set, adding a name that is already
        /// present changes nothing.
        /// </summary>
        [XmlElement] protected HashSet<string> unlocked = new HashSet<string>();

        public bool Has(string key) => unlocked.Contains(key);
        public void Add(string key) => unlocked.Add(key);
        public void Reset() => unlocked.Clear();

        /// <summary>
        /// Yields names in the set's own order, which is not guaranteed to match the order of
        /// unlocking.
        /// </summary>
        public IEnumerator<string> GetEnumerator() => unlocked.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => unlocked.GetEnumerator();
    }

    public class AchievementsManager : Global<AchievementsManager>
    {
        private const string FILE_PATH = "achievements.xml";

        GameEventBus.Subscription subscription;
        AchievementsFile data;

        static MimeDex.SaveStorage.ISaveManager SaveStrategy => SaveService.Default;

        public override void Awake()
        {
            base.Awake();

            // With no saved file the set starts empty, so on a first run nothing counts as
            // unlocked.
            data = SaveStrategy.Exists(FILE_PATH)
                ? SaveStrategy.Load<AchievementsFile>(FILE_PATH)
                : new AchievementsFile();
        }

        void OnEnable()
        {
            subscription = GameEventBus.Subscribe(GameEventBus.EventNames.Collectible);
            subscription.On(OnCollectible);
        }

        void OnDisable()
        {
            subscription?.Off();
        }

        void OnCollectible(Params parameters)
        {
            // Two lookups run in sequence: event ID, then collectible, then its AchievementID,
            // then achievement; if either lookup misses, the event is silently ignored.
            var ID = parameters.Get<int>("ID");
            var collectible = InventoryDatabase.Instance.Collectibles.FirstOrDefault((e) => e.ID == ID);
            if (collectible == null) return;

            var achievement = InventoryDatabase.Instance.Achievements.FirstOrDefault((e) => e.ID == collectible.AchievementID);
            if (achievement == null) return;
            Unlock(achievement);
        }

        public bool Has(int ID)
        {
            // An ID with no database entry reports false even if a matching name happens to be
            // saved.
            var achievement = InventoryDatabase.Instance.Achievements.FirstOrDefault((e) => e.ID == ID);
            return achievement != null && data.Has(achievement.Name);
        }

        public void Unlock(InventoryDatabase.Achievement achievement)
        {
            // A repeat unlock returns here, with no save, log or event, so listeners are only told
            // once per name outside EnsureUnlocked.
            if (data.Has(achievement.Name)) return;

            Debug.Log("Unlocking achievement " + achievement.Name);

            data.Add(achievement.Name);
            // The file is written before the event goes out on each new unlock.
            SaveStrategy.Save(data, FILE_PATH);

            // Listeners get both the numeric ID and the achievement object; the Steam listener
            // reads the object under "data".
            GameEventBus.DispatchEvent(GameEventBus.EventNames.Achievement,
            Params.Put("ID", achievement.ID, "data", achievement));
        }

        /// <summary>
        /// Re-dispatches every saved unlock with "forced" true so listeners such as Steam catch up.
        /// A saved name with no database entry is skipped.
        /// </summary>
        public void EnsureUnlocked()
        {
            var achivements = InventoryDatabase.Instance.Achievements;

            foreach (var achievementName in data)
            {
                // Saved entries are matched by name, so renaming an achievement in the database
                // orphans its saved unlock.
                var achievement = achivements.FirstOrDefault((e) => e.Name == achievementName);
                if (achievement == null) continue;

                GameEventBus.DispatchEvent(GameEventBus.EventNames.Achievement,
                Params.Put("ID", achievement.ID, "data", achievement, "forced", true));
            }
        }

        public void Init()
        {

        }

        public void Reset()
        {
            Debug.Log("Resetting all achievements");

            data.Reset();
            SaveStrategy.Save(data, FILE_PATH);

            // The event carries null parameters, so handlers of ResetAchievements must not read
            // from them.
            GameEventBus.DispatchEvent(GameEventBus.EventNames.ResetAchievements, null);
        }
    }
}
