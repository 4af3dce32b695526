/*
 * Tracks fire and key state on a thrown boomerang. Once its BoomerangState reports it returning to
 * the player, it turns off its collisions with every door, inner wall and outer wall found at
 * Start, so it can fly back through them. Each frame it shows the fire sprite while on fire
 * without the tornado power, or the fire ring particles while both are active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoomerangCollisions : MonoBehaviour {
	public bool spinning;

	public Sprite fireSprite;
	private Sprite regularSprite;
	[HideInInspector]
	public bool onFire;
	[HideInInspector]
	public int keyCount;
	[HideInInspector]
	public const float damage = 0.3f;
	private bool manualStopFire;
	private GameObject[] innerWalls;
	private GameObject[] outerWalls;
	private GameObject[] doors;
	private BoomerangState bmg;
	private GameObject fireTornadoParticles;
	private TornadoPower tornadoPower;
    private SpriteRenderer sr;
	/// <summary>
	/// Latch so the IgnoreCollision calls run once, on the first frame the boomerang is returning;
	/// nothing here sets it back to false.
	/// </summary>
	private bool ignoredIW;
	private const bool freezeFrameEnabled = false;

	// Use this for initialization
	void Start () {
		keyCount = 0;
		manualStopFire = false;
		onFire = false;
		outerWalls = GameObject.FindGameObjectsWithTag ("Outer Wall");
		innerWalls = GameObject.FindGameObjectsWithTag ("Inner Wall");
		doors = GameObject.FindGameObjectsWithTag ("Door");
		bmg = GetComponent<BoomerangState> ();
		// The prefab needs a child with exactly this name, or Find returns null and the
		// .gameObject access throws.
		fireTornadoParticles = transform.Find("Burst Ring of Fire").gameObject;
		fireTornadoParticles.SetActive (false);
		tornadoPower = GetComponent<TornadoPower> ();
        sr = GetComponentInChildren<SpriteRenderer>();
        regularSprite = sr.sprite;
		ignoredIW = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (!ignoredIW && bmg.returningToPlayer()) {
			ignoredIW = true;
			foreach (GameObject g in doors) {
				Physics2D.IgnoreCollision (this.GetComponent<Collider2D> (), g.GetComponent<Collider2D> ());
			}
			foreach (GameObject g in innerWalls) {
				Physics2D.IgnoreCollision (this.GetComponent<Collider2D> (), g.GetComponent<Collider2D> ());
			}
			foreach (GameObject g in outerWalls) {
				Physics2D.IgnoreCollision (this.GetComponent<Collider2D> (), g.GetComponent<Collider2D> ());
			}
		}
        if (onFire && !tornadoPower.isActive) {
            sr.sprite = fireSprite;
        }
		fireTornadoParticles.SetActive (onFire && tornadoPower.isActive);
	}

	private void addSpeedOnCollision () {
		Vector2 velocity = this.GetComponent<Rigidbody2D> ().velocity;
		// Vector2.Max works per component: velocity (3, 4) has magnitude 5, so the candidates are
		// (3.9, 5.2) and (21, 28), and the result is (21, 28).
		this.GetComponent<Rigidbody2D> ().velocity = Vector2.Max (velocity * 1.3f, velocity * (velocity.magnitude + 2f));
	}

	void OnTriggerEnter2D(Collider2D collision) {
		if (collision.gameObject.tag.Equals("Enemy")) {
		}
	}

	public bool ManualStopFire {
		get {
			return manualStopFire;
		}
		set {
			this.manualStopFire = value;
		}
	}

	/// <summary>
	/// Method that creates a freeze frame effect
	/// </summary>
	private IEnumerator freezeFrame() {
		// Time is frozen and the wait counts real seconds, because a scaled wait would never
		// finish at a time scale of 0.
		Time.timeScale = 0.00f;
		yield return new WaitForSecondsRealtime (0.07f);
		Time.timeScale = 1f;
	}

}
