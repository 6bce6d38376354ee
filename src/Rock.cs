/*
 * Holds the state of one rock block: energy, drain bar, selection, position and height, plus the
 * same timed fade as the robot block. StartFade records the target alpha, duration and start time.
 * FadeMe is then called until the alpha of material 0 equals the target. At that point IsFading
 * clears, and a fade that destroys the block also sets FinishedFadingDestroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Rock {
	public bool IsFading;
	public bool _isDestroy;
	public bool FinishedFadingDestroyed;


	public Rock(float energyLevel) {
		EnergyLevel = energyLevel;
		DrainLevel = 100.0f;
	}

	public bool Draining { get; set; }
	public Text DrainingLabel { get; set; }
	public Vector3 Position { get; set; }
	public Transform BlockTransform { get; set; }
	public float Height { get; set; }
	public bool Selected { get; set; }
	public float EnergyLevel { get; set; }
	public float DrainLevel { get; set; }
	private float _fadeAmount;
	private float _fadeTime;
	private float _timeStartedFading;

	public void StartFade(float fadeAmount, float fadeTime, bool IsDestroy = false) {
		_fadeTime = fadeTime;
		_fadeAmount = fadeAmount;
		_timeStartedFading = Time.time;
		IsFading = true;
		_isDestroy = IsDestroy;
		FinishedFadingDestroyed = false;
	}

	/// <summary>
	/// Lerps from the current colour on each call. After fadeTime, the clamped Lerp reaches the
	/// target alpha exactly. Finalize forces alpha to 1 instead.
	/// </summary>
	public void FadeMe(bool Finalize){
		float timeSinceStarted = Time.time - _timeStartedFading;
		float percentageComplete = timeSinceStarted / _fadeTime;

		var rend = BlockTransform.GetComponent<Renderer>();

		Color shadedColour;
		foreach(var r in rend.materials){
			shadedColour = new Color(r.color.r, r.color.g, r.color.b, Finalize ? 1.0f : _fadeAmount);
			r.color = Finalize ? shadedColour : Color.Lerp(r.color, shadedColour, percentageComplete);

		}
		if (rend.materials[0].color.a == _fadeAmount) {
			IsFading = false;
			if (_isDestroy) {
				FinishedFadingDestroyed = true;
			}
		}
	}
	
	/// <summary>
	/// Keeps the RGB values, so a later fade toward a higher alpha brings back the rock's own tint.
	/// </summary>
	public void ResetObjectToHidden() {
		var rend = BlockTransform.GetComponent<Renderer>();
		foreach (var r in rend.materials) {
			r.color = new Color(r.color.r, r.color.g, r.color.b, 0.0f);		//set alpha to 0.0 so not visible
		}
	}

	/// <summary>
	/// Energy is not clamped here, so repeated calls can take it below zero.
	/// </summary>
	public void ReduceEnergyLevel() {
		EnergyLevel--;
		DrainLevel = 100.0f;			//reset bar
	}

	public void Unhighlight(Setup st) {
		var rend = BlockTransform.GetComponent<Renderer>();
		// Restores each material by index from Setup's stored rock colours, which must cover every
		// material.
		for(int i = 0; i <= rend.materials.GetUpperBound(0); i++) {
			rend.materials[i].color = (Color) st.Rock_OriginalColours[i].itemColour;
		}
		Selected = false;
	}
	
	public void HighlightFlash() {
		var rend = BlockTransform.GetComponent<Renderer>();

		float t = Mathf.PingPong(Time.time, 0.5f) / 0.5f;
		foreach(var r in rend.materials) {
			r.color = Color.Lerp(Color.cyan, Color.red, t);
		}
	}

	public void ShowDraining() {
		var rend = BlockTransform.GetComponent<Renderer>();

		// Flashes between white and blue once per second, unlike the robot block's white and
		// black.
		float t = Mathf.PingPong(Time.time, 0.5f) / 0.5f;
		foreach(var r in rend.materials){
			r.color = Color.Lerp(Color.white, Color.blue, t);
		}
	}

}
