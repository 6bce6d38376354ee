/*
 * Rotates the object this component is attached to from a one-finger drag or a mouse drag, but
 * only in the play scene. Turns are summed in an Euler-angle field, so pitch can be clamped to ±45
 * degrees. SetStartingAngle seeds that field. Each FixedUpdate reads the Setup component on the
 * "Control" object and skips input during the flyover, pause, video ads, crosshairs or map view.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour {

	private Vector3 angles = Vector3.zero;
	private bool processedMove = true;
	private int BGCount;
	private int MVCount;
	private GameObject ctrl;
	private Setup st;
	private Vector3 firstpoint = Vector3.zero;
	private Vector3 secondpoint = Vector3.zero;
	public bool IsLevelSelection;
	private float xAngle; 		//angle for axes x for rotation
	private float yAngle;
	private float xAngTemp; 	//temp variable for angle
	private float yAngTemp;
	private bool processingTouch;
	
	// Use this for initialization
	void Start() {
		
	}

	/// <summary>
	/// Call this before any input is applied, so dragging continues from the given orientation
	/// instead of from zero.
	/// </summary>
	public void SetStartingAngle(Quaternion startingAngle) {
		BGCount = 0;
		MVCount = 0;
		angles = startingAngle.eulerAngles;
		xAngle = startingAngle.x;
		yAngle = startingAngle.y;
		processedMove = true;
		processingTouch = false;
	}
	
	// Update is called once per frame
	void Update() {
		
	}

	void FixedUpdate () {
		if (Application.loadedLevelName != Constants.cstScene_Play) {
			return;
		}

		if (processingTouch) {
			return;
		}

		// This lookup runs on every physics tick. An object named Control with a Setup component
		// must exist, or the flag reads below fail.
		ctrl = GameObject.Find("Control");
		st = (Setup) ctrl.GetComponent("Setup");
		if (st.StartLevelFlyover || st.Paused || st.ShowingVideoAd) {
			return;
		}

		if (!IsLevelSelection) {
			if (st.PlayerAttribs.CrossHairs || st.PlayerAttribs.ViewingMap || st.Paused) {
				return;
			}
		}

		// Two or more touches are ignored, so multi-finger gestures don't rotate.
		if (Input.touchCount > 1) {
			return;
		}
		
		//Touch Screen
		if (Input.touchCount == 1) {
			Touch touch = Input.GetTouch(0);
			// The touch delta is scaled by frame time. For example, a 5-pixel vertical drag at
			// deltaTime 0.02 adds 5*10*0.02 = 1 degree of pitch.
			angles.x += touch.deltaPosition.y * 10 * Time.deltaTime;
			angles.y += -touch.deltaPosition.x * 10 * Time.deltaTime;
			angles.x = Mathf.Clamp(angles.x, -45.0f, 45.0f);
			transform.eulerAngles = angles;
		} else if (Input.GetButton("Fire1")) {			//Mouse
			// The mouse axis is not scaled by time, so each unit of axis movement turns 10
			// degrees.
			angles.x += Input.GetAxis("Mouse Y") * 10;
			angles.y += -Input.GetAxis("Mouse X") * 10;
			angles.x = Mathf.Clamp(angles.x, -45.0f, 45.0f);
			transform.eulerAngles = angles;
		}
	}
	
}
