// The player: does the engine's part that Unity's editor and input would. It builds the scenes
// (Scenes.cs), runs the frame loop and turns typed commands into clicks, taps and typing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Each command word names what it does to the scene: `click` calls a component's method, `press`
/// fires a button, `select` sets the EventSystem selection, `type` fills an input field, `tap` taps
/// a board cell, `drag` sends a drag, `show` prints the visible tree. A command that fails prints
/// "? " and its message, and the loop moves on to the next line.
/// </summary>
public static class Player
{
    /// <summary>
    /// With no argument the game starts at LoginSceneiOS. It then runs one command per input line
    /// until a quit is requested or input ends.
    /// </summary>
    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "LoginSceneiOS");
        Console.WriteLine("Ready. Commands (README.md): click, press, select, type, drag, tap, key, focus, wait, show, quit");
        string line;
        // QuitRequested is checked before ReadLine, so once `quit` runs, no further line is read.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            try { Console.Write(Do(line)); }
            catch (Exception e) { Console.WriteLine("? " + e.Message); }
        }
        // If input ends without a quit, the engine is quit here, so Quit runs exactly once.
        if (!Engine.QuitRequested) Engine.Quit();
    }

    /// <summary>A fresh start of the game at that scene.</summary>
    public static void Start(string scene)
    {
        // Reset comes first so no object or scene from an earlier run survives. Register then
        // fills Engine.Scenes before LoadScene is asked for the scene by name.
        Engine.Reset();
        Scenes.Register();
        Engine.LoadScene(scene);
        // One frame runs so the loaded scene has run once before the first command.
        Engine.Frame();
    }

    /// <summary>Runs one command; answers what `show` prints, else "".</summary>
    public static string Do(string line)
    {
        // This gives at most two parts: the command word and everything after it. The remainder is
        // trimmed again below.
        string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        // A blank line does nothing and runs no frame.
        if (parts.Length == 0) return "";
        string rest = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "click": Click(rest); break;
            // The button is found only by its GameObject name and activeInHierarchy. Its onClick
            // listeners are invoked directly.
            case "press": (Engine.LiveComponents().OfType<Button>().FirstOrDefault(b => b.name == rest && b.gameObject.activeInHierarchy) ?? throw new ArgumentException("no shown button " + rest)).onClick.Invoke(); break;
            case "select": EventSystem.current.SetSelectedGameObject(Instance(rest).gameObject); break;
            case "type": TypeText(rest); break;
            case "tap": Tap(rest); break;
            case "drag": Drag(rest); break;
            // The argument is ignored and the key is always Escape. This case runs a frame itself
            // and then the shared frame after the switch, two in all.
            case "key": Input.PressKey(KeyCode.Escape); Engine.Frame(); break;
            case "focus": Engine.Focus(rest == "on"); break;
            // The number of seconds is parsed in the invariant culture, so "0.5" works whatever
            // the system locale.
            case "wait": Engine.Run(double.Parse(rest, CultureInfo.InvariantCulture)); break;
            // `show` returns before the closing frame, so looking at the screen never advances the
            // game.
            case "show": return Show(rest);
            case "quit": Engine.Quit(); break;
            default: throw new ArgumentException("unknown command " + parts[0]);
        }
        // Every other command ends with one frame, so listeners and coroutines it set off get to
        // run before the next command.
        Engine.Frame();
        return "";
    }

    /// <summary>
    /// Searches the game's assembly (the one holding UserManager) and the engine's assembly (the
    /// one holding GameObject) for a Component type by simple name. The first match wins, and
    /// namespaces are not considered.
    /// </summary>
    private static Type FindType(string name)
    {
        return new[] { typeof(UserManager).Assembly, typeof(GameObject).Assembly }.SelectMany(a => a.GetTypes())
            .FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t)) ?? throw new ArgumentException("no type " + name);
    }

    /// <summary>"Type" (the scene's active instance, else its first) or "Type#n" (the n-th active instance, from 1).</summary>
    public static Component Instance(string spec)
    {
        string[] p = spec.Split('#');
        // "Toggle#2" gives the type Toggle and n = 2. A bare "Toggle" gives n = 1.
        Type type = FindType(p[0]);
        // In the hierarchy's order, as `show` lists them.
        List<Component> all = Engine.LiveObjects().Where(g => g.transform.parent == null)
            .SelectMany(g => g.GetComponentsInChildren<Component>()).Where(type.IsInstanceOfType).ToList();
        List<Component> active = all.Where(c => c.gameObject.activeInHierarchy).ToList();
        // Inactive components count only when none is active. With three Toggles of which one is
        // active, "Toggle" returns that one, and "Toggle#2" throws because the pool holds only
        // one.
        List<Component> pool = active.Count > 0 ? active : all;
        int n = p.Length > 1 ? int.Parse(p[1]) : 1;
        // An n of 0 or below passes this check and then fails at the index.
        if (pool.Count < n) throw new ArgumentException("no " + spec + " in the scene");
        return pool[n - 1];
    }

    private static void Click(string rest)
    {
        // The command is "Type[#n].member" optionally followed by an argument. LastIndexOf lets
        // the type part carry "#n". A spec with no dot fails at the Substring.
        string[] p = rest.Split(' ', 2);
        int dot = p[0].LastIndexOf('.');
        Component target = Instance(p[0].Substring(0, dot));
        string name = p[0].Substring(dot + 1);
        // A Toggle held in that field: a tap flips it.
        if (target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(target) is Toggle toggle) { toggle.isOn = !toggle.isOn; return; }
        // Only public instance methods are considered, while the Toggle field lookup above also
        // reaches non-public fields.
        MethodInfo[] named = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(x => x.Name == name).ToArray();
        // The argument is one text, split on spaces when the method takes two.
        MethodInfo m = p.Length > 1 ? named.FirstOrDefault(x => x.GetParameters().Length == 1) ?? named.First(x => x.GetParameters().Length == 2) : named.First(x => x.GetParameters().Length == 0);
        // The count given to Split keeps the whole text as one argument for a one-parameter
        // method. For Foo(int, string), "3 hello world" becomes 3 and "hello world", each
        // converted with ChangeType in the invariant culture.
        object[] args = p.Length > 1 ? p[1].Split(' ', m.GetParameters().Length).Select((a, i) => Convert.ChangeType(a, m.GetParameters()[i].ParameterType, CultureInfo.InvariantCulture)).ToArray() : null;
        object result;
        try { result = m.Invoke(target, args); }
        catch (TargetInvocationException e) { Engine.LogException(e.InnerException); return; }
        // A method that returns IEnumerator is started as a coroutine on the target, which must
        // then be a MonoBehaviour.
        if (result is IEnumerator routine) ((MonoBehaviour)target).StartCoroutine(routine);
    }

    private static void TypeText(string rest)
    {
        string[] p = rest.Split(' ', 2);
        int dot = p[0].LastIndexOf('.');
        // "Owner.field" takes the InputField held in that field. A spec without a dot is the
        // InputField component itself.
        Component owner = Instance(dot < 0 ? p[0] : p[0].Substring(0, dot));
        FieldInfo f = owner.GetType().GetField(p[0].Substring(dot + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        // "InputField[#n]" (no dot): that shown input field itself, one no component holds.
        InputField input = dot < 0 ? (InputField)owner : (InputField)f.GetValue(owner);
        string text = p.Length > 1 ? p[1] : "";
        // The text is set and then onEndEdit fires with the same text, as when editing finishes.
        // With no argument both use "".
        input.text = text;
        input.onEndEdit.Invoke(text);
    }

    /// <summary>A drag on that component from (x1, y1) to (x2, y2), as the EventSystem gives it: begin-drag, then drag.</summary>
    private static void Drag(string rest)
    {
        // The form is "drag Type[#n] x1 y1 x2 y2". Fewer than four numbers fails at the index, and
        // a target that lacks either handler interface fails at the cast.
        string[] p = rest.Split(' ');
        float[] xy = p.Skip(1).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        Component target = Instance(p[0]);
        ((IBeginDragHandler)target).OnBeginDrag(new PointerEventData { position = new Vector2(xy[0], xy[1]) });
        ((IDragHandler)target).OnDrag(new PointerEventData { position = new Vector2(xy[2], xy[3]) });
    }

    private static void Tap(string rest)
    {
        // The form is "tap row col". A DPlace at that cell wins over an MPlace; if neither is
        // there, First throws.
        int[] rc = rest.Split(' ').Select(int.Parse).ToArray();
        Component place = Engine.LiveComponents().OfType<DPlace>().FirstOrDefault(d => d.row == rc[0] && d.col == rc[1])
            ?? (Component)Engine.LiveComponents().OfType<MPlace>().First(d => d.row == rc[0] && d.col == rc[1]);
        Engine.Tap(place.gameObject);
    }

    /// <summary>What the screen holds: every shown object with a text, input, button, toggle or sprite, or not at the default
    /// local position, rotation or scale, indented by depth.</summary>
    public static string Show(string type)
    {
        StringBuilder sb = new StringBuilder();
        // With no type the scene's root objects are listed. With a type, the object of every live
        // component of that type is listed as a root.
        IEnumerable<GameObject> roots = type == ""
            ? Engine.LiveObjects().Where(g => g.transform.parent == null)
            : Engine.LiveComponents().Where(FindType(type).IsInstanceOfType).Select(c => c.gameObject);
        foreach (GameObject root in roots.ToList()) ShowObject(root, 0, sb);
        return sb.ToString();
    }

    /// <summary>
    /// Returns whether anything was written. A hidden object, or one scaled to zero, hides its
    /// whole subtree.
    /// </summary>
    private static bool ShowObject(GameObject go, int depth, StringBuilder sb)
    {
        if (!go.activeInHierarchy || go.transform.localScale == Vector3.zero) return false;
        StringBuilder own = new StringBuilder();
        // Keeps only the components on this object itself, not those of its children.
        foreach (Component c in go.GetComponentsInChildren<Component>().Where(c => c.gameObject == go))
        {
            // The else-if chain gives each component one description. A Text inside an InputField
            // is skipped because the input already shows its text.
            if (c is InputField input) own.Append(" [input \"" + input.text + "\"]");
            else if (c is Text text && go.GetComponentInParent<InputField>() == null && text.text != "") own.Append(" \"" + text.text + "\"");
            else if (c is Button button) own.Append(button.interactable ? " [button]" : " [button, off]");
            else if (c is Toggle toggle) own.Append(toggle.isOn ? " [x]" : " [ ]");
            else if (c is Image image && image.sprite != null && image.sprite.name != "") own.Append(" <" + image.sprite.name + ">");
            else if (c is SpriteRenderer sr && sr.enabled && sr.sprite != null) own.Append(" <" + sr.sprite.name + ">");
        }
        if (go.transform.localPosition != Vector3.zero) own.Append(" at " + go.transform.localPosition);
        // Rotation is the world eulerAngles, while position and scale are local.
        if (go.transform.eulerAngles != Vector3.zero) own.Append(" rotated " + go.transform.eulerAngles);
        if (go.transform.localScale != Vector3.one) own.Append(" scaled " + go.transform.localScale);
        // Children are written to their own builder so the parent's line comes first. A bare
        // parent is kept only when a descendant shows something, so an empty "Canvas" over a
        // button prints "Canvas" and then "  Button [button]".
        StringBuilder children = new StringBuilder();
        bool any = false;
        foreach (Transform child in go.transform) any |= ShowObject(child.gameObject, depth + 1, children);
        if (own.Length == 0 && !any) return false;
        sb.Append(new string(' ', depth * 2)).Append(go.name).Append(own).Append('\n').Append(children);
        return true;
    }
}
