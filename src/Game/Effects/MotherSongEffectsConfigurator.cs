/*
 * Holds an inspector action-button field labelled "Update constraints" and an array of position
 * constraints.
 */
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.Animations;

namespace Game.Effects
{
    public class MotherSongEffectsConfigurator : MonoBehaviour
    {
        [SerializeField, ActionButton("Update constraints")] protected string UpdateConstraints;

        PositionConstraint[] positionConstraints;
    }
}
