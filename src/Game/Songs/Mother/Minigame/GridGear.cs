/*
 * Asset describing a grid gear as a sprite plus a set of roads, each road listing the directions
 * it joins. IsValid asks whether any road touches a direction. GetPaths takes a rotation angle and
 * an entry direction and yields every other direction reached by the rotated roads that contain
 * that entry.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Utilities;
using UnityEngine;
using UnityEngine.Serialization;

namespace Game.Songs.Mother.Minigame
{
    [CreateAssetMenu(menuName = "CoS/Mother Song/Grid Gear", fileName = "GridGear")]
    public class GridGear : ScriptableObject, IGridGear
    {
        [SerializeField, FormerlySerializedAs("Image")]
        public Sprite m_Image;

        [SerializeField, FormerlySerializedAs("Roads")]
        protected Road[] m_Roads;

        public Road[] Roads => m_Roads;

        public Sprite Image => m_Image;

        public bool IsValid(Directions4 direction)
        {
            return m_Roads.Any(r => r.Directions.Contains(direction));
        }

        /*n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-n-*
     / \                                                                                                     \
     n.   Methods                                                                                             )
    (__/_____________________________________________________________________________________________________/ */

        public IEnumerable<Directions4> GetPaths(float angle, Directions4 direction)
        {
            // With angle 0 and roads {North, South} and {East}, entry North yields South and entry
            // East yields nothing; a direction shared by two matching roads is yielded once per
            // road.
            return Roads.Select(e => e.GetRotated(angle))
                .Where(dirs => dirs.Contains(direction))
                .SelectMany(dirs => dirs.Where(e => e != direction));
        }
    }
}
