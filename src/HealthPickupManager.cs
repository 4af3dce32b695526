/*
 * Spawns a randomly chosen health pickup, and when a collider tagged HealthPickup enters this
 * object's 2D trigger, destroys it, plays a child particle effect and heals the Health component
 * on the same object. Start caches both components, so it must run before any pickup is touched.
 */
using UnityEngine;

public class HealthPickupManager : MonoBehaviour
{
    public GameObject BananaHealthPickupPrefab;
    public GameObject CoconutHealthPickupPrefab;

    private ParticleSystem healParticles;
    private Health healthScript;
    private const float healAmount = 2.0f;

    // Start is called before the first frame update
    void Start()
    {
        healthScript = GetComponent<Health>();
        healParticles = GetComponentInChildren<ParticleSystem>();
    }

    public void spawnHealthPickup(Vector3 position)
    {
        // Roughly even odds: a roll above 0.5 picks the banana prefab, otherwise coconut.
        GameObject healItemPrefab = Random.Range(0.0f, 1.0f) > 0.5f ? BananaHealthPickupPrefab : CoconutHealthPickupPrefab;
        // Spawned one unit above the given position.
        Instantiate(healItemPrefab, position + Vector3.up, Quaternion.identity);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Only pickups heal; any other collider is ignored.
        if (!collision.tag.Equals("HealthPickup")) return;
        
        Destroy(collision.gameObject);
        healParticles.Play();

        healthScript.addHealth(healAmount);       
    }
}
