// The scene that Unity would load, built by convention, and the commands that stand in for a
// user's taps: "click PATH" and "show PATH".
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using OracleMain;
using OracleUtility;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scene
{
    static readonly Type[] componentTypes =
    {
        typeof(Main), typeof(Utils), typeof(Dataset.Anime.Anime), typeof(Dataset.Apps.Apps), typeof(Dataset.Blog.Blog),
        typeof(Dataset.Books.Books), typeof(Dataset.Movies.Movies), typeof(Dataset.News.News), typeof(Dataset.Products.Products),
    };

    /// <summary>
    /// One root object per component, named after it. Each screen with favourites gets the
    /// buttons Save, Saved and Clear, and Main a Back button that closes the saved view.
    /// </summary>
    public static List<GameObject> Build()
    {
        var components = componentTypes.ToDictionary(type => type, type => new GameObject(type.Name).AddComponent(type));
        var main = (Main)components[typeof(Main)];
        foreach (Component component in components.Values)
        {
            Fill(component, components);
            if (component.GetType().GetMethod("SaveItemButton") != null)
            {
                AddButton(component.transform, "Save", Listener(component, "SaveItemButton"));
                UnityAction showSaved = Listener(component, "ShowSaved");
                AddButton(component.transform, "Saved", () => { main.SetSaveOpen(true); showSaved(); });
                AddButton(component.transform, "Clear", Listener(component, "ClearItems"));
            }
        }
        AddButton(main.transform, "Back", () => main.SetSaveOpen(false));
        return components.Values.Select(component => component.gameObject).ToList();
    }

    /// <summary>
    /// Gives each serialized field a child named after it (an array field one child per element),
    /// or the scene's Main or Utils; dataPrefab is an inactive tile template.
    /// </summary>
    static void Fill(Component component, Dictionary<Type, Component> components)
    {
        foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
            {
                continue;
            }
            if (components.TryGetValue(field.FieldType, out Component shared))
            {
                field.SetValue(component, shared);
            }
            else if (field.FieldType == typeof(GameObject[]))
            {
                var array = (GameObject[])field.GetValue(component);
                Transform holder = ((GameObject)AddChild(component.transform, field.Name, typeof(GameObject))).transform;
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = (GameObject)AddChild(holder, i.ToString(), typeof(GameObject));
                }
            }
            else if (field.Name == "dataPrefab")
            {
                field.SetValue(component, AddTile(component, components));
            }
            else if (field.FieldType == typeof(GameObject) || field.FieldType.IsSubclassOf(typeof(Component)))
            {
                field.SetValue(component, AddChild(component.transform, field.Name, field.FieldType));
            }
        }
    }

    static object AddChild(Transform parent, string name, Type type)
    {
        var obj = new GameObject(name);
        obj.transform.parent = parent;
        if (type == typeof(GameObject))
        {
            return obj;
        }
        if (type == typeof(Button))
        {
            obj.AddComponent(typeof(Image));
        }
        return obj.AddComponent(type);
    }

    // The screen's tile component is named after the screen; its tag is the one the screen
    // passes to RandomizeList.
    static GameObject AddTile(Component screen, Dictionary<Type, Component> components)
    {
        Type tileType = screen.GetType().Assembly.GetType(screen.GetType().FullName + "Prefab");
        var tile = (GameObject)AddChild(screen.transform, "dataPrefab", typeof(GameObject));
        Fill(tile.AddComponent(tileType), components);
        tile.tag = tileType == typeof(Dataset.Products.ProductsPrefab) ? "ProductPrefab" : tileType.Name;
        tile.SetActive(false);
        return tile;
    }

    static void AddButton(Transform parent, string name, UnityAction action)
    {
        ((Button)AddChild(parent, name, typeof(Button))).onClick.AddListener(action);
    }

    static UnityAction Listener(Component component, string method)
    {
        return (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), component, method);
    }

    public static void Start(List<GameObject> roots)
    {
        foreach (GameObject root in roots)
        {
            var component = root.GetComponent<MonoBehaviour>();
            MethodInfo start = component.GetType().GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (start != null)
            {
                component.StartCoroutine((IEnumerator)start.Invoke(component, null));
            }
        }
    }

    /// <summary>
    /// The object at path: names and child indices joined with '/', such as Anime/primaryGrid/3.
    /// </summary>
    public static GameObject Find(List<GameObject> roots, string path)
    {
        Transform found = null;
        foreach (string name in path.Split('/'))
        {
            IEnumerable<Transform> children = found == null ? roots.Select(root => root.transform) : Enumerable.Range(0, found.childCount).Select(found.GetChild);
            found = children.FirstOrDefault(child => child.gameObject.name == name)
                ?? (int.TryParse(name, out int index) ? children.ElementAtOrDefault(index) : null)
                ?? throw new ArgumentException("No object at " + path);
        }
        return found.gameObject;
    }

    /// <summary>
    /// Reads commands until the input ends; an exception from one is logged and the next is read,
    /// as Unity's event system does.
    /// </summary>
    public static void Run(List<GameObject> roots, TextReader input)
    {
        for (string line = input.ReadLine(); line != null; line = input.ReadLine())
        {
            string[] words = line.Split(' ', 2);
            try
            {
                if (words[0] == "click")
                {
                    Find(roots, words[1]).GetComponent<Button>().onClick.Invoke();
                }
                else if (words[0] == "show")
                {
                    Show(Find(roots, words[1]).transform, "");
                }
                else if (line.Trim() != "")
                {
                    Debug.LogError("Unknown command: " + line + " (click PATH or show PATH)");
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }

    // one line an object: its name, "(inactive)" where so, a Text's text, an Image's picture size
    static void Show(Transform transform, string indent)
    {
        GameObject obj = transform.gameObject;
        Text text = obj.GetComponent<Text>();
        Sprite sprite = obj.GetComponent<Image>()?.sprite;
        Console.WriteLine(indent + obj.name + (obj.activeSelf ? "" : " (inactive)")
            + (text != null ? " \"" + text.text.Replace("\n", "\\n") + "\"" : "")
            + (sprite != null ? " [" + sprite.texture.width + "x" + sprite.texture.height + "]" : ""));
        for (int i = 0; i < transform.childCount; i++)
        {
            Show(transform.GetChild(i), indent + "  ");
        }
    }
}
