/*
 * Crate stack that breaks once when an object whose root is tagged Boomerang enters its trigger.
 * Breaking disables the colliders, plays particles and sound, alerts enemies within 10 units
 * through StealthDetection, and always spawns a health pickup nearby on a legal grid spot. The
 * sprites vanish after 1.8 seconds and the object is removed 5 seconds after that.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BreakCratesScript : MonoBehaviour
{
    SpriteRenderer[] sprites;
    ParticleSystem particles;
    AudioSource sound;
    AStar aStar;
    HealthPickupManager hpr;

    /// <summary>
    /// Set before the coroutine starts, so later trigger entries are ignored.
    /// </summary>
    bool destroyed;

    // Start is called before the first frame update
    void Start()
    {
        destroyed = false;
        sprites = GetComponentsInChildren<SpriteRenderer>();
        particles = GetComponent<ParticleSystem>();
        sound = GetComponent<AudioSource>();

        aStar = PlayerController.Player.GetComponent<AStar>();
        hpr = PlayerController.Player.GetComponent<HealthPickupManager>();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if(destroyed)
        {
            return;
        }

        if(collision.transform.root.gameObject.tag.Equals("Boomerang"))
        {
            destroyed = true;
            StartCoroutine(breakCrates());
        }
    }

    void makeSound()
    {
        float soundRange = 10f;
        Collider2D[] hit = Physics2D.OverlapCircleAll(transform.position, soundRange);

        sound.Play();

        foreach (var item in hit)
        {
            if (item.gameObject.tag == "Enemy")
            {
                // StealthDetection is looked up on the collider's object, then on its parents; one
                // of these must find it for registerSound to be called.
                StealthDetection detection = item.gameObject.GetComponent<StealthDetection>();
                if(detection == null)
                {
                    detection = item.gameObject.GetComponentInParent<StealthDetection>();
                }
                detection.registerSound(gameObject, transform.position);
            }
        }
    }

    IEnumerator breakCrates()
    {
        GetComponent<Collider2D>().enabled = false;

        foreach (SpriteRenderer sprite in sprites)
        {
            // Each crate sprite's object must carry its own Collider2D.
            sprite.GetComponent<Collider2D>().enabled = false;
        }

        particles.Play();
        makeSound();

        int counter = 0;
        Vector3 center = transform.position;
        Vector3 movePos = center;

        // If the centre is not legal, up to 100 random points exactly 2 units out are tried; the
        // last one is used if none passes.
        while (!aStar.legalPositionInGrid(movePos) && counter < 100)
        {
            counter++;
            if (counter > 100)
            {
                Debug.LogError("Doesn't work!");
            }
            movePos = center + (Vector3)(Random.insideUnitCircle.normalized * 2);
        }
        hpr.spawnHealthPickup(movePos);

        //wait before disappearing
        yield return new WaitForSeconds(1.8f);

        foreach (SpriteRenderer sprite in sprites)
        {
            sprite.enabled = false;
        }

        // The object is destroyed 6.8 seconds after the break in total.
        yield return new WaitForSeconds(5f);
        Destroy(gameObject);
    }

}
