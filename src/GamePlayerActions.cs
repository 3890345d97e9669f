using System.Linq;
using InControl;
using UnityEngine;

/// <summary>The joypad's (and keyboard's) actions of the game, with the virtual cursor and its attraction points.</summary>
public class GamePlayerActions : PlayerActionSet
{
    public readonly PlayerAction Submit, Cancel, Start, Diary, CombineItems, MenuLeft, MenuRight, NextInteractible, PreviousInteractible;
    public readonly PlayerAction UpPad, DownPad, LeftPad, RightPad, Left, Right, Down, Up;

    /// <summary>The left stick (or the arrow keys) on two axes.</summary>
    public readonly PlayerTwoAxisAction Direction;

    /// <summary>The left stick's horizontal axis.</summary>
    public readonly PlayerOneAxisAction X;

    public readonly CursorController CursorController = new CursorController();

    public GamePlayerActions()
    {
        Submit = Create("Submit", InputControlType.Action1, Key.Return, Key.Space);
        Cancel = Create("Cancel", InputControlType.Action2, Key.Escape);
        CombineItems = Create("CombineItems", InputControlType.Action3);
        Diary = Create("Diary", InputControlType.Action4);
        Start = Create("Start", InputControlType.Start);
        MenuLeft = Create("MenuLeft", InputControlType.LeftBumper);
        MenuRight = Create("MenuRight", InputControlType.RightBumper);
        PreviousInteractible = Create("PreviousInteractible", InputControlType.LeftTrigger);
        NextInteractible = Create("NextInteractible", InputControlType.RightTrigger);
        UpPad = Create("UpPad", InputControlType.DPadUp);
        DownPad = Create("DownPad", InputControlType.DPadDown);
        LeftPad = Create("LeftPad", InputControlType.DPadLeft);
        RightPad = Create("RightPad", InputControlType.DPadRight);
        Left = Create("Left", InputControlType.LeftStickLeft, Key.LeftArrow);
        Right = Create("Right", InputControlType.LeftStickRight, Key.RightArrow);
        Down = Create("Down", InputControlType.LeftStickDown, Key.DownArrow);
        Up = Create("Up", InputControlType.LeftStickUp, Key.UpArrow);
        Direction = CreateTwoAxisPlayerAction(Left, Right, Down, Up);
        X = CreateOneAxisPlayerAction(Left, Right);
    }

    PlayerAction Create(string name, InputControlType control, params Key[] keys)
    {
        var action = CreatePlayerAction(name);
        action.AddDefaultBinding(control);
        foreach (var key in keys)
        {
            action.AddDefaultBinding(key);
        }
        return action;
    }

    /// <summary>The action of that name, or null.</summary>
    public PlayerAction GetAction(string name) => Actions.FirstOrDefault(a => a.Name == name);

    public PlayerAction GetAction(Game.UI.GamePlayerActions action) => GetAction(action.ToString());

    /// <summary>The joypad cursor is pulled to target's position plus offset when the stick rests near it.</summary>
    public void RegisterAttractionPoint(Transform target, Vector3 offset) => CursorController.Register(target, offset);

    public void UnregisterAttractionPoint(Transform target) => CursorController.Unregister(target);
}

namespace Game.UI
{
    /// <summary>An action of IControl.Actions, as a component picks it in the inspector.</summary>
    public enum GamePlayerActions
    {
        Submit,
        Cancel,
        Start,
        Diary,
        CombineItems,
        MenuLeft,
        MenuRight,
        NextInteractible,
        PreviousInteractible,
        UpPad,
        DownPad,
        LeftPad,
        RightPad
    }
}
