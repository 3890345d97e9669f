/*
 * Holds two serializable 2D vectors, one for even rows and one for odd rows.
 */
using UnityEngine;

namespace Game.Songs.Mother.Minigame
{
    [System.Serializable]
    public class Displacements
    {
        public Vector2 EvenRow;
        public Vector2 OddRow;
    }
}
