/*
 * Drives one eye's sprites. RenderView sends Setup with the eye's GridEye, after which Active
 * changes open or close the eye and its rays, and grid changes update its blinded look. A click
 * asks the service to toggle the eye, but only while Status is Playing.
 */
using UnityEngine;
using UniRx;
using Game.Utilities.StateX;

namespace Game.Songs.Forest.Minigame
{
    public class EyeController : MonoBehaviour
    {
        [SerializeField]
        protected Animator westRay;
        [SerializeField]
        protected Animator eastRay;
        [SerializeField]
        protected Animator northRay;
        [SerializeField]
        protected Animator southRay;

        private readonly EyesService service = StateManager.Put<EyesService>();
        private GridEye eye;
        private Animator mainAnimator;

        private void Awake()
        {
            mainAnimator = GetComponent<Animator>();
        }

        private void Setup(GridEye eye)
        {
            eye.Active.Subscribe(OnBecomeActive).AddTo(this);
            // Delayed one frame because ActiveEyesGrid emits OnChanged before it rebuilds the
            // lights, so reading the light at once could return stale state.
            service.Grid.OnChanged.DelayFrame(1).Subscribe(UpdateBlinded).AddTo(this);
            this.eye = eye;
        }

        private void OnBecomeActive(bool value)
        {
            mainAnimator.SetBool("IsOpen", value);
            if (value) { UpdateRays(); }
            else
            {
                westRay.SetBool("Active", false);
                eastRay.SetBool("Active", false);
                northRay.SetBool("Active", false);
                southRay.SetBool("Active", false);
            }
        }

        private void UpdateBlinded(IGridItem item)
        {
            if (eye.Active.Value) { mainAnimator.SetBool("IsBlinded", false); }
            else
            {
                // A closed eye looks blinded while another eye's ray lights its cell.
                mainAnimator.SetBool("IsBlinded", service.Grid.GetLightAt(eye.Position).IsOn);
            }
        }

        /// <summary>
        /// Only rays that have at least one cell to cover are shown: an eye at x 0 gets no west
        /// ray. The y axis grows southwards.
        /// </summary>
        private void UpdateRays()
        {
            if (eye.Position.x < service.Grid.Width - 1) { eastRay.SetBool("Active", true); }
            if (eye.Position.x > 0) { westRay.SetBool("Active", true); }
            if (eye.Position.y < service.Grid.Height - 1) { southRay.SetBool("Active", true); }
            if (eye.Position.y > 0) { northRay.SetBool("Active", true); }
        }

        private void OnMouseDown()
        {
            if (service.Status.Value != Statuses.Playing) { return; }

            service.Toggle(eye);
        }
    }
}
