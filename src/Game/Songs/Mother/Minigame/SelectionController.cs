/*
 * Lets a gamepad player pick a joint gear and place it on a grid cell; it removes itself at Start
 * when the input mode is not InControl. While the service status is Playing, an
 * InControlSelectionManager added to this object starts on the first joint gear. Submit on a gear
 * stores it as selected and moves the selection to the first cell. While the service also reports
 * a dragging gear, the stored gear follows the highlighted cell until Submit places it or Cancel
 * returns it, and this object's transform follows the current selectable as a cursor.
 */
using Game.Utilities.StateX;
using InControl;
using UniRx;
using UnityEngine;

namespace Game.Songs.Mother.Minigame
{
    public class SelectionController : MonoBehaviour
    {
        private readonly CarillonService service = StateManager.Put<CarillonService>();

        [SerializeField] protected Transform jointGearsParent;

        [SerializeField] protected CellController firstSelectedCell;

        private PlaceableJointGearController selected;

        private InControlSelectionManager selection;

        private void Start()
        {
            if (IControl.Mode != IControl.Modes.InControl)
            {
                enabled = false;
                // Disabling first keeps Update from running before the deferred Destroy takes
                // effect.
                Destroy(this);
                return;
            }

            selection = gameObject.AddComponent<InControlSelectionManager>();
            service.Status.Subscribe(OnStatusChanged).AddTo(this);
        }

        private void OnStatusChanged(Statuses status)
        {
            if (status == Statuses.Playing)
            {
                var jointGear = jointGearsParent.GetComponentInChildren<PlaceableJointGearController>();
                // Selection starts on the first joint gear found under jointGearsParent.
                selection.Init<SelectableMonoBehaviour>(jointGear);
            }
            else
            {
                selection.Clear();
            }
        }

        private void Update()
        {
            if (selection == null || selection.Current.Value == null)
            {
                // Parks the cursor at (-999, -999) when there is nothing to point at.
                transform.localPosition = new Vector3(-999, -999);
                return;
            }

            UpdateMovement(selection.Current.Value);

            // Placement mode needs both a stored gear and a non-null DraggingGear; otherwise input
            // is handled as picking a gear.
            if (selected != null && service.DraggingGear.Value != null)
            {
                UpdateSelectedPosition(selection.Current.Value);
                UpdateSelectionOnJointSelected();
            }
            else
            {
                UpdateSelection(selection.Current.Value);
            }
        }

        private void UpdateSelectedPosition(InControlSelectable item)
        {
            selected.transform.position = item.transform.position;
        }

        private void UpdateSelectionOnJointSelected()
        {
            if (IControl.Actions.Submit.WasPressed)
            {
                selection.Current.Value.OnSelected();
                // Only a successful TryPlace ends placement; on failure the gear stays selected on
                // the same cell.
                if (selected.TryPlace(selection.Current.Value as CellController))
                {
                    ClearSelected();
                }
            }
            else if (IControl.Actions.Cancel.WasPressed)
            {
                // Cancel puts the gear back and ends placement.
                selected.ResetPosition();
                ClearSelected();
            }
        }

        private void ClearSelected()
        {
            selected = null;
            // Clearing DraggingGear also clears the IsDragging flag that GridGearController sets
            // from it.
            service.DraggingGear.Value = null;
        }

        private void UpdateMovement(InControlSelectable item)
        {
            this.transform.position = item.transform.position;
        }

        private void UpdateSelection(InControlSelectable item)
        {
            if (IControl.Actions.Submit.WasPressed)
            {
                item.OnSelected();
                if (item is PlaceableJointGearController)
                {
                    selected = item as PlaceableJointGearController;
                    // Moves the selection from the gears to the cells, starting at
                    // firstSelectedCell.
                    selection.Init<SelectableMonoBehaviour>(firstSelectedCell);
                }
            }
        }
    }
}
