/*
 * Wraps a DOTween Tween in Unity CustomYieldInstruction subclasses so a coroutine can yield until
 * the tween reaches a given state. Each class stores the tween when it is constructed, and Unity
 * polls keepWaiting every frame, resuming the coroutine once it returns false. Every check first
 * looks at t.active, so a tween that is no longer active always ends the wait and cannot block the
 * coroutine.
 */
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenCYInstruction
    {
        public class WaitForCompletion : CustomYieldInstruction
        {
            readonly Tween t;

            public WaitForCompletion(Tween tween)
            {
                t = tween;
            }

            public override bool keepWaiting
            {
                get
                {
                    // Ends once the tween reports completion, or as soon as it stops being active.
                    return t.active && !t.IsComplete();
                }
            }
        }

        public class WaitForRewind : CustomYieldInstruction
        {
            readonly Tween t;

            public WaitForRewind(Tween tween)
            {
                t = tween;
            }

            public override bool keepWaiting
            {
                get
                {
                    if (!t.active)
                        return false;
                    // Keeps waiting while the tween has never played, or while position times
                    // completed loops plus one is above zero. At position 0 that product is 0, so
                    // the wait ends.
                    return !t.playedOnce || t.position * (t.CompletedLoops() + 1) > 0;
                }
            }
        }

        public class WaitForKill : CustomYieldInstruction
        {
            readonly Tween t;

            public WaitForKill(Tween tween)
            {
                t = tween;
            }

            public override bool keepWaiting
            {
                get
                {
                    return t.active;
                }
            }
        }

        public class WaitForElapsedLoops : CustomYieldInstruction
        {
            readonly Tween t;
            readonly int elapsedLoops;

            public WaitForElapsedLoops(Tween tween, int elapsedLoops)
            {
                t = tween;
                this.elapsedLoops = elapsedLoops;
            }

            public override bool keepWaiting
            {
                get
                {
                    // Resumes once CompletedLoops reaches elapsedLoops. An elapsedLoops of 0 or
                    // less ends the wait on the first check.
                    return t.active && t.CompletedLoops() < elapsedLoops;
                }
            }
        }

        public class WaitForPosition : CustomYieldInstruction
        {
            readonly Tween t;
            readonly float position;

            public WaitForPosition(Tween tween, float position)
            {
                t = tween;
                this.position = position;
            }

            public override bool keepWaiting
            {
                get
                {
                    // Compares position scaled by completed loops plus one against the target. For
                    // example, position 0.5 after two completed loops gives 0.5 * 3 = 1.5.
                    return t.active && t.position * (t.CompletedLoops() + 1) < position;
                }
            }
        }

        public class WaitForStart : CustomYieldInstruction
        {
            readonly Tween t;

            public WaitForStart(Tween tween)
            {
                t = tween;
            }

            public override bool keepWaiting
            {
                get
                {
                    // Ends once the tween reports playedOnce, or when it stops being active.
                    return t.active && !t.playedOnce;
                }
            }
        }
    }
}
