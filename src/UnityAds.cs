using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class UnityAds : MonoBehaviour {

    public string gameID;

    void Start () {

        if (Advertisement.isSupported)
        {
            // If supported, initialize the ads platform.
            Advertisement.Initialize(gameID, false);
        }

    }

    // Update is called once per frame
    void Update () {
	
	}
}
