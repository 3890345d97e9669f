/*
 * Coroutines that open and close a book with DOTween. The pages turn between ±45 degrees around y
 * and flat while the canvas group fades, each over half a second.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SongBookAnimator: MonoBehaviour
{
    public CanvasGroup Book;
    public RectTransform LeftPage;
    public RectTransform RightPage;

    IEnumerator OpenMenu()
    {
        Book.alpha = 0;
        
        LeftPage.eulerAngles = new Vector3(0,-45,0);
        RightPage.eulerAngles = new Vector3(0,45,0);
        LeftPage.DOLocalRotate(Vector3.zero, 0.5f);
        RightPage.DOLocalRotate(Vector3.zero, 0.5f);

        // Only the fade is awaited; the page turns have the same duration, so they end at about
        // the same time.
        yield return Book.DOFade(1, 0.5f).WaitForCompletion();
    }

    IEnumerator CloseMenu()
    {
        Book.alpha = 1;
        LeftPage.DOLocalRotate(new Vector3(0,-45,0), 0.5f);
        RightPage.DOLocalRotate(new Vector3(0,45,0), 0.5f);

        yield return Book.DOFade(0, 0.5f).WaitForCompletion();
    }
}
