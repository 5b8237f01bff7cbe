/*
 * Custom yield instructions that pause a Unity coroutine until a tween reaches a given state:
 * completion, rewind, kill, a loop count, a position or its first play. Each one keeps its tween
 * and recomputes keepWaiting every frame. Every one of them stops waiting once the tween is no
 * longer active, so a killed tween never blocks the coroutine.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenCYInstruction
    {
        #region Additional YieldInstructions

        public class WaitForCompletion : CustomYieldInstruction
        {
            readonly Tween t;
            public WaitForCompletion(Tween tween) { t = tween; }

            public override bool keepWaiting => t.active && !t.IsComplete();
        }

        public class WaitForRewind : CustomYieldInstruction
        {
            readonly Tween t;
            public WaitForRewind(Tween tween) { t = tween; }

            /// <summary>
            /// Position times (completed loops plus one) is zero only at the very start of the
            /// first loop. Waiting therefore lasts until the tween has played and returned there.
            /// </summary>
            public override bool keepWaiting => t.active && (!t.playedOnce || t.position * (t.CompletedLoops() + 1) > 0);
        }

        public class WaitForKill : CustomYieldInstruction
        {
            readonly Tween t;

            public WaitForKill(Tween tween)
            {
                t = tween;
            }

            public override bool keepWaiting => t.active;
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

            public override bool keepWaiting => t.active && t.CompletedLoops() < elapsedLoops;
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

            /// <summary>
            /// The position is scaled by completed loops plus one. For example, position 0.5 after
            /// one completed loop gives 1.0, so a target of 0.8 stops waiting.
            /// </summary>
            public override bool keepWaiting => t.active && t.position * (t.CompletedLoops() + 1) < position;
        }

        public class WaitForStart : CustomYieldInstruction
        {
            readonly Tween t;
            public WaitForStart(Tween tween) { t = tween; }

            public override bool keepWaiting => t.active && !t.playedOnce;
        }

        #endregion
    }
}
