/*
 * Turns one typed line into simulated touch input on the running Unity scene: advancing time,
 * pressing buttons and toggles, dragging an item onto a drop target, pressing a key, setting a
 * joystick direction, or printing a text snapshot of the scene. Before a click or drag, Reachable
 * checks that the event system could deliver a touch there. The control must be interactable, have
 * an open raycast path through its canvases and CanvasGroups, and have no TouchCover image drawn
 * above it. Handlers run inside Deliver, and then PlayerLoop.Step advances one frame so their
 * effects show.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The typed input that stands in for a touch screen: wait, click, drag, key, move, aim and show.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Returns "" for a blank line or on success, otherwise a message ending in a newline. Only the
    /// first word picks the command, and it must match exactly, so "Click" is unknown.
    /// </summary>
    public static string Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        // rest is everything after the command word with its inner spaces kept, so "click Play
        // Button" looks up the name "Play Button". Drag splits on spaces instead, so its two names
        // must each be one word.
        string rest = line.Trim().Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "wait":
                // The invariant culture makes "0.5" parse the same on any machine locale, while
                // "0,5" fails.
                if (words.Length < 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    return "wait needs a number of seconds\n";
                PlayerLoop.Run(seconds);
                return "";
            case "click":
                return Click(rest);
            case "drag":
                return words.Length == 3 ? Drag(words[1], words[2]) : "drag needs NAME TARGET\n";
            case "key":
                // Matching ignores case, so "key escape" finds KeyCode.Escape; Enum.TryParse also
                // accepts a number such as "key 27" as that enum value.
                if (words.Length < 2 || !Enum.TryParse(words[1], true, out KeyCode key)) return "no key " + rest + "\n";
                Input.PressKey(key);
                // One frame is stepped so the game's update sees the pressed key before the
                // command returns.
                PlayerLoop.Step();
                return "";
            case "move":
            case "aim":
                // The whole word array is passed along, so Stick's error message names the command
                // actually typed ("move" or "aim").
                return Stick(words[0] == "move" ? "Move Joystick" : "Fire Joystick", words);
            case "show":
                return Show();
            default:
                return "unknown command " + words[0] + "\n";
        }
    }

    /// <summary>
    /// FindObjectsOfType skips inactive objects, so a hidden panel's control is reported as
    /// missing. With duplicate names, the first one Unity returns wins.
    /// </summary>
    static GameObject Active(string name)
    {
        return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
    }

    /// <summary>Whether the event system would deliver a touch to this control (button, toggle or dragged item) now.</summary>
    static bool Reachable(Behaviour b)
    {
        // Drag handlers that are not Selectables skip the interactable test and only need the
        // raycast and cover checks.
        return (!(b is Selectable s) || s.interactable) && Raycast(b, true) && !Covered(b);
    }

    /// <summary>
    /// Whether a raycast can hit b: shown, its canvases enabled, the nearest with its raycaster on, every
    /// CanvasGroup above it blocking raycasts and, for a control, interactable.
    /// </summary>
    static bool Raycast(Behaviour b, bool control)
    {
        // Walks from b up to the root. Any disabled Canvas on the way fails. Only the nearest
        // Canvas must carry an enabled GraphicRaycaster, and raycasters on outer canvases are not
        // looked at. With no Canvas at all, raycasterFound stays false and the result is false.
        if (!b.isActiveAndEnabled) return false;
        bool raycasterFound = false;
        for (Transform t = b.transform; t != null; t = t.parent)
        {
            Canvas canvas = t.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled) return false;
            GraphicRaycaster raycaster = t.GetComponent<GraphicRaycaster>();
            if (canvas != null && !raycasterFound)
            {
                if (raycaster == null || !raycaster.enabled) return false;
                raycasterFound = true;
            }
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            // Reads as !blocksRaycasts || (control && !interactable): a non-interactable group
            // still passes a cover image, which is checked with control false.
            if (group != null && (!group.blocksRaycasts || control && !group.interactable)) return false;
        }
        return raycasterFound;
    }

    /// <summary>Whether a shown raycast target that covers the screen, or b alone, is drawn above b and takes its touch.</summary>
    static bool Covered(Behaviour b)
    {
        // The full hierarchy order is only built once some cover passes its filters, because it
        // walks every transform in the scene.
        Transform[] order = null;
        foreach (TouchCover cover in Object.FindObjectsOfType<TouchCover>())
        {
            Graphic image = cover.GetComponent<Graphic>();
            // A cover counts for b only if it is unrestricted or restricted to b itself, and only
            // if its own image could take a raycast.
            if ((cover.only != null && cover.only != b) || !image.raycastTarget || !Raycast(image, false)) continue;
            // Root objects, each followed depth-first by its children, give the hierarchy order,
            // in which a later object draws on top within the same canvas.
            order = order ?? Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).SelectMany(Hierarchy).ToArray();
            // Tuples compare sortingOrder first, then hierarchy index. A cover on a canvas with
            // sortingOrder 10 beats a button on 0 whatever their indices. On the same canvas, a
            // cover at index 40 beats a button at index 12.
            if (DrawOrder(image, order).CompareTo(DrawOrder(b, order)) > 0) return true;
        }
        return false;
    }

    static IEnumerable<Transform> Hierarchy(Transform t)
    {
        // Preorder: the transform itself, then each child's whole subtree in child order.
        return new[] { t }.Concat(Enumerable.Range(0, t.childCount).SelectMany(i => Hierarchy(t.GetChild(i))));
    }

    /// <summary>
    /// Where c is drawn: the sortingOrder of the canvas that sorts it (the nearest that overrides sorting,
    /// else the root canvas), then its place in the hierarchy.
    /// </summary>
    static (int, int) DrawOrder(Component c, Transform[] order)
    {
        // Each Canvas met going up overwrites the value, so without an overriding canvas the
        // root-most one decides. Example: a nested canvas with sortingOrder 5 under a root with 2
        // gives 2, or 5 if the nested one sets overrideSorting.
        int sortingOrder = 0;
        for (Transform t = c.transform; t != null; t = t.parent)
        {
            Canvas canvas = t.GetComponent<Canvas>();
            if (canvas == null) continue;
            sortingOrder = canvas.sortingOrder;
            if (canvas.overrideSorting) break;
        }
        return (sortingOrder, Array.IndexOf(order, c.transform));
    }

    /// <summary>
    /// Used for reading text rather than touching it: raycasters and blocksRaycasts are ignored, a
    /// CanvasGroup with alpha at or below 0 hides everything under it, and at least one Canvas
    /// ancestor is required.
    /// </summary>
    static bool Visible(Behaviour b)
    {
        if (!b.isActiveAndEnabled) return false;
        bool onCanvas = false;
        for (Transform t = b.transform; t != null; t = t.parent)
        {
            Canvas canvas = t.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled) return false;
            onCanvas |= canvas != null;
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null && group.alpha <= 0f) return false;
        }
        return onCanvas;
    }

    /// <summary>
    /// Toggles are flipped through isOn, which in Unity raises onValueChanged. Buttons run their
    /// onClick listeners. Any other Selectable, such as a Slider, passes the checks but nothing
    /// happens to it.
    /// </summary>
    static string Click(string name)
    {
        GameObject go = Active(name);
        Selectable s = go != null ? go.GetComponent<Selectable>() : null;
        if (s == null) return "no button or toggle " + name + "\n";
        if (!Reachable(s)) return name + " can't be pressed now\n";
        Deliver(() =>
        {
            if (s is Toggle toggle) toggle.isOn = !toggle.isOn;
            else if (s is Button button) button.onClick.Invoke();
        });
        PlayerLoop.Step();
        return "";
    }

    /// <summary>An event handler that throws is logged, as Unity's event system does, and the game goes on.</summary>
    static void Deliver(Action handlers)
    {
        try
        {
            handlers();
        }
        catch (Exception e)
        {
            PlayerLoop.LogException(e);
        }
    }

    /// <summary>
    /// Fires begin, drag, drop and end in the event system's order. The item needs an
    /// IBeginDragHandler and the target an IDropHandler, while drag and end handlers are optional.
    /// Reachability is tested on the item only.
    /// </summary>
    static string Drag(string name, string targetName)
    {
        GameObject item = Active(name), target = Active(targetName);
        if (item == null || item.GetComponent<IBeginDragHandler>() == null) return "nothing to drag named " + name + "\n";
        IDropHandler drop = target != null ? target.GetComponent<IDropHandler>() : null;
        if (drop == null) return "nowhere to drop named " + targetName + "\n";
        if (!Reachable((Behaviour)item.GetComponent<IBeginDragHandler>())) return name + " can't be pressed now\n";
        // pointerDrag names the dragged object so the drop handler can read which item arrived.
        var data = new PointerEventData(null) { pointerDrag = item };
        Deliver(() =>
        {
            item.GetComponent<IBeginDragHandler>().OnBeginDrag(data);
            item.GetComponent<IDragHandler>()?.OnDrag(data);
            drop.OnDrop(data);
            item.GetComponent<IEndDragHandler>()?.OnEndDrag(data);
        });
        PlayerLoop.Step();
        return "";
    }

    static string Stick(string name, string[] words)
    {
        // Both coordinates must parse with the invariant culture, e.g. "move 0 1" or "aim -0.5
        // 0.5".
        if (words.Length < 3 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
            || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
            return words[0] + " needs X Y\n";
        GameObject go = Active(name);
        FixedJoystick stick = go != null ? go.GetComponent<FixedJoystick>() : null;
        if (stick == null) return "no " + name + " in this scene\n";
        // No frame is stepped here, so the new direction is first seen on the next wait, click or
        // key.
        stick.SetDirection(new Vector2(x, y));
        return "";
    }

    /// <summary>
    /// Output lines, in order: the scene name; each visible, non-empty Text as "name: text" with
    /// line breaks turned into " / "; the reachable controls joined by ", "; then every
    /// Player-tagged and then Enemy-tagged object's x and y to two decimals, as in "Enemy Burst
    /// Enemy(Clone): 1.25 -3.00".
    /// </summary>
    static string Show()
    {
        var sb = new StringBuilder();
        sb.Append("scene: ").Append(SceneManager.GetActiveScene().name).Append('\n');
        foreach (Text text in Object.FindObjectsOfType<Text>())
            if (Visible(text) && !string.IsNullOrEmpty(text.text))
                sb.Append(text.name).Append(": ").Append(text.text.Replace("\n", " / ")).Append('\n');
        string[] buttons = Object.FindObjectsOfType<Selectable>().Where(Reachable).Select(s => s.name).ToArray();
        sb.Append("buttons: ").Append(string.Join(", ", buttons)).Append('\n');
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Player").Concat(GameObject.FindGameObjectsWithTag("Enemy")))
        {
            Vector3 p = go.transform.position;
            sb.Append(go.tag).Append(' ').Append(go.name).Append(": ")
              .Append(p.x.ToString("0.00", CultureInfo.InvariantCulture)).Append(' ')
              .Append(p.y.ToString("0.00", CultureInfo.InvariantCulture)).Append('\n');
        }
        return sb.ToString();
    }
}

/// <summary>
/// The host's mark for a panel's or blocker's extent, which a RectTransform gives in Unity: this object's
/// image covers the whole screen, or only the control `only`.
/// </summary>
public class TouchCover : MonoBehaviour
{
    /// <summary>
    /// Null means the cover's image blocks the whole screen; otherwise it blocks only this control.
    /// </summary>
    public Selectable only;
}
