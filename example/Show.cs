/*
 * Assembles a small VR show from game objects, runs it frame by frame and reads commands from the
 * console. Build creates each object inactive, wires the scene controller to its three scenes,
 * fade panel, player and teleport objects, and then activates the top-level objects, so their
 * scripts wake with every field already set. Main turns each typed line into one frame with a key
 * down, a timed run with F held or released, or a move of the head. After every command, rejected
 * ones included, it prints one line of state.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Valve.VR.InteractionSystem;

/// <summary>The engine's part: builds the show, runs frames, takes typed keys.</summary>
public class Show
{
    /// <summary>
    /// Unscaled seconds per simulated frame; Run(1.0f) advances 50 of them.
    /// </summary>
    public const float FrameSecs = 0.02f;

    public SceneController SceneController;

    public ChangeSceneController ChangeSceneController;

    public PointSpotlightAt Spotlight;

    public ScrollCredits Credits;

    /// <summary>Builds the show as a loaded scene has it: fields set, then objects activated.</summary>
    public static Show Build(bool automaticallyChangeScene)
    {
        // The scene's lighting, which SceneController captures at its start.
        RenderSettings.ambientLight = new Color(0.5f, 0.5f, 0.5f, 1.0f);

        // The player's head is a 0.3 box at eye height, and the zone colliders below are tested
        // against it.
        Collider head = NewObject<Collider>("VR Player", new Vector3(0, 1.7f, 1));
        head.size = new Vector3(0.3f, 0.3f, 0.3f);
        Teleport teleport = NewObject<Teleport>("Teleporting", default);
        Renderer fadePanel = NewObject<Renderer>("Fade Panel", default);

        SceneDefinition welcome = NewObject<SceneDefinition>("Welcome", default);
        welcome.StartPosition = new Vector3(0, 1.7f, 1);

        // The group's object sits where the head starts, so its 2 by 2 by 2 activation box
        // surrounds that point. The start position at z = -2 lies outside it: the z gap of 3
        // exceeds the reach of (2 + 0.3) / 2 = 1.15.
        SceneDefinition dummies = NewObject<SceneDefinition>("Dummies", new Vector3(0, 1.7f, 1));
        dummies.StartPosition = new Vector3(0, 1.7f, -2);
        dummies.TeleportEnabled = true;
        dummies.ShowTeleportHint = true;
        DummyGroupController group = dummies.gameObject.AddComponent<DummyGroupController>();
        group.Animator = dummies.gameObject.AddComponent<Animator>();
        // Two seconds per state, so normalizedTime grows by 0.5 each second.
        group.Animator.StateLength = 2.0f;
        group.ActivationCollider = dummies.gameObject.AddComponent<Collider>();
        group.ActivationCollider.size = new Vector3(2, 2, 2);
        group.HeadCollider = head;
        group.IdleAnimation = "Idle";
        group.ActivatedAnimation = "Wave";

        SceneDefinition credits = NewObject<SceneDefinition>("Credits", new Vector3(0, 0, 10));
        credits.StartPosition = new Vector3(0, 1.7f, -4);
        credits.TurnOffAmbientLight = true;
        ScrollCredits scroll = credits.gameObject.AddComponent<ScrollCredits>();
        scroll.TimeInSecs = 10.0f;
        scroll.EndPoint = new Vector3(0, 8, 10);

        PointSpotlightAt spotlight = NewObject<PointSpotlightAt>("Spotlight", new Vector3(0, 4, 0));
        spotlight.Target = head.gameObject;

        SceneController controller = NewObject<SceneController>("Scene Controller", default);
        controller.FadePanel = fadePanel.gameObject;
        controller.VrPlayer = head.gameObject;
        controller.TeleportController = teleport.gameObject;
        controller.Scenes = new[] { welcome, dummies, credits };

        // The exit keeps the default 1 by 1 by 1 box, so it overlaps the head only while every
        // axis of the gap is at most 0.65.
        ChangeSceneController change = NewObject<ChangeSceneController>("Exit", new Vector3(4, 1.7f, 0));
        change.ActivationCollider = change.gameObject.AddComponent<Collider>();
        change.HeadCollider = head;
        change.SceneController = controller;
        change.AutomaticallyChangeScene = automaticallyChangeScene;

        // Only these six objects are activated. The three scene objects and the components added
        // to them stay inactive here.
        foreach (Component component in new Component[] { head, teleport, fadePanel, spotlight, controller, change })
        {
            component.gameObject.SetActive(true);
        }
        return new Show { SceneController = controller, ChangeSceneController = change, Spotlight = spotlight, Credits = scroll };
    }

    /// <summary>
    /// The frame count is rounded: 4.1 seconds gives 205 frames and 0.005 gives none. A quit ends
    /// the run early.
    /// </summary>
    public static void Run(float seconds)
    {
        for (int frame = 0; frame < MathF.Round(seconds / FrameSecs) && !Engine.HasQuit; frame++)
        {
            Engine.Frame(FrameSecs);
        }
    }

    public static void Main(string[] args)
    {
        // Fixes the culture so float.Parse reads "1.5" and printed numbers use a dot on any
        // locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Show show = Build(args.Contains("auto"));
        string line;
        while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
        {
            // An empty line leaves no words, so words[0] below throws IndexOutOfRangeException and
            // the usage text is printed.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                // Arguments are parsed before the command is chosen, so a non-numeric word, even
                // after "space", throws FormatException and no frame runs.
                float[] numbers = words.Skip(1).Select(float.Parse).ToArray();
                KeyCode? key = words[0] switch { "space" => KeyCode.Space, "r" => KeyCode.R, "esc" => KeyCode.Escape, _ => null };
                if (key != null)
                {
                    // The key is down for this one frame only, because each frame replaces the set
                    // of keys down.
                    Engine.Frame(FrameSecs, key.Value);
                }
                else if (words[0] is "f" or "wait")
                {
                    // "f" holds F for the run, while "wait" runs with F released.
                    Engine.Hold(KeyCode.F, words[0] == "f");
                    Run(numbers[0]);
                    Engine.Hold(KeyCode.F, false);
                }
                else
                {
                    // Extra numbers are ignored, fewer than three throw IndexOutOfRangeException,
                    // and an unknown word throws FormatException.
                    show.SceneController.VrPlayer.transform.position = words[0] == "head"
                        ? new Vector3(numbers[0], numbers[1], numbers[2])
                        : throw new FormatException();
                }
            }
            catch (Exception e) when (e is FormatException or IndexOutOfRangeException)
            {
                Console.WriteLine("commands: space | r | esc | f SECS | wait SECS | head X Y Z");
            }
            SceneController controller = show.SceneController;
            Console.WriteLine($"t={Time.time:F2} scene={show.Shown ?? "none"} fade={show.Fade:F2} ambient={RenderSettings.ambientLight} "
                + $"player={controller.VrPlayer.transform.position} teleport={(controller.TeleportController.activeSelf ? "on" : "off")} "
                + $"spotlight={show.Spotlight.transform.forward} credits={show.Credits.transform.localPosition} "
                + $"cursor={(Cursor.visible ? "visible" : "hidden")}");
        }
    }

    /// <summary>
    /// Deactivating first delays T's Awake and OnEnable until the object is activated.
    /// </summary>
    private static T NewObject<T>(string name, Vector3 position) where T : Component, new()
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(false);
        gameObject.transform.position = position;
        return gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Null when no scene is active; SingleOrDefault throws if two are active.
    /// </summary>
    public string Shown => this.SceneController.Scenes.SingleOrDefault(scene => scene.gameObject.activeSelf)?.gameObject.name;

    // The panel's alpha, 0 while it is inactive.
    public float Fade => this.SceneController.FadePanel.activeSelf ? this.SceneController.FadePanel.GetComponent<Renderer>().material.color.a : 0.0f;
}
