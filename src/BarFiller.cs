/*
 * Sets an Image's horizontal extent, as x scale or sizeDelta width, from MinVal + value * MaxVal.
 */
using UnityEngine;
using UnityEngine.UI;

public class BarFiller : MonoBehaviour {

	public bool UseScale;
	public float MaxVal = 1f;
	public float MinVal = 0f;
	public Image Subject;

	public void SetValue(float value) {
		if (UseScale) {
			Vector3 scale = Subject.rectTransform.localScale;
			// With the default values, a value of 0.5 gives an x scale of 0.5.
			scale.x = (MinVal + value * MaxVal);
			Subject.rectTransform.localScale = scale;
		} else {
			Vector2 sizeDelta = Subject.rectTransform.sizeDelta;
			sizeDelta.x = (MinVal + value * MaxVal);
			Subject.rectTransform.sizeDelta = sizeDelta;
		}
	}
}
