using UnityEngine;

[System.Serializable]
public class NewBehaviourScript : MonoBehaviour {
	public int testA;
	public int testB;
	public NewBehaviourScript () {
		testA = 1;
		testB = 1;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Prints every frame while testA is 1 and testB is 0 or 2.
		if ( (testA == 1 && testB == 0) || (testA == 1 && testB == 2)){
			print ("true");
		}
	}
}
