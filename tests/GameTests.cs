/*
 * Runs the scripts of src/ on the stub engine under xUnit and checks what they do by velocities,
 * positions and the console text they print. The constructor sends the console to a string writer,
 * empties the one global scene, runs a single frame and then builds Level1 through Program.Build.
 * Each test then holds keys or aims the mouse for a number of frames through Run, MouseAt and the
 * small action helpers, and asserts on the objects or on Printed. The engine, Input and Console
 * are static and shared, so the tests must run one at a time, as the assembly attribute below
 * makes them.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The stand-in is one global scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Console.WriteLine ends lines with the writer's NewLine, so fixing it to "\n" lets the
    /// expected strings below match on every platform.
    /// </summary>
    private readonly StringWriter output = new() { NewLine = "\n" };

    public GameTests()
    {
        Console.SetOut(output);
        // Destroys whatever the previous test left and clears its coroutines.
        SceneManager.LoadScene("Level1");
        // The frame on an empty scene sets the held keys to none, so a key still held when the
        // previous test ended does not count as already pressed and block GetKeyDown here.
        Run(1);
        Program.Build("Level1");
    }

    private string Printed => output.ToString();
    /// <summary>
    /// Splitting around the text gives one more piece than it has matches: "a x b x" split on "x"
    /// gives 3 pieces, so 2.
    /// </summary>
    private int Count(string text) => Printed.Split(text).Length - 1;
    private static string Scene => SceneManager.GetActiveScene().name;
    private static GameObject Find(string name) => GameObject.Find(name);
    private static Transform PlayerAt => Find("Player").transform;
    private static Vector2 HoldPoint => Find("Player").GetComponent<Player>().fruitHoldPoint.position;
    private static Vector2 Velocity(string name) => Find(name).GetComponent<Rigidbody2D>().linearVelocity;

    /// <summary>
    /// The keys stay held for every frame of this call; Run(n) with no keys releases them all.
    /// </summary>
    private static void Run(int frames, params KeyCode[] keys)
    {
        Input.Hold(keys);
        for (int i = 0; i < frames; i++) Engine.Frame();
    }

    /// <summary>
    /// Inverts the stub camera's 800 × 600 screen at 60 px a unit: world (6, 3) with the camera at
    /// (0, 2.5) gives screen (760, 330).
    /// </summary>
    private static void MouseAt(float x, float y)
    {
        var cam = Camera.main.transform.position;
        Input.mousePosition = new Vector3((x - cam.x) * 60 + 400, (y - cam.y) * 60 + 300, 0);
    }

    /// <summary>
    /// The frame with nothing held releases E, so the next PressE is a new key press.
    /// </summary>
    private static void PressE()
    {
        Run(1, KeyCode.E);
        Run(1);
    }

    /// <summary>
    /// Picks up the apple, then aims at (6, 3), which lies inside the wall spanning x 6 to 7, and
    /// holds the left button to charge.
    /// </summary>
    private static void PickUpAndCharge(int frames)
    {
        PressE();
        MouseAt(6, 3);
        Run(frames, KeyCode.Mouse0);
    }

    /// <summary>
    /// Fifty frames of charge and sixty more after the release give the apple time to reach the
    /// wall.
    /// </summary>
    private static GameObject ThrowAtWall()
    {
        PickUpAndCharge(50);
        Run(60);
        return Find("Apple");
    }

    [Fact]
    public void WalkMovesAtMoveSpeedAndFlipsFacing()
    {
        Run(10, KeyCode.D);
        // Expects a walk speed of 6 units a second.
        Assert.Equal(6, Velocity("Player").x);
        Assert.Contains("Player: animation WalkAnimation", Printed);
        Run(2, KeyCode.A);
        Assert.Equal(-1, PlayerAt.localScale.x);
        Run(2);
        // Facing stays left after the keys are released.
        Assert.Equal(-1, PlayerAt.localScale.x);
        Assert.EndsWith("Player: animation IdleAnimation\n", Printed);
    }

    [Fact]
    public void JumpSetsVerticalSpeedSteersLessInTheAirAndLands()
    {
        Run(1, KeyCode.Space);
        Run(1);
        // A jump speed of 12 less one 0.02 s physics step of gravity: 12 − 0.1962 = 11.8038.
        Assert.Equal(12 - 9.81f * 0.02f, Velocity("Player").y, 3);
        Run(5);
        Assert.EndsWith("Player: animation InAirAnim\n", Printed);
        Run(2, KeyCode.D);
        // In the air the steering reaches only 0.8 of the walk speed, 4.8.
        Assert.Equal(0.8f * 6, Velocity("Player").x, 3);
        Run(150);
        // The player lands back on the start area, whose top is y 0, so its 2-unit capsule centres
        // at y 1.
        Assert.Equal(1, PlayerAt.position.y);
    }

    // Coyote time and the jump buffer: a press just off the edge or just before landing jumps.
    [Theory]
    [InlineData(3.5f, 1, 7, true)]
    [InlineData(3.5f, 1, 13, false)]
    [InlineData(0, 1.3f, 6, true)]
    [InlineData(0, 1.3f, 1, false)]
    public void JumpTakesAPressJustOffTheEdgeOrJustBeforeLanding(float x, float y, int frames, bool jumps)
    {
        // From x 3.5 the player walks off the start area's right edge at x 4; from y 1.3 it falls
        // onto it. Seven or six frames put the press just after the edge or just before landing;
        // thirteen frames is too long after, one frame too early.
        PlayerAt.position = new Vector3(x, y, 0);
        Run(frames, KeyCode.D);
        Run(1, KeyCode.D, KeyCode.Space);
        Run(10, KeyCode.D);
        // Standing height is 1, so above 1.5 means a jump happened.
        Assert.Equal(jumps, PlayerAt.position.y > 1.5f);
    }

    [Fact]
    public void PickUpTakesOnlyAFruitInReach()
    {
        var apple = Find("Apple");
        // Two units left of the player is out of reach.
        apple.transform.position = new Vector3(-2, 0.25f, 0);
        PressE();
        // A collider in reach that is not a fruit must not be taken either.
        new GameObject("Crate").AddComponent<BoxCollider2D>().transform.position = new Vector3(-1.2f, 1.5f, 0);
        PressE();
        Assert.DoesNotContain("pickup", Printed);
        apple.transform.position = new Vector3(0.8f, 0.25f, 0);
        PressE();
        Assert.Equal(HoldPoint, (Vector2)apple.transform.position);
        // The held fruit sits on the hold point with its collider switched off.
        Assert.False(apple.GetComponent<Collider2D>().enabled);
        Assert.Contains("Player: sound pickup\nPlayer: animation IdleArmsAnim", Printed);
    }

    [Theory]
    [InlineData(50, 10)]
    [InlineData(100, 15)]
    public void ReleaseThrowsTheChargeTowardTheMouseOneStepLater(int frames, float charge)
    {
        // Expects 50 frames of charge to give a throw speed of 10, and 100 frames 15.
        PickUpAndCharge(frames);
        Run(1);
        // On the frame of the release the apple is still at rest; its speed is given one frame
        // later.
        Assert.Equal(Vector2.zero, Velocity("Apple"));
        Assert.Contains("Player: sound throw", Printed);
        Run(1);
        // Comparing the two-decimal text absorbs float rounding in the direction.
        Assert.Equal($"{(new Vector2(6, 3) - HoldPoint).normalized * charge}", $"{Velocity("Apple")}");
    }

    [Fact]
    public void FruitSticksToGroundAndBecomesAFoothold()
    {
        Run(5);
        // Landing on the start area leaves the apple a plain Fruit.
        Assert.Equal("Fruit", Find("Apple").tag);
        var apple = ThrowAtWall();
        Assert.Null(apple.GetComponent<Rigidbody2D>());
        Assert.Equal("StickingFruit", apple.tag);
        Assert.Contains("Apple: sound sticky\nHallo ich lebe", Printed);
        // Drops the player from 3 units above, just left of the stuck apple.
        PlayerAt.position = apple.transform.position + new Vector3(-0.3f, 3, 0);
        Run(100);
        // Player half-height 1 plus the apple's half-height 0.25 puts the player's centre 1.25
        // above the apple.
        Assert.Equal(apple.transform.position.y + 1.25f, PlayerAt.position.y, 3);
        Assert.EndsWith("Player: animation IdleAnimation\n", Printed);
    }

    [Fact]
    public void TrajectoryShowsTheArcWhileTheMouseIsHeld()
    {
        MouseAt(6, 3);
        Run(10, KeyCode.Mouse0);
        var line = Find("Player").GetComponent<LineRenderer>();
        // The 25th point is where a launch at speed 3 toward the mouse would be after 2.4 s under
        // gravity.
        var end = HoldPoint + (new Vector2(6, 3) - HoldPoint).normalized * 3 * 2.4f + 0.5f * Physics2D.gravity * 2.4f * 2.4f;
        Assert.Equal(25, line.positionCount);
        Assert.Equal($"{end}", $"{(Vector2)line.GetPosition(24)}");
        Assert.True(line.enabled);
        Run(1);
        // Releasing the button hides the arc.
        Assert.False(line.enabled);
    }

    [Fact]
    public void RightClickRemovesOnlyAStuckFruit()
    {
        MouseAt(0.8f, 0.25f);
        // A right click on the loose apple on the start area leaves it in place.
        Run(1, KeyCode.Mouse1);
        Assert.True(Find("Apple"));
        var apple = ThrowAtWall();
        var at = apple.transform.position;
        MouseAt(at.x, at.y);
        Run(1, KeyCode.Mouse1);
        // The destroyed apple tests false.
        Assert.False(apple);
        Assert.Contains($"Splatter(Clone) at {at}\nMain Camera: sound splat", Printed);
        // Only the printed clone line contains "Splatter", so exactly one splatter was made.
        Assert.Equal(1, Count("Splatter"));
    }

    [Fact]
    public void DropperDropsItemsInOrderAndWraps()
    {
        for (int i = 0; i < 3; i++)
        {
            // Each press of F is followed by a frame with F released, so every press is a new one.
            Run(1, KeyCode.F);
            Run(1);
        }
        // With no items left, a further press of F drops nothing.
        Find("Dropper").GetComponent<ItemDropper>().items.Clear();
        Run(1, KeyCode.F);
        var drops = Printed.Split('\n').Where(l => l.Contains("(Clone)"));
        // The third drop wraps back to the first item.
        Assert.Equal(new[] { "Banana", "Cherry", "Banana" }.Select(n => n + "(Clone) at (-2.00, 4.00, 0.00)"), drops);
    }

    [Fact]
    public void CameraFollowsTheHeightOutsideTheDeadZoneWithinItsLimits()
    {
        var camera = Camera.main.transform;
        var follow = camera.GetComponent<CameraFollowY>();
        camera.position = new Vector3(0, 2.2f, 0);
        Run(20);
        // With the player at y 1, a camera at 2.2 sits in the dead zone and does not move.
        Assert.Equal(2.2f, camera.position.y);
        follow.useLimits = true;
        follow.maxY = 4;
        // The wall's top is y 6, so the player stands on it at y 7.
        PlayerAt.position = new Vector3(6.5f, 7, 0);
        Run(100);
        // With limits on, the camera stops at maxY.
        Assert.Equal(4, camera.position.y);
        follow.useLimits = false;
        Run(100);
        Assert.InRange(camera.position.y, 8, 8.5f);
    }

    [Fact]
    public void ClockCountsDownAndLosesOnceAtZero()
    {
        // The clock text is whole seconds counting down.
        var clock = Find("Clock").GetComponent<TMP_Text>();
        Run(1);
        Assert.Equal("11", clock.text);
        Run(100);
        // After 101 frames, 2.02 s, the shown count has fallen from 11 to 9.
        Assert.Equal("9", clock.text);
        Run(510);
        Assert.Equal("Lose", Scene);
        // Both lines are printed once, though frames keep running until the scene changes.
        Assert.Equal(1, Count("Interval tick!"));
        Assert.Equal(1, Count("Time's up!"));
    }

    [Theory]
    [InlineData("WinZone", "Win")]
    [InlineData("LoseZone", "Lose")]
    [InlineData("Door", "Level2")]
    public void OnlyThePlayerEnteringAZoneLoadsItsScene(string zone, string scene)
    {
        Run(1);
        // Only the apple enters the zone, which must not change the scene.
        Find("Apple").transform.position = Find(zone).transform.position;
        Run(1);
        Assert.Equal("Level1", Scene);
        PlayerAt.position = Find(zone).transform.position;
        Run(1);
        Assert.Equal(scene, Scene);
    }

    [Fact]
    public void MenuButtonsLoadTheirScenesAndExitQuits()
    {
        var menu = Find("Menu").GetComponent<LoadScene>();
        // Each button is called by name, as the host does for a typed button.
        foreach (var (button, scene) in new[] { ("ToCredits", "Credits"), ("ToLevel2", "Level2"), ("ToLevel1", "Level1"), ("LoadHomeMenu", "StartMenu") })
        {
            typeof(LoadScene).GetMethod(button).Invoke(menu, null);
            Assert.Equal(scene, Scene);
        }
        bool quit = false;
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        menu.Exit();
        // The event is static, so the handler is removed to keep it from outliving this test.
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void ClickOn67LogsPlaysAndRestartsItsAnimation()
    {
        Run(1);
        MouseAt(-5, 5);
        Run(1, KeyCode.Mouse0);
        // Log, sound and animation come in this order on one click.
        Assert.EndsWith("Hai 67 hihi\n67: sound 67\n67: animation 67Anim\n", Printed);
        Program.SetSerialized(Find("67").GetComponent<PressOn67>(), "animator", null);
        // The frame with nothing held releases the button, so the next click is a new press.
        Run(1);
        Run(1, KeyCode.Mouse0);
        Assert.Equal(2, Count("Hai 67 hihi"));
        // With the animator gone, the second click still logs but plays no sound.
        Assert.Equal(1, Count("67: sound"));
    }

    [Fact]
    public void GameManagerStartsTheMusicAndKeepsOneInstance()
    {
        Run(1);
        Assert.Contains("MusicManager: sound music\nCrowdManager: sound crowd", Printed);
        // A second GameManager destroys its own object, which then tests false.
        Assert.False(new GameObject("GameManager").AddComponent<GameManager>().gameObject);
        Assert.Same(Find("GameManager").GetComponent<GameManager>(), GameManager.Instance);
    }

    [Fact]
    public void FanPlaysItsAnimationOnce()
    {
        Run(10);
        // Ten frames run, yet the cheer plays only once.
        Assert.Equal(1, Count("Fan: animation Cheer"));
    }
}
