// Stands in for the Unity engine's scene objects, messages, coroutines, time and log
// (UnityEngine): a plain engine, enough for the scripts to run as they would in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public class Object
    {
        public static T FindObjectOfType<T>() where T : Object => Host.Components<T>().FirstOrDefault();
        public static T FindAnyObjectByType<T>() where T : Object => Host.Components<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Host.objects.Add(this);
        }

        public string name { get; }
        public Transform transform { get; }
        public int layer { get; set; }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        // No parents here, so the world scale is the local one.
        public Vector3 lossyScale => localScale;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(point, localScale);
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            // As in Unity, the body runs up to its first yield before the caller gets the handle.
            if (routine.MoveNext())
            {
                Host.coroutines.Add(coroutine);
            }
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            Host.coroutines.Remove(coroutine);
        }
    }

    public sealed class Coroutine
    {
        internal readonly IEnumerator routine;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }
    }

    public sealed class WaitForFixedUpdate
    {
    }

    public class AsyncOperation
    {
        // Set by the thread that completes the operation, read by the frame loop.
        internal volatile bool done;

        public bool isDone => done;
    }

    public static class Time
    {
        // A player's pace: the target frame rate, or a 60 Hz display's under VSync or with no target.
        public static float deltaTime => QualitySettings.vSyncCount > 0 || Application.targetFrameRate <= 0 ? 1f / 60f : 1f / Application.targetFrameRate;
    }

    public static class Application
    {
        public static bool isPlaying { get; internal set; }
        public static int targetFrameRate { get; set; } = -1;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message, Object context = null) => Console.WriteLine(message);
        public static void LogWarning(object message, Object context = null) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message, Object context = null) => Console.WriteLine("Error: " + message);
    }
}
