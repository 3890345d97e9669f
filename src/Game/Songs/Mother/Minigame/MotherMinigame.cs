/*
 * Defines the model for the Mother minigame's gear grid. An ICarillon describes a grid of a given
 * width and height, with its cells, its joint gears and the Lucy, Monsters and Goals steps.
 * IGridGear and IJointGear describe gear types, and the IPlaced interfaces pair a type with grid
 * coordinates and a runtime angle or status. IRotableGear exposes angle accumulation and reset,
 * and the enums hold the cell slot, placement, lever, drag, refresh and session states.
 */
using Game.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Songs.Mother.Minigame
{
    public enum CellSlotTypes
    {
        Vertical,
        Horizontal,
        Diagonal,
    }

    public enum DraggableStatuses
    {
        Draggable,
        Dragging,
        Placed,
        Idling,
    }

    public enum GearPlacements
    {
        Line,
        Cross,
    }

    public enum GoalTypes
    {
        Start,
        Goal,
        Monster,
    }

    public interface ICarillon
    {
        int Width { get; }
        int Height { get; }
        IGridGear[] Cells { get; }
        IJointGear[] Gears { get; }
        Step Lucy { get; }
        Step[] Monsters { get; }
        Step[] Goals { get; }
    }

    public interface IGridGear
    {
        Sprite Image { get; }
        Road[] Roads { get; }
        /// <summary>
        /// IsValid and GetPaths both take a Directions4, the four compass values declared in
        /// Game.Utilities; GetPaths also takes an angle, so its result can depend on how the gear
        /// is rotated.
        /// </summary>
        bool IsValid(Directions4 direction);
        IEnumerable<Directions4> GetPaths(float angle, Directions4 direction);
    }

    public interface IJointGear
    {
        DirectionMask Directions { get; }
        GearPlacements Placement { get; }
        float RotationMultiplier { get; }
        GameObject Prefab { get; }
    }

    public interface IJointGearController
    {
        void SetJointGear(IJointGear jointGear);
    }

    public interface IPlacedGridGear
    {
        int X { get; }
        int Y { get; }
        IGridGear Gear { get; }
        float Angle { get; }
        float LastDirection { get; }
        Sprite Image { get; }
        PlacedGridGearStatuses Status { get; }
    }

    public interface IPlacedJointGear
    {
        int X { get; }
        int Y { get; }
        CellSlotTypes Type { get; }
        IJointGear Gear { get; }
        float RotationMultiplier { get; }
        bool IsAdjacent(int x, int y); 
    }

    public interface IRotableGear
    {
        float Angle { get;}
        void AddAngle(float angle);
        void ApplyAngle();
        void ResetAngle();
        void ResetDeltaAngle();
    }

    public enum LeverStatuses
    {
        None,
        Left,
        Right,
    }

    public enum PlacedGridGearStatuses
    {
        None,
        Traversed,
        Collision,
        Success,
    }

    public enum Placements
    {
        Horizontal,
        Vertical,
    }

    public enum RefreshTypes
    {
        OnUpdate,
        /// <summary>
        /// Always aliases OnUpdate, so the two names compare equal and serialize as zero.
        /// </summary>
        Always = OnUpdate,
        OnStart,
        OnChange,
    }

    /// <summary>
    /// Game.Songs.Children and the forest minigame also declare an enum named Statuses, so code
    /// that imports more than one of these namespaces must qualify the name.
    /// </summary>
    public enum Statuses
    {
        Preparing,
        Tutorial,
        Playing,
        Exit,
        Completed,
        Skip,
    }
}  // namespace Game.Songs.Mother.Minigame
