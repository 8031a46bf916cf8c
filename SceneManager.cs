using UnityEngine;

public class SceneManager : MonoBehaviour {
	
	public int totalPlayers = 2;
	// Points each fighter 0 to 9 has left.
	public int[] score = {3, 3, 3, 3, 3, 3, 3, 3, 3, 3};
	// Each fighter's score text colour, set by Player.
	public Color[] guiTextColor = new Color[10];
}
