/*
 * On click, finds the TextMeshPro link under the pointer as seen by the main camera and opens that
 * link's ID as a URL.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(TMP_Text))]
public class LinkOpener : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        var textMesh = GetComponent<TMP_Text>();
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(textMesh, eventData.position, Camera.main);
        Debug.Log(linkIndex);
        // FindIntersectingLink returns -1 when no link is under the pointer.
        if (linkIndex != -1)
        {
            var linkInfo = textMesh.textInfo.linkInfo[linkIndex];
            Application.OpenURL(linkInfo.GetLinkID());
        }
    }
}
