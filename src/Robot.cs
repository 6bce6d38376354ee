/*
 * Holds the state of one robot block (energy, drain bar, selection and fade) and shows it by
 * writing colours to every material on the block's Renderer. StartFade records the target alpha,
 * duration and start time. FadeMe is then called repeatedly until the alpha of material 0 reaches
 * the target. At that point IsFading clears, and a fade that destroys the block also sets
 * FinishedFadingDestroyed. The highlight, drain and unhighlight calls overwrite the same material
 * colours.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Robot {
	public bool IsFading;
	public bool _isDestroy;
	public bool FinishedFadingDestroyed;

	public Robot(float energyLevel) {
		EnergyLevel = energyLevel;
		DrainLevel = 100.0f;
	}

	public Transform BlockTransform { get; set; }
	public Text DrainingLabel { get; set; }
	public bool Draining { get; set; }
	public bool Selected { get; set; }
	public bool Occupied { get; set; }			//whether needs to go to Space
	public float EnergyLevel { get; set; }
	public float DrainLevel { get; set; }
	private float _fadeAmount;
	private float _fadeTime;
	private float _timeStartedFading;

	/// <summary>
	/// Uses one unit of energy and refills the drain bar to 100. Energy is floored at 0, so at 0 it
	/// stays 0.
	/// </summary>
	public void ReduceEnergyLevel() {
		EnergyLevel--;
		DrainLevel = 100.0f;			//reset bar
		if (EnergyLevel < 0) {
			EnergyLevel = 0;
		}
	}

	public void StartFade(float fadeAmount, float fadeTime, bool IsDestroy = false) {
		_fadeTime = fadeTime;
		_fadeAmount = fadeAmount;
		_timeStartedFading = Time.time;
		IsFading = true;
		_isDestroy = IsDestroy;
		FinishedFadingDestroyed = false;
	}

	/// <summary>
	/// Each call lerps from the current colour, so progress compounds between calls. Once fadeTime
	/// has passed, percentageComplete is at least 1, and Color.Lerp clamps t, so the alpha lands
	/// exactly on the target. Finalize instead snaps every material's alpha to 1.
	/// </summary>
	public void FadeMe(bool Finalize){
		float timeSinceStarted = Time.time - _timeStartedFading;
		float percentageComplete = timeSinceStarted / _fadeTime;

		var rend = BlockTransform.GetComponent<Renderer>();

		Color shadedColour;
		for(int i = 0; i < rend.materials.Count(); i++){
			shadedColour = new Color(rend.materials[i].color.r, rend.materials[i].color.g, rend.materials[i].color.b, Finalize ? 1.0f : _fadeAmount);
			rend.materials[i].color = Finalize ? shadedColour : Color.Lerp(rend.materials[i].color, shadedColour, percentageComplete);
		}
		if (rend.materials[0].color.a == _fadeAmount) {
			IsFading = false;
			if (_isDestroy) {
				FinishedFadingDestroyed = true;
			}
		}
	}

	public void ResetObjectToHidden() {
		var rend = BlockTransform.GetComponent<Renderer>();
		for(int i = 0; i < rend.materials.Count(); i++){
			rend.materials[i].color = new Color(rend.materials[i].color.r, rend.materials[i].color.g, rend.materials[i].color.b, 0.0f);		//set alpha to 0.0 so not visible
		}
	}

	/// <summary>
	/// Restores each material by index from Setup's stored robot colours, so that list needs at
	/// least as many entries as the renderer has materials.
	/// </summary>
	public void Unhighlight(Setup st) {
		var rend = BlockTransform.GetComponent<Renderer>();
		for(int i = 0; i <= rend.materials.GetUpperBound(0); i++) {
			rend.materials[i].color = (Color) st.Robot_OriginalColours[i].itemColour;
		}
		Selected = false;
	}
	
	public void HighlightFlash() {
		var rend = BlockTransform.GetComponent<Renderer>();

		// PingPong over 0.5 divided by 0.5 sweeps t from 0 to 1 and back each second. For example,
		// Time.time 0.75 gives 0.25 / 0.5 = 0.5.
		float t = Mathf.PingPong(Time.time, 0.5f) / 0.5f;
		for(int i = 0; i < rend.materials.Count(); i++){
			rend.materials[i].color = Color.Lerp(Color.cyan, Color.red, t);
		}
	}

	public void ShowDraining() {
		var rend = BlockTransform.GetComponent<Renderer>();

		float t = Mathf.PingPong(Time.time, 0.5f) / 0.5f;
		for(int i = 0; i < rend.materials.Count(); i++){
			rend.materials[i].color = Color.Lerp(Color.white, Color.black, t);
		}
	}
	

	/// <summary>
	/// Finds the column block at this robot's x and z, ignoring height, by exact float comparison.
	/// A matching block must exist.
	/// </summary>
	public Transform GetRobotBlock(Setup st) {
		return st.colBlocks.Where(a => a.BlockTransform.position.x == this.BlockTransform.position.x && a.BlockTransform.position.z == this.BlockTransform.position.z).FirstOrDefault().BlockTransform;
	}

}
