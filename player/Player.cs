// The host's part, as Unity and the phone would play it: builds the start screen, runs frames at a
// fixed step and carries out the player's commands (see README).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Player
{
    public const float Step = 1 / 30f;
    readonly TextWriter output;
    bool paused;

    public Player(TextWriter output)
    {
        this.output = output;
    }

    // Builds the start screen (the Canvas that carries MainVC) and runs its first frames.
    public void Start()
    {
        NativePlugin.PlatformPlugin.Install("Canvas");
        GameObject canvas = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Main"));
        canvas.name = "Canvas";
        // The first frame runs MainVC.Start; the data loads once the server has answered.
        Frames(1);
    }

    // Runs frames for the given seconds of game time.
    public void Wait(float seconds)
    {
        for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / Step)); i++)
            if (!paused)
                FrameLoop.Tick(Step);
    }

    void Frames(int count)
    {
        Wait(count * Step);
    }

    // Carries out one command line; returns false on quit.
    public bool Run(string line)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;
        string arg = words.Length > 1 ? words[1] : null;
        string rest = words.Length > 2 ? words[2] : null;
        switch (words[0])
        {
            case "click": Click(Node(arg)); break;
            case "hold": Click(Node(arg), float.Parse(rest, CultureInfo.InvariantCulture)); break;
            case "type": Type(Node(arg), rest ?? ""); break;
            case "set": Set(Node(arg), rest); break;
            case "drag": Drag(Node(arg), Node(rest)); break;
            case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); return true;
            case "show": output.Write(Show(arg)); return true;
            case "pause": FrameLoop.Pause(true); paused = true; return true;
            case "resume": paused = false; FrameLoop.Pause(false); break;
            case "quit": FrameLoop.Quit(); return false;
            default: throw new ArgumentException("unknown command: " + words[0]);
        }
        Frames(3);
        return true;
    }

    // A path from the scene root, as Transform.Find takes it: "Canvas/MapPanel(Clone)/WayInfo"; a step
    // NAME#n takes the n-th child of that name (#1 the first), as rows built from one template share a name.
    public static Transform Node(string path)
    {
        if (path == null)
            throw new ArgumentException("a path is needed");
        string[] parts = path.Split('/');
        GameObject root = FrameLoop.Roots.FirstOrDefault(g => g.name == parts[0]);
        Transform node = root?.transform;
        foreach (string step in parts.Skip(1))
        {
            int hash = step.LastIndexOf('#');
            if (node == null || hash < 0 || !int.TryParse(step.Substring(hash + 1), out int n))
                node = node?.Find(step);
            else
                node = Enumerable.Range(0, node.childCount).Select(node.GetChild).Where(c => c.name == step.Substring(0, hash)).ElementAtOrDefault(n - 1);
        }
        if (node == null)
            throw new ArgumentException("no such node: " + path);
        if (!node.gameObject.activeInHierarchy)
            throw new ArgumentException("not shown: " + path);
        return node;
    }

    static PointerEventData Pointer(Transform node)
    {
        return new PointerEventData { pointerDrag = node.gameObject };
    }

    // A press: pointer down, held for the given seconds, pointer up, then the click on release.
    void Click(Transform node, float seconds = 0)
    {
        foreach (var h in node.GetComponents<IPointerDownHandler>()) h.OnPointerDown(Pointer(node));
        if (seconds > 0)
            Wait(seconds);
        foreach (var h in node.GetComponents<IPointerUpHandler>()) h.OnPointerUp(Pointer(node));
        Button button = node.GetComponent<Button>();
        Toggle toggle = node.GetComponent<Toggle>();
        if (button != null && button.interactable)
            button.onClick.Invoke();
        else if (toggle != null && toggle.interactable)
            toggle.isOn = !toggle.isOn;
        else if (button != null || toggle != null)
            throw new ArgumentException("not interactable: " + node.name);
    }

    static void Type(Transform node, string text)
    {
        InputField input = node.GetComponent<InputField>();
        input.text = text;
        input.onEndEdit.Invoke(text);
    }

    static void Set(Transform node, string value)
    {
        if (node.GetComponent<Slider>() != null)
            node.GetComponent<Slider>().value = float.Parse(value, CultureInfo.InvariantCulture);
        else if (node.GetComponent<Dropdown>() != null)
            node.GetComponent<Dropdown>().value = int.Parse(value);
        else
            node.GetComponent<Toggle>().isOn = bool.Parse(value);
    }

    void Drag(Transform from, Transform to)
    {
        PointerEventData pointer = Pointer(from);
        foreach (var h in from.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(pointer);
        foreach (var h in from.GetComponents<IDragHandler>()) h.OnDrag(pointer);
        Frames(1);
        foreach (var h in to.GetComponents<IDropHandler>()) h.OnDrop(pointer);
        foreach (var h in from.GetComponents<IEndDragHandler>()) h.OnEndDrag(pointer);
    }

    // The active nodes under path (or the whole scene) with their texts and values.
    public static string Show(string path = null)
    {
        StringBuilder sb = new StringBuilder();
        if (path != null)
            Show(Node(path), 0, sb);
        else
            foreach (GameObject root in FrameLoop.Roots)
                if (root.activeSelf)
                    Show(root.transform, 0, sb);
        return sb.ToString();
    }

    static void Show(Transform node, int depth, StringBuilder sb)
    {
        sb.Append(new string(' ', depth * 2)).Append(node.name);
        if (node.GetComponent<Text>() != null && !string.IsNullOrEmpty(node.GetComponent<Text>().text))
            sb.Append(" \"").Append(node.GetComponent<Text>().text.Replace("\n", "\\n")).Append('"');
        if (node.GetComponent<InputField>() != null)
            sb.Append(" input=\"").Append(node.GetComponent<InputField>().text).Append('"');
        if (node.GetComponent<Toggle>() != null)
            sb.Append(node.GetComponent<Toggle>().isOn ? " [on]" : " [off]");
        if (node.GetComponent<Slider>() != null)
            sb.Append(" value=").Append(node.GetComponent<Slider>().value.ToString(CultureInfo.InvariantCulture));
        if (node.GetComponent<Dropdown>() != null)
            sb.Append(" value=").Append(node.GetComponent<Dropdown>().value);
        if (node.GetComponent<Button>() != null)
            sb.Append(node.GetComponent<Button>().interactable ? " [button]" : " [button, disabled]");
        sb.Append('\n');
        for (int i = 0; i < node.childCount; i++)
            if (node.GetChild(i).gameObject.activeSelf)
                Show(node.GetChild(i), depth + 1, sb);
    }
}
