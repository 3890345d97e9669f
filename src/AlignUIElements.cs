/*
 * Stacks the active RectTransforms in Elements one after another, skipping inactive ones so they
 * leave no gaps; this runs on enable or on a call.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlignUIElements : MonoBehaviour
{
	public Vector2 Offset;
	public Vector2 Distance;
	public RectTransform[] Elements;

	private void OnEnable()
	{
		Reposition();
	}

	public void Reposition()
	{
		var index = 0;
		for(int i = 0; i < Elements.Length; i++)
		{
			var element = Elements[i];
			if(element.gameObject.activeSelf)
			{
				// The counter only grows for active elements, so the third active one sits at
				// Offset + 2 * Distance.
				element.anchoredPosition = Offset + Distance * index;
				index++;
			}
		}
	}
}
