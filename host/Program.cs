using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RALNOFEN.Audio;
using RALNOFEN.Drawing;
using RALNOFEN.UI.Panels;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: builds the scene, runs its frames, reads the UI for the screen and
/// takes typed commands from standard input, one per line, until "quit" or the end of input.
/// </summary>
public static class Program
{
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
            string[] parts = line.Trim().Split(' ', 2);
            if (parts[0] == "quit")
            {
                break;
            }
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
                EngineLoop.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                return;
            case "click":
                Click(argument);
                break;
            case "type":
                string[] parts = argument.Split(' ', 2);
                Find<InputField>(parts[0]).text = parts.Length > 1 ? parts[1] : "";
                break;
            case "drag":
                Drag(argument);
                break;
            case "window":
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

    private static ModePanel CurrentPanel => menuManager.GetComponent<ModePanelManager>().CurrentPanel;

    /// <summary>
    /// What is open over the panel (dialogs, the status panel): active objects outside every panel.
    /// </summary>
    private static IEnumerable<GameObject> Overlays()
    {
        foreach (GameObject root in EngineLoop.RootObjects.Where(x => x.activeInHierarchy))
        {
            IEnumerable<GameObject> candidates = root == menuManager.gameObject
                ? root.transform.Cast<Transform>().Select(x => x.gameObject)
                : new[] { root };
            foreach (GameObject candidate in candidates)
            {
                if (candidate.activeSelf && candidate.GetComponent<ModePanel>() == null && Read(candidate).Count > 0)
                {
                    yield return candidate;
                }
            }
        }
    }

    /// <summary>
    /// Where clicks and typing go: an open dialog first, as it covers the panel.
    /// </summary>
    private static IEnumerable<GameObject> Screens()
    {
        return CurrentPanel == null ? Overlays() : Overlays().Append(CurrentPanel.gameObject);
    }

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
        foreach (RALNOFENClipPlayer player in menuManager.GetComponentsInChildren<RALNOFENClipPlayer>(true).Where(x => x.IsPlaying))
        {
            Console.WriteLine($"Audio: {player.name} playing {player.CurrentStream.Duration:0.###} s");
        }
    }

    /// <summary>
    /// One line per visible text, button, input field and image, in hierarchy order.
    /// </summary>
    private static List<string> Read(GameObject gameObject)
    {
        List<string> lines = new List<string>();
        Read(gameObject, lines);
        return lines;
    }

    private static void Read(GameObject gameObject, List<string> lines)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        Button button = gameObject.GetComponent<Button>();
        InputField inputField = gameObject.GetComponent<InputField>();
        Text text = gameObject.GetComponent<Text>();
        Image image = gameObject.GetComponent<Image>();
        RawImage rawImage = gameObject.GetComponent<RawImage>();
        if (button != null)
        {
            lines.Add($"  [button] {gameObject.name} \"{Label(button)}\"" + (button.interactable ? "" : " disabled") +
                (image != null && image.color != Color.white ? " " + Format(image.color) : ""));
        }
        else if (inputField != null)
        {
            lines.Add($"  [input] {gameObject.name} = \"{inputField.text}\"");
            return;
        }
        else if (text != null && !IsLabel(gameObject) && !string.IsNullOrEmpty(text.text))
        {
            lines.Add($"  [text] {gameObject.name}: {text.text.Replace("\n", "\n      ")}");
        }
        else if (image != null)
        {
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
    }

    /// <summary>
    /// A text that labels its parent's button or image is shown on the parent's line.
    /// </summary>
    private static bool IsLabel(GameObject gameObject)
    {
        Transform parent = gameObject.transform.parent;
        return parent != null && (parent.GetComponent<Button>() != null || parent.GetComponent<Image>() != null);
    }

    /// <summary>
    /// Where an object on a drawing image lies, in the image's pixels (the coordinates of drag).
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

    private static string Label(Button button) => button.GetComponentInChildren<Text>()?.text ?? "";

    private static string Format(Color color) =>
        string.Format(CultureInfo.InvariantCulture, "rgb({0:0.##},{1:0.##},{2:0.##})", color.r, color.g, color.b);

    #endregion Screen
    #region Input

    private static T Find<T>(string name) where T : Component
    {
        return Screens().SelectMany(x => x.GetComponentsInChildren<T>(false)).FirstOrDefault(x => x.name == name)
            ?? throw new ArgumentException($"No active {typeof(T).Name} named {name}");
    }

    private static void Click(string name)
    {
        Button button = Screens().SelectMany(x => x.GetComponentsInChildren<Button>(false))
            .FirstOrDefault(x => x.name == name || Label(x) == name)
            ?? throw new ArgumentException("No active button " + name);
        if (!button.interactable)
        {
            Console.WriteLine($"Button {name} is disabled");
            return;
        }
        button.onClick.Invoke();
    }

    /// <summary>
    /// A stroke on the active drawing image: down at the first point, a drag per segment, up at
    /// the last.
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
