using UnityEngine;

public class CannonBall : MonoBehaviour
{
    private CameraShake cameraShake;
    private void Start()
    {
        cameraShake = Camera.main.GetComponent<CameraShake>();
    }

    private void OnCollisionEnter2D(Collision2D other)//check if we collided with a certain object and take action if we have
    {
        if (other.gameObject.tag == "Enemy")
        {
            other.gameObject.GetComponent<Enemy>().takeDamage(10);
            // Knockback is five times the ball's velocity at impact, with 15 as the second
            // argument.
            other.gameObject.GetComponent<Enemy>().triggerKnockback(GetComponent<Rigidbody2D>().velocity * 5, 15);
        }
        if (other.gameObject.tag == "Player")
        {
            other.gameObject.GetComponent<PlayerState>().TriggerKnockbackAndTakeDamage(5, GetComponent<Rigidbody2D>().velocity * 5);
        }
        if (other.gameObject.tag == "Barrel")
        {
            other.gameObject.GetComponent<Barrel>().explode();
        }
        else
        {
            // Barrels skip the shake here; every other hit shakes the camera.
            cameraShake.Shake(CameraShake.ShakeType.Cannon, 1);
        }

        // Balls pass through boomerangs and cannons instead of being destroyed.
        if(other.gameObject.tag != "Boomerang" && other.gameObject.tag != "Cannon")
        {
            Destroy(this.gameObject); // destroy cannon ball when in contact with non exceptional objects 
        }
    }
}
