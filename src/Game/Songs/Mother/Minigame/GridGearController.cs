/*
 * Drives the view of one gear placed on the grid: it builds a road sprite per gear road, turns the
 * cell toward the gear's angle every frame, and recolors roads and bridge animations when the
 * shared CarillonService changes. SetGear must run first; until then gear is null, and the state,
 * conflict and update handlers return early. On each StateChanged it collects the active
 * directions in the gear's own frame, tints the matching roads with the gear's status color and
 * sets the bridge Animator's direction flags. PrepareForResult, ShowResult and HideResult swap the
 * gear visuals for a result sprite.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Game.Utilities;
using Game.Utilities.StateX;
using UniRx;
using UnityEngine;

namespace Game.Songs.Mother.Minigame
{
    public class GridGearController : MonoBehaviour
    {
        /// <summary>
        /// Maps each direction to the road renderer covering it; a road with several directions
        /// appears under each of them.
        /// </summary>
        private readonly Dictionary<Directions4, SpriteRenderer> roads = new Dictionary<Directions4, SpriteRenderer>();
        /// <summary>
        /// Scratch set rebuilt on every state change, holding directions in the gear's unrotated
        /// frame.
        /// </summary>
        private readonly HashSet<Directions4> directions = new HashSet<Directions4>();
        private readonly CarillonService service = StateManager.Put<CarillonService>();

        [SerializeField] protected float AngleSpeed = 90;

        [SerializeField] protected SpriteRenderer cell;

        [SerializeField] protected SpriteRenderer shadow;

        [SerializeField] protected Transform sideGears;

        [SerializeField] protected SpriteRenderer result;

        [SerializeField] protected Animator bridgeAnimator;

        [Header("To be colorized")]
        [SerializeField] protected SpriteRenderer roadPrefab;

        [SerializeField] protected RoadDictionary roadDirections;

        [Header("Colors")]
        [SerializeField] protected GridSettings settings;

        private IPlacedGridGear gear;

        /// <summary>
        /// Displayed angle, moved toward gear.Angle in Update.
        /// </summary>
        private float currentAngle;

        /// <summary>
        /// Extra angle added by the conflict shake tween; it is added to currentAngle each frame.
        /// </summary>
        private float angleOffset;

        public Color GearColor => settings.GetColor(gear.Status);

        private void Awake()
        {
            service.StateChanged.Subscribe(OnStateChanged).AddTo(this);
            service.OnConflict.Subscribe(OnConflict).AddTo(this);
            service.DraggingGear.Subscribe(OnDragging).AddTo(this);
        }

        private void OnConflict(float direction)
        {
            if (gear == null)
            {
                return;
            }

            // Only gears linked to the start react to a conflict.
            if (!service.IsLinkedWithStart(gear))
            {
                return;
            }

            // Shakes toward the gear's last turn direction, or toward the sign of the conflict
            // value when LastDirection is 0; the yoyo runs angleOffset to dir * 2 and back in two
            // 0.1 s legs.
            var dir = gear.LastDirection != 0 ? gear.LastDirection : Mathf.Sign(direction);
            DOTween.To(() => angleOffset, value => angleOffset = value, dir * 2, 0.1f)
                .SetLoops(2, LoopType.Yoyo);
        }

        private void OnStateChanged(BaseService _s)
        {
            if (gear == null)
            {
                return;
            }

            directions.Clear();
            foreach (var path in service.GetActiveDirectionsAt(gear))
            {
                // Rotating by -gear.Angle turns a grid direction into the gear's own frame, which
                // is the frame Roads and IsValid use.
                var dir = path.GetRotated(-gear.Angle);
                // Directions that no road accepts are skipped, so a path arriving at a closed side
                // lights nothing.
                if (!gear.Gear.IsValid(dir))
                {
                    continue;
                }

                directions.Add(dir);
                // Angle 0 because dir is already in the gear frame; this adds every direction the
                // entering road leads to.
                foreach (var other in gear.Gear.GetPaths(0, dir))
                {
                    directions.Add(other);
                }
            }

            bridgeAnimator.SetBool("North", directions.Contains(Utilities.Directions4.North));
            bridgeAnimator.SetBool("South", directions.Contains(Utilities.Directions4.South));
            bridgeAnimator.SetBool("East", directions.Contains(Utilities.Directions4.East));
            bridgeAnimator.SetBool("West", directions.Contains(Utilities.Directions4.West));

            var color = GearColor;
            foreach (var pair in roads)
            {
                if (!directions.Contains(pair.Key))
                {
                    pair.Value.color = settings.DefaultColor;
                }
                else
                {
                    pair.Value.color = color;
                }
            }

            // roadDirections is the serialized map and gets the same coloring as the spawned
            // roads.
            foreach (var pair in roadDirections)
            {
                if (!directions.Contains(pair.Key))
                {
                    pair.Value.color = settings.DefaultColor;
                }
                else
                {
                    pair.Value.color = color;
                }
            }
        }

        private void OnDragging(IJointGear value)
        {
            bridgeAnimator.SetBool("IsDragging", value != null);
        }

        public void PrepareForResult()
        {
            bridgeAnimator.SetBool("North", false);
            bridgeAnimator.SetBool("South", false);
            bridgeAnimator.SetBool("East", false);
            bridgeAnimator.SetBool("West", false);
            // Shrinks the side gears' parent to zero over 0.5 s; ShowResult later deactivates that
            // same object.
            sideGears.parent.DOScale(Vector3.zero, 0.5f);
        }

        public void ShowResult(Sprite sprite)
        {
            cell.gameObject.SetActive(false);
            shadow.gameObject.SetActive(false);
            sideGears.parent.gameObject.SetActive(false);
            bridgeAnimator.gameObject.SetActive(false);

            result.gameObject.SetActive(true);
            result.sprite = sprite;
        }

        public void HideResult()
        {
            // Only fades the renderer; the result object stays active.
            result.DOFade(0, 0.5f);
        }

        public void SetGear(IPlacedGridGear gear)
        {
            this.gear = gear;
            cell.sprite = gear.Image;
            shadow.sprite = gear.Image;

            // One renderer per road, parented to cell so it turns with the cell.
            foreach (var _road in gear.Gear.Roads)
            {
                var road = Instantiate(roadPrefab.gameObject, cell.transform).GetComponent<SpriteRenderer>();
                road.sprite = _road.Image;
                foreach (var direction in _road.Directions)
                {
                    roads[direction] = road;
                }
            }

            // The handler ignores its argument, so null is passed; this colors the new roads at
            // once instead of waiting for the next StateChanged.
            OnStateChanged(null);
        }

        private void Update()
        {
            if (gear == null)
            {
                return;
            }

            // The step per frame is AngleSpeed times frame time, e.g. 90 * 0.02 = 1.8 at 50 frames
            // per second.
            currentAngle = AngleUtils.MoveTowardsWithSpeedBoost(
                currentAngle,
                gear.Angle,
                Time.deltaTime * AngleSpeed
            );

            var angle = currentAngle + angleOffset;

            cell.transform.localEulerAngles = new Vector3(0, 0, angle);
            // Side gears turn four times the cell angle, since angle / 5 * 20 = angle * 4; a 90
            // degree cell turn spins them 360.
            sideGears.localEulerAngles = new Vector3(0, 0, angle / 5f * 20);
        }
    }
}
