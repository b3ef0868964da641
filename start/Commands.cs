// The host's input and output: each command, one a line, does what Unity's player, input and physics would do, and
// `screen` prints what a player would read. Frames pass only while a command runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Commands
{
    // Frames that a drag or a swipe takes from press to release.
    const int k_Steps = 10;

    int _urls, _seen;

    // Game time is paced in real time, or with fast five times quicker: still slow enough that a reply from a
    // server on this machine arrives within the frames it would.
    public Commands(bool fast)
    {
        Host.paced = true;
        Host.speed = fast ? 5f : 1f;
    }

    // Runs one command line and returns what it prints.
    public string Run(string line)
    {
        string[] a = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return "";
        string result;
        switch (a[0])
        {
            case "click":
                result = Tap(Find(a[1]), a[1]);
                break;
            case "drag":
                GameObject target = Find(a[1]);
                result = target != null && Host.Drag(target, Point(a, 2), Point(a, 4), k_Steps) ? "" : "nothing to drag at " + a[1];
                break;
            case "swipe":
                Swipe(Point(a, 1), Point(a, 3));
                result = "";
                break;
            case "wait":
                Host.Advance(Number(a[1]));
                result = "";
                break;
            case "screen":
                result = Screen();
                break;
            case "hit":
                result = Hit(a[1], a[2], a[3]);
                break;
            case "event":
                GameObject receiver = Find(a[1]);
                if (receiver != null) Host.SendEvent(receiver, a[2], a.Length > 3 ? (object)int.Parse(a[3]) : null);
                result = receiver != null ? "" : "no active object " + a[1];
                break;
            default:
                result = "unknown command " + a[0];
                break;
        }
        return (result + Urls() + Seen()).Trim('\n');
    }

    // A tap: pointer down, up and click on the object, inside one frame.
    static string Tap(GameObject target, string name)
    {
        if (target == null || !Host.Click(target)) return "nothing to click at " + name;
        Host.Frame();
        return "";
    }

    // The mouse pressed at from, moved to to a frame a step, and released: on no object.
    static void Swipe(Vector2 from, Vector2 to)
    {
        Host.SetMouse(from, true);
        Host.Frame();
        for (int i = 1; i <= k_Steps; i++)
        {
            Host.SetMouse(Vector2.Lerp(from, to, (float)i / k_Steps), i < k_Steps);
            Host.Frame();
        }
    }

    // The contact Unity's physics would report: OBJECT's collider (a child name or path, or the object itself) meets
    // the collider OTHER.
    static string Hit(string objectName, string colliderName, string otherName)
    {
        GameObject obj = Find(objectName);
        if (obj == null) return "no active object " + objectName;
        Transform own = colliderName == obj.name ? obj.transform : obj.transform.Find(colliderName) ?? FindUnder(obj.transform, colliderName);
        Collider mine = own == null ? null : own.GetComponent<Collider>();
        GameObject other = Find(otherName);
        Collider theirs = other == null ? null : other.GetComponent<Collider>();
        if (mine == null || theirs == null) return "no collider " + (mine == null ? colliderName : otherName);
        if (mine.isTrigger || theirs.isTrigger) Host.SendEvent(obj, "OnTriggerEnter", theirs);
        else Host.SendEvent(obj, "OnCollisionEnter", new Collision(theirs, new ContactPoint(mine.transform.position, mine)));
        return "";
    }

    static Transform FindUnder(Transform t, string name)
    {
        foreach (Transform child in t)
        {
            if (child.name == name) return child;
            Transform found = FindUnder(child, name);
            if (found != null) return found;
        }
        return null;
    }

    // What a player would read: each open panel or box in the order shown, and in it each active text, each filled
    // image with its fill, each other image with the sprite the game gave it, and each object that takes a click.
    public string Screen()
    {
        var s = new StringBuilder();
        foreach (GameObject block in Blocks())
        {
            var group = block.GetComponent<CanvasGroup>();
            s.Append("== ").Append(block.name).Append(group != null && !group.blocksRaycasts ? " (paused)" : "").Append('\n');
            Show(block.transform, block.name, s);
        }
        return s.ToString().TrimEnd('\n');
    }

    // The panels under PanelRoot, then the boxes on the canvas; a canvas with no PanelRoot is one block.
    static List<GameObject> Blocks()
    {
        var blocks = new List<GameObject>();
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            if (!root.activeInHierarchy || root.GetComponent<Canvas>() == null) continue;
            Transform panels = root.transform.Find("PanelRoot");
            if (panels == null)
            {
                blocks.Add(root);
                continue;
            }
            foreach (Transform t in panels)
                if (t.gameObject.activeSelf) blocks.Add(t.gameObject);
            foreach (Transform t in root.transform)
                if (t.gameObject.activeSelf && t != panels) blocks.Add(t.gameObject);
        }
        return blocks;
    }

    static void Show(Transform t, string path, StringBuilder s)
    {
        var text = t.GetComponent<Text>();
        if (text != null && text.enabled && text.text.Length > 0) s.Append("  ").Append(path).Append(": ").Append(text.text.Replace("\n", " / ")).Append('\n');
        var image = t.GetComponent<Image>();
        if (image != null && image.enabled && image.type == Image.Type.Filled) s.Append("  ").Append(path).Append(": fill ").Append(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture)).Append('\n');
        else if (image != null && image.enabled && image.sprite != null) s.Append("  ").Append(path).Append(": image ").Append(image.sprite.name).Append('\n');
        if (t.GetComponent<IPointerClickHandler>() != null && Host.Reachable(t.gameObject)) s.Append("  [click] ").Append(path).Append('\n');
        foreach (Transform child in t)
            if (child.gameObject.activeSelf) Show(child, path + "/" + child.name, s);
    }

    // The active object with that name, or whose path ends with it; of several, the last (drawn on top) that a pointer
    // can reach.
    static GameObject Find(string name)
    {
        GameObject found = null;
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
            if (root.activeInHierarchy) Find(root.transform, root.name, name, ref found);
        return found;
    }

    static void Find(Transform t, string path, string name, ref GameObject found)
    {
        if ((t.name == name || path == name || path.EndsWith("/" + name)) && (found == null || Host.Reachable(t.gameObject) || !Host.Reachable(found)))
            found = t.gameObject;
        foreach (Transform child in t)
            if (child.gameObject.activeSelf) Find(child, path + "/" + child.name, name, ref found);
    }

    // The addresses the game asked to open since the last command.
    string Urls()
    {
        var s = new StringBuilder();
        for (; _urls < Application.openedURLs.Count; _urls++) s.Append("\nopen URL: ").Append(Application.openedURLs[_urls]);
        return s.ToString();
    }

    // What the ads and analytics did since the last command, a line each.
    string Seen()
    {
        var s = new StringBuilder();
        for (; _seen < Host.servicesSeen.Count; _seen++) s.Append('\n').Append(Host.servicesSeen[_seen]);
        return s.ToString();
    }

    static Vector2 Point(string[] a, int i) { return new Vector2(Number(a[i]), Number(a[i + 1])); }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
