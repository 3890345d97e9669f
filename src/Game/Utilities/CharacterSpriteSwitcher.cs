/*
 * Switches the sorting layers of a group of renderers by named state. OnSwitchSprite looks the
 * state up in a serialized string-keyed dictionary and gives each listed renderer its configured
 * layer. MapSpriteSwitcher calls it by message. An unknown state name logs an error and changes
 * nothing.
 */
using UnityEngine;
using Unity.CustomSerialization;

namespace Game.Utilities
{
    [System.Serializable]
    public class SpriteSortingOption
    {
        public Renderer Renderer;
        [SortingLayerName] public string SortingLayerName;
    }
    [System.Serializable]
    public class SpriteSortingOptions
    {
        public string Name;
        public SpriteSortingOption[] Options;
    }
    [System.Serializable]
    public class SpriteSortingOptionsDictionary : SerializableDictionary<string, SpriteSortingOptions> { }

    public class CharacterSpriteSwitcher : MonoBehaviour
    {
        [SerializeField] protected SpriteSortingOptionsDictionary Options;

        void OnSwitchSprite(string stateName)
        {
            if (!Options.ContainsKey(stateName))
            {
                Debug.LogErrorFormat(this, "No such state {0}", stateName);
                return;
            }
            var options = Options[stateName];

            Debug.LogFormat(this, "Running state {0}", stateName);

            foreach (var option in options.Options)
            {
                option.Renderer.sortingLayerName = option.SortingLayerName;
            }
        }
    }
}
