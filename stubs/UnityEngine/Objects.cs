// Stand-in for the Unity engine's scene objects, logging and frame time: only the members that the
// project and its example host call. Nothing here renders; a host drives the frames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public class Object
  {
    public string name { get; set; }
  }

  public class GameObject : Object
  {
    readonly List<Component> m_Components = new List<Component>();

    public Transform transform { get; }

    public GameObject(string name)
    {
      this.name = name;
      transform = AddComponent<Transform>();
    }

    public T AddComponent<T>() where T : Component, new()
    {
      var component = new T { gameObject = this, name = name };
      m_Components.Add(component);
      return component;
    }

    /// <summary>
    /// The first component of type T, or null.
    /// </summary>
    public T GetComponent<T>() where T : class
    {
      foreach (var component in m_Components)
      {
        if (component is T found)
          return found;
      }
      return null;
    }
  }

  public class Component : Object
  {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
  }

  public class MonoBehaviour : Component
  {
  }

  public class Collider : Component
  {
  }

  public enum Space
  {
    World
  }

  /// <summary>
  /// Scene objects here have no parents, so the local values are the world values.
  /// </summary>
  public class Transform : Component
  {
    public Vector3 position { get; set; }
    public Quaternion rotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
    public Vector3 localPosition { get => position; set => position = value; }
    public Quaternion localRotation { get => rotation; set => rotation = value; }

    /// <summary>
    /// Turns the object by angle degrees about a world axis through its own position.
    /// </summary>
    public void Rotate(Vector3 axis, float angle, Space relativeTo)
    {
      rotation = Quaternion.AngleAxis(angle, axis) * rotation;
    }

    /// <summary>
    /// Turns the object by angle degrees about a world axis through point, moving it as well.
    /// </summary>
    public void RotateAround(Vector3 point, Vector3 axis, float angle)
    {
      var turn = Quaternion.AngleAxis(angle, axis);
      position = point + turn * (position - point);
      rotation = turn * rotation;
    }
  }

  /// <summary>
  /// Log lines go to standard output, errors to standard error, as they happen.
  /// </summary>
  public static class Debug
  {
    public static void Log(object message) => Console.Out.WriteLine(message);
    public static void LogError(object message) => Console.Error.WriteLine(message);
  }

  public static class Time
  {
    /// <summary>
    /// Seconds the current frame lasts; set by whoever runs the frames.
    /// </summary>
    public static float deltaTime { get; set; }
  }
}
