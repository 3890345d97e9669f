/*
 * Mirrors game achievements to Steam. It listens to every GameEventBus event, sets the named Steam
 * achievement on each Achievement event, and resets all Steam stats on ResetAchievements. Start
 * subscribes to the bus first. Only when Steam is initialized does it then record the app ID,
 * register three Steam callbacks that only log, and ask AchievementsManager to replay its saved
 * unlocks. The initialized flag records whether the callbacks exist. Achievement names are passed
 * to Steam unchanged, so database names must equal the Steam API names.
 */
using MimeDex.Extensions;
using MimeDex.EventSystem;
using UnityEngine;
using Steamworks;

namespace Game.Achievements
{
    public class SteamAchievementsManager : PersistentSingleton<SteamAchievementsManager>
    {
        private CGameID appID;
        protected Callback<UserStatsReceived_t> UserStatsReceivedCallback;
        protected Callback<UserStatsStored_t> UserStatsStoredCallback;
        protected Callback<UserAchievementStored_t> UserAchievementStoredCallback;
        bool initialized;

        void Start()
        {
            // Subscribed before the Steam check, so the unsubscribe in OnDestroy always has a
            // matching subscription; each handler re-checks SteamManager.Initialized.
            GameEventBus.OnEvent += OnGameEvent;

            if (!SteamManager.Initialized) return;

            // Kept so the callbacks can ignore results that belong to a different game ID.
            appID = new CGameID(SteamUtils.GetAppID());

            UserStatsReceivedCallback = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
            UserStatsStoredCallback = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
            UserAchievementStoredCallback = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

            initialized = true;

            // Runs after the callbacks exist, so unlocks saved while Steam was unavailable are
            // sent to Steam on the next start.
            Global<AchievementsManager>.Instance.EnsureUnlocked();
        }

        void OnDestroy()
        {
            GameEventBus.OnEvent -= OnGameEvent;
            // Without this guard, Dispose would be called on callbacks that were never created
            // when Steam was not initialized at Start.
            if (!initialized) return;
            UserStatsReceivedCallback.Dispose();
            UserStatsStoredCallback.Dispose();
            UserAchievementStoredCallback.Dispose();
        }

        void OnGameEvent(GameEventBus.EventNames name, Params parameters)
        {
            if (!SteamManager.Initialized) return;
            switch (name)
            {
                case GameEventBus.EventNames.Achievement:
                    OnAchievementsReceived(parameters);
                    break;
                case GameEventBus.EventNames.ResetAchievements:
                    // Passing true also clears achievements, not only stats.
                    SteamUserStats.ResetAllStats(true);
                    break;
            }
        }

        void OnAchievementsReceived(Params parameters)
        {
            if (!SteamManager.Initialized) return;

            // Both Unlock and EnsureUnlocked put the achievement under "data"; the "forced" flag
            // is not read, so replays are handled like new unlocks.
            var achivement = parameters.Get<InventoryDatabase.Achievement>("data");
            if (SteamUserStats.SetAchievement(achivement.Name))
            {
                Debug.Log("Achievement set on steam!");
            }
            else
            {
                Debug.LogWarning($"Failed to set Achievement {achivement.Name} on steam :(");
            }
            // Stats are uploaded after every attempt, including failed ones; the outcome arrives
            // later in OnUserStatsStored.
            SteamUserStats.StoreStats();
        }

        void OnAchievementStored(UserAchievementStored_t pCallback)
        {
            if ((ulong)appID == pCallback.m_nGameID)
            {
                // A max progress of zero marks a full unlock; otherwise the callback reports
                // progress as current over max.
                if (pCallback.m_nMaxProgress == 0)
                {
                    Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
                }
                else
                {
                    Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
                }
            }
        }

        void OnUserStatsReceived(UserStatsReceived_t pCallback)
        {
            if (!SteamManager.Initialized) return;

            if ((ulong)appID == pCallback.m_nGameID)
            {
                if (EResult.k_EResultOK == pCallback.m_eResult)
                {
                    Debug.Log("Received stats and achievements from Steam\n");
                }
                else
                {
                    Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
                }
            }
        }
        //-----------------------------------------------------------------------------
        // Purpose: Our stats were stored!
        //-----------------------------------------------------------------------------
        void OnUserStatsStored(UserStatsStored_t pCallback)
        {
            if ((ulong)appID == pCallback.m_nGameID)
            {
                if (EResult.k_EResultOK == pCallback.m_eResult)
                {
                    Debug.Log("StoreStats - success");
                }
                else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
                {
                    Debug.Log("StoreStats - some failed to validate");
                }
                else
                {
                    Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
                }
            }
        }
    }
}
