/*
 * Instantiates a prefab under a parent at an anchored position and sends it the grid in a
 * "SetupGrid" message, which needs no receiver.
 */
namespace Game.Songs.Children {
  using UnityEngine;

  using UI.Utils;

  using Songs;

  using UI;

  using Utilities;
  using Gameplay;

  using MimeDex.Extensions;
  using MimeDex.EventSystem;

  public static class GridSpawner {
    public static RectTransform Spawn(GameObject prefab, YarnGrid grid, Transform parent, Vector2 position) {
      var returned = Object.Instantiate(prefab, parent).GetComponent<RectTransform>();
      returned.anchoredPosition = position;
      returned.SendMessage("SetupGrid", grid, SendMessageOptions.DontRequireReceiver);
      return returned;
    }
  }
}
