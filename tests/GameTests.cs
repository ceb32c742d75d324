using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's scene and Input are static: one class, so the tests run one after another.
public class GameTests
{
    /// <summary>
    /// Cursor and Input are static and may hold what an earlier test left, so they are reset before
    /// the first frame.
    /// </summary>
    public GameTests()
    {
        UnityEngine.Random.InitState(1);
        Cursor.visible = true;
        Program.BuildScene();
        Input.keys.Clear();
        Input.axes.Clear();
        Engine.Frame();
    }

    static GameObject[] Named(string name) => Engine.scene.Where(g => g.name == name).ToArray();

    /// <summary>
    /// Only the keys are replaced. Mouse axes keep their last values through later frames until
    /// Mouse sets them again.
    /// </summary>
    static void Run(int frames, params string[] keys)
    {
        Input.keys = keys.ToHashSet();
        for (int i = 0; i < frames; i++) Engine.Frame();
    }

    /// <summary>
    /// Sets both axes for this and every following frame until changed.
    /// </summary>
    static void Mouse(float x, float y)
    {
        Input.axes["Mouse X"] = x;
        Input.axes["Mouse Y"] = y;
        Run(1);
    }

    // Velocity set in a frame's Update moves the body in the next frame's physics.
    static Vector3 Move(GameObject gameObject, params string[] keys)
    {
        // This first frame only sets the velocity, and the second moves by it. For the player,
        // speed 5 × 0.02 s gives a 0.1 step.
        Run(1, keys);
        Vector3 before = gameObject.transform.position;
        Run(1, keys);
        Vector3 after = gameObject.transform.position;
        return new Vector3(after.x - before.x, after.y - before.y, after.z - before.z);
    }

