// Stands in for the Unity engine's player and editor (UnityEngine): the host's part, which loads
// the scene, plays it and steps it frame by frame.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Host
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // The scene: the objects created since it was last cleared, in creation order.
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal static IEnumerable<T> Components<T>() => objects.SelectMany(gameObject => gameObject.components).OfType<T>();

        /// <summary>
        /// Sets a serialized field by name, as a scene file or the Inspector does.
        /// </summary>
        public static void SetField(Component component, string field, object value)
        {
            component.GetType().GetField(field, Members).SetValue(component, value);
            Send(component, "OnValidate");
        }

        /// <summary>
        /// Selects an object in the editor.
        /// </summary>
        public static void Select(GameObject gameObject)
        {
            gameObject.components.ForEach(component => Send(component, "OnDrawGizmosSelected"));
        }

        public static void Play()
        {
            Application.isPlaying = true;
            List<Component> components = Components<Component>().ToList();
            components.ForEach(component => Send(component, "Awake"));
            components.ForEach(component => Send(component, "Start"));
        }

        /// <summary>
        /// One frame: the physics step, then the coroutines that wait resume; the frame lasts
        /// Time.deltaTime in real time.
        /// </summary>
        public static void Step()
        {
            Stopwatch frame = Stopwatch.StartNew();
            foreach (Rigidbody body in Components<Rigidbody>())
            {
                if (!body.isKinematic)
                {
                    body.position += body.linearVelocity * Time.deltaTime;
                }
            }
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutines.Contains(coroutine)
                    && coroutine.routine.Current is not AsyncOperation { isDone: false }
                    && !coroutine.routine.MoveNext())
                {
                    coroutines.Remove(coroutine);
                }
            }
            TimeSpan rest = TimeSpan.FromSeconds(Time.deltaTime) - frame.Elapsed;
            if (rest > TimeSpan.Zero)
            {
                Thread.Sleep(rest);
            }
        }

        public static void Clear()
        {
            objects.Clear();
            coroutines.Clear();
            Application.isPlaying = false;
        }

        private static void Send(Component component, string message)
        {
            component.GetType().GetMethod(message, Members, Type.EmptyTypes)?.Invoke(component, null);
        }
    }
}
