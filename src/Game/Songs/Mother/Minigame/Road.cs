/*
 * Serializable gear road: the directions it joins and its sprite, with GetRotated turning each
 * direction by an angle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Utilities;
using UnityEngine;

namespace Game.Songs.Mother.Minigame
{
    [Serializable]
    public class Road
    {
        public Directions4[] Directions;

        public Sprite Image;

        public IEnumerable<Directions4> GetRotated(float angle)
        {
            return Directions.Select(e => e.GetRotated(angle));
        }
    }
}
