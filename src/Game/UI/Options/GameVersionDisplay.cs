/*
 * Shows the application version, prefixed with "v", in the TextMeshPro text on the same object,
 * set once at Start.
 */
using MimeDex.Extensions;
using MimeDex.SaveStorage;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Options
{
  [RequireComponent(typeof(TextMeshProUGUI))]
  public class GameVersionDisplay : MonoBehaviour
  {
    private TextMeshProUGUI textMesh;

    // Start is called before the first frame update
    void Start()
    {
      textMesh = GetComponent<TextMeshProUGUI>();
      textMesh.text = "v" + Application.version;
    }
  }
}
