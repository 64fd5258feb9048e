// The start: plays the Unity player's part. It loads the first scene on the engine stand-in, runs frames at about
// 30 a second, and between frames takes the phone's screen and finger from standard input:
//   click <path>          the object's OnClick (the path may hold spaces, as "New Game Object")
//   type <path> <text>    fills the object's input and submits it
//   press <path>          a finger down on the object, held (a HUD button, the joystick)
//   drag <path> <dx> <dy> the held finger moved dx, dy pixels from the object (the joystick's direction)
//   release <path>        the held finger lifted, which taps the object
//   dump                  the active objects, with each label's text and sprite's name
//   wait <seconds>        runs frames for that long before the next command
//   pause, resume         sends the application to the background and brings it back
//   quit                  the app is closed (OnApplicationQuit)
// No game logic lives here.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

static class Program
{
    const float FrameTime = 1f / 30f;
    const string FirstScene = "UpdatePage";
    static readonly List<string> s_Fingers = new List<string>();

    static int Main(string[] args)
    {
        Engine.DataPath = AppContext.BaseDirectory;
        Application.persistentDataPath = args.Length > 0 ? args[0]
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GamePlayer");

        if (Type.GetType(FirstScene + ", Game") == null)
            Console.WriteLine("Player: " + FirstScene + ".cs is not in the build yet; loading scene " + FirstScene + " anyway");
        else
            Console.WriteLine("Player: loading scene " + FirstScene);
        Application.LoadLevel(FirstScene);

        BlockingCollection<string> commands = new BlockingCollection<string>();
        Thread reader = new Thread(delegate()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) commands.Add(line);
            commands.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();

        float waitUntil = 0f;
        while (!Application.QuitRequested)
        {
            DateTime frameStart = DateTime.UtcNow;
            Engine.Step(FrameTime);
            string command;
            while (Time.realtimeSinceStartup >= waitUntil && commands.TryTake(out command))
            {
                if (!Run(command.Trim(), ref waitUntil))
                {
                    Engine.Quit();
                    return 0;
                }
            }
            if (commands.IsCompleted && Time.realtimeSinceStartup >= waitUntil) break;
            TimeSpan left = TimeSpan.FromSeconds(FrameTime) - (DateTime.UtcNow - frameStart);
            if (left > TimeSpan.Zero) Thread.Sleep(left);
        }
        Engine.Quit();
        return 0;
    }

    static bool Run(string command, ref float waitUntil)
    {
        if (command.Length == 0) return true;
        Console.WriteLine("> " + command);
        string[] parts = command.Split(new char[] { ' ' }, command.StartsWith("click ") ? 2 : 3);
        switch (parts[0])
        {
            case "quit":
                return false;
            case "wait":
                waitUntil = Time.realtimeSinceStartup + float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
                return true;
            case "dump":
                foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
                    if (go.transform.parent == null) Dump(go, 0);
                return true;
            case "pause":
            case "resume":
                Engine.ApplicationPause(parts[0] == "pause");
                return true;
            case "click":
            case "type":
                GameObject target = parts.Length > 1 ? GameObject.Find(parts[1]) : null;
                if (target == null)
                {
                    Console.WriteLine("Player: no active object " + (parts.Length > 1 ? parts[1] : ""));
                    return true;
                }
                if (target.collider != null && !target.collider.enabled)
                    Console.WriteLine("Player: " + parts[1] + " does not take touches now");
                else if (parts[0] == "type")
                {
                    UICamera.Notify(target, "OnSelect", true);
                    UICamera.Notify(target, "OnInput", (parts.Length > 2 ? parts[2] : string.Empty) + "\n");
                }
                else
                {
                    UICamera.Notify(target, "OnPress", true);
                    UICamera.Notify(target, "OnPress", false);
                    UICamera.Notify(target, "OnClick", null);
                }
                return true;
            case "press":
            case "drag":
            case "release":
                string[] args = command.Split(' ');
                GameObject held = args.Length > 1 ? GameObject.Find(args[1]) : null;
                if (held == null)
                {
                    Console.WriteLine("Player: no active object " + (args.Length > 1 ? args[1] : ""));
                    return true;
                }
                if (!s_Fingers.Contains(args[1])) s_Fingers.Add(args[1]);
                int finger = s_Fingers.IndexOf(args[1]);
                if (parts[0] == "press") UICamera.Notify(held, "OnPress", true);
                Vector3 at = UICamera.currentCamera != null ? UICamera.currentCamera.WorldToScreenPoint(held.transform.position) : Vector3.zero;
                if (parts[0] == "press")
                    Engine.Touch(finger, at, TouchPhase.Began);
                else if (parts[0] == "drag" && args.Length > 3)
                {
                    Vector2 delta = new Vector2(float.Parse(args[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(args[3], System.Globalization.CultureInfo.InvariantCulture));
                    Engine.Touch(finger, new Vector2(at.x, at.y) + delta, TouchPhase.Moved);
                    UICamera.Notify(held, "OnDrag", delta);
                }
                else if (parts[0] == "release")
                {
                    Engine.Touch(finger, at, TouchPhase.Ended);
                    s_Fingers[finger] = string.Empty;
                    UICamera.Notify(held, "OnPress", false);
                    UICamera.Notify(held, "OnClick", null);
                }
                // The finger's change is seen by a frame before the next command.
                waitUntil = Time.realtimeSinceStartup + FrameTime;
                return true;
            default:
                Console.WriteLine("Player: commands are click <path>, type <path> <text>, press <path>, drag <path> <dx> <dy>, release <path>, dump, wait <seconds>, pause, resume, quit");
                return true;
        }
    }

    static void Dump(GameObject go, int depth)
    {
        if (!go.activeInHierarchy) return;
        StringBuilder line = new StringBuilder();
        line.Append(' ', depth * 2).Append(go.name);
        foreach (Component c in go.GetComponents<Component>())
        {
            string shown = Shown(c, "UILabel", "text") ?? Shown(c, "UISprite", "spriteName");
            if (shown != null) line.Append("  [").Append(c.GetType().Name).Append(": ").Append(shown).Append(']');
        }
        Console.WriteLine(line.ToString());
        foreach (Transform child in go.transform) Dump(child.gameObject, depth + 1);
    }

    static string Shown(Component c, string typeName, string member)
    {
        for (Type t = c.GetType(); t != null; t = t.BaseType)
        {
            if (t.Name != typeName) continue;
            PropertyInfo p = t.GetProperty(member);
            object v = p != null ? p.GetValue(c) : null;
            return v == null ? string.Empty : v.ToString();
        }
        return null;
    }
}
