/*
 * Lets the player drag one joint gear with the mouse while the puzzle is Playing. A left click on
 * its collider starts a drag and announces the gear through DraggingGear. Releasing box-casts
 * against the Ground layer and asks the gear controller to place it on the cell hit, and a right
 * click on a placed gear sends it back. Input is ignored while the gear controller's move tween
 * runs.
 */
using Game.Utilities.StateX;
using UnityEngine;

namespace Game.Songs.Mother.Minigame {
  [RequireComponent(typeof(BoxCollider2D))]
  public class JointDragController : MonoBehaviour  {
    private readonly CarillonService service = StateManager.Put<CarillonService>();
    
    [SerializeField] protected PlaceableJointGearController jointGearController;

    private DraggableStatuses status;
    private Camera _camera;
    private BoxCollider2D _collider;
    
    private void Start() {
      _camera = GetComponentInParent<Camera>();
      _collider = GetComponent<BoxCollider2D>();
    }
    
    private void Update() {
      if (service.Status.Value != Statuses.Playing) {
        return;
      }
      
      if (jointGearController.IsAnimating) {
        return;
      }

      Vector3 point = _camera.ScreenToWorldPoint(
        new Vector3(Input.mousePosition.x, Input.mousePosition.y)
      );
      // Keeps the gear at its own depth so dragging does not move it along z.
      point.z = transform.position.z;
      
      if (status == DraggableStatuses.Draggable) {
        UpdateDraggable(point);
      } else if (status == DraggableStatuses.Dragging) {
        UpdateDragging(point);
      } else if (status == DraggableStatuses.Placed && !UpdateDraggable(point)) {
        UpdatePlaced(point);
      }
    }

    private bool UpdateDraggable(Vector3 point) {
      if (Input.GetMouseButtonDown(0) && _collider.OverlapPoint(point)) {
        status = DraggableStatuses.Dragging;
        Debug.Log("Start dragging");
        service.DraggingGear.Value = jointGearController.JointGear;
        return true;
      }

      return false;
    }

    private void UpdateDragging(Vector3 point) {
      if (Input.GetMouseButtonUp(0)) {
        service.DraggingGear.Value = null;
        
        // The box is the collider size scaled by the x scale only and travels 0.01 units, so it
        // tests the ground under the gear's current footprint.
        RaycastHit2D hit = Physics2D.BoxCast(
          transform.position, 
          _collider.size * transform.localScale.x, 
          0, Vector2.down, 
          0.01f, 
          LayerMask.GetMask("Ground")
        );

        if (hit) {
          CellController cellController = hit.transform.GetComponent<CellController>();

          if (jointGearController.TryPlace(cellController)) {
            status = DraggableStatuses.Placed;
            return;
          }
        }

        // A missed or failed drop animates back to the start position.
        jointGearController.ResetPosition();
        status = DraggableStatuses.Draggable;
      } else {
        transform.position = point;
      }
    }

    private void UpdatePlaced(Vector3 point) {
      if (Input.GetMouseButtonDown(1) && _collider.OverlapPoint(point)) {
        jointGearController.ResetPlaced();
        status = DraggableStatuses.Draggable;
      }
    }
  }
}
