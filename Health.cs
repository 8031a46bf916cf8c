/*
 * Tracks one actor's health, regenerates it over time, and turns incoming damage into stun time,
 * death, a score loss and positional sound effects. Start takes the starting health as the cap and
 * looks up the sibling Player component and the eyes' Blink component, so the other methods depend
 * on Start having run. Update runs regeneration and the stun countdown only while the player is
 * not dead, but it always counts down the sound retrigger delays. TakeDamage takes the collision
 * that caused a hit and writes Player.state, which Player reads to block input.
 */
using UnityEngine;

public class Health : MonoBehaviour {
	
	private float maxHealth;
	public float maxStunTime;
	public float stunThreshold;
	private float stunTimer;
	
	public bool canDie;
	public bool dead;
	public bool runOnce;
	
	public AudioClip[] hurtSound;
	private float hurtRetriggerDelay;
	public AudioClip[] stunSound;
	public float stunRetriggerDelay;
	public AudioClip[] deathSound;
	public AudioClip[] punchSound;
	private float leftPunchRetriggerDelay;
	private float rightPunchRetriggerDelay;
	
	public Blink blink;
	
	private Player player;
	
	/// <summary>
	/// Starting value; Start copies it into maxHealth as the regeneration cap.
	/// </summary>
	public float health = 100f;
	private float regenerationSpeed = 5f;
	
	void Start () {
		maxHealth = health;
		player = this.gameObject.GetComponent<Player>();
		blink = player.part["head"].FindChild("eyes").GetComponent<Blink>();
	}
	void Update () {
		if(player.state != Player.State.Dead){
			ReplenishHealth();
			StunCheck();
		}
		
		if(hurtRetriggerDelay > 0){
			hurtRetriggerDelay -= Time.deltaTime;
		}
		if(stunRetriggerDelay > 0){
			stunRetriggerDelay -= Time.deltaTime;
		}
		
		if(leftPunchRetriggerDelay > 0){
			leftPunchRetriggerDelay -= Time.deltaTime;
		}
		if(rightPunchRetriggerDelay > 0){
			rightPunchRetriggerDelay -= Time.deltaTime;
		}
	}
	
	/// <summary>
	/// Adds regenerationSpeed points per second, so from 0 back to 100 takes 20 seconds; reaching
	/// the cap also clears any remaining stun time.
	/// </summary>
	private void ReplenishHealth(){
		health += Time.deltaTime * regenerationSpeed;
		
		if(health >= maxHealth){
			health = maxHealth;
			stunTimer = 0;
		}
	}
	
	/// <summary>
	/// While time is left, keeps the state Stunned each frame; only when the countdown overshoots
	/// below zero does it snap to zero and return the actor to Standing.
	/// </summary>
	private void StunCheck(){
		if(stunTimer > 0){
			stunTimer -= Time.deltaTime;
			player.state = Player.State.Stunned;
		}
		if(stunTimer < 0){
			stunTimer = 0f;
			player.state = Player.State.Standing;
		}
	}
	
	public void TakeDamage(Collision collision, float damage, bool weakSpot){
		// A weak-spot hit counts double, so 15 damage becomes 30 for everything below, including
		// the stun threshold test.
		if(weakSpot){
			damage *= 2;
		}
		health -= damage;
		if(health <= 0){
			health = 0;
			if(canDie){
				// The state check before Dead is set keeps the death sound to the first lethal
				// hit.
				if(deathSound.Length > 0 && player.state != Player.State.Dead){
					int i = Random.Range(0,deathSound.Length);
					SoundAtPoint(deathSound[i], player.part["head"].position, 1f, 1f);
				}
				player.state = Player.State.Dead;
				// runOnce makes sure later hits on a dead body don't take another point from this
				// player's score.
				if(runOnce == false){
					runOnce = true;
					GameObject sceneManagerObj = GameObject.FindWithTag("Scene Manager");
					SceneManager sceneManager = sceneManagerObj.GetComponent<SceneManager>();
					sceneManager.score[player.player]--;
				}
			}
			else{
				stunTimer = maxStunTime;
				if(player.state != Player.State.Stunned && stunSound.Length > 0 && stunRetriggerDelay <= 0){
					float pitch = Random.Range(0.9f, 1.1f);
					int i = Random.Range(0,stunSound.Length);
					SoundAtPoint(stunSound[i], player.part["head"].position, 1f, pitch);
					stunRetriggerDelay = Random.Range(1f, 2f);
				}
			}
		}
		if(player.state != Player.State.Dead){
			if(damage > stunThreshold){
				// Each hit above the threshold adds a tenth of its damage as seconds of stun,
				// capped, so 30 damage adds 3 seconds up to maxStunTime.
				stunTimer = Mathf.Clamp(stunTimer + damage/10, 0, maxStunTime);
				if(player.state != Player.State.Stunned && stunSound.Length > 0 && stunRetriggerDelay <= 0){
					float pitch = Random.Range(0.9f, 1.1f);
					int i = Random.Range(0,stunSound.Length);
					SoundAtPoint(stunSound[i], player.part["head"].position, 1f, pitch);
					stunRetriggerDelay = Random.Range(1f, 2f);
				}
			}
			else if (player.state != Player.State.Stunned){
				blink.eye = 0.1f;
				if(hurtSound.Length > 0 && hurtRetriggerDelay <= 0){
					float pitch = Random.Range(0.9f, 1.1f);
					int i = Random.Range(0,hurtSound.Length);
					SoundAtPoint(hurtSound[i], player.part["head"].position, 1f, pitch);
					hurtRetriggerDelay = Random.Range(1f, 2f);
				}
			}
			// Only hits from a collider named leftHand or rightHand play a punch sound, louder for
			// faster impacts, each hand with its own 0.3 second cooldown.
			if(punchSound.Length > 0){
				if(collision.collider.name == "leftHand" && leftPunchRetriggerDelay <= 0){
					float volume = collision.relativeVelocity.magnitude;
					float pitch = Random.Range(0.5f, 0.75f);
					int i = Random.Range(0,punchSound.Length);
					SoundAtPoint(punchSound[i], collision.contacts[0].point, volume, pitch);
					leftPunchRetriggerDelay = 0.3f;
				}
				if(collision.collider.name == "rightHand" && rightPunchRetriggerDelay <= 0){
					float volume = collision.relativeVelocity.magnitude;
					float pitch = Random.Range(0.5f, 0.75f);
					int i = Random.Range(0,punchSound.Length);
					SoundAtPoint(punchSound[i], collision.contacts[0].point, volume, pitch);
					rightPunchRetriggerDelay = 0.3f;
				}
			}
		}
	}

	/// <summary>
	/// Plays a clip from a temporary object at the given point. The object lives for clip.length /
	/// pitch seconds because lower pitch plays slower: a 1 second clip at pitch 0.5 lasts 2
	/// seconds.
	/// </summary>
	void SoundAtPoint(AudioClip clip, Vector3 position, float volume, float pitch){
		GameObject soundObject = new GameObject();
		soundObject.transform.position = position;
		soundObject.name = clip.name; // add the audio clip name
		soundObject.AddComponent<AudioSource>();
		soundObject.audio.pitch = pitch;
		soundObject.audio.PlayOneShot(clip, volume);
		Destroy(soundObject, clip.length/pitch); // destroy this object in <clip-length> seconds
	}
}
