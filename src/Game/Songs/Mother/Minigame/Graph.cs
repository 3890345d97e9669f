/*
 * Directed graph in which each node has at most one parent, kept in two dictionaries: forwards
 * maps a node to its set of children and backwards maps a child to its parent. Link refuses a
 * child that already has a parent. The queries walk these maps recursively to collect a node's
 * children, all its descendants or its chain of ancestors.
 */
using System.Collections.Generic;
using System.Linq;

namespace Game.Songs.Mother.Minigame
{
    public class Graph<T>
    {
        private readonly Dictionary<T, HashSet<T>> forwards = new Dictionary<T, HashSet<T>>();
        private readonly Dictionary<T, T> backwards = new Dictionary<T, T>();

        public bool Link(T a, T b)
        {
            // Returning false here is what keeps the one-parent rule.
            if (backwards.ContainsKey(b))
            {
                return false;
            }

            SetForward(a, b);
            backwards.Add(b, a);

            return true;
        }

        public bool Unlink(T a, T b)
        {
            RemoveForward(a, b);
            // The result reports whether b had a recorded parent.
            return backwards.Remove(b);
        }

        public IEnumerable<T> Children(T parent)
        {
            if (!forwards.ContainsKey(parent))
            {
                // An unknown parent yields a fresh empty set rather than null.
                return new HashSet<T>();
            }

            // Returns the live set, so later Link and Unlink calls show up in it.
            return forwards[parent];
        }

        public IEnumerable<T> Descendants(T parent)
        {
            var descendants = new HashSet<T>();
            ComputeDescendants(parent, descendants);
            return descendants;
        }

        public IEnumerable<T> Ancestors(T item)
        {
            var ancestors = new HashSet<T>();
            ComputeAncestors(item, ancestors);
            return ancestors;
        }

        private void SetForward(T a, T b)
        {
            if (!forwards.ContainsKey(a))
            {
                forwards[a] = new HashSet<T>();
            }

            forwards[a].Add(b);
        }

        private void RemoveForward(T a, T b)
        {
            if (!forwards.ContainsKey(a))
            {
                return;
            }

            forwards[a].Remove(b);
        }

        private void ComputeDescendants(T item, HashSet<T> result)
        {
            // result.Add doubles as the visited check, so a node already collected is filtered out
            // and cycles end the recursion; All only forces the lazy query to run, since its
            // lambda always returns true.
            this.Children(item)
                .Where(e => result.Add(e))
                .All(e =>
                {
                    ComputeDescendants(e, result);
                    return true;
                });
        }

        private void ComputeAncestors(T item, HashSet<T> result)
        {
            if (!backwards.ContainsKey(item))
            {
                return;
            }

            var parent = backwards[item];
            // Stops when a parent is already in the set, so a cycle of parents ends the walk.
            if (result.Add(parent))
            {
                ComputeAncestors(parent, result);
            }
        }
    }
}
