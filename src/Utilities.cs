/*
 * Static helpers for sound, lighting, sky, names, blinking UI text, pointer hits on UI, particles,
 * ads, analytics, energy sums and bounds. Most read ApplicationModel's static settings and tables,
 * indexed from 1-based world and land numbers, so those must be filled before the lookups run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Advertisements;
using UnityEngine.Cloud.Analytics;

namespace Assets.Scripts
{
    // Helpers shared by every scene
    public static class Utilities
    {
        private const int LandsPerWorld = 25;

        // Play a clip on the scene's AudioControl: a looped clip is the music, anything else a one-shot sound
        public static void PlaySound(AudioClip clip, bool loop = false)
        {
            // Looked up by name on each call, so the scene needs an object named AudioControl with
            // an AudioSource.
            AudioSource audio = GameObject.Find("AudioControl").GetComponent<AudioSource>();

            if (loop)
            {
                // A clip already playing is not restarted, and with music off nothing starts while
                // a running track is left alone.
                if (!ApplicationModel.PlayMusic || (audio.isPlaying && audio.clip == clip))
                {
                    return;
                }
                audio.clip = clip;
                audio.loop = true;
                audio.Play();
            }
            else if (ApplicationModel.PlayAudio)
            {
                // PlayOneShot leaves audio.clip unchanged, so a sound effect never replaces the
                // music that StopSound compares against.
                audio.PlayOneShot(clip);
            }
        }

        public static void StopSound(AudioClip clip)
        {
            AudioSource audio = GameObject.Find("AudioControl").GetComponent<AudioSource>();

            // Only a clip set as the source's clip by a looped PlaySound can match; passing a
            // one-shot clip stops nothing.
            if (audio.clip == clip)
            {
                audio.Stop();
            }
        }

        // Keep the screen on while a scene is active
        public static void StopScreenDim()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        // The sun lights the land by day (6:00 to 18:00), the moon by night
        public static void SetupLightTime(Light sun, Light moon)
        {
            // Local clock hour: 17 gives day with the sun on, 18 gives night with the moon on.
            int hour = DateTime.Now.Hour;

            ApplicationModel.LightingDay = hour >= 6 && hour < 18;
            ApplicationModel.LightingNight = !ApplicationModel.LightingDay;

            sun.enabled = ApplicationModel.LightingDay;
            moon.enabled = ApplicationModel.LightingNight;
        }

        // Each world has its own skybox and background colour
        public static void UpdateSkyboxColours(Camera camera)
        {
            // WorldSelected counts from 1, so world 1 uses index 0 of both tables.
            RenderSettings.skybox = ApplicationModel.SkyBoxes[ApplicationModel.WorldSelected - 1];
            camera.backgroundColor = ApplicationModel.SkyboxColors[ApplicationModel.WorldSelected - 1];
        }

        public static string GetLandName(int landNumber)
        {
            return ApplicationModel.LandNames[landNumber - 1];
        }

        public static string GetWorldName(int worldNumber)
        {
            return ApplicationModel.WorldNames[worldNumber - 1];
        }

        public static int GetWorldNumber(int landNumber)
        {
            // Integer division: lands 1 to 25 give world 1, 26 gives (25 / 25) + 1 = 2, and 51
            // gives 3.
            return (landNumber - 1) / LandsPerWorld + 1;
        }

        public static void FlashText(Text uiText)
        {
            // PingPong runs 0 to 0.5 and back each second; dividing by 0.5 makes alpha blink 0 to
            // 1 and back while the colour stays.
            uiText.color = new Color(uiText.color.r, uiText.color.g, uiText.color.b, Mathf.PingPong(Time.time, 0.5f) / 0.5f);
        }

        public static void ResetFlashText(Text uiText)
        {
            uiText.color = new Color(uiText.color.r, uiText.color.g, uiText.color.b, 1f);
        }

        public static void FlashUnlockText(Text uiText)
        {
            uiText.color = Color.Lerp(Color.yellow, Color.white, Mathf.PingPong(Time.time, 0.5f) / 0.5f);
        }

        public static void ShowInfo(Text uiText, string textToShow, bool flash)
        {
            // Only an empty string hides the text; null is not equal to string.Empty, so it takes
            // the showing branch.
            if (textToShow == string.Empty)
            {
                uiText.enabled = false;
            }
            else
            {
                uiText.enabled = true;
                uiText.text = textToShow;

                if (flash)
                {
                    // The blink is read from Time.time now, so it animates only when ShowInfo is
                    // called every frame.
                    FlashText(uiText);
                }
                else
                {
                    ResetFlashText(uiText);
                }
            }
        }

        public static bool IsPointerOverUIObject()
        {
            return GetPointerOverUIObjects().Count > 0;
        }

        public static bool IsPointerOverUIObject(Canvas canvas, Vector2 position)
        {
            // Only hits inside the given canvas count, the canvas itself included, as IsChildOf is
            // true for the same transform.
            return GetPointerOverUIObjects(position).Any(a => a.gameObject.transform.IsChildOf(canvas.transform));
        }

        public static List<RaycastResult> GetPointerOverUIObjects()
        {
            return GetPointerOverUIObjects(Input.mousePosition);
        }

        private static List<RaycastResult> GetPointerOverUIObjects(Vector2 position)
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current) { position = position };
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, results);
            return results;
        }

        // Particles are shown with high quality graphics only
        public static void PlayCreateParticles(Transform tr, float yOffset)
        {
            ParticleSystem ps = tr.GetComponentInChildren<ParticleSystem>();
            // Also returns when neither tr nor any child holds a ParticleSystem.
            if (ps == null || ApplicationModel.GraphicsQuality == 0)
            {
                return;
            }
            // Only a system on a child is moved, in its parent's space; a system on tr itself
            // stays put and yOffset is ignored.
            if (ps.transform != tr)
            {
                ps.transform.localPosition = new Vector3(0, yOffset, 0);
            }
            ps.Play();
        }

        public static void PlayAbsorbParticles(Transform tr)
        {
            PlayCreateParticles(tr, 0f);
        }

        public static void QuitGame()
        {
            Application.Quit();
        }

        // Start the ads service; true once an ad is ready to show
        public static bool UnityAdsStart()
        {
            if (!Advertisement.isSupported)
            {
                return false;
            }
            // Initialize runs once and works in the background, so IsReady can be false right
            // after the first call.
            if (!Advertisement.isInitialized)
            {
                Advertisement.Initialize(Constants.UnityAdsGameID);
            }
            return Advertisement.IsReady();
        }

        // Source 0: land unlock in the level select, 1: starting energy reward in play
        public static void AddAnalyticsVideoAdStarted(int source)
        {
            UnityAnalytics.CustomEvent("VideoAdStarted", new Dictionary<string, object> { { "Source", source }, { "Land", ApplicationModel.LandSelected } });
        }

        public static void AddAnalyticsVideoAdResult(int source, int result)
        {
            UnityAnalytics.CustomEvent("VideoAdResult", new Dictionary<string, object> { { "Source", source }, { "Land", ApplicationModel.LandSelected }, { "Result", result } });
        }

        // One more unit of starting energy every 10 lands
        public static float CalcStartingEnergy(int level)
        {
            // Levels 9, 10 and 25 add 0, 1 and 2 units to the base.
            return Constants.cstRobotStartingEnergyLevel + Mathf.FloorToInt(level / 10f);
        }

        // One unit of reward energy for every 10 lands started
        public static int CalcAdRewardEnergy(int land)
        {
            // Rounded up: lands 1 and 10 give 1, 11 gives 2.
            return Mathf.CeilToInt(land / 10f);
        }

        public static bool InternetAvailable()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public static float GetMeshHeight(Transform tr)
        {
            // Height of the world-space box around the renderer, so turning the object can change
            // it.
            return tr.GetComponent<Renderer>().bounds.size.y;
        }

        // The 8 corners of the object's box in world space
        public static Vector3[] GetColliderVertexPositions(Transform tr)
        {
            Renderer rend = tr.GetComponent<Renderer>();
            if (rend == null)
            {
                // null without a Renderer; the corners come from the renderer's bounds, not a
                // collider.
                return null;
            }

            Bounds b = rend.bounds;
            Vector3[] verts = new Vector3[8];
            for (int i = 0; i < verts.Length; i++)
            {
                // Bit 0 of i picks the x side, bit 1 y, bit 2 z: i 0 is the minimum corner, 7 the
                // maximum, 5 (binary 101) max x, min y, max z.
                verts[i] = new Vector3(b.center.x + ((i & 1) == 0 ? -b.extents.x : b.extents.x),
                                       b.center.y + ((i & 2) == 0 ? -b.extents.y : b.extents.y),
                                       b.center.z + ((i & 4) == 0 ? -b.extents.z : b.extents.z));
            }
            return verts;
        }
    }
}
