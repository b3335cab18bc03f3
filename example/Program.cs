// The host's part of the game: builds the scene that Unity's scene file would hold, runs the
// engine's frames and turns typed commands into the player's input.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Game
{
    /// <summary>
    /// Kept only to recognise the menu picture: Status reports "menu" when the background sprite's
    /// texture is this very object.
    /// </summary>
    static Texture2D menuBackground;
    /// <summary>
    /// Build fills these fields and Do and Status read them, so Build must run before either.
    /// </summary>
    static Image background;
    static Text text;
    static Button play;
    static GameObject shop;

    public static void Build()
    {
        // Empties the object, destroy and coroutine lists so a second Build starts from an empty
        // scene; the frame count and Time.time keep counting.
        PlayerLoop.Reset();
        // Created first, so Camera.main, which takes the first active object holding a Camera,
        // finds it.
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.transform.localPosition = new Vector3(0, 0, -10);

        var canvas = new GameObject("Canvas");
        background = Child(canvas, "bg").AddComponent<Image>();
        menuBackground = new Texture2D(4, 4);
        background.sprite = Sprite.Create(menuBackground, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        text = Child(background.gameObject, "text").AddComponent<Text>();

        var menuPanel = Child(canvas, "menu");
        var playButton = Child(menuPanel, "play");
        playButton.AddComponent<Image>();
        play = playButton.AddComponent<Button>();
        shop = Child(canvas, "shop");
        Child(shop, "back").AddComponent<Image>();
        shop.SetActive(false);
        // Awake runs inside AddComponent, before panels and the label are set; Start waits for the
        // first Frame, by which time the BallManager below has been added too.
        var menu = new GameObject("MenuManager").AddComponent<MenuManager>();
        menu.panels = new[] { menuPanel, shop };
        menu.menuTextBomb = Child(menuPanel, "bombs").AddComponent<Text>();

        new GameObject("TouchHelper").AddComponent<TouchHelper>();
        new GameObject("ImageGetter").AddComponent<ImageGetter>();

        var ball = new GameObject("ball");
        ball.AddComponent<Animator>();
        ball.AddComponent<BallControl>();
        foreach (var name in new[] { "ball0", "ball1", "ball2", "ball3", "ball4", "glow" })
            Child(ball, name).AddComponent<SpriteRenderer>();
        for (var i = 1; i < 5; i++)
        {
            var small = ball.transform.FindChild("ball" + i);
            // Puts ball1 to ball4 in the four quadrants at half scale: 1 at (-0.25, 0.25), 2 at
            // (0.25, 0.25), 3 at (-0.25, -0.25), 4 at (0.25, -0.25); ball0 and glow stay centred
            // at full size.
            small.localPosition = new Vector3(i % 2 == 0 ? 0.25f : -0.25f, i < 3 ? 0.25f : -0.25f);
            small.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }
        // Inactive, so the player loop gives its BallControl no Start, Update or OnGUI; copies
        // made from it keep activeSelf false until set.
        ball.SetActive(false);

        var balls = new GameObject("BallManager").AddComponent<BallManager>();
        balls.buttons = new[] { play };
        balls.ballPrefab = ball;
        // The first frame runs Start on each active behaviour, once the whole scene exists.
        PlayerLoop.Frame();
    }

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    /// <summary>
    /// The pointer state lasts until the next call; EndFrame then copies held into wasHeld, so a
    /// pressed frame followed by a released one reads as button down, then button up.
    /// </summary>
    static void Frame(float x, float y, bool pressed)
    {
        Input.SetPointer(new Vector3(x, y), pressed);
        PlayerLoop.Frame();
    }

    public static string Do(string command)
    {
        // Main passes only non-blank lines, so words[0] exists; each later word must be an
        // invariant-culture number or float.Parse throws, and tap, drag and wait index n directly,
        // so too few numbers throw IndexOutOfRangeException.
        var words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        var n = words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
        switch (words[0])
        {
            case "start":
                // Pressed only while the play button is shown and interactable, as a real click
                // would need; a frame runs either way.
                if (play.gameObject.activeInHierarchy && play.interactable)
                    BallManager.Instance.StartGameButton();
                PlayerLoop.Frame();
                break;
            case "tap":
                // Two frames: the first gives TouchHelper a touch-down, the second a touch-up at
                // the same point.
                Frame(n[0], n[1], true);
                Frame(n[0], n[1], false);
                break;
            case "drag":
                // Eleven pressed frames along a straight line, then a release at the end; from (0,
                // 0) to (100, 50), step 5 lands at (50, 25). The first frame is the touch-down and
                // later ones are drags.
                for (var step = 0; step <= 10; step++)
                    Frame(n[0] + (n[2] - n[0]) * step / 10, n[1] + (n[3] - n[1]) * step / 10, true);
                Frame(n[2], n[3], false);
                break;
            case "back":
                // Only while the shop shows; panel 0 is the menu panel given in Build.
                if (shop.activeInHierarchy)
                    MenuManager.Instance.SwtichPanel(0);
                PlayerLoop.Frame();
                break;
            case "escape":
                // A key press lasts a few frames.
                Input.PressKey(KeyCode.Escape);
                // EndFrame clears the key after the first of these frames, so GetKeyDown is true
                // in that frame only.
                for (var frame = 0; frame < 3; frame++)
                    PlayerLoop.Frame();
                break;
            case "wait":
                // Runs about S times 30 frames, rounding up: wait 0.05 gives 1.5, so frames 0 and
                // 1 run.
                for (var frame = 0; frame < n[0] / Time.deltaTime; frame++)
                    PlayerLoop.Frame();
                break;
            default:
                // An unknown command runs no frame.
                return "commands: start, tap X Y, drag X1 Y1 X2 Y2, back, escape, wait S";
        }
        return Status();
    }

    // The balls left in each layer that stands, and what the background shows.
    public static string Status()
    {
        // Each child of BallManager must have a MeshFilter; its vertices count as four per ball,
        // so 12 vertices give 3.
        var layers = BallManager.Instance.transform.Cast<Transform>().Select(t => t.GetComponent<MeshFilter>().mesh.vertices.Length / 4);
        // A missing sprite reads as black; the alpha prints with up to two decimals, so 0.5 gives
        // photo:0.5 and 1 gives photo:1.
        var shown = background.sprite == null ? "black"
            : background.sprite.texture == menuBackground ? "menu"
            : "photo:" + background.color.a.ToString("0.##", CultureInfo.InvariantCulture);
        return string.Format("text=\"{0}\" bombs={1} balls={2} bg={3} menu={4} shop={5}", text.text, BallManager.Instance.BombCount,
            string.Join(",", layers), shown, play.gameObject.activeInHierarchy ? "yes" : "no", shop.activeInHierarchy ? "yes" : "no");
    }

    static void Main()
    {
        var quit = false;
        // Application.Quit raises quitting during a command, and the loop stops after printing
        // that command's status.
        Application.quitting += () => quit = true;
        Build();
        string line;
        // Also ends at the end of input, when ReadLine returns null.
        while (!quit && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0)
                Console.WriteLine(Do(line));
        }
    }
}
