/*
 * Turns off depth texture generation on the attached camera in Awake.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		var cam = GetComponent<Camera>();
		cam.depthTextureMode = DepthTextureMode.None;
	}
}
