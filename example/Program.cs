// The host's part: starts the entry scene, runs the player loop and takes typed commands, one a line,
// from standard input or --script FILE. Everything it prints comes from the scripts or from `show`.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    public static class Program
    {
        public static string ServerUrl = "http://127.0.0.1:8080";

        public static int Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            string script = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
                switch (args[i])
                {
                    case "--server": ServerUrl = args[i + 1].TrimEnd('/'); break;
                    case "--data": Application.persistentDataPath = Path.GetFullPath(args[i + 1]); break;
                    case "--script": script = args[i + 1]; break;
                    case "--timescale": Time.timeScale = float.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
                    default: Console.Error.WriteLine("usage: Example --server URL --data DIR [--script FILE] [--timescale N]"); return 2;
                }
            Directory.CreateDirectory(Application.persistentDataPath);
            Start();
            var input = script == null ? Console.In : new StreamReader(script);
            string line;
            while (!Application.QuitRequested && (line = input.ReadLine()) != null)
                if (!Run(line)) break;
            return 0;
        }

        /// <summary>Registers both scenes and builds the entry scene.</summary>
        public static void Start()
        {
            Engine.RegisterScene(EntryScene.Name, EntryScene.Build);
            Engine.RegisterScene(HillScene.Name, HillScene.Build);
            Engine.LoadScene(EntryScene.Name);
        }

        /// <summary>Runs one command; false ends the run.</summary>
        public static bool Run(string line)
        {
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "wait": Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                case "click": Click(arg); break;
                case "tap": Tap(arg); break;
                case "swipe": Swipe(arg); break;
                case "pinch": Pinch(arg); break;
                case "wheel": Wheel(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                case "tilt": Tilt(arg); break;
                case "key": Input.PressKey(arg); Engine.Step(); break;
                case "show": Show(arg); break;
                case "quit": return false;
                default: Console.WriteLine("unknown command: " + line); break;
            }
            return true;
        }

        static GameObject Found(string path)
        {
            var go = Engine.FindPath(path);
            if (go == null) Console.WriteLine("no object at " + path);
            return go;
        }

        /// <summary>Taps a button: selects it, then clicks it, as a finger on the screen would.</summary>
        public static void Click(string path)
        {
            var go = Found(path);
            if (go == null) return;
            var button = go.GetComponent<Button>();
            if (!go.activeInHierarchy || button == null || !button.enabled || !button.interactable)
            {
                Console.WriteLine("cannot click " + path + (go.activeInHierarchy ? " (not interactable)" : " (inactive)"));
                return;
            }
            foreach (var h in go.GetComponents<ISelectHandler>()) h.OnSelect(new BaseEventData());
            button.onClick.Invoke();
            Engine.Step();
        }

        /// <summary>Mouse (and finger) down and up over a world object.</summary>
        public static void Tap(string path)
        {
            var go = Found(path);
            if (go == null || Camera.main == null) return;
            var c2 = go.GetComponent<Collider2D>();
            var c3 = go.GetComponent<Collider>();
            Vector3 at = go.transform.position + (c3 != null ? Vector3.Scale(c3.center, go.transform.lossyScale) : c2 != null ? (Vector3)Vector3.Scale(c2.offset, go.transform.lossyScale) : Vector3.zero);
            Vector3 screen = Camera.main.WorldToScreenPoint(at);
            screen.z = 0;
            Input.SetMouseButton(0, true, screen);
            Input.SetTouches(new Touch { position = screen, phase = TouchPhase.Began });
            Engine.Step();
            Input.SetMouseButton(0, false, screen);
            Input.SetTouches(new Touch { position = screen, phase = TouchPhase.Ended });
            Engine.Step();
        }

        /// <summary>A one-finger swipe across a third of the screen over a few frames.</summary>
        public static void Swipe(string direction)
        {
            Vector2 d = direction switch { "left" => new Vector2(-1, 0), "right" => new Vector2(1, 0), "up" => new Vector2(0, 1), "down" => new Vector2(0, -1), _ => Vector2.zero };
            if (d == Vector2.zero) { Console.WriteLine("swipe left/right/up/down"); return; }
            var start = new Vector2(Screen.width / 2f, Screen.height / 2f);
            float length = Math.Min(Screen.width, Screen.height) / 3f;
            Vector2 last = start;
            Gesture((done, phase) =>
            {
                Vector2 p = start + d * (length * done);
                Input.SetTouches(new Touch { position = p, deltaPosition = p - last, phase = phase });
                Input.SetMouseButton(0, phase != TouchPhase.Ended, p);
                last = p;
            });
        }

        /// <summary>A touch gesture's frames: it begins, moves a sixth of its way a frame, then ends; each
        /// frame is given the share of the way done and the phase.</summary>
        static void Gesture(Action<float, TouchPhase> frame)
        {
            const int steps = 6;
            for (int i = 0; i <= steps + 1; i++)
            {
                frame((float)Math.Min(i, steps) / steps, i == 0 ? TouchPhase.Began : i > steps ? TouchPhase.Ended : TouchPhase.Moved);
                Engine.Step();
            }
        }

        /// <summary>Two fingers closing (in) or spreading (out) by half the screen's width over a few frames.</summary>
        public static void Pinch(string how)
        {
            if (how != "in" && how != "out") { Console.WriteLine("pinch in/out"); return; }
            var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
            float from = Screen.width / 8f, to = Screen.width * 3 / 8f;
            if (how == "in") (from, to) = (to, from);
            float last = from;
            Gesture((done, phase) =>
            {
                float half = from + (to - from) * done;
                var move = new Vector2(half - last, 0);
                Input.SetTouches(new Touch { position = centre - new Vector2(half, 0), deltaPosition = -move, phase = phase },
                                 new Touch { position = centre + new Vector2(half, 0), deltaPosition = move, phase = phase });
                last = half;
            });
        }

        /// <summary>The mouse wheel turned by N over a few frames (positive zooms in).</summary>
        public static void Wheel(float amount)
        {
            const int steps = 6;
            for (int i = 0; i < steps; i++)
            {
                Input.SetScroll(amount / steps);
                Engine.Step();
            }
        }

        /// <summary>The device tilted by X and Y for half a second, then laid flat again.</summary>
        public static void Tilt(string xy)
        {
            var v = xy.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Input.acceleration = new Vector3(float.Parse(v[0], CultureInfo.InvariantCulture), float.Parse(v[1], CultureInfo.InvariantCulture), 0);
            Engine.Run(0.5f);
            Input.acceleration = Vector3.zero;
        }

        /// <summary>Prints whether the object is active and, where it has one, its Text (a Camera: its position and size).</summary>
        public static void Show(string path)
        {
            var go = Found(path);
            if (go == null) return;
            var text = go.GetComponent<Text>() ?? go.GetComponentInChildren<Text>(true);
            var cam = go.GetComponent<Camera>();
            var p = go.transform.position;
            Console.WriteLine(path + ": " + (go.activeInHierarchy ? "active" : "inactive") + (text != null ? " text=\"" + text.text.Replace("\n", "\\n") + "\"" : "") +
                (cam != null ? string.Format(CultureInfo.InvariantCulture, " position=({0:F2}, {1:F2}, {2:F2}) size={3:F2}", p.x, p.y, p.z, cam.orthographicSize) : ""));
        }
    }
}
