/*
 * Drives the menu scene from console commands and prints what is on screen. Main resets the engine
 * loop, builds the scene, steps three frames, then reads one command per line until input ends or
 * "quit" arrives. Run handles each command, and commands that change state step one more frame
 * afterwards. Show walks the current mode panel, active overlays and playing audio through Read,
 * while click, type and drag act only on components found by Active, which searches those same
 * overlays and the panel. An exception from any command is printed, and the loop goes on to the
 * next line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RALNOFEN.Audio;
using RALNOFEN.Drawing;
using RALNOFEN.UI.Panels;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Set once in Main from the scene builder; every command and screen helper reads it, so all of
    /// them assume Build has already run.
    /// </summary>
    private static MenuManager menuManager;

    public static void Main()
    {
        EngineLoop.Reset();
        menuManager = Scene.SceneBuilder.Build();
        for (int i = 0; i < 3; i++)
        {
            EngineLoop.Step();
        }

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Splits at the first space only, so "type name some text" keeps "name some text" as
            // one argument; a blank line becomes an empty command, which Run ignores.
            string[] parts = line.Trim().Split(' ', 2);
            if (parts[0] == "quit")
            {
                break;
            }
            // A failed parse, a missing element or any other exception is reported as one line,
            // and the loop continues with the next command.
            try
            {
                Run(parts[0], parts.Length > 1 ? parts[1].Trim() : "");
            }
            catch (Exception exception)
            {
                Console.WriteLine("Error: " + exception.Message);
            }
        }
    }

    /// <summary>
    /// The empty command, show, wait and the help text for unknown commands return early; every
    /// other case falls through to the single Step at the end, so its effect is processed before
    /// the next command.
    /// </summary>
    private static void Run(string command, string argument)
    {
        switch (command)
        {
            case "":
                return;
            case "show":
                Show();
                return;
            case "wait":
                // Parsed with the invariant culture, so "0.5" works whatever the system locale is.
                EngineLoop.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                return;
            case "click":
                Click(argument);
                break;
            case "type":
                // The first word is the field name and the rest, possibly empty, replaces the
                // field's whole text in one assignment.
                string[] parts = argument.Split(' ', 2);
                (Active<InputField>().FirstOrDefault(x => x.name == parts[0])
                    ?? throw new ArgumentException($"No active InputField named {parts[0]}")).text = parts.Length > 1 ? parts[1] : "";
                break;
            case "drag":
                Drag(argument);
                break;
            case "window":
                // Enum names are matched ignoring case; an unknown name throws, and Main prints
                // the error.
                menuManager.SetWindowState(Enum.Parse<MenuManager.WindowState>(argument, true));
                break;
            case "push":
                menuManager.PushWindowState(Enum.Parse<MenuManager.WindowState>(argument, true));
                break;
            case "back":
                menuManager.PopWindowState();
                break;
            case "battery":
                menuManager.PushBatteryToEditor(argument);
                break;
            default:
                Console.WriteLine("Commands: show, click <name or label>, type <name> <text>, drag x,y x,y ..., " +
                    "wait <seconds>, window <WindowState>, push <WindowState>, back, battery <name>, quit");
                return;
        }
        EngineLoop.Step();
    }

    #region Screen

    /// <summary>
    /// Looked up on every use, so it follows panel changes between commands; it is null when no
    /// panel is current.
    /// </summary>
    private static ModePanel CurrentPanel => menuManager.GetComponent<ModePanelManager>().CurrentPanel;

    /// <summary>
    /// Takes active root objects and replaces the menu manager's root with its direct children. It
    /// keeps those that are active themselves, are not mode panels and give Read at least one line,
    /// so an empty dialog is not listed.
    /// </summary>
    private static IEnumerable<GameObject> Overlays() => EngineLoop.RootObjects.Where(x => x.activeInHierarchy)
        .SelectMany(root => root == menuManager.gameObject ? root.transform.Cast<Transform>().Select(x => x.gameObject) : new[] { root })
        .Where(x => x.activeSelf && x.GetComponent<ModePanel>() == null && Read(x).Count > 0);

    private static void Show()
    {
        Console.WriteLine("Panel: " + (CurrentPanel == null ? "none" : CurrentPanel.name));
        if (CurrentPanel != null)
        {
            Read(CurrentPanel.gameObject).ForEach(Console.WriteLine);
        }
        foreach (GameObject overlay in Overlays())
        {
            Console.WriteLine("Dialog: " + overlay.name);
            Read(overlay).ForEach(Console.WriteLine);
        }
        // The true argument includes players on inactive objects, but only those playing are
        // printed; a RenderedClip with an Item also shows that item.
        foreach (RALNOFENClipPlayer player in menuManager.GetComponentsInChildren<RALNOFENClipPlayer>(true).Where(x => x.IsPlaying))
        {
            Console.WriteLine($"Audio: {player.name} playing {player.CurrentStream.Duration:0.###} s" +
                (player.CurrentStream is Stimuli.RenderedClip { Item: not null } clip ? ": " + clip.Item : ""));
        }
    }

    /// <summary>
    /// Depth-first walk that appends one line per recognized element. An inactive object ends the
    /// walk for its whole subtree. Each object reports only the first kind that matches, in the
    /// order button, input, text, image, picture. An input field returns without visiting its
    /// children.
    /// </summary>
    private static List<string> Read(GameObject gameObject, List<string> lines = null)
    {
        lines ??= new List<string>();
        if (!gameObject.activeSelf)
        {
            return lines;
        }

        Button button = gameObject.GetComponent<Button>();
        InputField inputField = gameObject.GetComponent<InputField>();
        Text text = gameObject.GetComponent<Text>();
        Image image = gameObject.GetComponent<Image>();
        RawImage rawImage = gameObject.GetComponent<RawImage>();
        if (button != null)
        {
            // The image colour is added only when it is not pure white.
            lines.Add($"  [button] {gameObject.name} \"{Label(button)}\"" + (button.interactable ? "" : " disabled") +
                (image != null && image.color != Color.white ? " " + Format(image.color) : ""));
        }
        else if (inputField != null)
        {
            lines.Add($"  [input] {gameObject.name} = \"{inputField.text}\"");
            return lines;
        }
        else if (text != null && !IsLabel(gameObject) && !string.IsNullOrEmpty(text.text))
        {
            lines.Add($"  [text] {gameObject.name}: {text.text.Replace("\n", "\n      ")}");
        }
        else if (image != null)
        {
            // The label is the text of the first direct child that has a Text component; if no
            // child has one, no label is printed.
            string label = gameObject.transform.Cast<Transform>().Select(x => x.GetComponent<Text>()).FirstOrDefault(x => x != null)?.text;
            lines.Add($"  [image] {gameObject.name}" + (label == null ? "" : $" \"{label}\"") + $" {Format(image.color)}" + Position(gameObject));
        }
        else if (rawImage != null)
        {
            lines.Add($"  [picture] {gameObject.name}" + (rawImage.texture == null ? "" : $" {rawImage.texture.width}x{rawImage.texture.height}"));
        }

        foreach (Transform child in gameObject.transform)
        {
            Read(child.gameObject, lines);
        }
        return lines;
    }

    /// <summary>
    /// Matches the two cases in Read that print a child's text as the parent's label: a Button
    /// parent or an Image parent.
    /// </summary>
    private static bool IsLabel(GameObject gameObject)
    {
        Transform parent = gameObject.transform.parent;
        return parent != null && (parent.GetComponent<Button>() != null || parent.GetComponent<Image>() != null);
    }

    /// <summary>
    /// Only children of a drawing image get a position. Half the parent's size is added to the
    /// local position; for example, a 800x600 parent and local (-100, 50) give " at 300,350".
    /// </summary>
    private static string Position(GameObject gameObject)
    {
        RectTransform parent = gameObject.transform.parent as RectTransform;
        if (parent == null || parent.GetComponent<DrawingImageClient>() == null)
        {
            return "";
        }
        Vector3 position = gameObject.transform.localPosition;
        return string.Format(CultureInfo.InvariantCulture, " at {0:0},{1:0}",
            position.x + parent.rect.width / 2, position.y + parent.rect.height / 2);
    }

    /// <summary>
    /// Empty when no Text is found on or below the button, so such a button can only be clicked by
    /// its name.
    /// </summary>
    private static string Label(Button button) => button.GetComponentInChildren<Text>()?.text ?? "";

    private static string Format(Color color) =>
        string.Format(CultureInfo.InvariantCulture, "rgb({0:0.##},{1:0.##},{2:0.##})", color.r, color.g, color.b);

    #endregion Screen
    #region Input

    /// <summary>
    /// Only active components are returned (false argument). Overlays come first and the current
    /// panel last, which fixes the order that Click's #n index counts in.
    /// </summary>
    private static IEnumerable<T> Active<T>() where T : Component
    {
        IEnumerable<GameObject> screens = CurrentPanel == null ? Overlays() : Overlays().Append(CurrentPanel.gameObject);
        return screens.SelectMany(x => x.GetComponentsInChildren<T>(false));
    }

    // "<name>#<n>" is the n-th of several active buttons with that name or label.
    private static void Click(string name)
    {
        // Without "#" the index is 0, the first match; "OK#2" picks the second match. A non-number
        // after "#" makes int.Parse throw.
        string[] parts = name.Split('#');
        int index = parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0;
        // A button matches by object name or by visible label. ElementAtOrDefault yields null past
        // the end, which becomes the error.
        Button button = Active<Button>().Where(x => x.name == parts[0] || Label(x) == parts[0]).ElementAtOrDefault(index)
            ?? throw new ArgumentException("No active button " + name);
        // A disabled button is reported but not invoked; Run still steps a frame afterwards.
        if (!button.interactable)
        {
            Console.WriteLine($"Button {name} is disabled");
            return;
        }
        button.onClick.Invoke();
    }

    /// <summary>
    /// Points are space-separated x,y pairs; for example, "10,20 30,40 50,60" presses at (10,20),
    /// drags to (30,40) and then to (50,60), and releases at (50,60). A single point presses and
    /// releases with no drag; an empty argument throws at points[0].
    /// </summary>
    private static void Drag(string argument)
    {
        Vector2[] points = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Select(x => x.Split(','))
            .Select(x => new Vector2(float.Parse(x[0], CultureInfo.InvariantCulture), float.Parse(x[1], CultureInfo.InvariantCulture)))
            .ToArray();
        DrawingImageClient image = DrawingImageClient.ActiveImage;
        image.FakePointerDown(points[0]);
        for (int i = 1; i < points.Length; i++)
        {
            image.FakePointerDrag(points[i - 1], points[i]);
        }
        image.FakePointerUp(points[points.Length - 1]);
    }

    #endregion Input
}
