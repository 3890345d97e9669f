/*
 * Animates and tracks one joint gear. It listens to the service for status, conflicts and
 * dragging, and to the grid's placed and unplaced events filtered to its own gear. A placement
 * tweens the gear into its grid slot, after which Update eases its drawn angle toward the placed
 * angle. Removal resets the rotation and tweens it back to the spot recorded on its first drag.
 * IsAnimating is true while a move tween runs.
 */
using DG.Tweening;
using Game.Utilities;
using Game.Utilities.StateX;
using UniRx;
using UnityEngine;

namespace Game.Songs.Mother.Minigame {
  [RequireComponent(typeof(BoxCollider2D))]
  public class PlaceableJointGearController : SelectableMonoBehaviour, IJointGearController {
    private readonly CarillonService service = StateManager.Put<CarillonService>();

    [SerializeField] protected float AngleSpeed = 90f;
    [SerializeField] protected float AngleOffset = 10f;

    [SerializeField] protected SpriteRenderer gear;
    [SerializeField] protected SpriteRenderer shadow;
    [SerializeField] protected int introSortingOrder = -100;
    [SerializeField] protected int defaultSortingOrder = 30;
    [SerializeField] protected int placedSortingOrder = 0;
    
    private PlacedJointGear placedJointGear;

    /// <summary>
    /// An x of float.MaxValue marks the start position as not yet recorded.
    /// </summary>
    public Vector3 InitialPosition { get; private set; } = new Vector3(float.MaxValue, 0);

    private float currentAngle;
    private float angleOffset;

    /// <summary>
    /// Horizontal slots (even x, odd y) and vertical slots (odd x, even y) give 0, and diagonal
    /// slots (odd, odd) give AngleOffset, so only diagonal joints get the extra tilt.
    /// </summary>
    private float AngleOffsetDelta {
      get {
        Vector2Int globalCell = placedJointGear.FullPosition;
          
        if (globalCell.y.IsOdd()) {
          if (!globalCell.x.IsOdd()) {
            return 0;
          }
            
          return AngleOffset;
        } else {
          if (!globalCell.x.IsOdd()) {
            return AngleOffset;
          }
            
          return 0;
        }
      }
    }

    private Tweener conflictTweener;
    private Tweener dragTween;
    
    public bool IsAnimating => dragTween != null;
    public IJointGear JointGear { get; private set; }

    private void Start() {
      gear.sortingOrder = introSortingOrder;
      shadow.sortingOrder = introSortingOrder - 1;
      
      service.Status.Subscribe(OnStatusChanged).AddTo(this);
      service.OnConflict.Subscribe(OnConflict).AddTo(this);

      service.Grid.OnJointPlaced.Where(IsCurrent).Subscribe(OnPlaced).AddTo(this);
      service.Grid.OnJointUnplaced.Where(IsCurrent).Subscribe(OnUnplaced).AddTo(this);
      service.DraggingGear.Subscribe(OnDraggingGearChanged).AddTo(this);
    }

    private bool IsCurrent(PlacedJointGear placedJoint) {
      // Reference comparison on the interface, so a wrapper and the gear it wraps do not match.
      return placedJoint.Gear == JointGear;
    }

    private void OnConflict(float direction) {
      if (!service.IsLinkedWithStart(placedJointGear)) {
        return;
      }

      // The previous wobble is killed first. The new one swings angleOffset 2 degrees against the
      // direction and back to its start value over two 0.1 s yoyo loops; direction 90 goes to -2.
      conflictTweener?.Kill();
      conflictTweener = DOTween.To(() => angleOffset, value => angleOffset = value, -Mathf.Sign(direction) * 2f, 0.1f)
        .SetLoops(2, LoopType.Yoyo);
    }

    private void OnStatusChanged(Statuses status) {
      if (status == Statuses.Playing) {
        gear.sortingOrder = defaultSortingOrder;
        shadow.sortingOrder = defaultSortingOrder - 1;
      } else if(placedJointGear == null){
        gear.sortingOrder = introSortingOrder;
        shadow.sortingOrder = introSortingOrder - 1;
      } else {
        // The parent setter keeps the world position, so the placed gear stays put while leaving
        // its parent.
        transform.parent = transform.parent.parent;
      }
    }

