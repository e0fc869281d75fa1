using System;
using System.Collections.Generic;
using System.Linq;
using EduUtils.Events;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The host's view and mouse: numbers the active objects as a tree, moves the mouse onto one, clicks it.
/// </summary>
public static class Host
{
    private static GameObject hovered;
    private static List<GameObject> shown = new List<GameObject>();

    // The active objects in tree order, each with its depth.
    public static List<(GameObject obj, int depth)> Tree()
    {
        List<(GameObject, int)> tree = new List<(GameObject, int)>();
        foreach (Transform root in Object.FindObjectsOfType<Transform>().Where(x => x.parent == null))
        {
            AddActive(root, 0, tree);
        }
        return tree;
    }

    private static void AddActive(Transform transform, int depth, List<(GameObject, int)> tree)
    {
        if (!transform.gameObject.activeSelf)
        {
            return;
        }
        tree.Add((transform.gameObject, depth));
        for (int i = 0; i < transform.childCount; i++)
        {
            AddActive(transform.GetChild(i), depth + 1, tree);
        }
    }

    // A * marks what takes the mouse; a sprite that is not white shows its colour (r g b alpha).
    public static void Show()
    {
        List<(GameObject obj, int depth)> tree = Tree();
        shown = tree.Select(x => x.obj).ToList();
        for (int i = 0; i < tree.Count; i++)
        {
            GameObject obj = tree[i].obj;
            SpriteRenderer sprite = obj.GetComponent<SpriteRenderer>();
            bool takesMouse = obj.GetComponent<MouseEventSystem>() != null || obj.GetComponent<Ingredient>() != null;
            string colour = sprite != null && sprite.color != Color.white
                ? $" ({sprite.color.r:0.##} {sprite.color.g:0.##} {sprite.color.b:0.##} {sprite.color.a:0.##})"
                : "";
            Console.WriteLine($"{i + 1,4} {new string(' ', 2 * tree[i].depth)}{obj.name}{(takesMouse ? " *" : "")}{colour}");
        }
    }

    // Object n (from 1) of the last show, or of the tree now before any show.
    public static GameObject Numbered(int n)
    {
        List<GameObject> list = shown.Count > 0 ? shown : Tree().Select(x => x.obj).ToList();
        return n >= 1 && n <= list.Count ? list[n - 1] : null;
    }

    public static void Hover(GameObject target)
    {
        Input.mousePosition = target.transform.position;
        if (hovered == target)
        {
            return;
        }
        if (hovered != null)
        {
            hovered.SendMessage("OnMouseExit");
        }
        hovered = target;
        target.SendMessage("OnMouseEnter");
    }

    public static void Click(GameObject target)
    {
        Hover(target);
        target.SendMessage("OnMouseDown");
        target.SendMessage("OnMouseUp");
        target.SendMessage("OnMouseUpAsButton");
    }

    public static bool IsDead(MonoBehaviour game)
    {
        return ((dynamic)game).gameIsDead;
    }
}
