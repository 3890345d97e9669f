/*
 * Lets scripted tutorial animations drive the eyes grid by name. "Toggle(x, y)" toggles the eye at
 * that cell, and "Block(x, y)" adds East and West to the light at that cell. Play tries Toggle
 * first and then Block; a name matching neither does nothing. While the component is enabled, a
 * MicrogameStart event resets the grid.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using MimeDex.EventSystem;
using Game.Utilities;
using Game.Utilities.StateX;
using UnityEngine;

namespace Game.Songs.Forest.Minigame
{
    public class EyesTutorialAnimator : MonoBehaviour, IPlayableAnimator
    {
        private readonly EyesService service = StateManager.Put<EyesService>();
        private GameEventBus.Subscription subscription;

        private void OnEnable()
        {
            subscription = GameEventBus.Subscribe(GameEventBus.EventNames.MicrogameStart);
            subscription.On<Params>(p =>
            {
                Cleanup();
            });
        }

        private void OnDisable()
        {
            // Dropping the subscription on disable keeps a hidden tutorial from resetting the
            // grid.
            subscription.Off();
        }

        void Cleanup()
        {
            service.Grid.Reset();
        }

        public void Play(string animationName)
        {
            if (ToggleAnimation(animationName)) return;
            if (BlockAnimation(animationName)) return ;
        }

        public bool ToggleAnimation(string animationName)
        {
            // The pattern is not anchored and accepts digits only. "Toggle(2, 3)" gives x 2 and y
            // 3 in the grid's own indices, not in the pointer's bottom-up y.
            var match = Regex.Match(animationName, @"Toggle\((\d+),\s*(\d+)\)");
            if (!match.Success) return false;
            var x = match.Groups[1].Value.ToInteger();
            var y = match.Groups[2].Value.ToInteger();
            service.Grid.Toggle(service.Grid[x, y] as GridEye);
            return true;
        }

        public bool BlockAnimation(string animationName)
        {
            var match = Regex.Match(animationName, @"Block\((\d+),\s*(\d+)\)");
            if (!match.Success) return false;
            var x = match.Groups[1].Value.ToInteger();
            var y = match.Groups[2].Value.ToInteger();
            var light = service.Grid.GetLightAt(x, y);
            if (light != null)
            {
                light.Direction.Add(Directions4.East);
                light.Direction.Add(Directions4.West);
            }

            // Returns true whenever the name matched, even if no light was at that cell.
            return true;
        }

        public IEnumerator PlayAndWait(string animationName)
        {
            Play(animationName);
            // Every effect is applied at once in Play, so the routine ends without waiting.
            yield break;
        }
    }
}
