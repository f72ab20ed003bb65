// Stand-in for the Unity engine (its 4.x API): the frame loop, which runs simulated time, and the
// coroutines. Scene itself is the stand-in's own, for the start and the tests.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// The scene and its frame loop. Each frame: Start for components that have not started (and
    /// for those that these Starts make), FixedUpdate, the physics step, Update, the coroutines
    /// that are due, OnGUI, then the Destroys that are due. Message methods are found by name,
    /// private ones too.
    /// </summary>
    public static class Scene
    {
        public const float step = 0.02f;
        internal static double now;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
        private static readonly List<Routine> routines = new List<Routine>();

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double due;
        }

        /// <summary>
        /// Empties the scene and sets the time, the contacts and the pointer back.
        /// </summary>
        public static void Clear()
        {
            objects.Clear();
            doomed.Clear();
            routines.Clear();
            Physics.contacts.Clear();
            GUI.clicked = GUI.pointerHeld = false;
            now = 0;
        }

        /// <summary>
        /// An object outside the scene, to Instantiate from: tag searches don't see it, and it and
        /// the children parented to it get no Awake, Start or updates.
        /// </summary>
        public static GameObject Prefab(string name)
        {
            GameObject prefab = new GameObject(name);
            prefab.asset = true;
            return prefab;
        }

        /// <summary>
        /// Advances the scene by that many simulated seconds; no real time passes.
        /// </summary>
        public static void Run(float seconds)
        {
            for (int frames = (int)System.Math.Round(seconds / step); frames > 0; frames--)
                Frame();
        }

        private static void Frame()
        {
            now += step;
            List<MonoBehaviour> fresh;
            while ((fresh = Behaviours().FindAll(b => !b.started)).Count > 0)
                foreach (MonoBehaviour b in fresh)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            SendAll("FixedUpdate");
            Physics.Step();
            SendAll("Update");
            foreach (Routine r in routines.ToArray())
                if (r.due <= now + 1e-4 && routines.Remove(r) && r.owner)
                    Resume(r.owner, r.body);
            SendAll("OnGUI");
            GUI.clicked = false;
            foreach (KeyValuePair<Object, double> d in doomed.ToArray())
                if (d.Value <= now + 1e-4)
                {
                    doomed.Remove(d);
                    if (d.Key is GameObject)
                        ((GameObject)d.Key).Remove();
                    else
                    {
                        ((Component)d.Key).gameObject.components.Remove((Component)d.Key);
                        d.Key.destroyed = true;
                    }
                }
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (!routine.MoveNext())
                return;
            WaitForSeconds wait = routine.Current as WaitForSeconds;
            routines.Add(new Routine { owner = owner, body = routine, due = now + (wait == null ? step : wait.seconds) });
        }

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> found = new List<MonoBehaviour>();
            foreach (GameObject o in objects.ToArray())
                if (o.inScene)
                    foreach (Component c in o.components)
                        if (c is MonoBehaviour)
                            found.Add((MonoBehaviour)c);
            return found;
        }

        private static void SendAll(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (b.started)
                    Send(b, message);
        }

        /// <summary>
        /// Calls the message method of a live script, if it has one.
        /// </summary>
        internal static void Send(Component target, string message, params object[] args)
        {
            if (!(target is MonoBehaviour) || !target || !target.gameObject.inScene)
                return;
            MethodInfo method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }
}
