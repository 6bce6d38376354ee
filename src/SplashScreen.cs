/*
 * Drives a splash screen in two one-shot steps: one second after Start it passes the title scene
 * constant to the scene's SceneFade.EndScene, then fades out once ApplicationModel.TitleLoaded
 * becomes true. Start clears that flag first, so the fade waits for a fresh load signal.
 */
using System;
using UnityEngine;

public class SplashScreen : MonoBehaviour
{
    private float _timeStarted = 0;

    private bool Loading;
    private bool Fading;

    void Start()
    {
        _timeStarted = Time.time;
        ApplicationModel.TitleLoaded = false;
    }

    void Update()
    {
        // Elapsed seconds over a one-second duration, so i reaches 1 after one second.
        float i = (Time.time - _timeStarted) / 1;

        if (i >= 1 && !Loading)
        {
            Loading = true;
            SceneFade e = UnityEngine.Object.FindObjectOfType<SceneFade>();
            e.EndScene(Constants.cstScene_Title, true);
        }

        if (ApplicationModel.TitleLoaded && !Fading)
        {
            Fading = true;
            SceneFade e = UnityEngine.Object.FindObjectOfType<SceneFade>();
            e.FadeOut();
        }
    }
}
