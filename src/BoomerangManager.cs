/*
 * Drives the player's boomerang throw through a state machine of Idle, Aiming, Charging and InAir.
 * The player controller calls the transitions in that order, and each is ignored from any other
 * state. Aiming starts a coroutine that redraws a bouncing aim line each frame while aiming or
 * charging, and charging starts one that slows time and has the player shoot if the charge fills.
 * Charge is measured in unscaled seconds and maps to a launch speed and drag. Launching spawns a
 * boomerang, adds it to a shared list and starts a coroutine that returns the state to Idle once
 * every listed boomerang has been destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoomerangManager : MonoBehaviour {
	//Make boomerang appear, shoot it
	public enum OverallState {
		InAir,
		Charging,
		Aiming,
		Idle
	};
	public Rigidbody2D boomerangPrefab;
	private LineRenderer lineRenderer;
	private LineRenderer lineRenderer2;
	private OverallState overallState;
	private List<Rigidbody2D> boomerangList;
	private OldCameraController cameraController;
	private ChargeBarScript chargeBarScript;
	private PlayerController playerController;
	private AudioSource throwSound;
	private AudioSource walkingSound;
	private AudioSource slowDown;
	private AudioSource exitSlowDown;
	private CameraShake cameraShake;
	private bool calledBackBoomerang;
	private bool catchingBoomerang;
	private float chargeStartTime;
	private float smoothedChargePercent;
	private bool slowingDownTime;
	/// <summary>
	/// Used only for gamepad aiming; shootDirection turns this stored direction a little toward the
	/// stick on each call.
	/// </summary>
	private Vector3 recentShootDirection = Vector3.right;


	private const float maxChargeTime = 2.2f;
	private const float boomerangReturnDestroyDistance = 0.1f;
	private const float boomerangMinLaunchSpeed = 60f;
	private const float boomerangMaxLaunchSpeed = 150f;
	private const float spawnDistance = 0.10f;
	private const int layerMask = -19578629;
	private const bool catchingEnabled = false;
	private const bool callBackEnabled = true;
	private const int aimLineBounces = 2;
	// Use this for initialization
	void Start () {
		slowingDownTime = false;
		calledBackBoomerang = false;
		catchingBoomerang = false;
		overallState = OverallState.Idle;
		smoothedChargePercent = 0.00f;
		cameraShake = Camera.main.GetComponent<CameraShake> ();
		lineRenderer = transform.Find ("Line Renderer 1").GetComponent<LineRenderer> ();
		lineRenderer2 = transform.Find ("Line Renderer 2").GetComponent<LineRenderer> ();
		playerController = GetComponent<PlayerController> ();
		chargeBarScript = GetComponent<ChargeBarScript> ();
		cameraController = Camera.main.GetComponent<OldCameraController> ();
		boomerangList = new List<Rigidbody2D> ();
		// Audio sources are taken by component order, so the object needs at least four, ordered
		// as throw, walking, slow-down and exit slow-down.
		AudioSource[] audioSources = GetComponents<AudioSource> ();
		throwSound = audioSources[0];
		walkingSound = audioSources[1];
		slowDown = audioSources[2];
		exitSlowDown = audioSources[3];
	}

	public float velocityRange () {
		return boomerangMaxLaunchSpeed - boomerangMinLaunchSpeed;
	}

	public bool anyOnFire() {
		foreach (Rigidbody2D b in boomerangList) {
			if (b != null && b.GetComponent<BoomerangCollisions>().onFire) {
				return true;
			}
		}
		return false;
	}

	public float maxVelocity () {
		return boomerangMinLaunchSpeed + velocityRange ();
	}

	public float minVelocity () {
		return boomerangMinLaunchSpeed;
	}

	public float SmoothedChargePercent {
		get {
			return this.smoothedChargePercent;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (PauseMenuScript.GamePaused) {
			return;
		}
		// Charge percent is recomputed from the clock on every unpaused frame rather than
		// accumulated, so it reads 0 outside Charging.
		updateSmoothedChargePercentage();
	}

	public bool SlowingDownTime {
		get {
			return slowingDownTime;
		}
	}

	/// <summary>
	/// Should be called from player controller, start aiming boomerang
	/// </summary>
	public void startAimingBoomerang() {
		if (!overallState.Equals(OverallState.Idle)) {
			return;
		}
		overallState = OverallState.Aiming;
		// The aiming coroutine keeps running through Charging, so startChargingBoomerang does not
		// start a second one.
		StartCoroutine(handleAiming());
	}

	/// <summary>
	/// Should be called from player controller, stop aiming boomerang, hold down key
	/// </summary>
	public void stopAimingBoomerang() {
		if (!overallState.Equals(OverallState.Aiming)) {
			return;
		}
		this.overallState = OverallState.Idle;
	}

	/// <summary>
	/// Should be called from player controller, start charging
	/// </summary>
	public void startChargingBoomerang() {
		if (!overallState.Equals(OverallState.Aiming)) {
			return;
		}
		overallState = OverallState.Charging;
		StartCoroutine(chargeTilTimesUp());
	}

	/// <summary>
	/// Spawns boomerang given position and the boomerang's velocity (DIRECTION AND SPEED)
	/// </summary>
	public Rigidbody2D spawnBoomerang (Vector3 pos, Vector3 velocity, float drag) {
		//Create a boomerang of some sort in the actual world
		//Add this boomerang to the list of active boomerangs
		Quaternion rotation = Quaternion.Euler (new Vector3 (0, 0, 0));
		// Spawned with no rotation; the list entry is what waitForAllBoomerangsToFinishReturning
		// watches to decide when the throw is over.
		Rigidbody2D newBoomerang = Instantiate (boomerangPrefab, pos, rotation);
		newBoomerang.drag = drag;
		newBoomerang.velocity = velocity;
		boomerangList.Add (newBoomerang);
		return newBoomerang;
	}

	public IEnumerator finishFadingSprites(List<SpriteRenderer> oldSprites) {
		// Ends only when every renderer in the list has been destroyed; fading alone does not stop
		// it. Each frame alpha moves Time.deltaTime * 6 of the way to zero, about a tenth per
		// frame at 60 fps.
		while(oldSprites.Count > 0) {
			List<SpriteRenderer> newList = new List<SpriteRenderer> ();
			foreach (SpriteRenderer sr in oldSprites) {
				if (sr != null) {
					newList.Add (sr);
					Color newColor = sr.color;
					sr.color = Color.Lerp (newColor, new Color (newColor.r, newColor.g, newColor.b, 0f), Time.deltaTime * 6f);
				}
			}
			// On the first pass this clears the caller's own list object, since oldSprites still
			// refers to it at that point.
			oldSprites.Clear ();
			oldSprites = newList;
			yield return null;
		}
	}

	/// <summary>
	/// Should be called from player controller, launch the boomerang
	/// </summary>
	public void launchBoomerang() {
		if (!overallState.Equals(OverallState.Charging)) {
			return;
		}
		throwSound.Play ();
		Vector3 spawnPos = boomerangSpawnPoint ();
		// Speed runs from 60 at zero charge to 150 at full charge, along the aim direction.
		Vector3 finalVelocity = (chargePower()) * shootDirection ();
		float friction = (chargePower() - boomerangMinLaunchSpeed) / velocityRange();
		// friction is the charge fraction, so drag falls from 3.8 at no charge to 0.8 at full
		// charge; half charge gives speed 105, friction 0.5 and drag 2.3.
		float drag = 0.8f + (1f - friction) * 3.0f;
		spawnBoomerang(spawnPos, finalVelocity, drag);
		overallState = OverallState.InAir;
		slowingDownTime = false;
		StartCoroutine (waitForAllBoomerangsToFinishReturning());
	}

	private float shakeMagnitude (Vector3 velocity) {
		return velocity.magnitude / maxVelocity ();
	}

	/// <summary>
	/// True if any live boomerang is already called back; otherwise true only while InAir, with Aim
	/// pressed or held, and with at least one live boomerang still going out.
	/// </summary>
	public bool PressedCallback() {
		foreach (Rigidbody2D rb in boomerangList) {
			if (rb != null && rb.GetComponent<BoomerangState>().CalledBackBoomerang) {
				return true;
			}
		}
		if (!this.InAir ()) {
			return false;
		}
		if (!playerController.controls.GetButtonDown(ControlsManager.ButtonType.Aim)
			&& !playerController.controls.GetButton(ControlsManager.ButtonType.Aim)) {
			return false;
		}
		// Entries stay in the list until the return coroutine removes them, so a destroyed one is
		// skipped as in the first loop.
		foreach (Rigidbody2D rb in boomerangList) {
			if (rb != null && rb.GetComponent<BoomerangState>().Going()) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Called everywhere to checked if boomerangs are going on a trajectory. If we call this at the start
	/// of the iteration, for example, we don't have to worry about some boomerang being destroyed as we were iterating
	/// through the list of boomerangs (this could cause an InvalidOperationException)
	/// </summary>
	public bool InAir() {
		return this.overallState.Equals (OverallState.InAir);
	}

	public void StopCharging() {
		if (overallState.Equals(OverallState.Charging)) {
			overallState = OverallState.Idle;
			throwSound.Stop ();
		}
	}

	/// <summary>
	/// Calls back every live boomerang, and only while InAir; in other states it does nothing.
	/// </summary>
	public void handleCancel() {
		if (overallState.Equals(OverallState.InAir)) {
			foreach (Rigidbody2D rb in boomerangList) {
				if (rb == null) {
					continue;
				}
				BoomerangState boomerang = rb.GetComponent<BoomerangState> ();
				boomerang.callBack ();
			}
		}
	}

	/// <summary>
	/// Mirrors the direction off the hit normal, then forces signs. First, each axis takes the
	/// incoming direction's sign when that component exceeds 0.5 in size; then the normal's sign
	/// overrides it. Straight down (0, -1) onto a floor with normal (0, 1) reflects to (0, 1), is
	/// forced to (0, -1) by the incoming check, and back to (0, 1) by the normal check.
	/// </summary>
	private static Vector3 reflectDirection(Vector3 incoming, RaycastHit2D hit) {
		Vector3 normal = hit.normal;
		Vector3 reflectVector = Vector2.Reflect (incoming, normal).normalized;
		if (incoming.y < -0.5f) {
			reflectVector.y = Mathf.Abs(reflectVector.y) * -1f;
		} else if (incoming.y > 0.5f) {
			reflectVector.y = Mathf.Abs(reflectVector.y);
		}
		if (incoming.x < -0.5f) {
			reflectVector.x = Mathf.Abs(reflectVector.x) * -1f;
		} else if (incoming.x > 0.5f) {
			reflectVector.x = Mathf.Abs(reflectVector.x);
		}
		if (normal.y < -0.5f) {
			reflectVector.y = Mathf.Abs(reflectVector.y) * -1f;
		} else if (normal.y > 0.5f) {
			reflectVector.y = Mathf.Abs(reflectVector.y);
		}
		if (normal.x < -0.5f) {
			reflectVector.x = Mathf.Abs(reflectVector.x) * -1f;
		} else if (normal.x > 0.5f) {
			reflectVector.x = Mathf.Abs(reflectVector.x);
		}
		return reflectVector.normalized;
	}

	/// <summary>
	/// returns vector perpendicular to given vector
	/// </summary>
	/// <returns>The vector.</returns>
	/// <param name="v">V.</param>
	public static Vector3 PerpendicularVector(Vector3 v) {
		// Turns the vector a quarter turn counter-clockwise in the XY plane and scales it to unit
		// length: (3, 4) gives (-4, 3) / 5 = (-0.8, 0.6).
		return (new Vector3 (-v.y, v.x, 0)) / Mathf.Pow (Mathf.Pow (v.x, 2) + Mathf.Pow (v.y, 2), 0.5f);
	}

	private IEnumerator handleAiming () {
		while (overallState.Equals(OverallState.Aiming) || overallState.Equals(OverallState.Charging)) {
			if (PauseMenuScript.GamePaused) {
				yield return null;
				continue;
			}
			Vector3 direction = shootDirection();
			Vector3 startPosition = this.transform.position + direction * spawnDistance;
			Vector3 endPosition = startPosition + direction * 2f;
			startPosition = new Vector3 (startPosition.x, startPosition.y, 0f);
			endPosition = new Vector3 (endPosition.x, endPosition.y, 0f);
			Vector3 perpen = PerpendicularVector (direction);
			List<RaycastHit2D> hits = new List<RaycastHit2D> ();
			// Casts a bundle of parallel 50-unit rays offset by up to 0.01 on each side of the aim
			// line, so a collider touched by any of them is found.
			for (float delta = 0; delta <= 0.010f; delta += 0.001f) {
				hits.AddRange (Physics2D.RaycastAll (startPosition - perpen * delta, direction, 50, layerMask));
				hits.AddRange (Physics2D.RaycastAll (startPosition + perpen * delta, direction, 50, layerMask));
			}
			RaycastHit2D chosenHit = new RaycastHit2D ();
			float minDist = float.MaxValue;
			// Bomb and Fire colliders are ignored; the nearest remaining hit becomes the first
			// point of the line.
			foreach (RaycastHit2D hit in hits) {
				if (hit.collider.tag.Equals ("Bomb")) {
					continue;
				}
				if (hit.collider.tag.Equals ("Fire")) {
					continue;
				}
				if (hit.distance < minDist) {
					chosenHit = hit;
					minDist = hit.distance;
				}
			}
			List<Vector3> hitPositions = new List<Vector3> ();
			List<Vector3> hitPositions2 = new List<Vector3> ();
			hitPositions.Add (startPosition);
			hitPositions.Add (chosenHit.point);
			// Up to two more segments follow off walls. A Splitter hit instead ends the main line
			// and fills the second renderer with a V of two 3-unit arms, at plus and minus 30
			// degrees, through the hit point.
			for (int reflections = 0; reflections < aimLineBounces; reflections++) {
				if (chosenHit.collider != null &&
					chosenHit.collider.gameObject.tag.Equals("Splitter")) {
					Vector3 newMe = Quaternion.AngleAxis (30f, transform.forward) * direction;
					Vector3 newMe2 = Quaternion.AngleAxis (-30f, transform.forward) * direction;
					hitPositions2.Add ((Vector3)chosenHit.point + newMe * 3f);
					hitPositions2.Add (chosenHit.point);
					hitPositions2.Add ((Vector3)chosenHit.point + newMe2 * 3f);
					break;
				}
				direction = reflectDirection (direction, chosenHit);
				startPosition = chosenHit.point;
				perpen = PerpendicularVector (direction);
				hits.Clear ();
				for (float delta = 0; delta <= 0.010f; delta += 0.001f) {
					hits.AddRange (Physics2D.RaycastAll (startPosition - perpen * delta, direction, 50, layerMask));
					hits.AddRange (Physics2D.RaycastAll (startPosition + perpen * delta, direction, 50, layerMask));
				}
				chosenHit = new RaycastHit2D ();
				minDist = float.MaxValue;
				bool valid = false;
				foreach (RaycastHit2D hit in hits) {
					if (hit.collider.tag.Equals ("Bomb")) {
						continue;
					}
					if (hit.collider.tag.Equals ("Fire")) {
						continue;
					}
					// Points already on the line are skipped, so the new ray does not stop at the
					// surface it starts from; the first remaining hit in list order is taken and
					// the loop ends.
					if (hitPositions.Contains (hit.point)) {
						continue;
					}
					if (chosenHit.distance < minDist) {
						chosenHit = hit;
					}
					minDist = chosenHit.distance;
					valid = true;
					break;
				}
				if (valid) {
					// The final segment stops 3 units from its start, in the direction of the hit,
					// instead of at the hit point.
					if (reflections == aimLineBounces - 1) {
						Vector3 diff = chosenHit.point - new Vector2(startPosition.x, startPosition.y);
						diff.Normalize ();
						float m = 3f;
						Vector3 v = startPosition + diff * m;
						hitPositions.Add (v);
					} else {
						hitPositions.Add (chosenHit.point);
					}
				} else {
					break;
				}
			}
			lineRenderer.positionCount = hitPositions.Count;
			lineRenderer2.positionCount = hitPositions2.Count;
			lineRenderer.SetPositions(hitPositions.ToArray());
			lineRenderer.enabled = true;
			lineRenderer2.SetPositions (hitPositions2.ToArray ());
			// The second line shows only when a Splitter produced points for it.
			lineRenderer2.enabled = lineRenderer2.positionCount > 0;
			yield return null;
		}
		// Clears both lines once the state leaves Aiming and Charging; a pause only holds the lines
		// as they are until it ends.
		lineRenderer.SetPositions(new Vector3[0]);
		lineRenderer.enabled = false;
		lineRenderer2.SetPositions (new Vector3[0]);
		lineRenderer2.enabled = false;
	}

	/// <summary>
	/// Waits for the set amount of time and then launches the boomerang
	/// </summary>
	private IEnumerator chargeTilTimesUp () {
		// The charge start uses unscaled time, so the 0.3 time scale below does not slow charging;
		// full charge takes 2.2 real seconds.
		chargeStartTime = Time.unscaledTime;
		slowDown.Play ();
		slowingDownTime = true;
		float oldPercent = 0f;
		while (overallState.Equals (OverallState.Charging) && smoothedChargePercent < 1f) {
			Time.timeScale = 0.3f;
			walkingSound.pitch = Mathf.MoveTowards (walkingSound.pitch, 0.8f, .3f * Time.unscaledDeltaTime);
			oldPercent = this.smoothedChargePercent;
			yield return null;
			while(PauseMenuScript.GamePaused) {
				// Pushing the start time forward by each paused frame keeps paused time out of the
				// charge.
				chargeStartTime += Time.unscaledDeltaTime;
				yield return null;
			}
		}
		slowingDownTime = false;
		// Time scale is restored to 1 whether charging ended by full charge or by leaving the
		// Charging state.
		while (Time.timeScale < 1) {
			Time.timeScale = 1f;
			walkingSound.pitch = Mathf.MoveTowards (walkingSound.pitch, 1f, 2f * Time.unscaledDeltaTime);
			yield return null;
			while(PauseMenuScript.GamePaused) {
				yield return null;
			}
		}
		walkingSound.pitch = 1f;
		// Only a charge that filled while still Charging fires on its own; a charge cut short by
		// StopCharging or by a launch ends without a shot.
		bool reachedMaximumCharge = overallState.Equals (OverallState.Charging) && smoothedChargePercent >= 1f;
		if (reachedMaximumCharge) {
			StartCoroutine (playerController.shoot ());
		}
	}

	public bool ReachedMaximumCharge() {
		return overallState.Equals (OverallState.Charging) && smoothedChargePercent >= 1f;
	}

	/// <summary>
	/// Coroutine that waits until all boomerangs are collected, then resets the game state
	/// </summary>
	private IEnumerator waitForAllBoomerangsToFinishReturning () {
		// Yields before pruning, so the state stays InAir for at least one frame. Destroyed
		// boomerangs read as null in the list and are dropped, and Idle is restored once none
		// remain.
		while (boomerangList.Count > 0) {
			yield return null;
			List<Rigidbody2D> cleanList = new List<Rigidbody2D> ();
			foreach (Rigidbody2D rb in boomerangList) {
				if (rb != null) {
					cleanList.Add (rb);
				}
			}
			boomerangList.Clear ();
			boomerangList = cleanList;
		}
		overallState = OverallState.Idle;
		calledBackBoomerang = false;
		catchingBoomerang = false;
	}

	private static float clampAngle(float angle) {
		// Wraps into 0 to 360: 370 becomes 10 and -30 becomes 330, while exactly 360 is left as it
		// is.
		while (angle > 360f) {
			angle -= 360f;
		}
		while (angle < 0f) {
			angle += 360f;
		}
		return angle;
	}

	/// <summary>
	/// Checks if the boomerangManager is charging
	/// </summary>
	public bool Charging () {
		return this.overallState.Equals (OverallState.Charging);
	}

	public bool Idle () {
		return this.overallState.Equals (OverallState.Idle);
	}

	/// <summary>
	/// Checks if the boomerang manager is aiming or charging
	/// </summary>
	public bool aimingOrCharging () {
		return this.overallState.Equals (OverallState.Aiming) ||
			this.overallState.Equals (OverallState.Charging);
	}

	public float chargePower() {
		return boomerangMinLaunchSpeed + smoothedChargePercent * velocityRange();
	}

	public void updateSmoothedChargePercentage() {
		smoothedChargePercent = nonSmoothedChargeTimePercentage();
	}

	private float nonSmoothedChargeTimePercentage() {
		if (!overallState.Equals(OverallState.Charging)) {
			return 0f;
		}
		float delta = Time.unscaledTime - chargeStartTime;
		// Clamped to 0 to 2.2 seconds and divided by 2.2, so 1.1 s gives 0.5 and anything past 2.2
		// s gives 1.
		delta = Mathf.Clamp (delta, 0f, maxChargeTime);
		return delta / maxChargeTime;
	} 

	private Vector3 boomerangSpawnPoint() {
		// The spawn point defaults to 0.1 along the aim direction; if an Outer Wall lies closer
		// than that, it moves to the wall hit instead.
		Vector3 r = this.transform.position + shootDirection () * spawnDistance;
		RaycastHit2D[] hits = Physics2D.RaycastAll (this.transform.position, shootDirection (), spawnDistance);
		RaycastHit2D bestHit = new RaycastHit2D ();
		foreach (RaycastHit2D hit in hits) {
			Collider2D col = hit.collider;
			if (col.tag.Equals ("Outer Wall")) {
				// A default RaycastHit2D serves as the no-hit marker, so the first Outer Wall hit
				// is always taken and later ones only if they are closer.
				if (bestHit.Equals (new RaycastHit2D ())) {
					bestHit = hit;
				} else if (hit.distance < bestHit.distance) {
					bestHit = hit;
				}
			}
		}
		if (!bestHit.Equals (new RaycastHit2D ())) {
			r = this.transform.position + shootDirection () * bestHit.distance;
		}
		return r;
	}

	public Vector3 shootDirection() {
		// Keyboard aim points from the player to the mouse's world position, flattened to z = 0
		// and normalized.
		if (playerController.controls.RecentDevice.Equals(ControlsManager.InputDevice.keyboard)) {
			Vector3 mousePos = Input.mousePosition;
			mousePos = Camera.main.ScreenToWorldPoint (mousePos);
			mousePos -= this.transform.position;
			mousePos.z = 0;
			return mousePos.normalized;
		} else {
			float x = playerController.controls.GetAxis (ControlsManager.ButtonType.MouseX);
			float y = playerController.controls.GetAxis (ControlsManager.ButtonType.MouseY);
			Vector3 dir = x * Vector2.right + y * Vector2.up;
			dir.z = 0;
			dir = dir.normalized;
			// A centred stick normalizes to zero, so the last direction is kept.
			if (dir.magnitude < .1f) {
				dir = recentShootDirection;
			}
			Vector3 r = this.recentShootDirection;
			// Turns at most 0.02 radians per call, so each call from launchBoomerang or
			// boomerangSpawnPoint moves the stored gamepad direction again.
			r = Vector3.RotateTowards (r, dir, 0.02f, Time.deltaTime * 0.6f);
			this.recentShootDirection = r;
			return r;
		}
	}

	private static Vector2 ClampMagnitude(Vector2 original, float max, float min) {
		// Rescales to max if longer and to min if shorter, keeping the direction; a zero vector
		// stays zero.
		if (original.magnitude > max) {
			return max * original.normalized;
		} else if (original.magnitude < min) {
			return min * original.normalized;
		} else {
			return original;
		}
	}
}
