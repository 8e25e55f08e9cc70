using System;
using System.Reflection;
using UnityEngine;

namespace Example {

    // What the stages hold against the player besides their waves: the traps, and the edges that
    // take what leaves the stage.
    public static partial class Scenes {
        public const float EdgeX = 15f;

        // A trap that fires every random wait between min and max (only from round 2 on when
        // fromSecondRound).
        public static Trap Trap(float minWait, float maxWait, bool fromSecondRound = false) {
            var condition = typeof(Trap).GetNestedType("ActivityCondition", BindingFlags.NonPublic);
            return new GameObject("Trap").AddComponent<Trap>().Set("_minWaitTime", minWait).Set("_maxWaitTime", maxWait)
                .Set("_activityCondition", Enum.ToObject(condition, fromSecondRound ? 1 : 0));
        }

        // Beyond each side, a DestroyObject that takes the enemies and thrown objects leaving the stage.
        static void Edges() {
            foreach (float x in new[] { -EdgeX, EdgeX }) {
                var edge = new GameObject("DestroyObject");
                Box(edge, new Vector2(x, 0f), new Vector2(1f, 20f), true);
                edge.AddComponent<DestroyObject>();
            }
        }
    }
}
