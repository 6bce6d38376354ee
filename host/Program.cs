// The host that plays Unity's part: runs the frame loop, hands the player's input to the scripts, reads commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace SentryHost
{
    public static class Program
    {
        // dotnet run --project host -- <savefolder> [commandfile]   (commands from the file, else stdin)
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Host <savefolder> [commandfile]");
                return 2;
            }
            Game game = new Game(args[0], Console.Out);
            game.Load(Scenes.Splash);
            using (TextReader input = args.Length > 1 ? File.OpenText(args[1]) : Console.In)
                game.RunAll(input);
            return 0;
        }
    }

    // The game as Unity would run it, for Program and for the tests:
    //   new Game(saveFolder, output)  sets Application.dataPath = saveFolder/Data (created) and resets the engine's
    //                                 statics (time, input, quit, URLs, Play Games screens, ad result, network);
    //                                 no scene yet
    //   Load(scene)                   clears the scene, builds SCENE (Scenes.Names), prints "scene: NAME"
    //   Frame() / Frames(n)           runs one / n frames of 0.02 s (Frames stops when the game quits)
    //   Run(commandLine)              runs one command (below); RunAll(reader) runs every line until the end or quit
    //   Show()                        what the screen shows, one item a line (the `show` command prints it)
    //   Scene, Errors, Quit           the loaded scene's name, script exceptions caught so far, Application.QuitRequested
    // Commands: frames N | tap [OBJECT] | click [OBJECT] | drag DX DY | key NAME | press METHOD [ARG] |
    //   ad finished|skipped|failed | network on|off | ui OBJECT|none | show.   `#` comments and blank lines are skipped.
    public class Game
    {
        public const float FrameTime = 0.02f;

        readonly TextWriter output;
        readonly HashSet<object> awoken = new HashSet<object>(ReferenceEqualityComparer.Instance);
        readonly HashSet<object> started = new HashSet<object>(ReferenceEqualityComparer.Instance);
        readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        readonly HashSet<string> reported = new HashSet<string>();
        Vector2? guiClick;

        public string Scene { get; private set; }
        public List<string> Errors { get; } = new List<string>();
        public bool Quit { get { return Application.QuitRequested; } }

        public Game(string saveFolder, TextWriter output)
        {
            this.output = output;
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            string data = Path.Combine(Path.GetFullPath(saveFolder), "Data");
            Directory.CreateDirectory(data);
            Application.dataPath = data;

            Object.ClearScene();
            Time.time = 0; Time.deltaTime = 0; Time.timeScale = 1;
            Application.LevelToLoad = null;
            Application.QuitRequested = false;
            Application.OpenedURLs.Clear();
            PlayGamesPlatform.Instance.ShownUI.Clear();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Advertisement.NextResult = ShowResult.Finished;
            EventSystem.current.UIUnderPointer.Clear();
            Input.Touches.Clear(); Input.KeysDown.Clear();
            Input.Fire1Down = Input.Fire1Held = false;
            Input.MouseXAxis = Input.MouseYAxis = 0;
        }

        // Replaces the scene by SCENE, as a scene load does
        public bool Load(string scene)
        {
            Object.ClearScene();
            awoken.Clear(); started.Clear(); reported.Clear();
            EventSystem.current.UIUnderPointer.Clear();
            if (!Scenes.Build(scene))
            {
                Error("no scene " + scene);
                return false;
            }
            Scene = Application.loadedLevelName = scene;
            output.WriteLine("scene: " + scene);
            return true;
        }

        public void Frames(int n)
        {
            for (int i = 0; i < n && !Quit; i++) Frame();
        }

        // One frame in the engine's order
        public void Frame()
        {
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;

            List<MonoBehaviour> all = Behaviours();
            foreach (MonoBehaviour b in all)
                if (awoken.Add(b)) Call(b, "Awake");
            foreach (MonoBehaviour b in all)
                if (b != null && b.enabled && started.Add(b)) Call(b, "Start");

            if (Time.timeScale > 0) Each("FixedUpdate");
            Each("Update");
            foreach (MonoBehaviour b in Behaviours())
            {
                try { b.StepCoroutines(); }
                catch (Exception e) { Report(b.GetType().Name + " coroutine", e); }
            }
            GUI.ClickPosition = guiClick;
            Each("OnGUI");
            GUI.ClickPosition = null;

            Object.DestroyPending();
            Input.Fire1Down = false;
            Input.KeysDown.Clear();
            Input.Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);

            if (!string.IsNullOrEmpty(Application.LevelToLoad))
            {
                string next = Application.LevelToLoad;
                Application.LevelToLoad = null;
                Load(next);
            }
        }

        // The live scene's behaviours, in SceneObjects order then component order
        static List<MonoBehaviour> Behaviours()
        {
            return GameObject.SceneObjects.ToList().SelectMany(go => go.GetComponents<MonoBehaviour>()).ToList();
        }

        // Sends MESSAGE to each enabled, started behaviour
        void Each(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (b != null && b.enabled && started.Contains(b)) Call(b, message);
        }

        // Calls the message method declared by the behaviour's own class (public or private, no arguments)
        void Call(MonoBehaviour b, string message)
        {
            Type type = b.GetType();
            string key = type.FullName + "." + message;
            MethodInfo m;
            if (!messages.TryGetValue(key, out m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = m;
            }
            if (m == null) return;
            try
            {
                IEnumerator routine = m.Invoke(b, null) as IEnumerator;   // an IEnumerator Start runs as a coroutine
                if (routine != null) b.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Report(type.Name + "." + message, e.InnerException); }
        }

        // A script's exception is logged once per scene (as Unity's console collapses it) and play goes on
        void Report(string where, Exception e)
        {
            string line = where + ": " + e.GetType().Name + ": " + e.Message;
            string frame = (e.StackTrace ?? "").Split('\n').Select(s => s.Trim()).FirstOrDefault(s => s.Length > 0);
            if (!reported.Add(line)) return;
            Errors.Add(line);
            output.WriteLine("error: " + line + (frame != null ? " (" + frame + ")" : ""));
        }

        void Error(string message)
        {
            output.WriteLine("error: " + message);
        }

        public void RunAll(TextReader input)
        {
            string line;
            while (!Quit && (line = input.ReadLine()) != null) Run(line);
            if (Quit) output.WriteLine("quit");
        }

        // Runs one command line
        public void Run(string commandLine)
        {
            string line = commandLine.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            string arg = w.Length > 1 ? w[1] : null;
            int n;
            float dx, dy;
            Vector3? point;
            KeyCode key;

            switch (w[0].ToLowerInvariant())
            {
                case "frames":
                    if (w.Length == 2 && int.TryParse(arg, out n)) Frames(n);
                    else Error("frames N");
                    break;
                case "tap":   // touch began at the point, ended there the next frame
                    if ((point = ScreenPoint(arg)) == null) break;
                    Touch touch = new Touch() { position = new Vector2(point.Value.x, point.Value.y), phase = TouchPhase.Began, fingerId = 0 };
                    Input.Touches.Clear();
                    Input.Touches.Add(touch);
                    Frame();
                    touch.phase = TouchPhase.Ended;
                    Input.Touches.Clear();
                    Input.Touches.Add(touch);
                    Frame();
                    break;
                case "click":   // Fire1 down at the point for a frame, up the next
                    if ((point = ScreenPoint(arg)) == null) break;
                    Input.mousePosition = point.Value;
                    Input.Fire1Down = Input.Fire1Held = true;
                    guiClick = new Vector2(point.Value.x, Screen.height - point.Value.y);   // GUI space: y down
                    Frame();
                    Input.Fire1Held = false;
                    guiClick = null;
                    Frame();
                    break;
                case "drag":   // one frame with Fire1 held and the mouse moving by DX, DY
                    if (w.Length != 3 || !float.TryParse(w[1], out dx) || !float.TryParse(w[2], out dy)) { Error("drag DX DY"); break; }
                    Input.Fire1Held = true;
                    Input.MouseXAxis = dx; Input.MouseYAxis = dy;
                    Frame();
                    Input.Fire1Held = false;
                    Input.MouseXAxis = Input.MouseYAxis = 0;
                    break;
                case "key":
                    if (arg == null || !Enum.TryParse(arg, true, out key)) { Error("no key " + arg); break; }
                    Input.KeysDown.Add(key);
                    Frame();
                    break;
                case "press":
                    if (arg == null) Error("press METHOD [ARG]");
                    else Press(arg, w.Length > 2 ? w[2] : null);
                    break;
                case "ad":
                    if (arg == "finished") Advertisement.NextResult = ShowResult.Finished;
                    else if (arg == "skipped") Advertisement.NextResult = ShowResult.Skipped;
                    else if (arg == "failed") Advertisement.NextResult = ShowResult.Failed;
                    else Error("ad finished|skipped|failed");
                    break;
                case "network":
                    if (arg == "on") Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                    else if (arg == "off") Application.internetReachability = NetworkReachability.NotReachable;
                    else Error("network on|off");
                    break;
                case "ui":   // the UI object under the pointer, or none
                    if (arg == null) { Error("ui OBJECT|none"); break; }
                    EventSystem.current.UIUnderPointer.Clear();
                    if (arg == "none") break;
                    GameObject ui = GameObject.Find(arg);
                    if (ui == null) Error("no object " + arg);
                    else EventSystem.current.UIUnderPointer.Add(ui);
                    break;
                case "show":
                    output.Write(Show());
                    break;
                default:
                    Error("unknown command: " + line);
                    break;
            }
        }

        // The screen centre, or OBJECT's point on the screen as the main camera sees it
        public Vector3? ScreenPoint(string name)
        {
            if (name == null) return new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            GameObject go = GameObject.Find(name);
            if (go == null) { Error("no object " + name); return null; }
            Camera cam = Camera.main;
            if (cam == null) { Error("no main camera"); return null; }
            // a 3D item is tapped on the middle of its top face, as it is seen from above
            Renderer rend = go.GetComponent<Renderer>();
            Vector3 aim = rend == null ? go.transform.position : rend.bounds.center + new Vector3(0, rend.bounds.extents.y, 0);
            return cam.WorldToScreenPoint(aim);
        }

        // A UI button's wiring: calls METHOD of the first Control script that has it, with ARG (an int, a float,
        // a Control script's public field of that name, a prefab of the scene, or a string); no frame is run.
        // A disabled button calls nothing, as in Unity.
        void Press(string method, string arg)
        {
            string name;
            GameObject button = Scenes.Buttons.TryGetValue(method, out name) ? GameObject.Find(name) : null;
            if (button != null && !button.GetComponent<UnityEngine.UI.Button>().enabled)
            {
                output.WriteLine("press " + method + ": " + name + " is disabled");
                return;
            }
            GameObject control = GameObject.Find("Control");
            MonoBehaviour[] scripts = control == null ? new MonoBehaviour[0] : control.GetComponents<MonoBehaviour>().ToArray();
            int argc = arg == null ? 0 : 1;
            foreach (MonoBehaviour script in scripts)
            {
                MethodInfo m = script.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(x =>
                    x.Name == method && x.GetParameters().Length >= argc && x.GetParameters().Skip(argc).All(p => p.IsOptional));
                if (m == null) continue;

                ParameterInfo[] ps = m.GetParameters();
                object[] values = ps.Select(p => p.DefaultValue).ToArray();
                if (argc == 1 && !Argument(scripts, ps[0].ParameterType, arg, out values[0]))
                {
                    Error("press " + method + ": no " + ps[0].ParameterType.Name + " " + arg);
                    return;
                }
                try { m.Invoke(script, values); }
                catch (TargetInvocationException e) { Report(script.GetType().Name + "." + method, e.InnerException); }
                return;
            }
            Error("no Control method " + method + (argc == 1 ? "(ARG)" : "()"));
        }

        static bool Argument(MonoBehaviour[] scripts, Type type, string arg, out object value)
        {
            int i; float f;
            value = null;
            if (type == typeof(int) && int.TryParse(arg, out i)) value = i;
            else if (type == typeof(float) && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) value = f;
            else
            {
                FieldInfo field = scripts.Select(s => s.GetType().GetField(arg, BindingFlags.Public | BindingFlags.Instance))
                                         .FirstOrDefault(x => x != null && type.IsAssignableFrom(x.FieldType));
                if (field != null) value = field.GetValue(scripts.First(s => field.DeclaringType.IsInstanceOfType(s)));
                else if (type == typeof(Transform) && Scenes.Prefabs.ContainsKey(arg)) value = Scenes.Prefabs[arg].transform;
                else if (type == typeof(string)) value = arg;
                else return false;
            }
            return true;
        }

        // What the screen shows: the scene, the enabled texts (object: text), the menus' animator states, in the
        // play scene the player's energy and the selection, the URLs opened and the Play Games screens shown
        public string Show()
        {
            StringWriter s = new StringWriter();
            s.WriteLine("scene: " + Scene);
            foreach (GameObject go in GameObject.SceneObjects.ToList())
            {
                UnityEngine.UI.Text text = go.GetComponent<UnityEngine.UI.Text>();
                if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) s.WriteLine(go.name + ": " + OneLine(text.text));
                TextMesh mesh = go.GetComponent<TextMesh>();
                if (mesh != null && !string.IsNullOrEmpty(mesh.text)) s.WriteLine(go.name + ": " + OneLine(mesh.text));
            }
            foreach (GameObject go in GameObject.SceneObjects.ToList())
            {
                Animator anim = go.GetComponent<Animator>();
                if (anim != null && anim.enabled && !string.IsNullOrEmpty(anim.CurrentState)) s.WriteLine("animator " + go.name + ": " + anim.CurrentState);
            }
            Setup setup = Object.FindObjectOfType<Setup>();
            if (setup != null)
            {
                try { s.WriteLine("energy: " + setup.GetPlayerRobot().EnergyLevel.ToString("0.##", CultureInfo.InvariantCulture)); }
                catch (Exception) { s.WriteLine("energy: none"); }
                object item = setup.ItemSelected;
                PropertyInfo tr = item == null ? null : item.GetType().GetProperty("BlockTransform");
                Transform t = tr == null ? null : tr.GetValue(item) as Transform;
                s.WriteLine("selected: " + (item == null ? "none" : item.GetType().Name + (t != null ? " " + t.name : "")));
            }
            foreach (string url in Application.OpenedURLs) s.WriteLine("url: " + url);
            foreach (string screen in PlayGamesPlatform.Instance.ShownUI) s.WriteLine("play games: " + screen);
            return s.ToString();
        }

        static string OneLine(string text)
        {
            return text.Replace("\r\n", " / ").Replace("\n", " / ");
        }
    }
}
