// Stand-in for the Steamworks.NET sample's SteamManager (a sign-in service, not rebuilt): it reports Steam as up and runs the
// queued callbacks each frame; the engine's reset destroys it, which ends the Steam session (stats and achievements).
using Steamworks;
using UnityEngine;

/// <summary>Keeps Steam running: made on first use, kept across scenes, it runs the callbacks every frame.</summary>
public class SteamManager : MonoBehaviour
{
    static SteamManager instance;

    public static bool Initialized
    {
        get
        {
            Ensure();
            return true;
        }
    }

    internal static void Ensure()
    {
        if (instance == null)
        {
            var go = new GameObject("SteamManager");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<SteamManager>();
        }
    }

    void Update() => SteamAPI.RunCallbacks();

    void OnDestroy() => SteamAPI.Shutdown();
}
