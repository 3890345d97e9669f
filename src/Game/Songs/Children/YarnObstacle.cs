/*
 * Serializable record of one grid obstacle: an ID and its cell.
 */
using UnityEngine;

namespace Game.Songs.Children
{
    [System.Serializable]
    public class YarnObstacle
    {
        public int ID;
        public int X;
        public int Y;
    }
}
