/*
 * Drives scripted tutorial demos of the carillon. Play stops the previous demo, removes any joint
 * it placed, and starts the coroutine whose method name it receives, such as MoveHandle, UseGears
 * or Stop. The MinigameEnded event runs the same cleanup. Each demo works only through
 * CarillonService calls, so views that listen to the service react to it.
 */
using System.Collections;
using Game.Utilities.StateX;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using MimeDex.EventSystem;

namespace Game.Songs.Mother.Minigame {
  public class CarillonTutorialAnimator : MonoBehaviour, IPlayableAnimator {

    private readonly CarillonService service = StateManager.Put<CarillonService>();

    private Coroutine coroutine;
    private Coroutine cleanupCoroutine;
    private PlacedJointGear placedJoint;
    private GameEventBus.Subscription subscription;

    private void OnEnable() {
      subscription = GameEventBus.Subscribe(GameEventBus.EventNames.MinigameEnded);
      subscription.On<Params>((p => {
        Cleanup();
      }));
    }
    
    private void OnDisable() {
      subscription.Off();
    }

    public void Play(string animationName) {
      Cleanup();
      
      if (animationName.IsNullOrEmpty()) {
        return;
      }
      
      // StartCoroutine with a string finds the method by name on this component, so the animation
      // name must match a method here.
      coroutine = StartCoroutine(animationName);
    }

    private void Cleanup() {
      if (coroutine != null) {
        StopCoroutine(coroutine);
        coroutine = null;
      }

      if (placedJoint != null) {
        service.RemovePlaced(placedJoint);
        placedJoint = null;
      }
    }
    
    public IEnumerator PlayAndWait(string animationName) {
      // This coroutine is not stored in coroutine, so Cleanup does not stop it.
      yield return StartCoroutine(animationName);
    }

    private IEnumerator MoveHandle() {
      yield return new WaitForSeconds(1f);

      while (true) {
        for (int i = 0; i < 4; i++) {
          // Four 90-degree turns make one full turn, followed by four turns back. The loop never
          // ends on its own and runs until Cleanup stops it.
          service.RotateBy(90);

          yield return new WaitForSeconds(1);
        }

        yield return new WaitForSeconds(0.5f);
        
        for (int i = 0; i < 4; i++) {
          service.RotateBy(-90);

          yield return new WaitForSeconds(1);
        }
        
        yield return new WaitForSeconds(0.5f);
      }
    }

    private IEnumerator UseGears() {
      yield return new WaitForSeconds(1f);

      IJointGear placeable = service.Grid.Joints[service.Grid.Joints.Length - 1];

      while (true) {
        // Setting DraggingGear first lets the matching gear controller record its start position
        // and drop any earlier placement before the put.
        service.DraggingGear.Value = placeable;
        // Stored so Cleanup can remove the joint if the demo is stopped mid-cycle.
        placedJoint = service.PutByCoordinate(placeable, 0, 3);
        service.DraggingGear.Value = null;
        
        yield return new WaitForSeconds(1);
        service.RotateBy(90);
        
        yield return new WaitForSeconds(0.7f);
        service.RotateBy(-90);

        yield return new WaitForSeconds(0.7f);

        if (!service.RemovePlaced(placedJoint)) {
          Debug.LogError("Failed to remove from placed");
        }
        placedJoint = null;
        
        yield return new WaitForSeconds(1.5f);
      }
    }

    private IEnumerator Stop() {
      Cleanup();
      // Waits one frame after cleanup.
      yield return 0;
    }
  }
}
