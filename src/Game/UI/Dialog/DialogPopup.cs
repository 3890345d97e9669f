/*
 * Singleton popup that shows a line of text, optionally with a collected object's sprite, waits
 * for player input and then plays a hide sequence chosen by the kind of object. ShowRoutine runs
 * the steps in order: reset the layout, set up the item images, run OnShow, play the obtain sound,
 * wait for input, then run either OnHide or a type-specific obtain sequence followed by
 * OnHideAndObtain, and finally hide the images. An object whose ID equals DEBUG_COLLECTIBLE still
 * shows its sprite, but it gets no sound and takes the simple hide path.
 */
using System.Collections;
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using MimeDex.EventSystem;
using static MimeDex.EventSystem.InventoryDatabase;
using MimeDex.Extensions;
using Game.Audio;


namespace Game.UI.Dialog
{
    public class DialogPopup : Singleton<DialogPopup>
    {
        /// <summary>
        /// Collectible ID that marks a debug object. IsDebug compares against it.
        /// </summary>
        public const int DEBUG_COLLECTIBLE = 999;

        /// <summary>
        /// Top padding for the layout: BaseOffset for a text-only popup, ItemsOffset when an item
        /// sprite is shown above the text.
        /// </summary>
        [SerializeField] protected int BaseOffset = 40;
        [SerializeField] protected int ItemsOffset = 120;
 		[SerializeField] protected TextMeshProUGUI TextComponent;
 		[SerializeField] protected RectTransform ItemsGroup;
 		[SerializeField] protected Image[] ImageComponents;
        [SerializeField] protected AudioClip ObtainSound;

        [Header("Layout Parameters")]
 		[SerializeField] protected VerticalLayoutGroup Layout;

        [Header("Events")]
        [SerializeField] protected UnityEventSequence OnShow;
        [SerializeField] protected UnityEventSequence OnHide;
        [SerializeField] protected UnityEventSequence OnObtainItem;
        [SerializeField] protected UnityEventSequence OnObtainCollectible;
        [SerializeField] protected UnityEventSequence OnObtainSong;
        [SerializeField] protected UnityEventSequence OnHideAndObtain;

        /**
         * Public Functions
         */
        public Coroutine Show(string text, ICollectible item, Params parameters = null)
        {
            return StartCoroutine(ShowRoutine(text, item, parameters));
        }

        public IEnumerator ShowRoutine(string text, ICollectible inventoryItem, Params parameters = null)
        {
            parameters = Params.Default(parameters);

            // The popup is reset to the text-only layout first. SetupItem switches to the item
            // layout only when an object is given, so a previous popup's item group does not stay
            // visible.
            ItemsGroup.gameObject.SetActive(false);
            Layout.padding.top = BaseOffset;
            SetupItem(inventoryItem);
            TextComponent.text = text.Trim();

            yield return StartCoroutine(OnShow.Invoke());

            // The sound plays only when there is an object, the parameters have no "mute" key and
            // the object is not the debug collectible.
            if (inventoryItem != null && !parameters.Has("mute") && !IsDebug(inventoryItem))
            {
                GlobalBehaviour<AudioManager>.Instance.PlaySound(ObtainSound);
            }
            
            yield return StartCoroutine(IControl.WaitForInput());

            if (ShouldSimplyHide(inventoryItem))
            {
                yield return StartCoroutine(OnHide.Invoke());
            }
            else
            {
                // Note and Collectible run the same sequence. Null and Song never reach this
                // branch because ShouldSimplyHide catches them, so the final else covers any other
                // ICollectible type.
                if (inventoryItem is Item)
                {
                    yield return StartCoroutine(OnObtainItem.Invoke());
                }
                else if (inventoryItem is Note)
                {
                    yield return StartCoroutine(OnObtainCollectible.Invoke());
                }
                else if (inventoryItem is Collectible)
                {
                    yield return StartCoroutine(OnObtainCollectible.Invoke());
                }
                else
                {
                    yield return StartCoroutine(OnObtainSong.Invoke());
                }
                yield return StartCoroutine(OnHideAndObtain.Invoke());
            }
            // The images are hidden after both paths, including the simple hide.
            foreach (Image image in ImageComponents)
            {
                image.gameObject.SetActive(false);
            }
        }

        private static bool ShouldSimplyHide(ICollectible inventoryItem)
        {
            return inventoryItem == null || inventoryItem is Song || IsDebug(inventoryItem);
        }

        private static bool IsDebug(ICollectible inventoryItem)
        {
            // For an object that is not a Collectible, the cast gives null, and null never equals
            // 999. So only a Collectible with ID 999 counts; for example, a Song gives false.
            return (inventoryItem as Collectible)?.ID == DEBUG_COLLECTIBLE;
        }

        /**
         * Private Functions
         */
        void SetupItem(ICollectible item)
        {
            // With no object, the layout keeps BaseOffset and the item group stays hidden.
            if (item == null)
            {
                return;
            }

            Layout.padding.top = ItemsOffset;

            ItemsGroup.gameObject.SetActive(true);
            foreach (Image image in ImageComponents)
            {
                image.gameObject.SetActive(true);
                // Every image in the array is shown and gets the same sprite.
                image.sprite = item.Image;
            }
        }
    }

}
