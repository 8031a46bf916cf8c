using UnityEngine;

public class Targeting : MonoBehaviour {
	
	public float reach = 3f;
	public GameObject grabTarget;
	
	void Update () {
		// The nearest other fighter in reach; a dead one is untagged and stops counting.
		grabTarget = null;
		float nearest = reach;
		foreach(GameObject other in GameObject.FindGameObjectsWithTag("Player")){
			float distance = Vector3.Distance(transform.position, other.transform.position);
			if(other != transform.root.gameObject && distance <= nearest){
				nearest = distance;
				grabTarget = other;
			}
		}
	}
}
