// Stand-in for the messages Unity's 2D physics sends (engine, not rebuilt): OnTriggerEnter2D/Stay2D/Exit2D after each fixed step
// for overlapping pairs where one collider is a trigger and one has a Rigidbody2D, OnParticleCollision for the particles that hit a
// collider in the step, and OnMouseDown to the collider under the mouse.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        static Dictionary<(int, int), (Collider2D, Collider2D)> touching = new Dictionary<(int, int), (Collider2D, Collider2D)>();

        static partial void OnFixedStep()
        {
            var colliders = Physics2D.Colliders(Physics2D.AllLayers, true).Where(c => c.attachedRigidbody == null || c.attachedRigidbody.simulated).ToArray();
            var shapes = colliders.Select(c => c.WorldShape()).ToArray();
            var boxes = shapes.Select(s => s.Box).ToArray();
            var now = new Dictionary<(int, int), (Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((a.isTrigger || b.isTrigger) && (ra != null || rb != null) && ra != rb && !Physics2D.GetIgnoreCollision(a, b)
                        && BoxesMeet(boxes[i], boxes[j]) && shapes[i].Overlaps(shapes[j]))
                    {
                        now[(a.GetInstanceID(), b.GetInstanceID())] = (a, b);
                    }
                }
            }
            var before = touching;
            touching = now;
            foreach (var pair in now)
            {
                SendPair(pair.Value, before.ContainsKey(pair.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            }
            foreach (var pair in before.Where(p => !now.ContainsKey(p.Key)))
            {
                SendPair(pair.Value, "OnTriggerExit2D");
            }
            foreach (var particles in Object.FindObjectsOfType<ParticleSystem>())
            {
                particles.Collide(Time.fixedDeltaTime);
            }
        }

        static bool BoxesMeet(Bounds a, Bounds b)
            => a.min.x <= b.max.x + 1e-5f && b.min.x <= a.max.x + 1e-5f && a.min.y <= b.max.y + 1e-5f && b.min.y <= a.max.y + 1e-5f;

        static void SendPair((Collider2D a, Collider2D b) pair, string message)
        {
            SendCollider(pair.a, pair.b, message);
            SendCollider(pair.b, pair.a, message);
        }

        /// <summary>Sends a trigger message to the scripts (enabled or not) on the collider's object and on its rigidbody's object.</summary>
        static void SendCollider(Collider2D self, Collider2D other, string message)
        {
            if (self.destroyed || !self.gameObject.activeInHierarchy)
            {
                return;
            }
            var body = self.attachedRigidbody;
            var targets = body != null && body.gameObject != self.gameObject ? new[] { self.gameObject, body.gameObject } : new[] { self.gameObject };
            foreach (var mb in targets.SelectMany(g => g.GetComponents<MonoBehaviour>()))
            {
                var method = FindMessage(mb.GetType(), message, other);
                if (method != null && mb.awakened && !mb.destroyed)
                {
                    Call(mb, method, method.GetParameters().Length == 0 ? null : new object[] { other });
                }
            }
        }

        /// <summary>OnMouseDown goes to the topmost collider under the mouse (a ray from the main camera) when button 0 goes down.</summary>
        static partial void OnInputEvents()
        {
            var cam = Camera.main;
            if (cam == null || !Input.GetMouseButtonDown(0))
            {
                return;
            }
            var hit = Physics2D.GetRayIntersection(cam.ScreenPointToRay(Input.mousePosition), float.PositiveInfinity, Physics2D.DefaultRaycastLayers);
            if (hit)
            {
                hit.collider.gameObject.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
