using UnityEngine;

[System.Serializable]
public class Boss_js : MonoBehaviour {
	
	//fields
	//this will hold the bullet prefab to fire
	public GameObject bulletPrefab;
	
	//this will hold the mesh renderer
	public Renderer renderedMesh;
	
	//this holds the position of the player
	public Transform playerTransform;
	
	//used to time the firing of the pellets
	private float bulletTimer = 0.0f;
	
	// Use this for initialization
	void Start () {
		
		//grab the mesh from the component
		if(renderer) {
			renderedMesh = renderer;
		}
	}
	
	
	//Use this for movement and fire control
	void Update () {
	//if the monster has no mesh renderer then destroy it
		if(!renderedMesh) {
			// Reached when no renderer was assigned and Start found none on this object.
			Object.Destroy(gameObject);
			return;
		}
		
		
		//move the monster forward
		transform.Translate(Vector3.forward * 5.0f * Time.deltaTime);
		
	//fire bullets
		if(playerTransform) {
			
			// At most one volley per 1.5 s, and only while some camera sees the renderer. Since
			// the timer starts at 0, the first volley can fire after 1.5 s.
			if(renderedMesh.isVisible && Time.time > bulletTimer + 1.5f) {
				var newBullet1 = Object.Instantiate(bulletPrefab, transform.position,Quaternion.identity) as GameObject;
				newBullet1.transform.LookAt(playerTransform);
				newBullet1.tag = "Enemy";
				
				var newBullet2 = Object.Instantiate(bulletPrefab, transform.position,Quaternion.identity) as GameObject;
				// The side bullets aim 10 units either side of the player along world x.
				newBullet2.transform.LookAt(new Vector3(playerTransform.position.x - 10,playerTransform.position.y,playerTransform.position.z));
				newBullet2.tag = "Enemy";
				
				var newBullet3 = Object.Instantiate(bulletPrefab, transform.position,Quaternion.identity) as GameObject;
				newBullet3.transform.LookAt(new Vector3(playerTransform.position.x + 10,playerTransform.position.y,playerTransform.position.z));
				newBullet3.tag = "Enemy";
				
				bulletTimer = Time.time;
				}
		}	
	}
	
}
