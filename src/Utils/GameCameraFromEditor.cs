/*
 * Holds an inspector enable flag; its Start, gizmo and Update methods are empty.
 */
using UnityEngine;

namespace Utils
{
public class GameCameraFromEditor : MonoBehaviour {
	
	public bool m_bEnable = false;

	// Use this for initialization
	void Start ()
	{
	}

	void OnDrawGizmos ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
    }
}
}
