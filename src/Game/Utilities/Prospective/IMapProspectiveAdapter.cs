/*
 * Declares an adapter that adjusts a map item's Transform from a base size, alongside several
 * empty namespace blocks.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Extensions.Systems
{
}  // namespace Extensions.Systems

namespace Extensions.Serialization
{
}  // namespace Extensions.Serialization

namespace Game.Gameplay
{
}  // namespace Game.Gameplay

namespace Game.Utilities.Prospective
{
    public interface IMapProspectiveAdapter
    {
        void Apply(Transform item, float baseSize);
    }
}
