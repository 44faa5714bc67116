/*
 * Drives the game from text commands. The constructor resets the engine, builds the scene and
 * plays until the game waits. Run parses one line and injects it as mouse, key or pointer-handler
 * input, then plays frames again and returns "ok" or an error text. The ui and map commands only
 * report state: visible UI objects listed depth first by instance id and name, and one row per map
 * tile. Objects are addressed through Find by the name or instance id that Ui prints.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The player's side of the engine: builds the scene, plays frames and answers the commands of standard input.
public class Host
{
    /// <summary>
    /// Frames count as 1/60 s each (wait multiplies seconds by 60), so 3600 frames cap Play at 60
    /// simulated seconds.
    /// </summary>
    const int MaxFrames = 3600;

    public Host()
    {
        // Shutdown runs before the scene builder is set and the scene is loaded, so an earlier
        // run's state is cleared first.
        Engine.Shutdown();
        Engine.SceneBuilder = Scene.Build;
        Engine.LoadScene();
        Play();
    }

    public string Run(string line)
    {
        // A null separator splits on any whitespace, and empty entries are dropped. A blank line
        // therefore has no words and gets an empty answer, which Program does not print.
        var a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return "";
        try
        {
            switch (a[0])
            {
                case "ui": return Ui();
                case "map": return Map();
                case "quit": Application.Quit(); return "";
                case "click": case "rclick": case "hover": case "leave":
                    // Everything after the command word is the key, so "click Play Button" looks
                    // up "Play Button". Pointer returns null on success, and frames are then
                    // played.
                    string key = string.Join(" ", a.Skip(1)), error = Pointer(a[0], Find(key), key);
                    if (error != null) return error;
                    break;
                case "tile":
                    // A missing coordinate throws IndexOutOfRangeException and a non-number throws
                    // FormatException; both become the bad-arguments answer.
                    var cell = new Vector3Int(int.Parse(a[1]), int.Parse(a[2]), 0);
                    if (!MapManager.Instance.graph.ContainsKey(cell)) return $"no tile at {a[1]} {a[2]}";
                    // The press and the release come one frame apart at the same point, so
                    // MapClickHandler's drag check sees no movement and treats it as a click.
                    Input.mousePosition = Camera.main.WorldToScreenPoint(MapManager.Instance.tilemap.GetCellCenterWorld(cell));
                    Press(0);
                    break;
                case "rmb": Press(1); break;
                // Key names are parsed ignoring case, so "key escape" matches KeyCode.Escape.
                case "key": Input.PressKey(Enum.Parse<KeyCode>(a[1], true)); break;
                case "drag":
                    // The button is held for six frames while the mouse moves in five equal steps.
                    // For example, by = (100, 0) moves it 20 pixels a frame. The first frame runs
                    // before any move, so the press registers at the start point.
                    Vector3 from = Input.mousePosition, by = new Vector3(Num(a[1]), Num(a[2]), 0f);
                    Input.SetMouseButton(0, true);
                    for (int i = 1; i <= 5; i++)
                    {
                        Engine.Frame();
                        Input.mousePosition = from + by * (i / 5f);
                    }
                    Engine.Frame();
                    Input.SetMouseButton(0, false);
                    break;
                case "scroll": Input.SetAxis("Mouse ScrollWheel", Num(a[1])); break;
                case "wait":
                    // Seconds become frames at 60 a second, truncated: "wait 0.5" plays 30 frames,
                    // and playing stops early once quitting is requested. It returns without the
                    // Play below.
                    for (int i = (int)(Num(a[1]) * 60f); i > 0 && !Engine.QuitRequested; i--) Engine.Frame();
                    return "ok";
                default: return $"unknown command: {a[0]}";
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            // Only malformed arguments get this answer: missing words, non-numbers, and unknown
            // enum names (ArgumentException from Enum.Parse). Any other exception leaves Run.
            return $"bad arguments: {line.Trim()}";
        }
        // Reached after every input command, so frames play until the game waits again.
        return Play();
    }

    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // Plays frames until the game waits for the player (one at least), 60 simulated seconds at most;
    // one more frame once it waits, so that what Update shows follows the last change.
    static string Play()
    {
        for (int i = 0; i < MaxFrames; i++)
        {
            Engine.Frame();
            if (!Engine.IsWaiting && !Engine.QuitRequested) continue;
            Engine.Frame();
            // The extra frame counts against the limit. If that frame finds the game busy again,
            // the loop keeps playing.
            i++;
            if (Engine.IsWaiting || Engine.QuitRequested) return "ok";
        }
        return "ok (still busy after 60 s)";
    }

    static void Press(int button)
    {
        Input.SetMouseButton(button, true);
        Engine.Frame();
        Input.SetMouseButton(button, false);
    }

    // Active objects, depth first in the hierarchy's order.
    static IEnumerable<GameObject> Active()
    {
        // Roots are pushed in reverse and children last to first, so pops follow hierarchy order.
        // An inactive object is skipped together with its subtree, because its children are never
        // pushed.
        var stack = new Stack<Transform>(Engine.SceneObjects.Where(g => g.transform.parent == null).Select(g => g.transform).Reverse());
        while (stack.Count > 0)
        {
            var t = stack.Pop();
            if (!t.gameObject.activeSelf) continue;
            yield return t.gameObject;
            for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
        }
    }

    /// <summary>
    /// The first match in hierarchy order wins, so a name shared by several objects reaches only
    /// the first; an instance id picks exactly one.
    /// </summary>
    static GameObject Find(string key) =>
        Active().FirstOrDefault(g => g.name == key || g.GetInstanceID().ToString() == key);

    static string Ui()
    {
        var sb = new StringBuilder();
        // Holds every listed card or button and all objects below it. Their texts and images are
        // thus folded into the card or button line instead of being listed separately. The
        // depth-first walk reaches a parent before its children.
        var covered = new HashSet<Transform>();
        foreach (var go in Active())
        {
            if (go.transform.parent != null && covered.Contains(go.transform.parent))
            {
                covered.Add(go.transform);
                continue;
            }
            string shown = Shows(go);
            var outline = go.GetComponent<Outline>();
            // An enabled Outline is reported except on cards. An outlined object with nothing else
            // to show is still listed, as just "(outlined)".
            if (outline && outline.enabled && !go.GetComponent<CardUI>()) shown = (shown == null ? "" : shown + " ") + "(outlined)";
            if (shown == null) continue;
            if (go.GetComponent<CardUI>() || go.GetComponent<Button>()) covered.Add(go.transform);
            sb.AppendLine($"{go.GetInstanceID()} {go.name}: {shown}");
        }
        return sb.ToString().TrimEnd();
    }

    static string Shows(GameObject go)
    {
        var card = go.GetComponent<CardUI>();
        // A card without card data shows only "card". Otherwise it shows the name, the UI state
        // and whether the card is frozen.
        if (card) return card.Card == null ? "card" : $"card {card.Card.GetName()}, {card.State}{(card.Card.cardState == CardBase.CardState.frozen ? ", frozen" : "")}";
        var button = go.GetComponent<Button>();
        if (button)
        {
            var label = string.Join(" / ", go.GetComponentsInChildren<TextMeshProUGUI>().Where(t => t.gameObject.activeInHierarchy && t.text != "").Select(t => t.text));
            var image = go.GetComponent<Image>();
            // The label joins every active, non-empty text under the button with " / ". A button
            // with no text shows its sprite name instead, or nothing more.
            return (Clickable(go, button) ? "[button]" : "[button, disabled]") + (label != "" ? $" \"{label}\"" : image && image.sprite ? $" {image.sprite.name}" : "");
        }
        var text = go.GetComponent<TextMeshProUGUI>();
        // Newlines are escaped so that each object stays on one output line.
        if (text && !string.IsNullOrEmpty(text.text)) return $"\"{text.text.Replace("\n", "\\n")}\"";
        var img = go.GetComponent<Image>();
        if (img && img.sprite) return $"sprite {img.sprite.name}";
        return null;
    }

    // A Button takes clicks when it and every CanvasGroup above it are interactable.
    static bool Clickable(GameObject go, Button button)
    {
        if (!button.interactable) return false;
        for (var t = go.transform; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            // A group that lets raycasts through also makes the button unclickable, and the check
            // runs up to the root.
            if (group && (!group.interactable || !group.blocksRaycasts)) return false;
        }
        return true;
    }

    static string Map()
    {
        var cam = Camera.main;
        // The header line names the columns of the rows below; camera values keep at most two
        // decimals.
        var sb = new StringBuilder($"camera {cam.transform.position.x:0.##} {cam.transform.position.y:0.##} size {cam.orthographicSize:0.##}\nx y type state hidden building(output dots) highlight");
        var map = MapManager.Instance;
        // Rows go from the highest y down, and by x within a row.
        foreach (var node in map.graph.Values.OrderByDescending(n => n.cellPosition.y).ThenBy(n => n.cellPosition.x))
        {
            var b = node.buildingGameObject;
            // A building with children lists the colour of every SpriteRenderer below it but not
            // its own, for example "name(green,gray)". A building without children shows its name
            // alone.
            var building = !b ? "-" : b.name + (b.transform.childCount == 0 ? "" : "(" + string.Join(",", b.GetComponentsInChildren<SpriteRenderer>()
                .Where(r => r.gameObject != b).Select(r => ColorName(r.color))) + ")");
            // A tile counts as highlighted only if its tilemap colour equals highlightColor
            // exactly.
            var lit = map.tilemap.GetColor(node.cellPosition) == map.highlightColor ? "highlight" : "-";
            sb.Append($"\n{node.cellPosition.x} {node.cellPosition.y} {node.tileType} {node.state} {(node.isHidden ? "hidden" : "visible")} {building} {lit}");
        }
        return sb.ToString();
    }

    static string ColorName(Color c) =>
        c == Color.green ? "green" : c == Color.yellow ? "yellow" : c == Color.gray ? "gray" : c == Color.white ? "white" : $"#{(int)(c.r * 255):x2}{(int)(c.g * 255):x2}{(int)(c.b * 255):x2}";

    // A pointer event on the object or, as the event system does, on the nearest parent that handles it.
    static string Pointer(string command, GameObject go, string key)
    {
        if (go == null) return $"no active object {key}";
        // Under a Canvas the transform position is used directly as the screen point; other
        // objects are projected through the main camera.
        var position = go.GetComponentInParent<Canvas>() ? go.transform.position : Camera.main.WorldToScreenPoint(go.transform.position);
        Input.mousePosition = position;
        var data = new PointerEventData(EventSystem.current)
        {
            button = command == "rclick" ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left,
            position = position
        };
        // Walks from the object up to the root and fires at the first level that has handlers for
        // the command; handlers further up are not called.
        for (var t = go.transform; t != null; t = t.parent)
        {
            var target = t.gameObject;
            var button = command == "click" ? target.GetComponent<Button>() : null;
            var calls = command switch
            {
                "hover" => target.GetComponents<IPointerEnterHandler>().Select(h => (Action)(() => h.OnPointerEnter(data))),
                "leave" => target.GetComponents<IPointerExitHandler>().Select(h => (Action)(() => h.OnPointerExit(data))),
                _ => target.GetComponents<IPointerClickHandler>().Select(h => (Action)(() => h.OnPointerClick(data)))
            };
            // For click, a clickable Button's onClick runs before the object's click handlers. A
            // non-clickable Button with no other handler ends the walk with an error; if it has
            // handlers, they run without onClick.
            if (button && Clickable(target, button)) calls = calls.Prepend(button.onClick.Invoke);
            else if (button && !calls.Any()) return $"{target.name} is not interactable";
            if (!calls.Any()) continue;
            // The calls are copied to a list before running. A handler that throws is logged, and
            // the rest still run.
            foreach (var call in calls.ToList())
            {
                try { call(); }
                catch (Exception e) { Debug.LogException(e); } // as the event system does
            }
            return null;
        }
        return $"{go.name} does not take {command}";
    }
}
