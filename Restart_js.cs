/*
 * Hides the reset label at start and reloads the "Main (JS)" scene when this object is clicked.
 */
using UnityEngine;

[System.Serializable]
public class Restart_js : MonoBehaviour {
	
	public GUIText resetText;
	
	void Start () {
		resetText.enabled=false;
	}
	
	void OnMouseDown () {
		// Unity only sends OnMouseDown to objects that have a collider.
		Application.LoadLevel("Main (JS)");
	}
}
