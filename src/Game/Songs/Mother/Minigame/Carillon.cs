/*
 * Inspector-authored definition of a carillon puzzle: the grid size, the grid cells, the placeable
 * joint gears, the steps for Lucy, the monsters and the goals, and an action string for success.
 * Properties expose the serialized arrays through interface-typed views.
 */
using System;

using MimeDex.EventSystem;
using UnityEngine;
using UnityEngine.Serialization;

using Random = UnityEngine.Random;

namespace Game.Songs.Mother.Minigame
{
    [CreateAssetMenu(fileName = "Carillon", menuName = "CoS/Mother Song/Carillon")]
    public class Carillon : ScriptableObject, ICarillon
    {
        /// <summary>
        /// FormerlySerializedAs keeps assets saved under the old field names loading into these
        /// fields.
        /// </summary>
        [SerializeField, FormerlySerializedAs("Width")] protected int m_Width = 3;
        /// <summary>
        /// Despite its name, this field backs the Height property.
        /// </summary>
        [SerializeField, FormerlySerializedAs("Height")] protected int m_Weight = 3;
        [SerializeField, FormerlySerializedAs("Cells")] protected GridGear[] m_Cells;
        [SerializeField, FormerlySerializedAs("Gears")] protected JointGear[] m_Gears;

        [SerializeField, FormerlySerializedAs("Lucy")] protected Step m_Lucy;
        [SerializeField, FormerlySerializedAs("Monsters")] protected Step[] m_Monsters;
        [SerializeField, FormerlySerializedAs("Goals")] protected Step[] m_Goals;

        [SerializeField, FormerlySerializedAs("SuccessAction"), EventCondition(EvaluationTypes.Action)]
        protected string m_SuccessAction;

        public int Width => m_Width;
        public int Height => m_Weight;

        /// <summary>
        /// Array covariance returns the same array typed as IGridGear[], and storing an element
        /// that is not a GridGear throws ArrayTypeMismatchException.
        /// </summary>
        public IGridGear[] Cells
        {
            get
            {
                return m_Cells;
            }
        }

        public IJointGear[] Gears
        {
            get
            {
                return m_Gears;
            }
        }

        public Step Lucy => m_Lucy;

        public Step[] Monsters => m_Monsters;

        public Step[] Goals => m_Goals;

        public string SuccessAction => m_SuccessAction;
    }
}
