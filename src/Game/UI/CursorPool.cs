/*
 * Owns the Image objects used as cursor layers and a name-to-cursor cache built on first use.
 * Layer images are created on request under a given parent and kept in list order, so layer n is
 * cursorImages[n]; Clear destroys them all. CursorByName loads a sprite from Resources under
 * "Cursor/" the first time a name is asked for. The CursorAnchors entries are preloaded with their
 * inspector offsets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class CursorPool : MonoBehaviour
    {
        /// <summary>
        /// List index equals layer number.
        /// </summary>
        private readonly List<Image> cursorImages = new List<Image>(3);

    	[Header("Cursor positions")]
    	[SerializeField] public CursorDataDictionary CursorAnchors;

        private int initialChildCount;
        private Dictionary<string, OnScreenCursor> _cursorDatabase;
        
        public Image GetOrAllocateSprite(int layer, Transform parent)
        {
            // Layers are expected in increasing order from 0, because a new image is appended and
            // its index is the current count.
            if (layer < cursorImages.Count) {
                return cursorImages[layer];
            }

            return AllocateSprite(layer, parent);
        }

        /// <summary>
        /// Pop only drops the last layer from the list; its GameObject stays in the hierarchy.
        /// </summary>
        public void Pop() {
            var cursor = cursorImages[cursorImages.Count-1];
            cursorImages.Remove(cursor);
        }
        
        private Image AllocateSprite(int layer, Transform parent)
        {
            var imgObject = new GameObject($"Cursor Layer {layer}") { layer = gameObject.layer };
            imgObject.transform.SetParent(parent, false);
            imgObject.transform.SetSiblingIndex(initialChildCount);
            
            var image = imgObject.AddComponent<Image>();
            // Keeps the sprite's proportions inside the square size CursorHelper assigns.
            image.preserveAspect = true;
            cursorImages.Add(image);
            return image;
        }

        /// <summary>
        /// Returns null for a layer not yet created.
        /// </summary>
        public Image GetCursorSprite(int layer = 0) {
            return layer >= cursorImages.Count ? null : cursorImages[layer];
        }

        public void Clear()
        {
            cursorImages.ForEach(e => Destroy(e.gameObject));
            cursorImages.Clear();
        }

        public OnScreenCursor CursorByName(string cursorName)
        {
            // Names missing from CursorAnchors get the centred percent offset from the
            // one-argument constructor.
            if (!CursorDatabase.ContainsKey(cursorName)) {
                CursorDatabase[cursorName] = new OnScreenCursor(LoadCursor(cursorName));
            }
            return CursorDatabase[cursorName];
        }

        private Dictionary<string, OnScreenCursor> CursorDatabase {
            get {
                if(_cursorDatabase == null) { 
                    _cursorDatabase = new Dictionary<string, OnScreenCursor>();

                    foreach(var pair in CursorAnchors) { 
                        // The "cursor" entry is stored under "default", the name Reset asks for,
                        // but its sprite still loads from "Cursor/cursor"; these offsets are in
                        // pixels.
                        _cursorDatabase[pair.Key == "cursor" ? "default" : pair.Key] = new OnScreenCursor(LoadCursor(pair.Key), pair.Value, false);
                    }
                }

                return _cursorDatabase;
            }
        }

        private static Sprite LoadCursor(string cursorName)
        {
            // Resources.Load returns null when no sprite exists at the path; CursorHelper then
            // logs a warning.
            return Resources.Load<Sprite>("Cursor/" + cursorName);
        }
    }
}
