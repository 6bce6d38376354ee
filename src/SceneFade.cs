/*
 * Fades a full-screen UI image from its starting color to clear when the scene starts, and fades
 * it toward black on request. Every fade shares one start time and origin color, so FadeOut and
 * EndScene reset both before starting a coroutine. EndScene loads the named level once the image
 * is nearly opaque.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SceneFade : MonoBehaviour {
	
	/// <summary>
	/// Seconds to fade to clear; fading to black takes half as long, so 1.5 gives 0.75 seconds.
	/// </summary>
	public float fadeSpeed = 1.5f;
	public Image FadeImage;
	private bool sceneStarting = true;
	
	private float _timeStartedFading;
	private Color colorOrigin;

	void Awake () {
		FadeImage.rectTransform.localScale = new Vector2(Screen.width, Screen.height);
		colorOrigin = FadeImage.color;

		_timeStartedFading = Time.time;
	}

	void Update () {
		if (sceneStarting) {
			StartScene();
		}
	}

	private void FadeToClear() {
		float timeSinceStarted = Time.time - _timeStartedFading;
		// Color.Lerp clamps, so values above 1 keep the target color.
		float percentageComplete = timeSinceStarted / fadeSpeed;

		FadeImage.color = Color.Lerp(colorOrigin, Color.clear, percentageComplete);
	}

	private void FadeToBlack() {
		float timeSinceStarted = Time.time - _timeStartedFading;
		float percentageComplete = timeSinceStarted / (fadeSpeed/2);
		
		FadeImage.color = Color.Lerp(colorOrigin, Color.black, percentageComplete);
	}

	private void StartScene() {
		FadeToClear();
		// The fade ends at 5% alpha and snaps to clear, and disabling the image stops it from
		// drawing.
		if (FadeImage.color.a <= 0.05f) {
			FadeImage.color = Color.clear;
			FadeImage.enabled = false;
			sceneStarting = false;
		}
	}

	public void FadeOut() {
		_timeStartedFading = Time.time;
		colorOrigin = FadeImage.color;
		StartCoroutine("FadeOutRoutine");
	}

	public IEnumerator FadeOutRoutine() {
		FadeImage.enabled = true;
		do {
			FadeToBlack();
			// Stops at 95% opacity, and the image keeps that color.
			if (FadeImage.color.a >= 0.95f) {
				yield break;
			}
			yield return null;
		} while (true);		
	}

	public void EndScene(string SceneToLoad, bool IsAsync = false) {
		_timeStartedFading = Time.time;
		colorOrigin = FadeImage.color;
		if (!IsAsync) {
			StartCoroutine("EndSceneRoutine", SceneToLoad);
		} else {
			StartCoroutine("EndSceneRoutineAsync", SceneToLoad);
		}
	}

	public IEnumerator EndSceneRoutine(string SceneToLoad) {
		FadeImage.enabled = true;
		do {
			FadeToBlack();
			if (FadeImage.color.a >= 0.95f) {
				Application.LoadLevelAsync(SceneToLoad);
				yield break;
			}
			yield return null;
		} while (true);		
	}

	public IEnumerator EndSceneRoutineAsync(string SceneToLoad) {
		FadeImage.enabled = true;
		// Waits until the fade-out coroutine finishes before loading.
		yield return StartCoroutine("FadeOutRoutine");
		Application.LoadLevelAsync(SceneToLoad);
		yield break;	
	}

}
