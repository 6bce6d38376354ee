// The host that plays Unity's part: builds each scene's objects, as the Unity editor's scene files would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace SentryHost
{
    // Scenes.Build(name) fills the empty scene with the objects, components and inspector values that the
    // scene's scripts expect: "Control" (the scene's scripts), "SceneFade", "AudioControl", "Canvas", the cameras,
    // the objects the scripts find by name, and placeholder prefabs (assets) for everything they instantiate.
    public static class Scenes
    {
        public const string Splash = "sentry_splash";

        public static string[] Names
        {
            get { return new[] { Splash, Constants.cstScene_Title, Constants.cstScene_LevelSelect, Constants.cstScene_Play, Constants.cstScene_GameComplete }; }
        }

        // 3D item prefabs: a renderer with three materials and a body that rays hit
        static readonly string[] Items = { "block", "tree", "rock", "robot", "robot_empty", "playerRobot", "guardian", "meanie" };

        // Prefabs given to the scripts as Text / ParticleSystem fields
        static readonly string[] AssetFields = { "uiDrainItemText", "psScanlines", "psDrainLines" };

        // Inspector values, by field name (set when the field has the value's type)
        static readonly Dictionary<string, object> Inspector = new Dictionary<string, object>
        {
            { "LevelWidth", 12f }, { "LevelHeight", 12f }, { "BlockScale", 1f }, { "RockHeight", 1f },
            { "GuardianRotationSpeed", 10f }, { "MeanieRotationSpeed", 45f },
            { "gameID", Constants.UnityAdsGameID }, { "zoneID", "rewardedVideo" },
            { "sky1Color", new Color(0.45f, 0.70f, 1.00f, 1f) }, { "sky2Color", new Color(1.00f, 0.60f, 0.40f, 1f) },
            { "sky3Color", new Color(0.30f, 0.30f, 0.50f, 1f) }, { "sky4Color", new Color(0.60f, 1.00f, 0.70f, 1f) },
        };

        // The objects the scripts find by name (GameObject.Find), per scene
        static readonly Dictionary<string, string[]> Found = new Dictionary<string, string[]>
        {
            { Constants.cstScene_Title, new[] { "btnSettings", "btnAchievements", "btnInstructions", "btnCredits",
                "btnViewTutorial", "btnViewWalkthrough" } },
            { Constants.cstScene_LevelSelect, new[] { "btnZoomIn", "btnZoomOut", "btnPlay", "btnBack", "btnMovieUnlock",
                "LockedImage", "UnlockedImage", "PlayedImage", "LockedIconText", "UnlockedIconText", "PlayedIconText" } },
            { Constants.cstScene_Play, new[] { "btnZoomIn", "btnZoomOut", "imgShowCrosshairs", "btnMap", "btnRock",
                "btnRobot", "btnTree", "btnCrossHairs", "btnTeleport", "btnAbsorb", "btnPauseResume", "btnHyperspace",
                "Icon_Rock", "Icon_Robot", "Icon_Tree" } },
        };

        // The OnClick wiring of the buttons that the scripts switch on and off: the method, and its button's name
        public static readonly Dictionary<string, string> Buttons = new Dictionary<string, string>
        {
            { "Play", "btnPlay" }, { "GoBack", "btnBack" }, { "ZoomIn", "btnZoomIn" }, { "ZoomOut", "btnZoomOut" },
            { "Achievements_ViewLeaderboard", "btnViewLeaderboard" },
        };

        // The scene's placeholder prefabs by name, for the buttons that hand one on (press CreateRobot robot)
        public static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

        static Canvas canvas;
        static string scene;
        static Texture2D heightmap;

        // Builds scene NAME into the (cleared) scene; false when there is no such scene
        public static bool Build(string name)
        {
            if (!Names.Contains(name)) return false;
            scene = name;
            Prefabs.Clear();

            canvas = new GameObject("Canvas").AddComponent<Canvas>();
            new GameObject("AudioControl").AddComponent<AudioSource>();
            if (name != Constants.cstScene_Play && name != Constants.cstScene_LevelSelect)
            {
                // a little above and in front of the land, looking at it (the scripts move it)
                Camera cam = NewCamera("Main Camera", true);
                cam.transform.position = new Vector3(5.5f, 8f, -8f);
                cam.transform.LookAt(new Vector3(5.5f, 0f, 5.5f));
            }

            // The full-screen fade image, black until SceneFade clears it
            GameObject fader = UI("SceneFade", typeof(Image));
            Image fadeImage = fader.GetComponent<Image>();
            fadeImage.color = Color.black;
            SceneFade fade = fader.AddComponent<SceneFade>();
            fade.FadeImage = fadeImage;
            fade.fadeSpeed = 1.5f;

            GameObject control = new GameObject("Control");
            if (name == Splash) { Add<SplashScreen>(control); Add<UnityAnalyticsIntegration>(control); Add<UnityAds>(control); }
            else if (name == Constants.cstScene_Title) { Add<Setup_Title>(control); Add<UIButtons_Title>(control); }
            else if (name == Constants.cstScene_LevelSelect) { Add<Setup_LevelControl>(control); Add<UIButtons_LevelSelect>(control); }
            else if (name == Constants.cstScene_Play) { Add<Setup>(control); Add<UIButtons>(control); Prefab("robot"); }
            else Add<Setup_GameComplete>(control);

            string[] found;
            if (Found.TryGetValue(name, out found))
            {
                foreach (string n in found)
                {
                    if (GameObject.Find(n) != null) continue;   // already made for a script field
                    if (n.StartsWith("btn")) UI(n, typeof(Button), n == "btnPauseResume" ? typeof(RawImage) : typeof(Image));
                    else UI(n, n.EndsWith("Text") ? typeof(Text) : typeof(Image));
                }
            }
            return true;
        }

        static T Add<T>(GameObject go) where T : MonoBehaviour
        {
            T script = go.AddComponent<T>();
            Fill(script);
            return script;
        }

        // Sets the script's inspector values and fills each unset public field with a fitting object
        static void Fill(MonoBehaviour script)
        {
            foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                object value;
                if (Inspector.TryGetValue(f.Name, out value) && value.GetType() == f.FieldType) f.SetValue(script, value);
                else if (!f.FieldType.IsValueType && f.GetValue(script) == null)
                {
                    value = Make(f.FieldType, f.Name);
                    if (value != null) f.SetValue(script, value);
                }
            }
        }

        // A fitting object for a field of type TYPE named NAME
        static object Make(Type type, string name)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type == typeof(Canvas)) return canvas;
            if (type == typeof(Camera))
            {
                // at the origin, unturned: the scripts place them or Translate them from there
                Camera cam = NewCamera(name, name != "MapCamera");
                if (name == "playerCamera") cam.gameObject.AddComponent<ParticleSystem>();
                return cam;
            }
            if (type == typeof(Material)) return new Material() { name = name };
            if (type == typeof(Texture) || type == typeof(Texture2D))
                return name == "Heightmap" ? HeightMap() : new Texture2D(1, 1) { name = name };
            if (type == typeof(AudioClip)) return AudioClip.Create(name, 44100, 1, 44100, false);
            if (type == typeof(Light)) return new GameObject(name).AddComponent<Light>();
            if (type == typeof(Transform))
                return name.StartsWith("trIcon") ? UI("Icon_" + name.Substring(6), typeof(Image)).transform : Prefab(name).transform;
            if (AssetFields.Contains(name)) return Asset(name, type).GetComponent(type);
            if (type == typeof(Slider))
            {
                Slider slider = UI(name, type).GetComponent<Slider>();
                slider.maxValue = 100;   // the energy bars show percentages
                return slider;
            }
            if (type == typeof(ParticleSystem)) return new GameObject(name).AddComponent<ParticleSystem>();
            if (type == typeof(GameObject)) return UI(name, name == "imgUnlock" ? typeof(RawImage) : typeof(Button));
            if (typeof(Component).IsAssignableFrom(type)) return UI(name, type).GetComponent(type);
            return null;
        }

        static Camera NewCamera(string name, bool main)
        {
            GameObject go = new GameObject(name);
            if (main) go.tag = "MainCamera";
            return go.AddComponent<Camera>();
        }

        // A UI object on the canvas with a CanvasRenderer and the given components (a Button or an Animator
        // also gets an Image, its graphic)
        static GameObject UI(string name, params Type[] types)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = canvas.transform;
            go.AddComponent<CanvasRenderer>();
            foreach (Type t in types) go.AddComponent(t);
            if ((types.Contains(typeof(Button)) || types.Contains(typeof(Animator))) && go.GetComponent<RawImage>() == null)
                go.AddComponent<Image>();
            return go;
        }

        // A blank asset (lives outside the scene) with the given components
        static GameObject Asset(string name, params Type[] types)
        {
            GameObject go = new GameObject(name);
            go.IsAsset = true;
            if (types.Any(t => t == typeof(Text) || t == typeof(Image))) go.AddComponent<CanvasRenderer>();
            foreach (Type t in types) go.AddComponent(t);
            return go;
        }

        // Placeholder prefabs: 3D items, labels (BlockText), icons (imgLocked / imgPlayed / imgUnlocked)
        static GameObject Prefab(string name)
        {
            if (name == "BlockText") return Asset(name, scene == Constants.cstScene_GameComplete ? typeof(TextMesh) : typeof(Text));
            if (!Items.Contains(name)) return Asset(name, typeof(Image));

            GameObject go = Asset(name, typeof(MeshRenderer), typeof(Rigidbody));
            go.GetComponent<MeshRenderer>().materials = new[] { new Material(), new Material(), new Material() };
            if (name == "playerRobot" && scene == Constants.cstScene_Play)
            {
                go.AddComponent<PlayerController>();
                go.transform.localScale = new Vector3(1f, 0.8f, 1f);   // low enough that the eye (0.45 below its top) is inside it
            }
            Prefabs[name] = go;
            return go;
        }

        // The height map is art: a blank placeholder of 10 x 10 lands of 12 x 12 pixels, all mid grey
        static Texture2D HeightMap()
        {
            if (heightmap != null) return heightmap;
            heightmap = new Texture2D(120, 120) { name = "Heightmap" };
            for (int x = 0; x < 120; x++)
                for (int y = 0; y < 120; y++)
                    heightmap.SetPixel(x, y, new Color(0.5f, 0.5f, 0.5f, 1f));
            return heightmap;
        }
    }
}
