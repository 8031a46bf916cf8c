// Replacement for the input asset cInput, which can't be had here: each action name is handed on to
// the engine stand-in's Input under the same name ("P1 Jump").
using UnityEngine;

public static class cInput {
	public static bool GetButton(string description) => Input.GetButton(description);
	public static bool GetButtonUp(string description) => Input.GetButtonUp(description);
	public static float GetAxis(string description) => Input.GetAxis(description);
}
