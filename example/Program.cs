// Does Unity's part for the scripts of src/ on the stand-in of stubs/: lays out the scenes, feeds
// keyboard and mouse input from standard input, runs the frames and prints a status line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Objects of the scene being built; Build activates all of them at its end and clears the list
    /// first.
    /// </summary>
    private static readonly List<GameObject> placed = new();

    // Each line: [frames] then keys held, "x,y" for the mouse, or a LoadScene button to click.
    public static void Main()
    {
        // float.Parse of "x,y" and the time in Status then use a dot on every machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        bool quit = false;
        // The menu's Exit reaches Application.Quit, which ends the input loop and stops the status
        // line.
        Application.quitting += () => quit = true;
        // Loading only clears the scene and sets its name; BuildIfLoaded builds it before the
        // first frame.
        SceneManager.LoadScene("StartMenu");
        int frames = 0;
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            var tokens = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A leading number is the frame count: "30 D" runs 30 frames holding D; "D" alone runs
            // one frame.
            int count = tokens.Length > 0 && int.TryParse(tokens[0], out int n) ? n : 0;
            var keys = new List<KeyCode>();
            foreach (var token in tokens.Skip(count > 0 ? 1 : 0))
            {
                if (token.Contains(','))
                {
                    // Screen pixels; "400,300" is the point under the camera in the stub's 800 ×
                    // 600 screen.
                    var xy = token.Split(',').Select(float.Parse).ToArray();
                    Input.mousePosition = new Vector3(xy[0], xy[1], 0);
                }
                else if (Enum.TryParse(token, out KeyCode key)) keys.Add(key);
                else
                {
                    BuildIfLoaded();
                    // Any other token names a LoadScene method, such as ToCredits, called on the
                    // scene's Menu, which BuildIfLoaded has just made sure exists.
                    typeof(LoadScene).GetMethod(token).Invoke(GameObject.Find("Menu").GetComponent<LoadScene>(), null);
                }
            }
            // The keys hold for every frame of this line; a key not listed is released.
            Input.Hold(keys.ToArray());
            // At least one frame runs; frames counts every frame of the run, so 150 frames print t
            // 3.00.
            for (int i = 0; i < Math.Max(count, 1) && !quit; i++, frames++)
            {
                // A script can load a scene during a frame, so the new scene is built before the
                // next frame runs.
                BuildIfLoaded();
                Engine.Frame();
            }
            if (!quit) Console.WriteLine(Status(frames * Time.deltaTime));
        }
    }

    // A loaded scene starts empty.
    private static void BuildIfLoaded()
    {
        // Find sees only active objects, and every built scene has an active Menu, so its absence
        // means the scene has not been built.
        if (!GameObject.Find("Menu")) Build(SceneManager.GetActiveScene().name);
    }

    // Every scene has its Menu, the levels the level. Objects are placed inactive and activated
    // together, so that their fields are set before Awake.
    public static void Build(string scene)
    {
        placed.Clear();
        Place("Menu").AddComponent<LoadScene>();
        if (scene == "Level1" || scene == "Level2") BuildLevel();
        placed.ForEach(go => go.SetActive(true));
        // The editor draws the gizmos of the selected player.
        GameObject.Find("Player")?.SendMessage("OnDrawGizmosSelected");
    }

    /// <summary>
    /// The player, 1 wide and 2 tall, starts at (0, 1) with its feet on the start area, which spans
    /// x −4 to 4 and has its top at y 0; the wall spans x 6 to 7 and y −6 to 6.
    /// </summary>
    private static void BuildLevel()
    {
        var cam = Place("Main Camera", "MainCamera", 0, 2.5f);
        cam.AddComponent<Camera>();
        var follow = cam.AddComponent<CameraFollowY>();
        var delete = cam.AddComponent<RightClickDelete>();
        delete.clip = Clip("splat");
        // An inactive prefab, copied by Instantiate when a fruit is removed.
        delete.SplatterEffect = Prefab("Splatter");

        Place("StartArea", "StartArea", 0, -0.5f, 8, 1);
        Place("Wall", "Ground", 6.5f, 0, 1, 12);
        Place("LoseZone", "Untagged", 5, -4, 2, 1, true).AddComponent<SceneToLose>();
        Place("WinZone", "Untagged", 2.5f, 6.5f, 1, 1, true).AddComponent<SceneToWin>();
        Place("Door", "Untagged", -3.75f, 1, 0.5f, 2, true).AddComponent<ToLevel2>();

        var player = Place("Player", "Player", 0, 1);
        var script = player.AddComponent<Player>();
        player.GetComponent<CapsuleCollider2D>().size = new Vector2(1, 2);
        // At the player's feet, world (0, 0), the top of the start area.
        script.groundCheck = Child(player, "GroundCheck", 0, -1);
        script.fruitHoldPoint = Child(player, "HoldPoint", 0.6f, 0.5f);
        // The animator is a private serialized field, so it is set through reflection.
        SetSerialized(script, "animator", player.AddComponent<Animator>());
        script.clip = Clip("throw");
        script.pickUp = Clip("pickup");
        player.AddComponent<ThrowTrajectory>().throwOrigin = script.fruitHoldPoint;
        follow.target = player.transform;

        // A 0.5 box centred at y 0.25 rests on the start area.
        Fruit(Place("Apple", "Untagged", 0.8f, 0.25f));
        var dropper = Place("Dropper", "Untagged", -2, 4).AddComponent<ItemDropper>();
        // Items drop at the dropper's own position, (−2, 4).
        dropper.dropPoint = dropper.transform;
        // The item prefabs are not placed, so they stay inactive and Find never sees them.
        dropper.items.Add(Fruit(Prefab("Banana")));
        dropper.items.Add(Fruit(Prefab("Cherry")));

        var clock = Place("Clock");
        clock.AddComponent<TimerAndLose>().clockText = clock.AddComponent<TMP_Text>();

        var manager = Place("GameManager").AddComponent<GameManager>();
        manager.MusicManager = Prefab("MusicManager");
        // Added to an inactive object, the AudioSource does not play until that object is
        // activated.
        manager.MusicManager.AddComponent<AudioSource>().clip = Clip("music");
        manager.CrowdManager = Prefab("CrowdManager");
        manager.CrowdManager.AddComponent<AudioSource>().clip = Clip("crowd");

        var sixtySeven = Place("67", "67", -5, 5, 1, 1);
        var press = sixtySeven.AddComponent<PressOn67>();
        SetSerialized(press, "animator", sixtySeven.AddComponent<Animator>());
        press.clip = Clip("67");

        var fan = Place("Fan").AddComponent<Fakeplayer>();
        fan.AnimationName = "Cheer";
        SetSerialized(fan, "animator", fan.gameObject.AddComponent<Animator>());
    }

    // An inactive object, which the scripts copy or switch on.
    private static GameObject Prefab(string name, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        // Switched off before any component is added, so none wakes until SetActive(true).
        go.SetActive(false);
        return go;
    }

    // An object of the scene, with a box collider when it is given a size.
    private static GameObject Place(string name, string tag = "Untagged", float x = 0, float y = 0, float width = 0, float height = 0, bool trigger = false)
    {
        var go = Prefab(name, tag);
        go.transform.position = new Vector3(x, y, 0);
        // Without a width the object gets no collider at all.
        if (width > 0)
        {
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            box.isTrigger = trigger;
        }
        // Only placed objects are activated by Build; prefabs stay inactive.
        placed.Add(go);
        return go;
    }

    private static Transform Child(GameObject parent, string name, float x, float y)
    {
        // The child is created active and wakes with its parent, since activation reaches active
        // children.
        var child = new GameObject(name).transform;
        child.SetParent(parent.transform);
        child.localPosition = new Vector3(x, y, 0);
        return child;
    }

    /// <summary>
    /// Used both for the placed apple and for the dropper's prefabs.
    /// </summary>
    private static GameObject Fruit(GameObject go)
    {
        go.tag = "Fruit";
        go.AddComponent<Fruit>();
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        go.AddComponent<Rigidbody2D>();
        return go;
    }

    /// <summary>
    /// A clip is only its name, which the stub prints when it plays.
    /// </summary>
    private static AudioClip Clip(string name) => new() { name = name };

    // What the Inspector does for a private [SerializeField].
    public static void SetSerialized(object script, string field, object value) =>
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);

    private static string Status(float time)
    {
        // For example "t 0.02 scene Level1 | player (0.00, 1.00, 0.00) v (0.00, 0.00) facing right
        // holds nothing | camera y 2.50 | clock 11".
        var status = $"t {time:F2} scene {SceneManager.GetActiveScene().name}";
        var player = GameObject.Find("Player")?.transform;
        // Menu scenes have no player and print only time and scene.
        if (!player) return status;
        var hold = player.GetComponent<Player>().fruitHoldPoint;
        var line = player.GetComponent<LineRenderer>();
        status += $" | player {player.position} v {player.GetComponent<Rigidbody2D>().linearVelocity}"
            + $" facing {(player.localScale.x < 0 ? "left" : "right")} holds {(hold.childCount > 0 ? hold.GetChild(0).name : "nothing")}"
            + $" | camera y {Camera.main.transform.position.y:F2} | clock {GameObject.Find("Clock").GetComponent<TMP_Text>().text}";
        // The last trajectory point is shown only while the line is shown.
        return line.enabled ? status + $" | trajectory {line.positionCount} points to {line.GetPosition(line.positionCount - 1)}" : status;
    }
}
