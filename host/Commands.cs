using System;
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
    public static string Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string rest = line.Trim().Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "wait":
                if (words.Length < 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    return "wait needs a number of seconds\n";
                PlayerLoop.Run(seconds);
                return "";
            case "click":
                return Click(rest);
            case "drag":
                return words.Length == 3 ? Drag(words[1], words[2]) : "drag needs NAME TARGET\n";
            case "key":
                if (words.Length < 2 || !Enum.TryParse(words[1], true, out KeyCode key)) return "no key " + rest + "\n";
                Input.PressKey(key);
                PlayerLoop.Step();
                return "";
            case "move":
            case "aim":
                return Stick(words[0] == "move" ? "Move Joystick" : "Fire Joystick", words);
            case "show":
                return Show();
            default:
                return "unknown command " + words[0] + "\n";
        }
    }

    static GameObject Active(string name)
    {
        return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
    }

    /// <summary>Whether the event system would deliver a touch to this object now.</summary>
    static bool Reachable(Selectable s)
    {
        if (!s.isActiveAndEnabled || !s.interactable) return false;
        bool raycasterFound = false;
        for (Transform t = s.transform; t != null; t = t.parent)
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
            if (group != null && (!group.interactable || !group.blocksRaycasts)) return false;
        }
        return raycasterFound;
    }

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

    static string Drag(string name, string targetName)
    {
        GameObject item = Active(name), target = Active(targetName);
        if (item == null || item.GetComponent<IBeginDragHandler>() == null) return "nothing to drag named " + name + "\n";
        IDropHandler drop = target != null ? target.GetComponent<IDropHandler>() : null;
        if (drop == null) return "nowhere to drop named " + targetName + "\n";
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
        if (words.Length < 3 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
            || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
            return words[0] + " needs X Y\n";
        GameObject go = Active(name);
        FixedJoystick stick = go != null ? go.GetComponent<FixedJoystick>() : null;
        if (stick == null) return "no " + name + " in this scene\n";
        stick.SetDirection(new Vector2(x, y));
        return "";
    }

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
