/*
 * Shows a live debug readout in the attached text component, rewriting it every frame with the
 * game state, the name of the most recent event-bus event, the last translation key and the name
 * of the XML interpreter running during a cinematic. The event name comes from a handler that is
 * subscribed in Awake and removed in OnDestroy, so the readout shows the last event received while
 * this object existed.
 */
using UnityEngine;
using TMPro;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.Utilities.StateX;

namespace Game.UI.DebugWindow
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class DebugInformation : MonoBehaviour
    {
        TextMeshProUGUI textComponent;
        string lastEventBus;

        void Awake()
        {
            textComponent = GetComponent<TextMeshProUGUI>();
            GameEventBus.OnEvent += GameEventBus_OnEvent;
        }

        void OnDestroy()
        {
            GameEventBus.OnEvent -= GameEventBus_OnEvent;
        }

        void Update()
        {
            textComponent.text = 
                "GameState: " + Global<GameStateHandler>.Instance.State.ToString() + 
                "\nLast EventBus: " + lastEventBus + 
                "\n\nTranslation Key: " + TranslationManager.LastKey + 
                "\nCurrently Running: " + CurrentEventName;
        }

        void GameEventBus_OnEvent(GameEventBus.EventNames eventName, Params parameters)
        {
            // Stores the enum member's name. GetName returns null for a value with no defined
            // name, and a null string prints as empty text in the readout.
            lastEventBus = System.Enum.GetName(typeof(GameEventBus.EventNames), eventName);
        }

        string CurrentEventName
        {
            get
            {
                // A scene-wide search runs every frame, but only in the cinematic state. It
                // returns the name of the first XMLInterpreter whose State is not Not_Started, and
                // "None" if no such interpreter is found or the game is not in a cinematic.
                if (GameStateHandler.Is(GAMESTATES.CINEMATIC))
                {
                    XMLInterpreter xmlInterpreter = System.Array.Find(
                        FindObjectsOfType<XMLInterpreter>(),
                        e => e.State != XMLInterpreter.States.Not_Started
                    );
                    if (xmlInterpreter)
                    {
                        return xmlInterpreter.gameObject.name;
                    }
                }
                return "None";
            }
        }
    }
}
