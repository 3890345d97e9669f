/*
 * Moves this object to each new player destination and fires the Animator's "Tap" trigger, except
 * while GameStateHandler reports idling. The handler is subscribed in Start and removed in
 * OnDestroy.
 */
using MimeDex.EventSystem;
using UnityEngine;

namespace Game.UI
{
  [RequireComponent(typeof(Animator))]
  public class TouchHandler : MonoBehaviour
  {
    private Animator animator;

    void Start()
    {
      animator = GetComponent<Animator>();
      PlayerController.OnPlayerChangeDestination += OnChangeDestination;
    }

    private void OnDestroy()
    {
      PlayerController.OnPlayerChangeDestination -= OnChangeDestination;
    }

    void OnChangeDestination(Vector2 position)
    {
      if (!GameStateHandler.IsIdling)
      {
        transform.position = position;
        animator.SetTrigger("Tap");
      }
    }

  }

}
