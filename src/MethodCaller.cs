/*
 * Activate and Deactivate only invoke their matching inspector events, so other code or UI can
 * fire the configured responses by calling them.
 */
using UnityEngine;
using UnityEngine.Events;

public class MethodCaller : MonoBehaviour {
	[SerializeField] protected UnityEvent OnActivate;
	[SerializeField] protected UnityEvent OnDeactivate;

	public void Activate()
	{
		OnActivate.Invoke();
	}

	public void Deactivate()
	{
		OnDeactivate.Invoke();
	}
}
