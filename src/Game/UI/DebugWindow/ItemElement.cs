/*
 * Debug list entry bound to one Item. OnMount stores the model and shows its name, Update appends
 * the amount while the item is available, and GiveItem adds one unit to the player's stored count
 * for that item's ID. The Instantiator subclass binds the generic instantiator to Item models.
 */
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.UI.MapMenu;
using TMPro;
using UnityEngine;

namespace Game.UI.DebugWindow
{
    public class ItemElement : MonoBehaviour, IPrefabInstantiable
    {
        public TextMeshProUGUI TextComponent;

        GameObject IPrefabInstantiable.gameObject
        {
            get
            {
                return gameObject;
            }
        }

        private Item item;

        public event PrefabInstantiableDelegate OnEvent;

        public void OnMount(object model, int index, params object[] parameters)
        {
            // OnMount must receive an Item. Any other model leaves item null, and the name lookup
            // on the next line then throws.
            item = model as Item;
            TextComponent.text = item.Reference.Name;
        }

        public void OnUpdate(int index, params object[] parameters)
        {
        }

        void Update()
        {
            if (item.Available)
            {
                TextComponent.text = item.Reference.Name + " x" + item.Amount;
            }
        }

        public void GiveItem()
        {
            Global<PlayerState>.Instance.SetItem(item.Reference.ID, Global<PlayerState>.Instance.GetItem(item.Reference.ID) + 1);
            // Both assignments run in the same call, so the state passes through CINEMATIC and
            // always ends at GAMEPLAY, whatever it was before.
            Global<GameStateHandler>.Instance.State = GAMESTATES.CINEMATIC;
            Global<GameStateHandler>.Instance.State = GAMESTATES.GAMEPLAY;
        }
    }

    /// <summary>
    /// Closed, serializable subclass of the generic instantiator for Item models.
    /// </summary>
    [System.Serializable]
    public class Instantiator : Instantiator<Item>
    {
    }
}
