/*
 * Displays one song slot of the map menu: Status picks its look, and Refresh swaps its icon
 * sprites by condition. Setting Status redraws immediately; Awake resolves the song and applies
 * both.
 */
using System;
using System.Linq;
using MimeDex.EventSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI.MapMenu
{
    [Serializable]
    public class ConditionalSongMenu
    {
        public Sprite Sprite;
        /// <summary>
        /// Refresh checks these entries; the last one whose condition evaluates above zero supplies
        /// the sprite.
        /// </summary>
        [EventCondition]
        public string Condition = "1";
    }

    public class SongMenuButton : MonoBehaviour, IRefreshable
    {
        [SerializeField, Required] protected int SongIndex;
        [SerializeField, Required] protected Button Button;
        [SerializeField, Required] protected GameObject Background;
        [SerializeField, Required, Header("Icons sprites")] protected Image[] IconsToUpdate;
        [SerializeField] protected ConditionalSongMenu[] ConditionalIcons;

        private SongMenuStatus status = SongMenuStatus.Base;
        private InventoryDatabase.Song song;

        public SongMenuStatus Status
        {
            get => status;
            set
            {
                status = value;
                UpdateStatus();
            }
        }

        private void Awake()
        {
            // SongIndex is 1-based: 1 selects the first song.
            song = InventoryDatabase.Instance.Songs[SongIndex - 1];
            UpdateStatus();
            Refresh();
        }

        private void UpdateStatus()
        {
            // Reset first so each status starts from the Base look: no background, full opacity.
            Background.SetActive(false);
            Button.image.color = Color.white;
            switch (status)
            {
                case SongMenuStatus.Hover:
                    Background.SetActive(true);
                    break;

                case SongMenuStatus.Active:
                    Background.SetActive(true);
                    break;

                case SongMenuStatus.Inactive:
                    // Inactive dims the button to 20% alpha.
                    Button.image.color = new Color(1, 1, 1, 0.2f);
                    break;
            }
        }

        public void Select()
        {
            Button.Select();
        }

        public bool IsSelected()
        {
            return EventSystem.current?.currentSelectedGameObject == Button.gameObject;
        }

        public void Refresh()
        {
            // LastOrDefault makes later entries win: if entries 1 and 3 both pass, entry 3's
            // sprite is used. If none passes, the current sprites stay.
            var conditional = ConditionalIcons.LastOrDefault(e => {
                return ConditionParser.Parse(e.Condition).Evaluate() > 0;
            });
            if (conditional == null)
                return;
            foreach (var icon in IconsToUpdate)
            {
                icon.sprite = conditional.Sprite;
            }
        }
    }
}
