using System;
using System.Collections;
using System.IO;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using MimeDex.SaveStorage;
using Steamworks;
using UnityEngine;

/// <summary>
/// Saves the game to the current slot file, raising the save events, and mirrors the save files named by a SteamStorageManager
/// beside it to Steam's remote storage (restoring a local file that is missing from its remote copy on start).
/// </summary>
[Prefab]
public class SaveSyncManager : GlobalBehaviour<SaveSyncManager>
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        var steam = GetComponent<SteamStorageManager>();
        foreach (var file in steam ? steam.SaveKeys : new string[0])
        {
            var path = FileSaveManager.PathOf(file);
            if (!File.Exists(path) && SteamRemoteStorage.FileExists(file))
            {
                var bytes = new byte[SteamRemoteStorage.GetFileSize(file)];
                SteamRemoteStorage.FileRead(file, bytes, bytes.Length);
                File.WriteAllBytes(path, bytes);
            }
        }
    }

    /// <summary>Writes the game to SaveService.CurrentFile (nothing without one) at once, so a scene loaded in the same frame
    /// is not what it records; the save events frame the write and the frame after it.</summary>
    public static IEnumerator SaveRoutine()
    {
        var file = SaveService.CurrentFile;
        if (file == null)
        {
            yield break;
        }
        SaveService.RaiseSaveStart(file);
        SaveService.Save(file);
        Mirror(file);
        yield return null;
        SaveService.RaiseSaveComplete(file);
    }

    public static void Save() => Instance.StartCoroutine(SaveRoutine());

    /// <summary>Makes Steam's copy of the file follow the local one (written or deleted) when the file is one to mirror.</summary>
    internal static void Mirror(string file)
    {
        var steam = Instance.GetComponent<SteamStorageManager>();
        if (!steam || Array.IndexOf(steam.SaveKeys, file) < 0)
        {
            return;
        }
        var path = FileSaveManager.PathOf(file);
        if (File.Exists(path))
        {
            var bytes = File.ReadAllBytes(path);
            SteamRemoteStorage.FileWrite(file, bytes, bytes.Length);
        }
        else
        {
            SteamRemoteStorage.FileDelete(file);
        }
    }
}
