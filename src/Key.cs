using UnityEngine;

/// <summary>
/// Hides and disables itself straight away but stays alive 5 seconds so the pickup sound can
/// finish.
/// </summary>
public class Key : MonoBehaviour
{
    private AudioSource pickupSound;
    private bool pickedUp;
    // Start is called before the first frame update
    void Start()
    {
        pickupSound = GetComponent<AudioSource>();
        pickedUp = false;
    }

    public bool PickedUp
    {
        get
        {
            return pickedUp;
        }
    }
    void OnTriggerEnter2D(Collider2D other)
    {
        bool byBoomerang = other.gameObject.tag == "Boomerang";
        if (other.gameObject.tag == "Player" || byBoomerang)
        {
            pickupSound.Play();
            GetComponent<SpriteRenderer>().enabled = false;
            // Disabling the collider stops a second trigger from giving another key.
            GetComponent<Collider2D>().enabled = false;
            // A boomerang carries the key back; BoomerangRetrieve hands it to the player.
            if (byBoomerang) other.GetComponent<BoomerangCollisions>().keyCount++;
            else other.GetComponent<PlayerState>().addKeys(1);
            pickedUp = true;
            Destroy(gameObject, 5);

        }
    }
}
