/*
 * Turns the MenuRight and MenuLeft actions, or the public lever methods, into quarter turns of the
 * carillon, and plays lever and arrow animations from the service's rotation events.
 */
using System;
using Game.Utilities.StateX;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using MimeDex.EventSystem;

namespace Game.Songs.Mother.Minigame {
  
  [Serializable]
  public class LeverEvent : UnityEvent<LeverStatuses> {}

  public class LeverController : MonoBehaviour {
    private readonly CarillonService service = StateManager.Put<CarillonService>();
    
    [HavingComponents(typeof(IPlayableAnimator))]
    [SerializeField] protected GameObject animator;
    
    [HavingComponents(typeof(IPlayableAnimator))]
    [SerializeField] protected GameObject arrowsAnimator;
    
    private IPlayableAnimator animatorWrapper;
    private IPlayableAnimator arrowsAnimatorWrapper;

    private void Awake() {
      animatorWrapper = animator.GetComponent<IPlayableAnimator>();
      arrowsAnimatorWrapper = arrowsAnimator.GetComponent<IPlayableAnimator>();
      
      service.OnRotate.Subscribe(OnRotate).AddTo(this);
      service.OnConflict.Subscribe(OnConflict).AddTo(this);
    }

    private void Update() {
      if (IControl.Actions.MenuRight.WasPressed) {
        RotateBy(LeverStatuses.Right);
      } else if (IControl.Actions.MenuLeft.WasPressed) {
        RotateBy(LeverStatuses.Left);
      }
    }

    public void MoveLeverRight() {
      RotateBy(LeverStatuses.Right);
    }
    
    public void MoveLeverLeft() {
      RotateBy(LeverStatuses.Left);
    }

    public void RotateBy(LeverStatuses status) {
      if (service.Status.Value != Statuses.Playing) {
        return;
      }

      // Right maps to -90 and left to +90; input is dropped unless the puzzle is Playing.
      service.RotateBy(status == LeverStatuses.Right ? -90 : 90);
    }

    private void OnRotate(float angle) {
      // Only a delta of exactly -90 picks the right-hand clips; any other value, including
      // rotations started elsewhere, plays the left ones.
      animatorWrapper.Play(angle == -90 ? "right" : "left");
      arrowsAnimatorWrapper.Play(angle == -90 ? "Right" : "Left");
    }

    private void OnConflict(float angle) {
      animatorWrapper.Play(angle == -90 ? "rightFail" : "leftFail");
      // The arrows play the same clip on a conflict as on a success; only the lever shows the fail
      // variant.
      arrowsAnimatorWrapper.Play(angle == -90 ? "Right" : "Left");
    }
  }
}
