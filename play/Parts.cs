/*
 * Builds level content in code: named objects placed under parents, components added to them,
 * private inspector fields set by reflection, and placeholder assets such as unfilled clips,
 * shader-only materials and vertex-less meshes. Block, Label and Picture build on Obj and Rect, so
 * every object is parented the same way.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What a scene file would hold: objects, components and inspector values, and blank placeholders
/// for the art (clips, materials, meshes).
/// </summary>
public static class Parts
{
    public static GameObject Obj(string name, Transform parent = null, Vector3 position = default(Vector3))
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the local values, so the position set next is relative to the
        // parent; a null parent leaves the object at the root.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    public static T Add<T>(string name, Transform parent = null, Vector3 position = default(Vector3)) where T : Component
    {
        return Obj(name, parent, position).AddComponent<T>();
    }

    /// <summary>Sets an inspector value that the class keeps private ([SerializeField]).</summary>
    public static void Set(object target, string field, object value)
    {
        // Searches the runtime type only, so a private field declared in a base class is not
        // found; a name with no match makes GetField return null and SetValue throw.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    public static AudioClip Clip(string name, float seconds = 1)
    {
        // Mono at 44100 Hz, so the length in seconds equals seconds: 10 seconds gives 441000
        // samples. The sample data is never filled.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    public static Material Mat(string name)
    {
        return new Material(Shader.Find(name));
    }

    public static Mesh Mesh(Vector3 size)
    {
        // No vertices are set; only the bounds, centred on the origin with the given size,
        // describe the box, and Block sizes its collider to match.
        return new Mesh { name = "box", bounds = new Bounds(Vector3.zero, size) };
    }

    /// <summary>A visible box with a collider of its size.</summary>
    public static GameObject Block(string name, Transform parent, Vector3 position, Vector3 size)
    {
        GameObject go = Obj(name, parent, position);
        go.AddComponent<MeshFilter>().sharedMesh = Mesh(size);
        go.AddComponent<MeshRenderer>().sharedMaterial = Mat("Standard");
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    /// <summary>A UI element.</summary>
    public static RectTransform Rect(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return (RectTransform)go.transform;
    }

    public static Text Label(string name, Transform parent, string text, bool active = true)
    {
        Text label = Rect(name, parent, active).gameObject.AddComponent<Text>();
        label.text = text;
        return label;
    }

    public static Image Picture(string name, Transform parent, Color color, bool active = true)
    {
        Image image = Rect(name, parent, active).gameObject.AddComponent<Image>();
        image.color = color;
        return image;
    }

    public static GameObject Prefab(string name, Action<GameObject> build)
    {
        return GameObject.MakePrefab(name, build);
    }
}
