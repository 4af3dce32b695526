/*
 * On trigger contact, marks a tagged boomerang as burning and, when the flag is set, sets a
 * touching enemy or player on fire.
 */
using UnityEngine;

public class FirePowerUp : MonoBehaviour
{
    public bool setFireOnContact;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Boomerang")
        {
            other.gameObject.GetComponent<BoomerangCollisions>().onFire = true;
        }
        if (setFireOnContact && other.gameObject.tag == "Enemy")
        {
            // The enemy script is looked up through the parent chain, so the tagged collider may
            // sit on a child of the enemy object.
            other.gameObject.GetComponentInParent<Enemy>().setFire();
        }
        if (setFireOnContact && other.gameObject.tag == "Player")
        {
            other.gameObject.GetComponent<PlayerState>().setFire();
        }
    }//ontriggerenter
}
