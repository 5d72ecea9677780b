// Stand-in for the Unity engine, which the game supplies.
global using Vector3 = System.Numerics.Vector3;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public enum HideFlags { HideAndDontSave }

public class Object { public HideFlags hideFlags; public static void DontDestroyOnLoad(Object target) { } }

public class GameObject : Object
{
    public Transform transform;

    public GameObject(string name) => transform = AddComponent<Transform>();

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        Engine.live.Add(component);
        Engine.Send(component, "Awake");
        return component;
    }

    public T GetComponent<T>() where T : Component => Engine.live.OfType<T>().FirstOrDefault(c => c.gameObject == this);
}

public class Component : Object { public GameObject gameObject; public Transform transform => gameObject.transform; }

public class Transform : Component { public Vector3 position; public Transform parent; }
public class Behaviour : Component { public bool enabled = true; }
public class MonoBehaviour : Behaviour { }
public class Rigidbody : Component { public Vector3 velocity; public float drag; }
/// <summary>
/// This Move adds the motion with no collisions, while Unity's CharacterController stops at
/// colliders.
/// </summary>
public class CharacterController : Behaviour { public void Move(Vector3 motion) => transform.position += motion; }
public class LineRenderer : Behaviour { public float startWidth, endWidth; public int positionCount; public Vector3[] points; public void SetPositions(Vector3[] p) => points = p; }
/// <summary>
/// Here deltaTime is a constant, while in Unity it is the measured time of the last frame.
/// </summary>
public static class Time { public const float deltaTime = 0.02f, fixedDeltaTime = 0.02f; }

public static class Engine
{
    public static readonly List<Component> live = new();

    internal static void Send(Component component, string message) =>
        component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(component, null);

    public static void Frame()
    {
        foreach (var message in new[] { "FixedUpdate", "Update", "LateUpdate" })
            foreach (var component in live.ToArray()) Send(component, message);
        foreach (var body in live.OfType<Rigidbody>())
            body.transform.position += (body.velocity *= 1 - body.drag * Time.fixedDeltaTime) * Time.fixedDeltaTime;
    }
}
