/*
 * Mirrors an EyeLight in an animator. On every notification from the light, it encodes the light's
 * directions as two integers and flags whether the light sits on a wall cell.
 */
using Game.Songs.Forest.Minigame;
using Game.Utilities;
using Game.Utilities.StateX;
using UniRx;
using UnityEngine;

public class LightController : MonoBehaviour
{
    private readonly EyesService service = StateManager.Put<EyesService>();
    [SerializeField] protected Animator lightAnimator;
    void Setup(EyeLight light)
    {
        light.Subscribe(isOn =>
        {
            OnUsedEnergyChange(light);
        }).AddTo(this);
    }

    private void OnUsedEnergyChange(EyeLight light)
    {
        var direction = light.Direction;
        int h = 0, v = 0;
        // East adds 1 and West adds 2, so both together give 3 and none gives 0. Vertical does the
        // same with North as 1 and South as 2. The East and West pair from a tutorial Block yields
        // Horizontal 3.
        if (direction.Contains(Directions4.East)) h++;
        if (direction.Contains(Directions4.West)) h += 2;
        if (direction.Contains(Directions4.North)) v++;
        if (direction.Contains(Directions4.South)) v += 2;
        lightAnimator.SetInteger("Horizontal",h);
        lightAnimator.SetInteger("Vertical", v);
        // Uses the light's position as a grid index to tell a wall cell from any other cell.
        var isWall = service.Grid[light.Position.x, light.Position.y] is GridWall;
        lightAnimator.SetBool("IsWall", isWall);
    }
}
