/*
 * Raises OnActive with true when this object's grid step is the service's current start step, and
 * with false otherwise. It recomputes on every CurrentStart change and once more when its own step
 * is assigned.
 */
using UnityEngine;
using Game.UI;
using Game.Utilities.StateX;
using UniRx;
using UnityEngine.UI;

namespace Game.Songs.Children
{
    public class StartController : MonoBehaviour
    {
        [SerializeField] protected BooleanUnityEvent OnActive = default;

        readonly GridService service = StateManager.Put<GridService>();

        /// <summary>
        /// Stays at the default GridStep until OnSetup assigns it, so comparisons before that use
        /// the default value.
        /// </summary>
        GridStep start;

        void Awake()
        {
            service.CurrentStart.Subscribe(OnCurrentStartChanged).AddTo(this);
        }

        void OnSetup(GridStep step)
        {
            start = step;
            // Re-evaluates at once with the current start, so the active state is right without
            // waiting for CurrentStart to change.
            OnCurrentStartChanged(service.CurrentStart.Value);
        }

        void OnCurrentStartChanged(GridStep step)
        {
            OnActive.Invoke(start == step);
        }
    }
}
