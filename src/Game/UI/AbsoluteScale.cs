/*
 * In LateUpdate, sets this RectTransform's local scale to the target scale divided component-wise
 * by the reference's local scale. For example, a reference of 2 and a target of 1 give 0.5.
 */
using UnityEngine;

namespace Game.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class AbsoluteScale : MonoBehaviour
	{
		[Required("$name$ is <b>required</b>.")]
		[SerializeField] protected RectTransform reference;
		[SerializeField] protected Vector3 scale = new Vector3(1f, 1f, 1f);

		private RectTransform rectTransform;

		private void Start()
		{
			rectTransform = GetComponent<RectTransform>();
		}

		private void LateUpdate()
		{
			Vector3 parent = reference.localScale;
			rectTransform.localScale = new Vector3(scale.x / parent.x, scale.y / parent.y, scale.z / parent.z);
		}
	}
}
