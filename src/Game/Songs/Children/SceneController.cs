/*
 * Builds a picture from stacked image layers keyed by layer number. NextScene counts the scene and
 * starts its routine without waiting for it. In that routine, layers listed in Removals fade out,
 * and each addition gets a new layer object from LayerPrefab that fades in and replaces any image
 * on the same layer. After one second every faded-out object is destroyed, and Clear destroys all
 * layers and resets the count.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Songs.Children
{
    public class SceneController : MonoBehaviour
    {
        [SerializeField] protected GameObject LayerPrefab;
        protected int SceneCount;

        private readonly Dictionary<int, Image> Layers = new Dictionary<int, Image>();
        private readonly List<GameObject> toBeDeleted = new List<GameObject>(10);

        public void NextScene(Combo combo)
        {
            SceneCount++;
            StartCoroutine(NextSceneRoutine(combo.Scene));
        }

        public void Clear()
        {
            SceneCount = 0;
            foreach (var layer in Layers)
            {
                // Removed layers stay in the dictionary after their objects are destroyed; Unity's
                // overloaded null check lets this loop skip them.
                if (layer.Value != null && layer.Value.gameObject != null)
                {
                    Destroy(layer.Value.gameObject);
                }
            }

            Layers.Clear();
        }

        private IEnumerator NextSceneRoutine(Scene scene)
        {
            toBeDeleted.Clear();

            foreach (var removal in scene.Removals)
            {
                // A missing key and a stored null both leave remove null, so both cases log the
                // warning.
                Layers.TryGetValue(removal, out var remove);
                if (remove == null)
                {
                    Debug.LogWarningFormat("No such layer {0}", removal);
                    continue;
                }

                toBeDeleted.Add(remove.gameObject);

                remove.DOFade(0, 1);
            }

            foreach (var addition in scene.Additions)
            {
                if (Layers.ContainsKey(addition.Layer) && Layers[addition.Layer] != null)
                {
                    var remove = Layers[addition.Layer];
                    toBeDeleted.Add(remove.gameObject);
                    remove.DOFade(0, 1);
                }

                var obj = Instantiate(LayerPrefab, transform);
                obj.GetComponent<DumbImageAnimator>().SetAnimable(addition);
                Layers[addition.Layer] = obj.GetComponent<Image>();
                Layers[addition.Layer].DOFade(1, 1);
            }

            // One second matches the one-second fades, so objects are destroyed once they are
            // invisible.
            yield return new WaitForSeconds(1f);

            foreach (var o in toBeDeleted)
            {
                Destroy(o);
            }
        }
    }
}
