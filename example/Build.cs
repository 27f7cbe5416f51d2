using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Small makers for what Unity's scene and prefab files hold: scene objects, prefab parts and UI.
/// </summary>
static class Build
{
    /// <summary>A scene object; while a scene is being built its Awake waits until the build is done.</summary>
    public static GameObject Make(string name, Transform parent, params Type[] types)
    {
        var go = new GameObject(name, types);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject Make(string name, Transform parent, Vector3 localPos, params Type[] types)
    {
        var go = Make(name, parent, types);
        go.transform.localPosition = localPos;
        return go;
    }

    /// <summary>An empty marker transform with a pose in the world.</summary>
    public static Transform Point(string name, Transform parent, Vector3 pos, Vector3 euler)
    {
        var t = Make(name, parent).transform;
        t.position = pos;
        t.rotation = Quaternion.Euler(euler);
        return t;
    }

    /// <summary>A part of a prefab: an asset from the start, so nothing of it wakes or runs.</summary>
    public static GameObject Part(string name, GameObject parent, Vector3 localPos, params Type[] types)
    {
        var go = EngineHost.Prefab(name, types);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPos;
        return go;
    }

    public static T Get<T>(this GameObject go) where T : Component => go.GetComponent<T>();

    public static GameObject Inactive(this GameObject go) { go.SetActive(false); return go; }

    public static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
    {
        var box = go.GetComponent<BoxCollider>() ?? go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    public static Material Mat(string name, Color color) => new Material { name = name, color = color };
    public static Sprite Icon(string name) => new Sprite { name = name };
    public static AudioClip Clip(string name) => new AudioClip { name = name };

    // ---- UI: objects with a RectTransform ----

    static Type[] Ui(Type[] types) => new[] { typeof(RectTransform) }.Concat(types).ToArray();

    public static GameObject Panel(string name, Transform parent, bool active = true)
    {
        var go = Make(name, parent, Ui(new[] { typeof(Image) }));
        go.SetActive(active);
        return go;
    }

    public static GameObject UiObject(string name, Transform parent, params Type[] types) => Make(name, parent, Ui(types));

    public static Text Label(string name, Transform parent, string text)
    {
        var t = Make(name, parent, Ui(new[] { typeof(Text) })).GetComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>A button with its label in a child named "Text", as Unity's UI menu makes it.</summary>
    public static Button Button(string name, Transform parent, string label, UnityAction onClick = null)
    {
        var b = Make(name, parent, Ui(new[] { typeof(Image), typeof(Button) })).GetComponent<Button>();
        Label("Text", b.transform, label);
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    /// <summary>
    /// A pop-up (a RectTransform with its Text as child 0, hidden and scaled to nothing) with the
    /// markers and buttons of its slide-in panel.
    /// </summary>
    public static PopUpInfo PopUp(string name, Transform parent, string text, GameObject movingPanel = null)
    {
        var popUp = UiObject(name, parent, typeof(Image));
        Label("Text", popUp.transform, text);
        popUp.transform.localScale = Vector3.zero;
        popUp.SetActive(false);
        var panel = movingPanel ?? Panel(name + "Panel", parent);
        return new PopUpInfo
        {
            PopUp = popUp,
            Text = text,
            Out = Make(name + "Out", parent, new Vector3(-900, 0, 0), typeof(RectTransform)),
            In = Make(name + "In", parent, new Vector3(0, 0, 0), typeof(RectTransform)),
            MovingPanel = panel,
            InButton = Button(name + "InButton", parent, ">").gameObject,
            OutButton = Button(name + "OutButton", parent, "<").gameObject,
        };
    }
}
