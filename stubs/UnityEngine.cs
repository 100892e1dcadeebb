// Stand-in for the Unity engine (UnityEngine): only the types and members that src/ calls, with
// the engine behaviour it relies on: Awake when a component wakes, Update on each frame step,
// OnDestroy when a destroyed object goes at the frame's end, and Instantiate copying an object's
// serialized data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    // Every live object, for FindObjectsOfTypeAll and the frame step.
    internal static readonly List<Object> s_live = new List<Object>();
    private static readonly List<Object> s_doomed = new List<Object>();
    private static readonly MethodInfo s_memberwiseClone =
        typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
    private bool m_destroyed;

    public Object()
    {
        s_live.Add(this);
    }

    public string name { get; set; }

    // A destroyed object equals null, as in the engine.
    public static bool operator ==(Object a, Object b)
    {
        bool aGone = a is null || a.m_destroyed;
        bool bGone = b is null || b.m_destroyed;
        return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);

    public override bool Equals(object other) => ReferenceEquals(this, other);

    public override int GetHashCode() => base.GetHashCode();

    public static T Instantiate<T>(T original, Transform parent) where T : Object
    {
        // Only a GameObject can be copied here: passing a component throws an invalid-cast error,
        // unlike Unity, which copies the component's object and returns the matching component.
        return (T)(Object)((GameObject)(Object)original).Copy(parent);
    }

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        GameObject copy = ((GameObject)(Object)original).Copy(null);
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return (T)(Object)copy;
    }

    // As in the engine, an object goes at the end of the frame.
    public static void Destroy(Object obj)
    {
        s_doomed.Add(obj);
    }

    internal static void EndFrame()
    {
        List<Object> doomed = s_doomed.ToList();
        s_doomed.Clear();
        doomed.ForEach(DestroyNow);
    }

    private static void DestroyNow(Object obj)
    {
        if (obj == null)
        {
            return;
        }

        if (obj is GameObject go)
        {
            foreach (Transform child in go.transform.m_children.ToList())
            {
                DestroyNow(child.gameObject);
            }

            go.m_components.ToList().ForEach(DestroyNow);
        }
        else if (obj is MonoBehaviour behaviour && behaviour.m_awake)
        {
            behaviour.Run("OnDestroy");
        }

        obj.m_destroyed = true;
        s_live.Remove(obj);
    }

    // There are no scenes to unload here.
    public static void DontDestroyOnLoad(Object target)
    {
    }

    // Serialized data is copied, not shared; references to other engine objects are kept.
    internal static object CopyData(object value, bool self = false)
    {
        if (value == null || value is string || value.GetType().IsValueType || (value is Object && !self))
        {
            return value;
        }

        if (value is Array array)
        {
            Array copyArray = (Array)array.Clone();
            for (int i = 0; i < copyArray.Length; i++)
            {
                copyArray.SetValue(CopyData(array.GetValue(i)), i);
            }

            return copyArray;
        }

        if (value is IList list)
        {
            IList copyList = (IList)Activator.CreateInstance(value.GetType());
            foreach (object item in list)
            {
                copyList.Add(CopyData(item));
            }

            return copyList;
        }

        object copy = s_memberwiseClone.Invoke(value, null);
        for (Type type = value.GetType(); type != null; type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                field.SetValue(copy, CopyData(field.GetValue(value)));
            }
        }

        if (copy is Object obj)
        {
            s_live.Add(obj);
        }

        return copy;
    }
}

public class GameObject : Object
{
    internal readonly List<Component> m_components = new List<Component>();
    private bool m_active = true;

    public GameObject(string name) : this(name, Type.EmptyTypes)
    {
    }

    // A copy, whose components Copy attaches.
    private GameObject()
    {
    }

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        // A RectTransform asked for becomes the object's transform.
        Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
        foreach (Type type in components.Where(t => t != typeof(RectTransform)))
        {
            AddComponent(type);
        }
    }

    public Transform transform => (Transform)m_components[0];

    public bool activeSelf => m_active;

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        Component component = (Component)Activator.CreateInstance(type);
        Attach(component);
        Wake();
        return component;
    }

    public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

    // Behaviours added while inactive wake when the object is first activated.
    public void SetActive(bool value)
    {
        m_active = value;
        Wake();
    }

    internal GameObject Copy(Transform parent)
    {
        GameObject copy = new GameObject { name = name + "(Clone)", m_active = m_active };
        foreach (Component component in m_components)
        {
            Component data = (Component)CopyData(component, true);
            if (data is MonoBehaviour behaviour)
            {
                behaviour.m_awake = false;
            }

            copy.Attach(data);
        }

        copy.transform.m_children.Clear();
        copy.transform.m_parent = null;
        copy.transform.SetParent(parent, true);
        foreach (Transform child in transform.m_children)
        {
            child.gameObject.Copy(copy.transform);
        }

        copy.Wake();
        return copy;
    }

    private void Attach(Component component)
    {
        component.m_gameObject = this;
        m_components.Add(component);
    }

    private void Wake()
    {
        foreach (MonoBehaviour behaviour in m_components.OfType<MonoBehaviour>().Where(b => m_active && !b.m_awake).ToList())
        {
            behaviour.m_awake = true;
            behaviour.Run("Awake");
        }
    }
}

