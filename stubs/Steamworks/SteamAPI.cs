// Stand-in for Steamworks.NET (a sign-in and storage service, not rebuilt): Steam reports running; achievements are
// kept in memory for the session, remote files in persistentDataPath/steam_remote; the callbacks that the code registers are
// raised when SteamAPI.RunCallbacks runs.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Steamworks
{
    /// <summary>Starts Steam and runs its callbacks.</summary>
    public static class SteamAPI
    {
        static readonly List<Action> queue = new List<Action>();

        /// <summary>Raises the queued callbacks.</summary>
        public static void RunCallbacks()
        {
            var due = queue.ToArray();
            queue.Clear();
            foreach (var call in due)
            {
                call();
            }
        }

        /// <summary>Ends the session: queued callbacks, stats and achievements are dropped.</summary>
        public static void Shutdown()
        {
            queue.Clear();
            SteamUserStats.Clear();
        }

        internal static void Queue<T>(T data)
        {
            SteamManager.Ensure();
            queue.Add(() => Callback<T>.Dispatch(data));
        }
    }

    /// <summary>A handler for one kind of Steam result, registered until disposed.</summary>
    public sealed class Callback<T> : IDisposable
    {
        public delegate void DispatchDelegate(T param);

        static readonly List<Callback<T>> registered = new List<Callback<T>>();

        readonly DispatchDelegate handler;

        Callback(DispatchDelegate func)
        {
            handler = func;
            registered.Add(this);
        }

        public static Callback<T> Create(DispatchDelegate func) => new Callback<T>(func);

        public void Unregister() => registered.Remove(this);

        public void Dispose() => Unregister();

        internal static void Dispatch(T data)
        {
            foreach (var callback in registered.ToArray())
            {
                callback.handler(data);
            }
        }
    }

    /// <summary>Stats and achievements, kept for the session.</summary>
    public static class SteamUserStats
    {
        static readonly HashSet<string> achieved = new HashSet<string>();
        static readonly List<string> unstored = new List<string>();

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = achieved.Contains(pchName);
            return !string.IsNullOrEmpty(pchName);
        }

        public static bool SetAchievement(string pchName)
        {
            if (string.IsNullOrEmpty(pchName))
            {
                return false;
            }
            if (achieved.Add(pchName))
            {
                unstored.Add(pchName);
            }
            return true;
        }

        /// <summary>Sends the changes: a UserStatsStored_t, and a UserAchievementStored_t per achievement unlocked since the last call.</summary>
        public static bool StoreStats()
        {
            ulong game = (ulong)SteamUtils.GameID;
            SteamAPI.Queue(new UserStatsStored_t { m_nGameID = game, m_eResult = EResult.k_EResultOK });
            foreach (var name in unstored)
            {
                SteamAPI.Queue(new UserAchievementStored_t { m_nGameID = game, m_rgchAchievementName = name });
            }
            unstored.Clear();
            return true;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            if (bAchievementsToo)
            {
                achieved.Clear();
                unstored.Clear();
            }
            return true;
        }

        internal static void Clear() => ResetAllStats(true);
    }

    /// <summary>Files kept in the cloud, here a folder under the persistent data path.</summary>
    public static class SteamRemoteStorage
    {
        static string PathOf(string name)
        {
            var folder = Path.Combine(Application.persistentDataPath, "steam_remote");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }

        public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
        {
            using (var stream = File.Create(PathOf(pchFile)))
            {
                stream.Write(pvData, 0, cubData);
            }
            return true;
        }

        /// <summary>Reads at most cubDataToRead bytes into the buffer; returns the count read.</summary>
        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
        {
            if (!FileExists(pchFile))
            {
                return 0;
            }
            using (var stream = File.OpenRead(PathOf(pchFile)))
            {
                return stream.Read(pvData, 0, Math.Min(cubDataToRead, (int)stream.Length));
            }
        }

        public static bool FileExists(string pchFile) => File.Exists(PathOf(pchFile));

        public static bool FileDelete(string pchFile)
        {
            bool existed = FileExists(pchFile);
            File.Delete(PathOf(pchFile));
            return existed;
        }

        public static int GetFileSize(string pchFile) => FileExists(pchFile) ? (int)new FileInfo(PathOf(pchFile)).Length : 0;
    }

    /// <summary>The overlay; the pages asked for are recorded and logged.</summary>
    public static class SteamFriends
    {
        /// <summary>The stand-in's record of the last overlay page asked for.</summary>
        public static string LastOverlay { get; private set; }

        public static void ActivateGameOverlayToWebPage(string pchURL, EActivateGameOverlayToWebPageMode eMode = EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default)
            => Show(pchURL);

        public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag) => Show("store/" + nAppID);

        static void Show(string page)
        {
            LastOverlay = page;
            Debug.Log("Steam overlay: " + page);
        }
    }

    /// <summary>The running app.</summary>
    public static class SteamUtils
    {
        public static AppId_t GetAppID() => new AppId_t(480);

        internal static CGameID GameID => new CGameID(GetAppID());
    }

    /// <summary>An app's id.</summary>
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public override string ToString() => m_AppId.ToString();
    }

    /// <summary>A game's id, made from its app id.</summary>
    public struct CGameID
    {
        public ulong m_GameID;

        public CGameID(AppId_t nAppID)
        {
            m_GameID = nAppID.m_AppId;
        }

        public static explicit operator ulong(CGameID that) => that.m_GameID;

        public override string ToString() => m_GameID.ToString();
    }

    /// <summary>The user's stats have come.</summary>
    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    /// <summary>StoreStats has ended.</summary>
    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    /// <summary>An achievement was stored (max progress 0: unlocked).</summary>
    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    /// <summary>The result of a Steam call.</summary>
    public enum EResult
    {
        k_EResultNone = 0,
        k_EResultOK = 1,
        k_EResultFail = 2,
        k_EResultInvalidParam = 8
    }

    /// <summary>How the overlay shows a web page.</summary>
    public enum EActivateGameOverlayToWebPageMode
    {
        k_EActivateGameOverlayToWebPageMode_Default = 0,
        k_EActivateGameOverlayToWebPageMode_Modal = 1
    }

    /// <summary>What the overlay's store page does.</summary>
    public enum EOverlayToStoreFlag
    {
        k_EOverlayToStoreFlag_None = 0,
        k_EOverlayToStoreFlag_AddToCart = 1,
        k_EOverlayToStoreFlag_AddToCartAndShow = 2
    }
}
