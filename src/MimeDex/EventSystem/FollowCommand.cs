using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace MimeDex.EventSystem
{
    /// <summary>
    /// follow: the subject binding walks after the target binding (speed, stopping at distance), or to the attraction point while
    /// one is set, until a later follow of the same subject (without target: stop following).
    /// </summary>
    public class FollowCommand : ICommand
    {
        /// <summary>Where followers go instead of their target; set by the AttractionPoint zone the player is in.</summary>
        public static Vector3? AttractionPoint;

        static readonly Dictionary<GameObject, object> following = new Dictionary<GameObject, object>();

        public string Name => "follow";

        public YieldInstruction Evaluate(XmlNode node, ICommandEvaluator evaluator, ITranslatable translatable)
        {
            var follower = evaluator.GetBinding<GameObject>(node.Attributes["subject"].Value);
            var target = node.Attributes["target"] != null ? evaluator.GetBinding<GameObject>(node.Attributes["target"].Value) : null;
            if (follower == null)
            {
                return null;
            }
            var token = new object();
            following[follower] = token;
            if (target != null)
            {
                var speed = (node.Attributes["speed"]?.Value ?? "2").ToFloat(false);
                var distance = (node.Attributes["distance"]?.Value ?? "1").ToFloat(false);
                evaluator.StartCoroutine(Follow(follower, target, token, speed, distance));
            }
            return null;
        }

        static IEnumerator Follow(GameObject follower, GameObject target, object token, float speed, float distance)
        {
            while (follower != null && target != null && following.TryGetValue(follower, out var current) && current == token)
            {
                var position = follower.transform.position;
                var goal = AttractionPoint ?? target.transform.position;
                goal.z = position.z;
                if ((goal - position).magnitude > (AttractionPoint.HasValue ? 0 : distance))
                {
                    follower.transform.position = Vector3.MoveTowards(position, goal, speed * Time.deltaTime);
                }
                yield return null;
            }
        }
    }
}
