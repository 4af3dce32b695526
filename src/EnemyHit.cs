/*
 * Handles a boomerang entering this enemy's trigger. It plays a hit sound and damages whichever
 * owner Start found: a boss, a cannon, or a regular enemy. The isBoss and isCannonEnemy flags
 * choose the owner, and isBoss wins when both are set. A spinning boomerang does nothing, and a
 * burning one also sets the target on fire.
 */
using UnityEngine;

public class EnemyHit : MonoBehaviour
{
    public bool isBoss;
    public bool isCannonEnemy;
    private AudioSource hitSound;
    private BossStates bossStates;
    private Cannon cannonEnemy;
    private Enemy enemyScript;

    void Start()
    {
        hitSound = GetComponent<AudioSource>();
        // Only the component for the chosen kind is looked up; the other two fields stay null.
        if (isBoss) {
            bossStates = GetComponentInParent<BossStates>();
        } else if (isCannonEnemy) {
            cannonEnemy = GetComponentInParent<Cannon>();
        } else {
            enemyScript = GetComponentInParent<Enemy>();
        }
    }

    System.Collections.IEnumerator redFlash() {
        GetComponent<SpriteRenderer>().color = Color.red;
		yield return new WaitForSeconds(.2f);
        GetComponent<SpriteRenderer>().color = Color.white;
	}

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag.Equals("Boomerang")) {
            GameObject boomerang = other.gameObject;
            BoomerangCollisions boomerangScript = boomerang.GetComponent<BoomerangCollisions>();
            Rigidbody2D rb = boomerang.GetComponent<Rigidbody2D>();

            // don't allow nothing when boomerang is spinning around you
            if (boomerangScript.spinning) {
                return;
            }

            hitSound.Play();

            // boss routine
            if (isBoss) {
                // Damage grows with the square root of the boomerang's speed but never drops below
                // 1.5. Speed 25 gives 0.3 × 5 = 1.5, and speed 100 gives 3.
                bossStates.takeDamage(Mathf.Max(BoomerangCollisions.damage * Mathf.Sqrt(rb.velocity.magnitude), 1.5f));
                if (boomerangScript.onFire) {
                    bossStates.setFire();
                }
            // cannon enemy section
            } else if (isCannonEnemy) {
                cannonEnemy.takeDamage(Mathf.Max(BoomerangCollisions.damage * Mathf.Sqrt(rb.velocity.magnitude), 1.5f));
                // Only cannon enemies flash red here, for 0.2 seconds.
                StartCoroutine(redFlash());
                if (boomerangScript.onFire) {
                    cannonEnemy.setFire();
                }
            // regular enemy section
            } else {
                // the boomerang ignores the enemy its tornado power is
                // currently holding as its child object
                if (other.GetComponent<TornadoPower>().ChildObject == transform.parent) {
                    return;
                }
                // Knockback follows the boomerang's velocity with a drag of 15 and is applied
                // before the damage.
                enemyScript.triggerKnockback(rb.velocity, 15f);
                enemyScript.takeDamage(Mathf.Max(BoomerangCollisions.damage * Mathf.Sqrt(rb.velocity.magnitude), 1.5f));
                if (boomerangScript.onFire) {
                    enemyScript.setFire();
                }
            }
        }
    }
}