public class Component : Object
{
    internal GameObject m_gameObject;

    public GameObject gameObject => m_gameObject;

    public Transform transform => m_gameObject.transform;

    public T GetComponent<T>() => m_gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component
{
    internal bool m_awake;

    // The engine calls its messages by name, private or not.
    internal void Run(string message)
    {
        GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
    }
}

public class ScriptableObject : Object
{
    /// <summary>
    /// No Awake is run on the new instance here, unlike Unity's CreateInstance.
    /// </summary>
    public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
}

public class Material : Object
{
}

public class Transform : Component
{
    internal readonly List<Transform> m_children = new List<Transform>();
    internal Transform m_parent;

    public Vector3 position { get; set; }

    public Quaternion rotation { get; set; }

    /// <summary>
    /// A plain value here, not tied to rotation; in Unity forward follows the rotation, and setting
    /// it turns the object.
    /// </summary>
    public Vector3 forward { get; set; } = new Vector3(0f, 0f, 1f);

    public Transform parent => m_parent;

    /// <summary>
    /// worldPositionStays is ignored and positions are not kept relative to the parent, so moving a
    /// parent leaves its children in place, unlike Unity.
    /// </summary>
    public void SetParent(Transform parent, bool worldPositionStays)
    {
        m_parent?.m_children.Remove(this);
        m_parent = parent;
        parent?.m_children.Add(this);
    }
}

public class RectTransform : Transform
{
    public Vector2 anchorMin { get; set; }

    public Vector2 anchorMax { get; set; }

    public Vector2 pivot { get; set; }

    public Vector2 sizeDelta { get; set; }

    public Vector2 anchoredPosition { get; set; }
}

public struct Vector2
{
    public float x;
    public float y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);

    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
}

public struct Vector3
{
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero => new Vector3(0f, 0f, 0f);

    /// <summary>
    /// Only an exact zero length gives zero here; Unity also gives zero for lengths up to a small
    /// epsilon.
    /// </summary>
    public void Normalize()
    {
        float length = MathF.Sqrt(x * x + y * y + z * z);
        this = length > 0f ? this * (1f / length) : zero;
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

    public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
}

public struct Quaternion
{
    public Vector3 eulerAngles { get; set; }

    public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
}

public struct Color
{
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }
}

public static class Random
{
    private static readonly System.Random s_random = new System.Random();

    public static float value => (float)s_random.NextDouble();

    public static float Range(float minInclusive, float maxInclusive) => minInclusive + value * (maxInclusive - minInclusive);

    public static Vector2 insideUnitCircle
    {
        get
        {
            float angle = Range(0f, 2f * MathF.PI);
            float radius = MathF.Sqrt(value);
            return new Vector2(MathF.Cos(angle) * radius, MathF.Sin(angle) * radius);
        }
    }
}

public static class Mathf
{
    public static float Max(float a, float b) => Math.Max(a, b);
}

public static class Time
{
    public static float time { get; internal set; }
}

public static class Resources
{
    public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.s_live.OfType<T>().ToArray();
}

// The engine's frame loop, which the host steps here: the objects destroyed in the last frame
// go, time moves on and each live, active, awake behaviour gets its Update.
public static class Frame
{
    public static void Step(float seconds)
    {
        Object.EndFrame();
        Time.time += seconds;
        foreach (MonoBehaviour behaviour in Object.s_live.OfType<MonoBehaviour>().ToList())
        {
            // Only the object's own active flag is checked, so a behaviour under an inactive
            // parent still updates here, unlike Unity; there is no enabled flag to check.
            if (behaviour != null && behaviour.m_awake && behaviour.gameObject.activeSelf)
            {
                behaviour.Run("Update");
            }
        }
    }
}
