/*
 * Holds a list of save keys and requires a SaveSyncManager on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(SaveSyncManager))]
public class SteamStorageManager : MonoBehaviour
{
	public string[] SaveKeys;
}
