/*
 * Builds a scene with a game controller, a player and a camera, keeping the tree and tear prefabs
 * outside it, then runs Engine one frame per line of standard input. Each line's tokens become
 * that frame's held keys, or the mouse axes for a mouse=DX,DY token. After each frame it prints
 * the Enemy count and every scene object whose position or angles changed. It stops at end of
 * input or once a frame sets Engine.quit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays the host: builds the game's scene in code, as Unity would load it, and runs it one frame
/// per line of standard input.
/// </summary>
public static class Program
{
    public static void BuildScene()
    {
        // Resetting the static scene and quit flag lets BuildScene run again, as the tests do
        // before each test.
        Engine.scene.Clear();
        Engine.quit = false;

        // Prefabs: not in the scene. No art is drawn, so a tree is a transform alone.
        var tree = new GameObject("Tree");
        // Clones copy this tag, so every Tear in the scene is counted by
        // FindGameObjectsWithTag("Enemy").
        var tear = new GameObject("Tear") { tag = "Enemy" };
        tear.AddComponent<Rigidbody>();
        tear.AddComponent<AudioSource>();
        var tearController = tear.AddComponent<TearController>();
        tearController.speed = 3;
        tearController.limits = 20;
        tearController.delta = 0.5f;

        var game = new GameObject("GameController");
        var gameController = game.AddComponent<GameController>();
        gameController.trees = new Trees { tree = tree, n = 20, range = 20 };
        gameController.tears = new Tears { tear = tear, n = 5, range = 15 };
        // Engine.Add plays the first source at once; the second stays silent, and the tests expect
        // the two to swap when no tear is left.
        game.AddComponent<AudioSource>().playOnAwake = true;
        game.AddComponent<AudioSource>();

        var player = new GameObject("Player") { tag = "Player" };
        player.AddComponent<Rigidbody>();
        player.AddComponent<AudioSource>();
        var playerController = player.AddComponent<PlayerController>();
        playerController.speed = 5;
        playerController.rotationSpeed = 2;
        playerController.limits = 20;

        var camera = new GameObject("Camera");
        camera.AddComponent<CameraController>().player = player;

        Engine.Add(game);
        Engine.Add(player);
        Engine.Add(camera);
    }

    public static void Main(string[] args)
    {
        // This keeps the decimal point a dot, so it can't clash with the comma between DX and DY,
        // and the F2 output stays the same on every machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        if (args.Length > 0) UnityEngine.Random.InitState(int.Parse(args[0]));
        BuildScene();

        var labels = new Dictionary<GameObject, string>();
        var shown = new Dictionary<GameObject, string>();
        string line;
        // quit is checked before the next line is read, so lines after the quitting frame are
        // never consumed.
        for (int frame = 1; !Engine.quit && (line = Console.ReadLine()) != null; frame++)
        {
            Input.keys.Clear();
            Input.axes.Clear();
            foreach (string token in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                if (!token.StartsWith("mouse="))
                {
                    Input.keys.Add(token);
                    continue;
                }
                string[] xy = token.Substring(6).Split(',');
                if (xy.Length == 2 && float.TryParse(xy[0], out float dx) && float.TryParse(xy[1], out float dy))
                {
                    Input.axes["Mouse X"] = dx;
                    Input.axes["Mouse Y"] = dy;
                }
                else Console.Error.WriteLine($"frame {frame}: {token} is not mouse=DX,DY");
            }

            Engine.Frame();

            if (frame > 1) Console.WriteLine($"frame {frame}: {GameObject.FindGameObjectsWithTag("Enemy").Length} enemies");
            foreach (var gameObject in Engine.scene)
            {
                if (!labels.ContainsKey(gameObject))
                    labels[gameObject] = gameObject.name + " " + (labels.Keys.Count(g => g.name == gameObject.name) + 1);
                Vector3 p = gameObject.transform.position, e = gameObject.transform.eulerAngles;
                string text = $"{labels[gameObject]} ({p.x:F2}, {p.y:F2}, {p.z:F2}) ({e.x:F2}, {e.y:F2}, {e.z:F2})";
                // A new object, or a change that survives two-decimal rounding, prints a line.
                if (shown.GetValueOrDefault(gameObject) != text) Console.WriteLine(text);
                shown[gameObject] = text;
            }
            if (Engine.quit) Console.WriteLine("quit");
        }
    }
}
