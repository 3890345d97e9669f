/*
 * Shows a list of choice buttons built from a dictionary's keys and waits for the player to pick
 * one. PrepareChoices grows a pool of prefab instances as needed, disables surplus ones, fills the
 * labels and sizes the panel to the widest label. WaitChoice then unmutes the buttons and polls
 * each frame until a click stores a button's index. It sets the value of the matching key to true
 * and mutes the buttons again. Indices follow the order of choices.Keys, so the dictionary must
 * not change between the two calls. MarkReady gives joypad players a selected button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Game.UI.Utils;

namespace Game.UI
{
    public class ChoicesController : MonoBehaviour
    {
        [SerializeField] protected GameObject choicePrefab;
        /// <summary>
        /// Each later choice is shifted by choiceOffset per index, so index 2 sits at (80, -340).
        /// </summary>
        [SerializeField] protected Vector2 choiceInitialPosition = new Vector2(80, -140);
        [SerializeField] protected Vector2 choiceOffset = new Vector2(0, -100);
        /// <summary>
        /// Panel height is count * CHOICE_HEIGHT + Y_MARGINS, so three choices give 380; width is
        /// the widest label plus X_MARGINS.
        /// </summary>
        private const int Y_MARGINS = 80;
        private const int CHOICE_HEIGHT = 100;
        private const int X_MARGINS = 300;
        private const int MIN_WIDTH = 400;
        private const float MaxDPI = 1080;

        private readonly List<Button> buttons = new List<Button>();
        private readonly List<TextMeshProUGUI> texts = new List<TextMeshProUGUI>();

        private RectTransform rectTransform;
        /// <summary>
        /// -1 means no choice yet; button listeners set the clicked index.
        /// </summary>
        private int actualChoice;

        private void Awake() {
            rectTransform = GetComponent<RectTransform>();
        }

        public int ActualChoice {
            get { return actualChoice; }
        }

        public void PrepareChoices(Dictionary<string, bool> choices)
        {
            // Cleared so a click from an earlier round is not taken as the answer.
            actualChoice = -1;

            // The pool only grows; instances from larger earlier lists are kept and disabled
            // below.
            AllocateChoices(choices.Count);

            for (int i = 0; i < buttons.Count; ++i) {
                buttons[i].interactable = i < choices.Count;
                texts[i].enabled = i < choices.Count;
            }

            var keys = new string[choices.Keys.Count];
            choices.Keys.CopyTo(keys, 0);

            rectTransform.sizeDelta = new Vector2(ScreenWidth, (choices.Count * CHOICE_HEIGHT) + Y_MARGINS);

            float textWidth = 0;

            for (int i = 0; i < keys.Length; ++i) {
                var tmpGui = texts[i];
                tmpGui.text = keys[i];
                // Example: labels 250 and 420 wide give 720, which is then clamped between
                // MIN_WIDTH and ScreenWidth.
                textWidth = Mathf.Max(tmpGui.preferredWidth + X_MARGINS, textWidth);
            }
            
            textWidth = Mathf.Max(Mathf.Min(ScreenWidth, textWidth), MIN_WIDTH);

            rectTransform.sizeDelta = new Vector2(textWidth, (choices.Count * CHOICE_HEIGHT) + Y_MARGINS);

            // Clears any selection left over from earlier UI.
            EventSystem.current?.SetSelectedGameObject(null);
        }

        public void MarkReady() {
            // UISound.NoSound silences both Select calls; selecting button 1 and then button 0
            // leaves the first choice selected.
            if(IControl.Mode == IControl.Modes.Joypad) { 
                UISound.NoSound = true;
                if (buttons.Count > 1) { 
                    buttons[1].Select();
                }
                buttons[0].Select();
                UISound.NoSound = false;
            }
        }

        public IEnumerator WaitChoice(Dictionary<string, bool> choices)
        {
            for (int i = 0; i < buttons.Count; ++i) { 
                buttons[i].GetComponent<UISelectableSound>().Muted = false;
            }
            actualChoice = -1;
            // Polls once per frame until a listener writes an index.
            while (actualChoice == -1) {
                yield return 0;
            }

            var keys = new string[choices.Keys.Count];
            choices.Keys.CopyTo(keys, 0);
            // Only the chosen key is set to true; the other values are left unchanged.
            choices[keys[actualChoice]] = true;

            for (int i = 0; i < buttons.Count; ++i) {
                buttons[i].GetComponent<UISelectableSound>().Muted = true;
            }
        }

        /// <summary>
        /// Screen width expressed at a reference height of 1080: every 16:9 screen, for example
        /// 2560x1440, gives 1920.
        /// </summary>
        public static float ScreenWidth {
            get {
                return Screen.width * (MaxDPI / Screen.height);
            }
        }

        protected void AllocateChoices(int quantity)
        {
            for (int i = buttons.Count; i < quantity; ++i) {
                AllocateChoice(i);
            }
        }

        /// <summary>
        /// The lambda captures index, so each button reports its own position.
        /// </summary>
        protected void AllocateChoice(int index)
        {
            var obj = Instantiate(choicePrefab, transform);
            // New instances start muted; WaitChoice unmutes them only while waiting.
            obj.GetComponent<UISelectableSound>().Muted = true;
            obj.GetComponent<RectTransform>().anchoredPosition = choiceInitialPosition + (index * choiceOffset);

            var button = obj.GetComponentInChildren<Button>();
            button.onClick.AddListener(() => {
                actualChoice = index;
            });
            buttons.Add(button);
            texts.Add(obj.GetComponentInChildren<TextMeshProUGUI>());
        }
    }
}
