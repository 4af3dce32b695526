/*
 * Replaces the barrel with an explodeObject instance at its position when explode is called or a
 * burning boomerang hits it.
 */
using UnityEngine;

public class Barrel : MonoBehaviour
{
    public GameObject explodeObject;

    public void explode()
    {
        Instantiate(explodeObject, transform.position, Quaternion.identity);
        Destroy(gameObject);
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.tag == "Boomerang")
        {
            var boomerang = other.gameObject.GetComponent<BoomerangCollisions>();
            var tornado = other.gameObject.GetComponent<TornadoPower>();
            // Only a burning boomerang detonates it; a tornado carrying a bomb just drops the bomb
            // here.
            if (boomerang != null && boomerang.onFire)
            {
                explode();
            }

            if (tornado != null)
            {
                if (tornado.HoldingBomb())
                {
                    tornado.dropItem();
                }
            }
        }
    }
}