    private void OnDraggingGearChanged(IJointGear jointGear) {
      if (jointGear == null || jointGear != JointGear) {
        return;
      }

      if (InitialPosition.x == float.MaxValue) {
        InitialPosition = transform.position;
      }

      // If the unplaced notification has already started the return tween, ClearDragTween stops it
      // so the gear can follow the pointer.
      if (placedJointGear != null) {
        service.RemovePlaced(placedJointGear);
        ClearDragTween();
      }
    }

    private void OnPlaced(PlacedJointGear placedJoint) {
      placedJointGear = placedJoint;

      Vector2Int fullPosition = placedJoint.FullPosition;
      SetAsPlaced(fullPosition.x, fullPosition.y, service.FullWidth);
    }

    private void OnUnplaced(PlacedJointGear placedJoint) {
      placedJointGear = null;
      gear.sortingOrder = defaultSortingOrder;
      shadow.sortingOrder = defaultSortingOrder - 1;
      
      Debug.Log("UN-Placed");
      currentAngle = 0;
      gear.transform.eulerAngles = new Vector3(0, 0, 0);
      shadow.transform.eulerAngles = new Vector3(0, 0, 0);
      
      ResetPosition();
    }

    private void Update() {
      if (placedJointGear == null) {
        return;
      }

      // The step per frame is Time.deltaTime * AngleSpeed, so the default 90 moves about a quarter
      // turn per second before any boost from the helper.
      currentAngle = AngleUtils.MoveTowardsWithSpeedBoost(currentAngle, placedJointGear.Angle, Time.deltaTime * AngleSpeed, 90, 10);
      // The parity tilt and the conflict wobble only affect drawing; placedJointGear.Angle is not
      // changed.
      float finalAngle = currentAngle + AngleOffsetDelta + angleOffset;

      gear.transform.eulerAngles = new Vector3(0, 0, finalAngle);
      shadow.transform.eulerAngles = new Vector3(0, 0, finalAngle);
    }

    public bool TryPlace(CellController cell) {
      // Only reports whether the grid accepted the gear; the move into the slot happens in
      // OnPlaced.
      return service.PutByCoordinate(JointGear, cell.X, cell.Y) != null;
    }
    
    public void ResetPosition() {
      ClearDragTween();

      dragTween = transform
        .DOMove(InitialPosition, 20)
        .SetSpeedBased()
        .SetEase(Ease.OutSine)
        .OnComplete(() => { dragTween = null; });
    }

    private void ClearDragTween() {
      if (dragTween == null) {
        return;
      }
      
      dragTween.Kill();
      dragTween = null;
    }

    public void ResetPlaced() {
      service.RemovePlaced(placedJointGear);
    }

    private void SetAsPlaced(int x, int y, int fullWidth) {
      Vector3 parentPosition = transform.parent.localPosition;
      
      gear.sortingOrder = placedSortingOrder;
      shadow.sortingOrder = placedSortingOrder - 1;

      // Centres the grid on the origin. With fullWidth 7, x 3 gives 0 and x 0 gives -3 cells. With
      // Height 4, y 0 gives +3 cells, so y grows downward. The parent's local position is
      // subtracted because the tween moves in the parent's space.
      Vector3 position = new Vector3(
        (fullWidth * -0.5f + x + 0.5f) * service.CellSize - parentPosition.x,
        ((service.Grid.Height * 2 - 1) * 0.5f - y - 0.5f) * service.CellSize - parentPosition.y
      );

      ClearDragTween();
      dragTween = transform
        .DOLocalMove(position, 10)
        .SetSpeedBased()
        .SetEase(Ease.InOutSine)
        .OnComplete(() => { dragTween = null; });
    }

    public void SetJointGear(IJointGear jointGear) {
      JointGear = jointGear;
    }

    public override bool IsSelectable => service.DraggingGear.Value == null && placedJointGear == null;

    public override void OnFocus() {
    }

    public override void OnBlur() {
    }

    public override void OnSelected() {
      service.DraggingGear.Value = JointGear;
    }
  }
}
