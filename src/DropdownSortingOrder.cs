/*
 * Every frame, copies the sorting layer of the Canvas found from this object upward onto the first
 * Canvas found from this object downward, when one exists.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DropdownSortingOrder : MonoBehaviour 
{
    Canvas parentCanvas;

    // Use this for initialization
    void Start () 
    {
        parentCanvas = GetComponentInParent<Canvas>();
    }

    void Update()
    {
        Canvas canvas = GetComponentInChildren<Canvas>();
        if (canvas != null)
            canvas.sortingLayerID = this.parentCanvas.sortingLayerID;
    }

}
