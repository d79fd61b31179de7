// Host (the engine's part): small helpers that build scene objects in code the way the engine loads
// them from a scene file, with blank placeholder sprites and clips.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds scene objects in code. Go creates, parents and places a GameObject. Add attaches a
/// component and, through FillSerialized, gives its empty serialized fields the empty values a
/// loaded scene would. Text, Image, Button and Popup combine these into UI pieces, while Prefabs
/// and Points make an inactive template holder and numbered position markers.
/// </summary>
internal static class SceneKit
{
    internal static GameObject Go(string name, Transform parent = null, bool active = true, int layer = 0)
    {
        var go = new GameObject(name);
        // Passing false keeps the new object's local values, so it starts at its parent's origin
        // instead of keeping a world place.
        if (parent != null)
            go.transform.SetParent(parent, false);
        go.layer = layer;
        go.SetActive(active);
        return go;
    }

    internal static GameObject Go(string name, Vector3 position, Transform parent = null, int layer = 0)
    {
        var go = Go(name, parent, true, layer);
        // This is set after Go has parented the object, so position is a world place, not one
        // relative to the parent.
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// Adds a component with what a scene file gives it: no serialized list, array, string or
    /// serializable class is left null.
    /// </summary>
    internal static T Add<T>(this GameObject go) where T : Component
    {
        var component = go.AddComponent<T>();
        FillSerialized(component);
        return component;
    }

    internal static void FillSerialized(object target)
    {
        // Walks from the concrete type up through its bases and stops before MonoBehaviour, so
        // engine base fields are left alone; DeclaredOnly keeps each level's fields from being
        // visited twice.
        for (var type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
        {
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only public fields or fields marked SerializeField are filled, and a value
                // already set, such as one from a field initializer, is kept.
                if ((!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || field.GetValue(target) != null)
                    continue;
                var ft = field.FieldType;
                if (ft == typeof(string))
                    field.SetValue(target, "");
                else if (ft.IsArray)
                    field.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                else if (typeof(IList).IsAssignableFrom(ft) && ft.IsGenericType)
                    field.SetValue(target, Activator.CreateInstance(ft));
                else if (ft.IsClass && ft.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                {
                    var value = Activator.CreateInstance(ft);
                    FillSerialized(value);
                    field.SetValue(target, value);
                }
            }
        }
    }

    internal static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        var t = Go(name, parent).Add<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    internal static Image Image(string name, Transform parent, bool active = true)
    {
        var image = Go(name, parent, active).Add<Image>();
        image.sprite = Sprite(name);
        return image;
    }

    internal static Button Button(string name, Transform parent, Action onClick, string label = null)
    {
        var go = Go(name, parent);
        go.Add<Image>();
        var button = go.Add<Button>();
        if (onClick != null)
            button.onClick.AddListener(() => onClick());
        if (label != null)
            Text(name + "Label", go.transform, label);
        return button;
    }

    /// <summary>
    /// A popup: an inactive panel with a title text.
    /// </summary>
    internal static GameObject Popup(string name, Transform parent, string title)
    {
        var go = Go(name, parent, false);
        go.Add<Image>();
        Text(name + "Title", go.transform, title);
        return go;
    }

    internal static Sprite Sprite(string name) => new Sprite { name = name };

    internal static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>
    /// The prefabs' holder: an inactive object, so its templates never get Awake.
    /// </summary>
    internal static Transform Prefabs() => Go("Prefabs", null, false).transform;

    /// <summary>
    /// Names count from zero: Points("Spawn", p, a, b) makes Spawn0 at a and Spawn1 at b, both
    /// under p.
    /// </summary>
    internal static Transform[] Points(string name, Transform parent, params Vector3[] positions) =>
        positions.Select((p, i) => Go(name + i, p, parent).transform).ToArray();
}