    static float Distance(Vector3 a, Vector3 b) =>
        MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));

    static void Near(Vector3 expected, Vector3 actual, float within = 1e-3f) =>
        Assert.True(Distance(expected, actual) < within, $"{actual.x} {actual.y} {actual.z}");

    static void Equal(float expected, float actual) => Assert.Equal(expected, actual, 0.01f);

    static string Printed(Action run)
    {
        var stdout = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        run();
        Console.SetOut(stdout);
        return output.ToString();
    }

    /// <summary>
    /// Puts the object on the ground at y = 0, turned to the given yaw in degrees.
    /// </summary>
    static void Place(GameObject gameObject, float x, float z, float yaw)
    {
        gameObject.transform.position = new Vector3(x, 0, z);
        gameObject.transform.rotation = Quaternion.Euler(0, yaw, 0);
    }

    [Fact]
    public void SpawnsTreesOnTheGridAndTearsOffItAwayFromTheCentre()
    {
        var trees = Named("Tree").Select(t => t.transform.position).ToArray();
        var tears = Named("Tear").Select(t => t.transform.position).ToArray();
        Assert.Equal(20, trees.Length);
        // Trees lie on whole-number coordinates from -20 to 19. Tears lie off that grid, and
        // nothing is within 2.5 of the origin.
        Assert.All(trees, p => Assert.True(p.x == MathF.Floor(p.x) && p.z == MathF.Floor(p.z) && p.x >= -20 && p.x <= 19 && p.z >= -20 && p.z <= 19));
        Assert.Equal(5, tears.Length);
        Assert.All(tears, p => Assert.True(p.x != MathF.Floor(p.x) && p.z != MathF.Floor(p.z)));
        Assert.All(trees.Concat(tears), p => Assert.True(Distance(p, new Vector3()) >= 2.5f));
        var music = Named("GameController")[0].GetComponents<AudioSource>();
        Assert.True(music[0].isPlaying);
        Assert.False(music[1].isPlaying);
    }

    [Fact]
    public void PlayerWalksStrafesAndTurnsWithinTheLimits()
    {
        var player = Named("Player")[0];
        Near(new Vector3(0.1f, 0, 0), Move(player, "w"));
        Near(new Vector3(-0.1f, 0, 0), Move(player, "s"));
        Near(new Vector3(0, 0, 0.1f), Move(player, "q"));
        Near(new Vector3(0, 0, -0.1f), Move(player, "e"));
        // Each axis gets 0.1/√2 ≈ 0.0707, so the diagonal step stays 0.1 long.
        Near(new Vector3(0.0707f, 0, 0.0707f), Move(player, "w", "q"));

        Run(1, "a");
        // One frame of "a" turns by rotationSpeed 2, from 90 to 88. The two "d" frames below then
        // give 88 + 4 = 92.
        Equal(88, player.transform.eulerAngles.y);
        Near(new Vector3(0.1f * MathF.Sin(88 * MathF.PI / 180), 0, 0.1f * MathF.Cos(88 * MathF.PI / 180)), Move(player, "w"));
        Run(2, "d");
        Equal(92, player.transform.eulerAngles.y);

        // 250 frames of 0.1 is 25 units, more than enough to reach the limit, so x ends clamped at
        // 20.
        Run(250, "w");
        Equal(20, player.transform.position.x);
        Run(250, "e");
        Equal(-20, player.transform.position.z);
    }

    [Fact]
    public void CameraOrbitsThePlayerAndRefusesASteepPitch()
    {
        // The constructor set this to true, so a Start in its frame must have hidden the cursor.
        Assert.False(Cursor.visible);
        var camera = Named("Camera")[0].transform;
        var player = Named("Player")[0];
        float distance = Distance(camera.position, player.transform.position);

        Mouse(0, -5);
        Equal(36.57f, camera.eulerAngles.x);
        Mouse(10, 0);
        Equal(36.57f, camera.eulerAngles.x);
        Equal(110, camera.eulerAngles.y);
        Equal(distance, Distance(camera.position, player.transform.position));

        float height = camera.position.y;
        // The pitch change is too steep, so it is dropped whole and the height stays. The yaw part
        // still applies at 2 degrees per unit: 5 takes 110 to 120.
        Mouse(5, -25);
        Equal(36.57f, camera.eulerAngles.x);
        Equal(height, camera.position.y);
        Equal(120, camera.eulerAngles.y);

        // The axes are zeroed first, or the last mouse move would keep turning the camera while
        // the player walks.
        Mouse(0, 0);
        Run(20, "w");
        Equal(distance, Distance(camera.position, player.transform.position));
    }

    [Fact]
    public void TearsWalkTheirHeadingAndTurnBackAtTheBorder()
    {
        // Only the tear under test is left, so that no other one comes between.
        var tear = Named("Tear")[0];
        Engine.scene.RemoveAll(g => g.name == "Tear" && g != tear);
        Place(tear, 5, 5, 60);
        tear.transform.position = new Vector3(5, 3, 5);
        // Speed 3 × 0.02 s = 0.06 along a 60-degree heading, and the tear started at height 3 must
        // end on the ground.
        Near(new Vector3(0.06f * MathF.Sin(MathF.PI / 3), 0, 0.06f * MathF.Cos(MathF.PI / 3)), Move(tear));
        Equal(0, tear.transform.position.y);

        // The free coordinate still moves by up to 0.06 in the frame.
        foreach (var (x, z, yaw, turned) in new[] { (20.1f, 0f, 60f, 300f), (-20.1f, 0f, 240f, 120f), (0f, 20.1f, 30f, 150f), (0f, -20.1f, 150f, 30f) })
        {
            Place(tear, x, z, yaw);
            Run(1);
            // A tear past the border is put back at ±19.5 on that axis. Its heading is mirrored
            // there: 60 becomes 360 − 60 = 300 at the x border, and 30 becomes 180 − 30 = 150 at
            // the z border.
            Near(new Vector3(x * 19.5f / 20.1f, 0, z * 19.5f / 20.1f), tear.transform.position, 0.07f);
            Equal(turned, tear.transform.eulerAngles.y);
        }
    }

    [Fact]
    public void TouchingTearsSwapHeadingsAndATearThatTouchesThePlayerIsDestroyed()
    {
        var tears = Named("Tear");
        // The two tears are 0.5 apart, under the contact distance of 1, so in one frame their
        // headings swap, 0 with 90.
        Place(tears[0], 5, 5, 0);
        Place(tears[1], 5, 5.5f, 90);
        Run(1);
        Equal(90, tears[0].transform.eulerAngles.y);
        Equal(0, tears[1].transform.eulerAngles.y);
        Assert.True(tears[0].GetComponent<AudioSource>().isPlaying && tears[1].GetComponent<AudioSource>().isPlaying);

        var player = Named("Player")[0];
        Assert.False(player.GetComponent<AudioSource>().isPlaying);
        // At 0.5 from the origin the test expects this tear to touch the player. It is gone once
        // the frame ends.
        Place(tears[2], 0.5f, 0, 0);
        Run(1);
        Assert.DoesNotContain(tears[2], Engine.scene);
        Assert.True(player.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void MusicSwitchesOnceWhenNoTearIsLeft()
    {
        foreach (var tear in Named("Tear")) Place(tear, 0.5f, 0, 0);
        // All tears are stacked on the player, and five frames show whether the music switches
        // more than once.
        string output = Printed(() => Run(5));

        Assert.Empty(Named("Tear"));
        // Switched once, and never started again.
        Assert.Equal(new[] { "GameController: AudioSource 0 stops", "GameController: AudioSource 1 plays" },
            output.Split(Environment.NewLine).Where(line => line.StartsWith("GameController")));
    }

    [Fact]
    public void EscapeQuitsAndEndsTheRun()
    {
        // Frame 1 is empty and frame 2 presses escape. The loop then stops before reading "w", so
        // no "frame 3" line is printed.
        Console.SetIn(new StringReader("\nescape\nw\n"));
        string output = Printed(() => Program.Main(new[] { "1" }));
        Assert.EndsWith("quit" + Environment.NewLine, output);
        Assert.DoesNotContain("frame 3", output);
    }
}
