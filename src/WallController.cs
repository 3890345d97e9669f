/*
 * Shows a wall's remaining energy as text and as animator integers. When the used energy reaches
 * the total, it triggers Explode and hides the text.
 */
using System.Linq;
using Game.Songs.Forest.Minigame;
using TMPro;
using UnityEngine;
using UniRx;

public class WallController : MonoBehaviour
{
    [SerializeField] protected TextMeshPro text;
    void Setup(GridWall wall)
    {
        // Each energy change is mapped to the wall itself so the handler can read both values.
        wall.UsedEnergy.Select(e=>wall).Subscribe(OnUsedEnergyChange).AddTo(this);
        text.text = (wall.TotalEnergy - wall.UsedEnergy.Value).ToString();
        GetComponent<Animator>().SetInteger("TotalEnergy",wall.TotalEnergy);
        GetComponent<Animator>().SetInteger("Energy", wall.TotalEnergy);
    }

    private void OnUsedEnergyChange(GridWall value)
    {
        // With a total of 2, a used value of 1 sets Energy to 1 and shows "1". A used value of 2
        // sets Energy to 0, fires Explode and hides the text.
        var isLight = value.UsedEnergy.Value == value.TotalEnergy;
        GetComponent<Animator>().SetInteger("Energy", value.TotalEnergy - value.UsedEnergy.Value);
        if (isLight)
            GetComponent<Animator>().SetTrigger("Explode");
        else
            GetComponent<Animator>().ResetTrigger("Explode");
        text.alpha = isLight ? 0 : 1;
        text.text = (value.TotalEnergy - value.UsedEnergy.Value).ToString();
    }

}
