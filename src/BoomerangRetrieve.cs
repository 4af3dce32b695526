using UnityEngine;

public class BoomerangRetrieve : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Passes the boomerang's carried keys to the player, then zeros them so the same keys are
	/// never counted twice.
	/// </summary>
	void OnTriggerEnter2D(Collider2D other) {
		if (other.gameObject.tag == "Boomerang") {
			GetComponentInParent<PlayerState>().addKeys(other.gameObject.GetComponent<BoomerangCollisions>().keyCount);
			other.gameObject.GetComponent<BoomerangCollisions>().keyCount = 0;
			Debug.Log ("KEYS: " + PlayerState.keyCount);
		}
	}
}
