// Stand-in for the Unity engine (its 4.x API): bodies that move by their velocity, and sphere
// contacts that send the collision and trigger messages. No physics engine beyond that.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;

        /// <summary>
        /// Stops the body.
        /// </summary>
        public void Sleep()
        {
            velocity = new Vector3();
        }
    }

    /// <summary>
    /// A sphere of the given radius around its object's position.
    /// </summary>
    public class Collider : Component
    {
        public float radius = 0.5f;
        public bool isTrigger;

        /// <summary>
        /// The Rigidbody on this object or its nearest parent that has one, or null.
        /// </summary>
        internal Rigidbody body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.rigidbody != null)
                        return t.rigidbody;
                return null;
            }
        }
    }

    public class Collision
    {
        public Vector3 relativeVelocity;
        public GameObject gameObject;
    }

    internal static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// Moves every body by its velocity, then finds the colliders that touch: centres closer
        /// than the radii added, on two different bodies or one body and a static collider. New
        /// and ended contacts send OnCollisionEnter/Exit, or OnTrigger* where either is a trigger,
        /// to the scripts of both objects; collisions go first.
        /// </summary>
        internal static void Step()
        {
            List<Collider> colliders = new List<Collider>();
            foreach (GameObject o in Scene.objects.ToArray())
                if (o.inScene)
                {
                    if (o.rigidbody != null)
                        o.transform.position += o.rigidbody.velocity * Time.deltaTime;
                    colliders.AddRange(o.components.FindAll(c => c is Collider).ConvertAll(c => (Collider)c));
                }

            List<Rigidbody> bodies = colliders.ConvertAll(c => c.body);
            HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (bodies[i] != bodies[j]
                        && Vector3.Distance(a.transform.position, b.transform.position) < a.radius + b.radius)
                        touching.Add((a, b));
                }

            List<(Collider, Collider)> began = new List<(Collider, Collider)>(touching);
            began.RemoveAll(contacts.Contains);
            List<(Collider, Collider)> ended = new List<(Collider, Collider)>(contacts);
            ended.RemoveAll(p => touching.Contains(p) || !p.Item1 || !p.Item2);
            contacts.Clear();
            contacts.UnionWith(touching);

            foreach (bool triggers in new[] { false, true })
            {
                Tell(began, triggers, "Enter");
                Tell(ended, triggers, "Exit");
            }
        }

        private static void Tell(List<(Collider, Collider)> pairs, bool triggers, string phase)
        {
            foreach ((Collider, Collider) p in pairs)
                if ((p.Item1.isTrigger || p.Item2.isTrigger) == triggers)
                {
                    Tell(p.Item1, p.Item2, triggers, phase);
                    Tell(p.Item2, p.Item1, triggers, phase);
                }
        }

        private static void Tell(Collider self, Collider other, bool trigger, string phase)
        {
            object about = trigger ? (object)other : new Collision
            {
                relativeVelocity = Velocity(other) - Velocity(self),
                gameObject = other.gameObject
            };
            foreach (Component script in self.gameObject.components.ToArray())
                Scene.Send(script, (trigger ? "OnTrigger" : "OnCollision") + phase, about);
        }

        private static Vector3 Velocity(Collider collider)
        {
            return collider.body == null ? new Vector3() : collider.body.velocity;
        }
    }
}
