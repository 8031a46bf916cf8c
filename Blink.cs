using UnityEngine;

public class Blink : MonoBehaviour {
	
	// Time left with the eyes closed.
	public float eye;
	
	void Update () {
		if(eye > 0){
			eye -= Time.deltaTime;
		}
		renderer.enabled = eye <= 0;
	}
}
