using UnityEngine;

public class BoomerangFireCrate : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Only a burning boomerang ignites the crate; the crate script sits on the parent of this
	/// trigger.
	/// </summary>
	void OnTriggerEnter2D(Collider2D other) {
		if (other.gameObject.tag == "Boomerang" && other.gameObject.GetComponent<BoomerangCollisions>().onFire) {
			GetComponentInParent<FireCrate>().setFire();
		}
	}
}
